/*
 * Declares IShaded, whose Draw receives a visual brick, graphics and a rectangle, and
 * fcShaderType, numbered None = 0 through Radial = 5.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;

namespace SelveVik
{
    public interface IShaded
    {
        bool Draw(VisualBrick brick, IGraphics g, RectangleF rc);
    }

    public enum fcShaderType
    {
        None = 0,
        Horizontal = 1,
        Vertical,
        ForwardDiagonal,
        ReverseDiagonal,
        Radial
    }
}
