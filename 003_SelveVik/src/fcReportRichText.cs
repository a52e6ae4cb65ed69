/*
 * A DevExpress rich-text report control that paints a rounded, shaded background behind its
 * content. The constructor sets default shading, and moving the control into a band recolours one
 * end of the gradient according to the band type. CreateBrick returns an fcCustomRichBrick built
 * from this control. IShaded.Draw layers a solid back colour, an optional tiled texture, a
 * gradient and a border, drawing straight onto GDI graphics or through an offscreen bitmap for
 * PDF. CompressedRtf exposes Rtf as bytes through the fcSql compression helpers, and the binding
 * update flags Text or Rtf bindings that deliver byte arrays.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using System.Reflection;
using DevExpress.Data.Browsing;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraPrinting.Export.Pdf;
using DevExpress.Utils;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using DevExpress.XtraPrinting.Native;
using System.Drawing.Imaging;
using DevExpress.XtraCharts;


namespace SelveVik
{
    public class fcReportRichText : XRRichText, IShaded
    {
        public fcReportRichText()
        {
            // Transparent is not an empty colour, so Draw still builds a SolidBrush for it, but a
            // fully transparent fill leaves nothing visible.
            this.BackColor = Color.Transparent;
            // With a zero width, Draw creates no pen, so no outline is drawn until BorderWidth is
            // raised.
            this.BorderWidth = 0;
            ShadingCornerRadius = 25;
            ShadingType = fcShaderType.ForwardDiagonal;
            ShadingStartColour = Color.FromArgb(255, 255, 224);
            ShadingEndColour = Color.FromArgb(255, 255, 128);
            // Both opacities of 128 become the alpha in GetLinearBrush, so the gradient is half
            // transparent and the back colour or texture shows through.
            ShadingEndOpacity = 128;
            ShadingStartOpacity = 128;
            this.TextAlignment = TextAlignment.MiddleCenter;
        }

        protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            VisualBrick visualBrick = new fcCustomRichBrick(this);
            return visualBrick;
        }


        protected override void OnParentChanged(ChangeEventArgs e)
        {
            base.OnParentChanged(e);
            // A control that is being detached has no band to take colours from, so the current
            // shading is kept.
            if (this.Parent == null) return;
            // Walks up the parents to the nearest Band; if none is found P ends null, no branch
            // matches and the colours stay unchanged.
            XRControl P = this.Parent;
            while (P != null && !(P is Band)) P = P.Parent;

            // Header bands set only the start colour and footer bands only the end colour. Other
            // band types keep their values, and any colour chosen in the designer is overwritten
            // whenever the parent changes into one of these bands.
            if (P is PageHeaderBand)
            {
                ShadingStartColour = Color.FromArgb(255, 128, 224);
            }
            else
            if (P is ReportHeaderBand)
            {
                ShadingStartColour = Color.FromArgb(255, 196, 224);
            }
            else
            if (P is GroupHeaderBand)
            {
                ShadingStartColour = Color.FromArgb(255, 224, 224);
            }
            else
            if (P is PageFooterBand)
            {
                ShadingEndColour = Color.FromArgb(255, 128, 128);
            }
            else
            if (P is ReportFooterBand)
            {
                ShadingEndColour = Color.FromArgb(255, 196, 128);
            }
            else
            if (P is GroupFooterBand)
            {
                ShadingEndColour = Color.FromArgb(255, 224, 128);
            }
        }

        #region IShaded Members
        /// <summary>
        /// The override only adds the Shading category so the colour is listed with the other
        /// shading properties; reading and writing go to the base.
        /// </summary>
        [Category("Shading")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        [DescriptionAttribute("Image to draw on background"),
       DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "Background Image"),
       CategoryAttribute("Shading")]
        public Bitmap ShadingTexture
        { get; set; }

        [DescriptionAttribute("What combinations of shading to use"),
       DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "Shading Type"),
       CategoryAttribute("Shading")]
        public fcShaderType ShadingType
        { get; set; }

        [DescriptionAttribute("Colour of first corner"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "Start Colour"),
       CategoryAttribute("Shading")]
        public Color ShadingStartColour
        { get; set; }

        [DescriptionAttribute("Opacity of first corner. Range 0 (transparent) to 255 (opaque)"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "Start Alpha"),
       CategoryAttribute("Shading")]
        public int ShadingStartOpacity
        { get; set; }

        [DescriptionAttribute("Colour of opposite corner"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "End Colour"),
       CategoryAttribute("Shading")]
        public Color ShadingEndColour
        { get; set; }

        [DescriptionAttribute("Opacity of opposite corner. Range 0 (transparent) to 255 (opaque)"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "End Alpha"),
       CategoryAttribute("Shading")]
        public int ShadingEndOpacity
        { get; set; }

        [DescriptionAttribute("Radius of rounded rectangles (0=sharp)"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1",
       "CustomControl.CustomText", "Corner Radius"),
       CategoryAttribute("Shading")]
        public float ShadingCornerRadius
        { get; set; }

        /// <summary>
        /// Combines each colour with its opacity. For example, start opacity 128 and start colour
        /// (255, 255, 224) give ARGB (128, 255, 255, 224). An unlisted ShadingType returns null,
        /// and Draw then skips the gradient layer.
        /// </summary>
        Brush GetLinearBrush(RectangleF bounds)
        {
            Color ec = Color.FromArgb(ShadingEndOpacity, ShadingEndColour);
            Color sc = Color.FromArgb(ShadingStartOpacity, ShadingStartColour);
            switch (ShadingType)
            {
                case  fcShaderType.Radial:
                    {
                        // The path runs around the four corners and repeats the location to close,
                        // using Right - 1 and Bottom - 1 so the points lie inside the bounds; each
                        // of the five points gets the end colour, and the middle shades to the
                        // start colour.
                        PathGradientBrush pgb = new PathGradientBrush(
                            new PointF[] {
                            bounds.Location,
                             new PointF(bounds.Right - 1, bounds.Top),
                             new PointF(bounds.Right - 1, bounds.Bottom - 1),
                            new PointF(bounds.Left, bounds.Bottom - 1),
                           bounds.Location
                            });
                        pgb.CenterColor = sc;
                        pgb.SurroundColors = new Color[] { ec, ec, ec, ec, ec };
                        return pgb;
                    }
                case  fcShaderType.ForwardDiagonal:
                    return new LinearGradientBrush(bounds, sc, ec, LinearGradientMode.ForwardDiagonal);
                case  fcShaderType.ReverseDiagonal:
                    return new LinearGradientBrush(bounds, sc, ec, LinearGradientMode.BackwardDiagonal);
                case  fcShaderType.Horizontal:
                    return new LinearGradientBrush(bounds, sc, ec, LinearGradientMode.Horizontal);
                case  fcShaderType.Vertical:
                    return new LinearGradientBrush(bounds, sc, ec, LinearGradientMode.Vertical);
                default:
                 return null;
            }
        }
        /// <summary>
        /// The texture is tiled and flipped on both axes, so it fills any size without using the
        /// bounds. No brush is returned without a bitmap.
        /// </summary>
        Brush GetTextureBrush(RectangleF bounds)
        {
            if (this.ShadingTexture == null) return null;
            return new TextureBrush(this.ShadingTexture, WrapMode.TileFlipXY);
        }

        /// <summary>
        /// Later fills paint over earlier ones, so the order is solid colour, texture, gradient,
        /// then the border on top. Graphics that are neither GDI nor PDF get no drawing, yet true
        /// is still returned.
        /// </summary>
        bool IShaded.Draw(VisualBrick brick, IGraphics g, RectangleF rc)
        {
            Brush PureBrush = BackColor.IsEmpty ? null : new SolidBrush(BackColor);
            Brush TextureBrush = GetTextureBrush(rc);
            Brush LinearBrush = GetLinearBrush(rc);
            Pen BorderPen = BorderWidth>0 ? new Pen(BorderColor,BorderWidth) : null;
            // On screen and print graphics the layers go straight onto rc in page coordinates.
            if (g is GdiGraphics)
            {

                if (PureBrush!=null)
                    Helpers.FillRoundedRectangle(g, PureBrush, rc, ShadingCornerRadius);
                if (TextureBrush!=null)
                    Helpers.FillRoundedRectangle(g, TextureBrush, rc, ShadingCornerRadius);
                if (LinearBrush!=null)
                    Helpers.FillRoundedRectangle(g, LinearBrush, rc, ShadingCornerRadius);
                if (BorderPen != null)
                    Helpers.DrawRoundedRectangle(g, BorderPen, rc, ShadingCornerRadius);
            }
            else if (g is PdfGraphics)
            {
                // For PDF the layers are drawn into a bitmap whose origin is zero and whose size
                // is rc truncated. For example, 120.7 by 40.2 gives a 120 by 40 bitmap. The
                // gradient is rebuilt against this rectangle so it lines up with the bitmap rather
                // than the page.
                Rectangle e = new Rectangle(0, 0, (int)rc.Width, (int)rc.Height);
                LinearBrush = GetLinearBrush(e);
                Bitmap b = new Bitmap(e.Width, e.Height, PixelFormat.Format32bppArgb);
                Graphics q = Graphics.FromImage(b);
                if (PureBrush != null)
                    Helpers.FillRoundedRectangle(q, PureBrush, e, ShadingCornerRadius);
                if (TextureBrush != null)
                    Helpers.FillRoundedRectangle(q, TextureBrush, e, ShadingCornerRadius);
                if (LinearBrush != null)
                    Helpers.FillRoundedRectangle(q, LinearBrush, e, ShadingCornerRadius);
                if (BorderPen != null)
                    Helpers.DrawRoundedRectangle(q, BorderPen, e, ShadingCornerRadius);
                // The bitmap graphics are released before the image is handed to the PDF graphics.
                q.Dispose();
                // The bitmap is stretched back into the original rc, covering the fraction lost to
                // truncation.
                g.DrawImage(b, rc);
                b.Dispose();
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Hidden from the property grid and designer serialization but bindable both ways, so a
        /// data field holding compressed bytes can fill the control.
        /// </summary>
        [Browsable(false), Bindable(BindableSupport.Yes, BindingDirection.TwoWay),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] CompressedRtf
        {
            get
            {
                // Each read compresses the current Rtf again; each write decompresses the bytes
                // and replaces Rtf.
                return DataControls.fcSql.CompressString(this.Rtf);
            }
            set
            {
                this.Rtf = DataControls.fcSql.DecompressString(value);
            }
        }


        /// <summary>
        /// After the base binding runs, each Text or Rtf binding is checked against the current
        /// row's value.
        /// </summary>
        protected override void UpdateBindingCore(XRDataContext dataContext, ImagesContainer images)
        {
            base.UpdateBindingCore(dataContext, images);
            Type t = typeof(fcReportRichText);
            PropertyInfo pi1 = t.GetProperty("Bookmark");
            object[] Attributes = pi1.GetCustomAttributes(true);
            foreach (XRBinding b in DataBindings)
            {
                if (b.PropertyName == "Text" || b.PropertyName == "Rtf")
                {
                    // The binding's data source and member are turned into a column name that the
                    // report resolves for the current row.
                    object value = Report.GetCurrentColumnValue(dataContext.GetColumnName(b.DataSource, b.DataMember));
                    if (value is byte[])
                    {
                        // A byte array cannot be shown as text, so the control displays a message
                        // pointing to the CompressedRtf binding.
                        this.Text = "Bind to CompressedRtf instead";
                    }
                }
            }
        }

        protected override void OnBeforePrint(PrintEventArgs e)
        {
            // Adds nothing to the base before-print handling.
            base.OnBeforePrint(e);
        }

    }
}
