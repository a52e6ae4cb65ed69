using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraPrinting;

namespace SelveVik {
    public static class Helpers
    {
        #region Drawing helpers

        /// <summary>
        /// returns a RoundedRect graphics path
        /// </summary>
        /// <param name="radius">corner radius in pixels</param>
        public static GraphicsPath RoundedRectangle(RectangleF rectangle, float radius)
        {
            float diameter = radius * 2;
            GraphicsPath path = new GraphicsPath();
            // A radius of 0 gives sharp corners; GDI+ takes no arc of zero size.
            if (diameter <= 0)
            {
                path.AddRectangle(rectangle);
                return path;
            }

            // top-left
            path.AddArc(rectangle.X, rectangle.Y, diameter, diameter, 180, 90);
            // top-right
            path.AddArc(rectangle.X + (rectangle.Width - diameter), rectangle.Y, diameter, diameter, 270, 90);
            // bottom-right
            path.AddArc(rectangle.X + (rectangle.Width - diameter), rectangle.Y + (rectangle.Height - diameter), diameter, diameter, 0, 90);
            // bottom-left
            path.AddArc(rectangle.X, rectangle.Y + (rectangle.Height - diameter), diameter, diameter, 90, 90);
            //close off the path
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// fills a rounded rect to a standard GDI graphics
        /// </summary>
        /// <param name="cornerRadius">in pixels</param>
        public static void FillRoundedRectangle(Graphics gr, Brush fill, RectangleF rectangle, float cornerRadius)
        {
            // Filled via a Region built from the path rather than by filling the path directly.
            GraphicsPath path = RoundedRectangle(rectangle, cornerRadius);
            Region region = new Region(path);
            gr.FillRegion(fill, region);
        }
        /// <summary>
        /// fills a rounded rect to a devex graphics object
        /// </summary>
        /// <param name="cornerRadius">cornerR in pixels</param>
        public static void FillRoundedRectangle(IGraphics gr, Brush fill, RectangleF rectangle, float cornerRadius)
        {
            GraphicsPath path = RoundedRectangle(rectangle, cornerRadius);
            gr.FillPath(fill, path);
        }

        /// <summary>
        /// draws a rounded rect to a standard GDI graphics
        /// </summary>
        /// <param name="cornerRadius">cornerR in pixels</param>
        public static void DrawRoundedRectangle(Graphics gr, Pen stroke, RectangleF rectangle, float cornerRadius)
        {
            GraphicsPath path = RoundedRectangle(rectangle, cornerRadius);
            gr.DrawPath(stroke, path);
        }
        /// <summary>
        /// draws a rounded rect to a devex graphics object
        /// </summary>
        /// <param name="cornerRadius">cornerR in pixels</param>
        public static void DrawRoundedRectangle(IGraphics gr, Pen stroke, RectangleF rectangle, float cornerRadius)
        {
            GraphicsPath path = RoundedRectangle(rectangle, cornerRadius);
            gr.DrawPath(stroke, path);
        }

        /// <summary>
        /// returns a Rectangle graphics path
        /// </summary>
        public static GraphicsPath Rectangle(RectangleF rectangle)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(rectangle);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// fills a rect to a standard GDI graphics
        /// </summary>
        public static void FillRectangle(Graphics gr, Brush fill, RectangleF rectangle)
        {
            GraphicsPath path = Rectangle(rectangle);
            gr.FillPath(fill, path);
        }
        /// <summary>
        /// fills a rect to a devex graphics object
        /// </summary>
        public static void FillRectangle(IGraphics gr, Brush fill, RectangleF rectangle)
        {
            GraphicsPath path = Rectangle(rectangle);
            gr.FillPath(fill, path);
        }

        /// <summary>
        /// draws a rect to a standard GDI graphics
        /// </summary>
        public static void DrawRectangle(Graphics gr, Pen stroke, RectangleF rectangle)
        {
            GraphicsPath path = Rectangle(rectangle);
            gr.DrawPath(stroke, path);
        }
        /// <summary>
        /// draws a rect to a devex graphics object
        /// </summary>
        public static void FillRectangle(IGraphics gr, Pen stroke, RectangleF rectangle)
        {
            GraphicsPath path = Rectangle(rectangle);
            gr.DrawPath(stroke, path);
        }
        #endregion

    }
}
