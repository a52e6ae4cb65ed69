/*
 * Table cell for reports that paints its own background as a rounded rectangle. It paints the
 * cell's solid back colour first, then an optional tiled image, then a colour gradient, and
 * finally an optional border. The constructor sets default shading values, and moving the cell
 * into a header or footer band then changes one gradient colour. The layers are drawn straight
 * onto screen or print graphics; for PDF export they are painted into a bitmap that is then placed
 * on the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DevExpress.XtraPrinting;
using DevExpress.Utils;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrinting.Export.Pdf;
namespace SelveVik
{
	public class fcReportCell : DevExpress.XtraReports.UI.XRTableCell,IShaded
	{
		/// <summary>
		/// Defaults: transparent background, no border, corner radius 25, and a forward-diagonal
		/// gradient with both ends at alpha 128, about half opaque.
		/// </summary>
		public fcReportCell()
		{
			BackColor=Color.Transparent;
			ShadingCornerRadius=25;
			BorderWidth=0;
			ShadingType=fcShaderType.ForwardDiagonal;
			ShadingStartColour=Color.FromArgb(255,255,224);
			ShadingEndColour=Color.FromArgb(255,255,128);
			ShadingEndOpacity = 128;
			ShadingStartOpacity = 128;

		}
		protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
		{
			// The brick gets the cell itself, so brick drawing can call back into this cell's
			// shading settings.
			return new fcCustomLabelBrick(this);
		}
		protected override void OnParentChanged(DevExpress.XtraReports.UI.ChangeEventArgs e)
		{
			base.OnParentChanged(e);
			// A cell with no parent is not in a band yet, so there is nothing to adjust.
			if( Parent == null)
				return;
			DevExpress.XtraReports.UI.XRControl parent = Parent;
			// Walks up through rows and tables to the nearest enclosing band; if none is found,
			// parent ends as null and no branch below matches.
			while(parent != null && !(parent is DevExpress.XtraReports.UI.Band))
				parent = parent.Parent;
			// Header bands change only the start colour and footer bands change only the end
			// colour, overwriting the constructor default or any value already set. Detail bands
			// keep both colours.
			if(parent is DevExpress.XtraReports.UI.PageHeaderBand)
			{
				ShadingStartColour = Color.FromArgb(255, 128, 224);
			}
			else if(parent is DevExpress.XtraReports.UI.ReportHeaderBand)
			{
				ShadingStartColour = Color.FromArgb(255, 196, 224);
			}
			else if(parent is DevExpress.XtraReports.UI.GroupHeaderBand)
			{
				ShadingStartColour = Color.FromArgb(255, 224, 224);
			}
			else if(parent is DevExpress.XtraReports.UI.PageFooterBand)
			{
				ShadingEndColour = Color.FromArgb(255, 128, 128);
			}
			else if(parent is DevExpress.XtraReports.UI.ReportFooterBand)
			{
				ShadingEndColour = Color.FromArgb(255, 196, 128);
			}
			else if(parent is DevExpress.XtraReports.UI.GroupFooterBand)
			{
				ShadingEndColour = Color.FromArgb(255, 224, 128);
			}
		}
		#region IShaded
		/// <summary>
		/// Overridden only so the property appears in the Shading category beside the other shading
		/// settings.
		/// </summary>
		[CategoryAttribute("Shading")]
		public override Color BackColor
		{
			get {return base.BackColor; }
			set { base.BackColor = value; }
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Background Image"), DescriptionAttribute("Image to draw on background")]
		public Bitmap	ShadingTexture
		{
			get;
			set;
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Shading Type"), DescriptionAttribute("What combinations of shading to use")]
		public fcShaderType ShadingType
		{
			get;
			set;
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Start Colour"), DescriptionAttribute("Colour of first corner")]
		public Color	ShadingStartColour
		{
			get;
			set;
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Start Alpha"), DescriptionAttribute("Opacity of first corner. Range 0 (transparent) to 255 (opaque)")]
		public int		ShadingStartOpacity
		{
			get;
			set;
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "End Colour"), DescriptionAttribute("Colour of opposite corner")]
		public Color	ShadingEndColour
		{
			get;
			set;
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "End Alpha"), DescriptionAttribute("Opacity of opposite corner. Range 0 (transparent) to 255 (opaque)")]
		public int		ShadingEndOpacity
		{
			get;
			set;
		}
		[CategoryAttribute("Shading"), DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Corner Radius"), DescriptionAttribute("Radius of rounded rectangles (0=sharp)")]
		public float	ShadingCornerRadius
		{
			get;
			set;
		}
		private Brush GetLinearBrush(RectangleF bounds)
		{
			// Color.FromArgb(alpha, colour) replaces the colour's own alpha with the opacity
			// setting, so an opacity outside 0 to 255 throws here.
			Color c1 = Color.FromArgb(ShadingEndOpacity,ShadingEndColour);
			Color c0 = Color.FromArgb(ShadingStartOpacity,ShadingStartColour);
			switch(ShadingType)
			{
				case fcShaderType.Radial:
				{
					// The point list ends by repeating the first corner, which gives five points,
					// so SurroundColors below also needs five entries. The right and bottom edges
					// are pulled in by 1.
					PathGradientBrush ret = new PathGradientBrush(
					new PointF[]{
						 bounds.Location,
						 new PointF(bounds.Right-1,bounds.Top),
						 new PointF(bounds.Right-1,bounds.Bottom-1),
						 new PointF(bounds.Left,bounds.Bottom-1),
						bounds.Location});
					ret.CenterColor=c0;
					ret.SurroundColors = new Color[]{ c1, c1, c1, c1, c1 };
					return ret;
				}
				case fcShaderType.ForwardDiagonal:
					return new LinearGradientBrush(bounds,c0,c1,LinearGradientMode.ForwardDiagonal);
				case fcShaderType.ReverseDiagonal:
					return new LinearGradientBrush(bounds,c0,c1,LinearGradientMode.BackwardDiagonal);
				case fcShaderType.Horizontal:
					return new LinearGradientBrush(bounds,c0,c1,LinearGradientMode.Horizontal);
				case fcShaderType.Vertical:
					return new LinearGradientBrush(bounds,c0,c1,LinearGradientMode.Vertical);
			}			
			// A ShadingType value not handled above gives no gradient, and Draw then skips that
			// layer.
			return null;
		}
		private Brush GetTextureBrush(RectangleF bounds)
		{
			if(ShadingTexture == null)
				return null;
			// WrapMode.TileFlipXY repeats the image across the area, mirroring alternate tiles in
			// both directions.
			return new TextureBrush(ShadingTexture,WrapMode.TileFlipXY,bounds);
		}
		/// <summary>
		/// Layer order matters: each later fill paints over the earlier ones. A half-transparent
		/// gradient therefore tints the texture and back colour beneath it, and the border is drawn
		/// last on top. Graphics that are neither GDI nor PDF get nothing drawn, but the method
		/// still returns true.
		/// </summary>
		bool IShaded.Draw(VisualBrick brick, DevExpress.XtraPrinting.IGraphics g, RectangleF rc)
		{
			Brush backBrush=BackColor.IsEmpty ? null : new SolidBrush(BackColor);
			Pen pen = (base.BorderWidth > 0)?new Pen(BorderColor, (float)base.BorderWidth):null;
			if(g is GdiGraphics)
			{
				Brush textureBrush = GetTextureBrush(rc);
				Brush linearBrush = GetLinearBrush(rc);
				if(backBrush != null)
					Helpers.FillRoundedRectangle( g, backBrush, rc, ShadingCornerRadius);
				if(textureBrush != null)
					Helpers.FillRoundedRectangle( g, textureBrush, rc, ShadingCornerRadius);
				if(linearBrush != null)
					Helpers.FillRoundedRectangle( g, linearBrush, rc, ShadingCornerRadius);
				if(pen != null)
					Helpers.DrawRoundedRectangle( g, pen, rc, ShadingCornerRadius);
			}
			else if( g is PdfGraphics)
			{
				// PDF file - to do this, do it as an image then draw that image on the export page ...
				RectangleF imgbounds = new RectangleF(0,0,rc.Width,rc.Height);
				Brush textureBrush = GetTextureBrush(imgbounds);
				Brush linearBrush = GetLinearBrush(imgbounds);
				// Sizes are truncated to whole pixels. For example, a cell 100.7 wide gives a
				// 100-pixel bitmap, which DrawImage then stretches back to 100.7.
				Rectangle rcimg = new Rectangle(0,0,(int)rc.Width,(int)rc.Height);
				// A 32-bit ARGB format keeps transparent corners and partial opacity in the image
				// placed on the PDF page.
				Bitmap bmp = new Bitmap(rcimg.Width,rcimg.Height,PixelFormat.Format32bppArgb);
				Graphics gp =System.Drawing.Graphics.FromImage(bmp);

				if(backBrush != null)
					Helpers.FillRoundedRectangle( gp, backBrush, rcimg, ShadingCornerRadius);
				if(textureBrush != null)
					Helpers.FillRoundedRectangle( gp, textureBrush, rcimg, ShadingCornerRadius);
				if(linearBrush != null)
					Helpers.FillRoundedRectangle( gp, linearBrush, rcimg, ShadingCornerRadius);
				if(pen != null)
					Helpers.DrawRoundedRectangle( gp, pen, rcimg, ShadingCornerRadius);
				gp.Dispose();
				g.DrawImage(bmp,rc);
				bmp.Dispose();
			}
			return true;
		}
		#endregion

	}
}
