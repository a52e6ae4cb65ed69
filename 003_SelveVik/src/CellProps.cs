/*
 * Holds the size, border, colour, font, alignment and format settings of a table cell, so the
 * report tables can copy a designed cell's look onto the cells they create later.
 */
using DevExpress.XtraPrinting;
using System.Drawing;

namespace SelveVik
{
    public class CellProps
    {
        /// <summary>
        /// Chains to the parameterless constructor so FormatString still defaults to "{0}"; Font
        /// and the text alignment stay unset.
        /// </summary>
        public CellProps(int width, int height, Color borderColor, int borderWidth, DevExpress.XtraPrinting.BorderSide borders, Color backColor)
            : this()
        {
            Width = width;
            Height = height;
            BorderColor = borderColor;
            BorderWidth = borderWidth;
            Borders = borders;
            BackColor = backColor;
        }

        public CellProps()
        {
            Width = 100;
            Height = 50;
            FormatString = "{0}";
        }

        #region Properties

        public Font Font
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public Color BorderColor
        {
            get;
            set;
        }

        public int BorderWidth
        {
            get;
            set;
        }

        public BorderSide Borders
        {
            get;
            set;
        }

        public Color BackColor
        {
            get;
            set;
        }

        public TextAlignment TextAligment
        {
            get;
            set;
        }

        /// <summary>
        /// Composite format applied to a cell's value, with the value at {0}; the tables fall back
        /// to "{0}" when it is empty.
        /// </summary>
        public string FormatString
        {
            get;
            set;
        }
        #endregion
    }
}
