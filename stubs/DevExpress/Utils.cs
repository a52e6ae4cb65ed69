// Stand-in for DevExpress (DevExpress.Utils, DevExpress.LookAndFeel, DevExpress.Data), which can't be
// had here: own code written from this project's callers, on WinForms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum ToolTipLocation { Default, TopCenter, TopLeft, TopRight, BottomCenter, BottomLeft, BottomRight, LeftCenter, RightCenter }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseImage { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }

        /// <summary>
        /// The alignment as WinForms writes it.
        /// </summary>
        public ContentAlignment ContentAlignment
        {
            get
            {
                int column = HAlignment == HorzAlignment.Center ? 1 : HAlignment == HorzAlignment.Far ? 2 : 0;
                int row = VAlignment == VertAlignment.Top ? 0 : VAlignment == VertAlignment.Bottom ? 2 : 1;
                return (ContentAlignment)(1 << (row * 4 + column));
            }
        }
    }

    /// <summary>
    /// Colours, font and text alignment of a part of a control; Changed tells the owner to apply
    /// them.
    /// </summary>
    public class AppearanceObject
    {
        private Color backColor, foreColor, borderColor;
        private Font font;
        public event EventHandler Changed;

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = true; OnChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = true; OnChanged(); } }
        public Color BorderColor { get { return borderColor; } set { borderColor = value; Options.UseBorderColor = true; OnChanged(); } }
        public Font Font { get { return font; } set { font = value; Options.UseFont = value != null; OnChanged(); } }
        /// <summary>
        /// With BackColor, the two ends of a gradient background in GradientMode's direction.
        /// </summary>
        public Color BackColor2 { get; set; }
        public System.Drawing.Drawing2D.LinearGradientMode GradientMode { get; set; }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the colours and font that were set on a control.
        /// </summary>
        public void ApplyTo(Control control)
        {
            // A see-through colour is kept off controls that cannot paint one; they keep their own.
            if (Options.UseBackColor && !backColor.IsEmpty)
            {
                try { control.BackColor = backColor; }
                catch (ArgumentException) { }
            }
            if (Options.UseForeColor && !foreColor.IsEmpty) control.ForeColor = foreColor;
            if (Options.UseFont && font != null) control.Font = font;
        }
    }

    /// <summary>
    /// How a value is shown: a .NET format string for numbers and dates.
    /// </summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        public void Assign(FormatInfo other)
        {
            FormatType = other.FormatType;
            FormatString = other.FormatString;
        }

        public string GetDisplayText(object value)
        {
            if (value == null || value is DBNull)
                return "";
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && value is IFormattable)
                return ((IFormattable)value).ToString(FormatString, null);
            return value.ToString();
        }
    }

    public class ToolTipItem
    {
        public string Text { get; set; }
        public int LeftIndent { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem
    {
    }

    public class ToolTipItemCollection : System.Collections.ObjectModel.Collection<ToolTipItem>
    {
    }

    /// <summary>
    /// A tip of several lines: its items' text, one under another.
    /// </summary>
    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();

        public override string ToString()
        {
            var lines = new System.Collections.Generic.List<string>();
            foreach (ToolTipItem item in Items)
                lines.Add(new string(' ', item.LeftIndent / 3) + item.Text);
            return string.Join(Environment.NewLine, lines.ToArray());
        }
    }

    /// <summary>
    /// Shows hints over controls, on a WinForms ToolTip.
    /// </summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip tip = new ToolTip();

        public ToolTipController() { }
        public ToolTipController(IContainer container) { if (container != null) container.Add(this); }

        public bool Rounded { get; set; }

        public void ShowHint(string text)
        {
            Form form = Form.ActiveForm;
            if (form != null)
                ShowHint(text, form, ToolTipLocation.Default);
        }

        public void ShowHint(string text, Control control, ToolTipLocation location)
        {
            if (control == null || !control.IsHandleCreated)
                return;
            int y = location == ToolTipLocation.TopCenter || location == ToolTipLocation.TopLeft || location == ToolTipLocation.TopRight
                ? -control.Font.Height * 2 - 4 : control.Height;
            tip.Show(text, control, 0, y, 5000);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                tip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The images of an ImageCollection as a resource: one bitmap with the images side by side.
    /// </summary>
    public class ImageCollectionStreamer
    {
        public Bitmap Strip { get; private set; }

        public ImageCollectionStreamer(Stream stream)
        {
            Strip = new Bitmap(stream);
        }
    }

    public class Images : System.Collections.ObjectModel.Collection<Image>
    {
        private readonly System.Collections.Generic.Dictionary<int, string> keys = new System.Collections.Generic.Dictionary<int, string>();

        public void SetKeyName(int index, string name)
        {
            keys[index] = name;
        }

        public Image this[string key]
        {
            get
            {
                foreach (var pair in keys)
                    if (pair.Value == key && pair.Key < Count)
                        return this[pair.Key];
                return null;
            }
        }
    }

    /// <summary>
    /// A list of images of one size, filled from a resource strip or one by one.
    /// </summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        public ImageCollection() { }
        public ImageCollection(IContainer container) { if (container != null) container.Add(this); }

        public Images Images { get; } = new Images();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public Color TransparentColor { get; set; }

        public ImageCollectionStreamer ImageStream
        {
            set
            {
                Images.Clear();
                if (value == null)
                    return;
                Bitmap strip = value.Strip;
                int size = strip.Height;
                ImageSize = new Size(size, size);
                for (int x = 0; x + size <= strip.Width; x += size)
                    Images.Add(strip.Clone(new Rectangle(x, 0, size, size), strip.PixelFormat));
            }
        }

        public void Add(Image image)
        {
            Images.Add(image);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public LookAndFeelStyle Style { get; set; }
        public string SkinName { get; set; }
    }

    /// <summary>
    /// The look of the program's controls: WinForms draws them in its own style here.
    /// </summary>
    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(IContainer container) { if (container != null) container.Add(this); }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Data.Browsing
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.Data.Filtering
{
    internal static class NamespaceMarker { }
}
