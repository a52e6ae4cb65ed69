/*
 * Provides a report label that paints a shaded, optionally rounded background behind its text.
 * CreateBrick returns an fcCustomLabelBrick that calls back into IShaded.Draw before the standard
 * text drawing. The background is built in layers: back colour, tiled texture, a gradient made
 * from the start and end colour and opacity settings, and then the border. On GDI output these
 * layers are drawn directly. For PDF output they are first drawn into a bitmap and placed as an
 * image. When the label is placed in a header or footer band, its start or end colour is set from
 * the band type.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;

using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.Native;
using DevExpress.XtraPrinting.Export.Pdf;
using DevExpress.XtraPrinting.Export.Mht;

namespace SelveVik
{
    /// <summary>
    /// The shading properties are plain auto-properties that are read each time a brick is drawn,
    /// so changes show on the next render.
    /// </summary>
    public class fcReportLabel : XRLabel, IShaded
    {
        /// <summary>
        /// Sets the defaults: a transparent back colour, no border, a 25-unit corner radius, a
        /// forward diagonal gradient and both opacities at 128, which is half transparent.
        /// </summary>
        public fcReportLabel()
            : base()
        {
            this.BackColor = Color.Transparent;
            this.BorderWidth = 0;
            ShadingCornerRadius = 25;
            ShadingType = fcShaderType.ForwardDiagonal;
            ShadingStartColour = Color.FromArgb(255, 255, 224);
            ShadingEndColour = Color.FromArgb(255, 255, 128);
            ShadingEndOpacity = 128;
            ShadingStartOpacity = 128;
            base.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
        }

        /// <summary>
        /// Passing this control as the brick's owner is what routes painting through IShaded.Draw.
        /// </summary>
        protected override DevExpress.XtraPrinting.VisualBrick CreateBrick(DevExpress.XtraPrinting.VisualBrick[] childrenBricks)
        {
            return new fcCustomLabelBrick(this);
        }

        /// <summary>
        /// Each time the label changes parent, the shading colour for its band is set again.
        /// </summary>
        protected override void OnParentChanged(ChangeEventArgs e)
        {

            base.OnParentChanged(e);
            if (this.Parent == null)
                return;

            XRControl parent = this.Parent;
            // Walks up through nested containers, such as panels, to the enclosing band. If none
            // is found, parent ends as null and no colour is changed.
            while ((parent != null)  && (!(parent is Band)))
                parent = parent.Parent;

            // Header bands set only the start colour and footer bands only the end colour. Detail
            // and other bands keep their current colours.
            if ((parent is PageHeaderBand))
                ShadingStartColour = Color.FromArgb(255, 128, 224);
            else if (((parent is ReportHeaderBand)))
                ShadingStartColour = Color.FromArgb(255, 196, 224);
            else if (((parent is GroupHeaderBand)))
                ShadingStartColour = Color.FromArgb(255, 224, 224);
            else if ((parent is PageFooterBand))
                ShadingEndColour = Color.FromArgb(255, 128, 128);
            else if (((parent is ReportFooterBand)))
                ShadingEndColour = Color.FromArgb(255, 196, 128);
            else if (((parent is GroupFooterBand)))
                ShadingEndColour = Color.FromArgb(255, 224, 128);

        }

        /// <summary>
        /// Overridden only so that BackColor appears under the Shading category with the other
        /// shading settings.
        /// </summary>
        [Category("Shading")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// The picture is tiled as the background layer, drawn under the gradient.
        /// </summary>
        [Category("Shading"), Description("Image to draw on background"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Background Image")]
        public Bitmap ShadingTexture { get; set; }

        [Category("Shading"), Description("What combinations of shading to use"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Shading Type")]
        public fcShaderType ShadingType { get; set; }

        [Category("Shading"), Description("Colour of first corner"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Start Colour")]
        public System.Drawing.Color ShadingStartColour { get; set; }
        /// <summary>
        /// Passed as the alpha to Color.FromArgb, which throws for values outside 0 to 255.
        /// </summary>
        [Category("Shading"), Description("Opacity of first corner. Range 0 (transparent) to 255 (opaque)"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Start Alpha")]
        public int ShadingStartOpacity { get; set; }

        [Category("Shading"), Description("Colour of opposite corner"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "End Colour")]
        public System.Drawing.Color ShadingEndColour { get; set; }
        [Category("Shading"), Description("Opacity of opposite corner. Range 0 (transparent) to 255 (opaque)"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "End Alpha")]
        public int ShadingEndOpacity { get; set; }

        /// <summary>
        /// Any value above 0 selects the rounded drawing path in IShaded.Draw. A value of 0 or less
        /// draws square corners.
        /// </summary>
        [Category("Shading"), Description("Radius of rounded rectangles (0=sharp)"),
        DXDisplayName(typeof(fcDummyResFinder), "Resource1", "CustomControl.CustomText", "Corner Radius")]
        public float ShadingCornerRadius { get; set; }

        /// <summary>
        /// Returns null for None, which makes IShaded.Draw leave out the gradient layer.
        /// </summary>
        private Brush GetLinearBrush(RectangleF bounds)
        {
            Color c2 = Color.FromArgb(ShadingEndOpacity, ShadingEndColour);
            Color c1 = Color.FromArgb(ShadingStartOpacity, ShadingStartColour);
            switch (ShadingType)
            {
                case fcShaderType.Radial:
                    // The polygon repeats its first point to close the outline, which is why five
                    // surround colours are given below, one for each point.
                    PathGradientBrush pgbrush = new PathGradientBrush(new PointF[] { bounds.Location, 
                                                        new PointF(bounds.Right - 1, bounds.Top),
                    new PointF(bounds.Right - 1, bounds.Bottom - 1),
                    new PointF(bounds.Left, bounds.Bottom - 1), 
                                                        bounds.Location});
                    pgbrush.CenterColor = c1;
                    // The start colour sits at the centre and fades to the end colour at every
                    // edge point.
                    pgbrush.SurroundColors = new Color[] { c2, c2, c2, c2, c2 };
                    return pgbrush;
                case fcShaderType.ForwardDiagonal:
                    return new LinearGradientBrush(bounds, c1, c2, LinearGradientMode.ForwardDiagonal);
                case fcShaderType.ReverseDiagonal:
                    return new LinearGradientBrush(bounds, c1, c2, LinearGradientMode.BackwardDiagonal);
                case fcShaderType.Horizontal:
                    return new LinearGradientBrush(bounds, c1, c2, LinearGradientMode.Horizontal);
                case fcShaderType.Vertical:
                    return new LinearGradientBrush(bounds, c1, c2, LinearGradientMode.Vertical);
                case fcShaderType.None:
                default:
                    return null;
            }
        }
        private Brush GetTextureBrush(RectangleF bounds)
        {
            if (ShadingTexture == null)
                return null;

            // TileFlipXY mirrors every other tile in both directions so the edges of neighbouring
            // tiles meet. The bounds are not used.
            return new TextureBrush(ShadingTexture, System.Drawing.Drawing2D.WrapMode.TileFlipXY);

        }

        /// <summary>
        /// Layers are painted in order: solid back colour, texture, gradient, then border. Graphics
        /// types other than GdiGraphics and PdfGraphics get no background. The return value is
        /// always true.
        /// </summary>
        bool IShaded.Draw(DevExpress.XtraPrinting.VisualBrick brick, IGraphics g, RectangleF rc)
        {
            // Color.Transparent is a named colour and not Empty, so with the default settings a
            // transparent solid brush is still created and fills invisibly.
            Brush br = (BackColor.IsEmpty) ? null : new SolidBrush(BackColor);
            Brush bt = GetTextureBrush(rc);
            Brush bg = GetLinearBrush(rc);
            Pen pen = (BorderWidth > 0) ? new Pen(BorderColor, BorderWidth) : null;
            // The radius is passed to the Helpers rounded-rectangle routines, which build the
            // outline from four corner arcs.
            if (ShadingCornerRadius > 0)
            {
                if (g is GdiGraphics)
                {
                    if (br != null) Helpers.FillRoundedRectangle(g, br, rc, ShadingCornerRadius);
                    if (bt != null) Helpers.FillRoundedRectangle(g, bt, rc, ShadingCornerRadius);
                    if (bg != null) Helpers.FillRoundedRectangle(g, bg, rc, ShadingCornerRadius);
                    if (pen != null) Helpers.DrawRoundedRectangle(g, pen, rc, ShadingCornerRadius);
                }
                else
                    if (g is PdfGraphics)
                    {
                        // above draws filled rects. This is no good for printed reports
                        Rectangle rcb = new Rectangle(0, 0, (int)rc.Width, (int)rc.Height);
                        // The gradient is rebuilt for the bitmap's own coordinates, which start at
                        // 0,0. A brush made for rc would be offset by rc's page position.
                        bg = GetLinearBrush(rcb);
                        // The size is rc truncated to whole units, and the Bitmap constructor
                        // throws if either side is below 1. For example, a 120.7 by 30.2 area
                        // becomes a 120 by 30 bitmap.
                        Bitmap bm = new Bitmap(rcb.Width, rcb.Height, PixelFormat.Format32bppArgb);
                        Graphics gr = Graphics.FromImage(bm);
                        if (br != null) Helpers.FillRoundedRectangle(gr, br, rcb, ShadingCornerRadius);
                        if (bt != null) Helpers.FillRoundedRectangle(gr, bt, rcb, ShadingCornerRadius);
                        if (bg != null) Helpers.FillRoundedRectangle(gr, bg, rcb, ShadingCornerRadius);
                        if (pen != null) Helpers.DrawRoundedRectangle(gr, pen, rcb, ShadingCornerRadius);
                        gr.Dispose();
                        // The bitmap is stretched back to the full rc, which also covers the
                        // fraction lost when truncating.
                        g.DrawImage(bm, rc);
                        bm.Dispose();
                    }
            }
            else
            {
                // Square-corner branch, using the same layer order as the rounded case.
                if (g is GdiGraphics)
                {
                    if (br != null) Helpers.FillRectangle(g, br, rc);
                    if (bt != null) Helpers.FillRectangle(g, bt, rc);
                    if (bg != null) Helpers.FillRectangle(g, bg, rc);
                    // This FillRectangle overload takes a Pen and strokes the outline instead of
                    // filling it.
                    if (pen != null) Helpers.FillRectangle(g, pen, rc);
                }
                else
                    if (g is PdfGraphics)
                    {
                        // above draws filled rects. This is no good for printed reports
                        Rectangle rcb = new Rectangle(0, 0, (int)rc.Width, (int)rc.Height);
                        // Rebuilt at the origin for the same reason as in the rounded branch, so
                        // the gradient lines up with the bitmap.
                        bg = GetLinearBrush(rcb);
                        Bitmap bm = new Bitmap(rcb.Width, rcb.Height, PixelFormat.Format32bppArgb);
                        Graphics gr = Graphics.FromImage(bm);
                        if (br != null) Helpers.FillRectangle(gr, br, rcb);
                        if (bt != null) Helpers.FillRectangle(gr, bt, rcb);
                        if (bg != null) Helpers.FillRectangle(gr, bg, rcb);
                        if (pen != null) Helpers.DrawRectangle(gr, pen, rcb);
                        gr.Dispose();
                        g.DrawImage(bm, rc);
                        bm.Dispose();
                    }
            }
            // IShaded.Draw always returns true, and the brick Draw methods do not read the result.
            return true;
        }
    }
}
