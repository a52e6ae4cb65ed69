using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace SelveVik
{
    /// <summary>
    /// Extended shape class. Provides gradient and texture fill options
    /// </summary>
    public class fcReportShape : XRShape, IShaded
    {
        /// <summary>
        /// Sets some default values
        /// </summary>
        public fcReportShape() : base()
        {
            // With a transparent back and a zero border, only the gradient shows by default.
            // BorderWidth 0 also means Draw creates no pen.
            BackColor = Color.Transparent;
            this.BorderWidth = 0;
            ShadingCornerRadius = 25;
            ShadingType = fcShaderType.ForwardDiagonal;
            ShadingStartColour = Color.FromArgb(255, 255, 224);
            ShadingEndColour = Color.FromArgb(255, 255, 128);
            // 128 is about half opaque. These values replace the colours' own alpha in
            // GetLinearBrush.
            ShadingEndOpacity = 128;
            ShadingStartOpacity = 128;
        }

        /// <summary>
        /// Creates a brick to represent this shpae
        /// </summary>
        /// <param name="childrenBricks">Bricks' children</param>
        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            // childrenBricks are not passed on; the brick is built only from this control.
            return new fcCustomShapeBrick(this);
        }

        /// <summary>
        /// Sets colours when parent changes to reflect application logical context
        /// </summary>
        /// <param name="e"></param>
        protected override void OnParentChanged(DevExpress.XtraReports.UI.ChangeEventArgs e)
        {
            base.OnParentChanged(e);
            // Parent is null when the shape is removed. The colours then keep their last values.
            if (Parent == null)
                return;
            // Walk up through containers such as panels to reach the enclosing band.
            XRControl xrc = Parent;
            while (xrc != null && !(xrc is Band))
                xrc = xrc.Parent;
            // Headers set only the start colour and footers only the end colour. Detail and other
            // bands change neither. Colours are never reset, so a shape moved from a header to a
            // footer keeps the header's start colour.
            if (xrc is PageHeaderBand)
                ShadingStartColour = Color.FromArgb(255, 128, 224);
            else if (xrc is ReportHeaderBand)
                ShadingStartColour = Color.FromArgb(255, 196, 224);
            else if (xrc is GroupHeaderBand)
                ShadingStartColour = Color.FromArgb(255, 224, 224);
            else if (xrc is PageFooterBand)
                ShadingEndColour = Color.FromArgb(255, 128, 128);
            else if (xrc is ReportFooterBand)
                ShadingEndColour = Color.FromArgb(255, 196, 128);
            else if (xrc is GroupFooterBand)
                ShadingEndColour = Color.FromArgb(255, 224, 128);
        }

        /// <summary>
        /// Background colour
        /// </summary>
        [Category("Shading")]
        public override System.Drawing.Color BackColor
        {
            // Overridden only to list BackColor under the Shading category.
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Image to draw on background
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Background Image")]
        [Description("Image to draw on background")]
        [Category("Shading")]
        public Bitmap ShadingTexture { get; set; }

        /// <summary>
        /// Radius of rounded rectangle
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Corner Radius")]
        [Description("Radius of rounded rectangles (0=sharp)")]
        [Category("Shading")]
        public float ShadingCornerRadius { get; set; }

        /// <summary>
        /// Type of shader
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Shading Type")]
        [Description("What combinations of shading to use")]
        [Category("Shading")]
        public fcShaderType ShadingType { get; set; }

        /// <summary>
        /// Start colour of shader
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Start Colour")]
        [Description("Colour of first corner")]
        [Category("Shading")]
        public Color ShadingStartColour { get; set; }

        /// <summary>
        /// Start opacity of shader
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Start Alpha")]
        [Description("Opacity of first corner. Range 0 (transparent) to 255 (opaque)")]
        [Category("Shading")]
        public int ShadingStartOpacity { get; set; }

        /// <summary>
        /// End colour of shader
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "End Colour")]
        [Description("Colour of opposite corner")]
        [Category("Shading")]
        public Color ShadingEndColour { get; set; }

        /// <summary>
        /// End opacity of shader
        /// </summary>
        [DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "End Alpha")]
        [Description("Opacity of opposite corner. Range 0 (transparent) to 255 (opaque)")]
        [Category("Shading")]
        public int ShadingEndOpacity { get; set; }

        /// <summary>
        /// Get final shader based on settings
        /// </summary>
        /// <param name="bounds">Boundaries to fill</param>
        private Brush GetLinearBrush(RectangleF bounds)
        {
            // FromArgb(alpha, colour) throws ArgumentException unless the opacity is 0 to 255.
            Color end = Color.FromArgb(ShadingEndOpacity, ShadingEndColour);
            Color start = Color.FromArgb(ShadingStartOpacity, ShadingStartColour);
            PathGradientBrush br;

            switch (ShadingType)
            {
                case fcShaderType.Radial:
                    // The first point is repeated to close the path, so there are five points. The
                    // centre gets the start colour and the edges blend to the end colour. The -1
                    // keeps the right and bottom edges inside bounds.
                    br = new PathGradientBrush(new PointF[]{bounds.Location, 
                                    new PointF(bounds.Right - 1f, bounds.Top), 
                                    new PointF(bounds.Right - 1f, bounds.Bottom - 1f), 
                                    new PointF(bounds.Left, bounds.Bottom - 1f), 
                                    bounds.Location});
                    br.CenterColor = start;
                    // GDI+ rejects more surround colours than path points, so this count must stay
                    // in step with the five points above.
                    br.SurroundColors = new Color[]{
                        end,end,end,end,end};
                    return br;

                case fcShaderType.ForwardDiagonal:
                    return new LinearGradientBrush(bounds, start, end, LinearGradientMode.ForwardDiagonal);

                case fcShaderType.ReverseDiagonal:
                    return new LinearGradientBrush(bounds, start, end, LinearGradientMode.BackwardDiagonal);

                case fcShaderType.Horizontal:
                    return new LinearGradientBrush(bounds, start, end, LinearGradientMode.Horizontal);

                case fcShaderType.Vertical:
                    return new LinearGradientBrush(bounds, start, end, LinearGradientMode.Vertical);
            }

            // An unlisted ShadingType yields no gradient, so only the back colour and texture are
            // drawn.
            return null;
        }

        /// <summary>
        /// Get image shader based on settings
        /// </summary>
        /// <param name="bounds">Boundaries to fill</param>
        private Brush GetTextureBrush(RectangleF bounds)
        {
            if (ShadingTexture == null)
                return null;
            // TileFlipXY mirrors alternate tiles so that neighbouring edges meet without a visible
            // seam.
            return new TextureBrush(ShadingTexture, System.Drawing.Drawing2D.WrapMode.TileFlipXY, bounds);     
        }


        /// <summary>
        /// Draw this shape
        /// </summary>
        bool IShaded.Draw(VisualBrick brick, IGraphics g, RectangleF rc)
        {
            // Layers go back colour, then texture, then gradient, then border. A part-transparent
            // gradient therefore tints the texture, and the border stays on top.
            Brush backbrush = (BackColor.IsEmpty ? null : new SolidBrush(BackColor));
            Brush texbrush = GetTextureBrush(rc);
            Brush gradbrush = GetLinearBrush(rc);
            Pen pen =(BorderWidth > 0 ? new Pen(BorderColor, BorderWidth) : null);
            // GDI output is drawn directly. For PDF the layers are rendered into a bitmap and
            // placed as an image. Any other IGraphics draws nothing but still returns true.
            if (g is GdiGraphics)
            {
                if (backbrush != null)
                    Fill(g, rc, backbrush);
                if (texbrush != null)
                    Fill(g, rc, texbrush);
                if (gradbrush != null)
                    Fill(g, rc, gradbrush);
                if (pen != null)
                    Stroke(g, rc, pen);
                   
            }
            else if (g is DevExpress.XtraPrinting.Export.Pdf.PdfGraphics)
            {
                // Width and height are truncated to whole pixels. A rc under one unit wide or high
                // gives a zero size, which Bitmap rejects with ArgumentException.
                Rectangle rcSmall = new Rectangle(0, 0, (int)rc.Width, (int)rc.Height);
                texbrush = GetTextureBrush(rcSmall);
                gradbrush = GetLinearBrush(rcSmall);
                Bitmap bitmap = new Bitmap(rcSmall.Width, rcSmall.Height, PixelFormat.Format32bppArgb);
                Graphics gr = Graphics.FromImage(bitmap);
                if (backbrush != null)
                    Fill(gr, rcSmall, backbrush);
                if (texbrush != null)
                    Fill(gr, rcSmall, texbrush);
                if (gradbrush != null)
                    Fill(gr, rcSmall, gradbrush);
                if (pen != null)
                    Stroke(gr, rcSmall, pen);

                gr.Dispose();
                // The bitmap is stretched back over rc at its real position.
                g.DrawImage(bitmap, rc);
                bitmap.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Fill interior shape using appropriate method to shape
        /// </summary>
        /// <param name="g">Graphics object to draw with</param>
        /// <param name="rc">Rectangle to draw in</param>
        /// <param name="br">Brush to use for fill</param>
        private void Fill(Graphics g, RectangleF rc, Brush br)
        {
            // Only rectangles (rounded by ShadingCornerRadius) and ellipses are filled; other
            // shape kinds get nothing. This overload and the IGraphics one must stay in step.
            if (Shape is DevExpress.XtraPrinting.Shape.ShapeRectangle)
                Helpers.FillRoundedRectangle(g, br, rc, ShadingCornerRadius);
            else if (Shape is DevExpress.XtraPrinting.Shape.ShapeEllipse)
                g.FillEllipse(br, rc);
        }

        /// <summary>
        /// Fill interior shape using appropriate method to shape
        /// </summary>
        /// <param name="g">Graphics object to draw with</param>
        /// <param name="rc">Rectangle to draw in</param>
        /// <param name="br">Brush to use for fill</param>
        private void Fill(IGraphics g, RectangleF rc, Brush br)
        {
            if (Shape is DevExpress.XtraPrinting.Shape.ShapeRectangle)
                Helpers.FillRoundedRectangle(g, br, rc, ShadingCornerRadius);
            else if (Shape is DevExpress.XtraPrinting.Shape.ShapeEllipse)
                g.FillEllipse(br, rc);
        }

        /// <summary>
        /// Draw border using appropriate method to shape
        /// </summary>
        /// <param name="g">Graphics object to draw with</param>
        /// <param name="rc">Rectangle to draw in</param>
        /// <param name="p">Pen to use for drawing</param>
        private void Stroke(Graphics g, RectangleF rc, Pen p)
        {
            // Only rectangles and ellipses get a border, matching Fill. This overload and the
            // IGraphics one must stay in step.
            if (Shape is DevExpress.XtraPrinting.Shape.ShapeRectangle)
                Helpers.DrawRoundedRectangle(g, p, rc, ShadingCornerRadius);
            else if (Shape is DevExpress.XtraPrinting.Shape.ShapeEllipse)
                g.DrawEllipse(p, rc);
        }

        /// <summary>
        /// Draw border using appropriate method to shape
        /// </summary>
        /// <param name="g">Graphics object to draw with</param>
        /// <param name="rc">Rectangle to draw in</param>
        /// <param name="p">Pen to use for drawing</param>
        private void Stroke(IGraphics g, RectangleF rc, Pen p)
        {
            if (Shape is DevExpress.XtraPrinting.Shape.ShapeRectangle)
                Helpers.DrawRoundedRectangle(g, p, rc, ShadingCornerRadius);
            else if (Shape is DevExpress.XtraPrinting.Shape.ShapeEllipse)
                g.DrawEllipse(p, rc);
        }
    }

}
