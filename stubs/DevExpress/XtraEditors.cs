// Stand-in for DevExpress XtraEditors, which can't be had here: own code written from this
// project's callers. Each editor is the nearest WinForms control, so it shows and takes input.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Redo, Undo, Delete, Search, Clear, Ellipsis, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, DropDown }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum ExceptionMode { DisplayError, ThrowException, NoAction, Ignore }

    /// <summary>
    /// A button of a ButtonEdit: shown on the right of its text box.
    /// </summary>
    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) : this(kind, "") { }
        public EditorButton(ButtonPredefines kind, string caption) { Kind = kind; Caption = caption; }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public Image Image { get; set; }

        internal string Face
        {
            get
            {
                if (!string.IsNullOrEmpty(Caption)) return Caption;
                switch (Kind)
                {
                    case ButtonPredefines.Combo: case ButtonPredefines.DropDown: case ButtonPredefines.Down: return "\u25bc";
                    case ButtonPredefines.Up: return "\u25b2";
                    case ButtonPredefines.Right: return "\u25b6";
                    case ButtonPredefines.Left: return "\u25c0";
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "-";
                    case ButtonPredefines.Delete: case ButtonPredefines.Close: case ButtonPredefines.Clear: return "x";
                    case ButtonPredefines.OK: return "OK";
                    default: return "...";
                }
            }
        }
    }

    public class EditorButtonCollection : System.Collections.ObjectModel.Collection<EditorButton>
    {
        public event EventHandler Changed;

        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton b in buttons) Add(b);
        }

        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The items of a combo box editor.
    /// </summary>
    public class ComboBoxItemCollection : CollectionBase
    {
        public event EventHandler Changed;

        public int Add(object item) { return List.Add(item); }
        public void AddRange(ICollection items) { foreach (object item in items) List.Add(item); }
        public void Remove(object item) { List.Remove(item); }
        public bool Contains(object item) { return List.Contains(item); }
        public int IndexOf(object item) { return List.IndexOf(item); }
        public void Insert(int index, object item) { List.Insert(index, item); }
        public object this[int index] { get { return List[index]; } set { List[index] = value; } }
        /// <summary>
        /// BeginUpdate and EndUpdate do nothing in this stub, so each change made between them
        /// raises Changed at once and a ComboBoxEdit rebuilds its list every time. In DevExpress
        /// these calls hold back updates until EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }

        protected override void OnClearComplete() { OnChanged(); }
        protected override void OnInsertComplete(int index, object value) { OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { OnChanged(); }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; private set; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; private set; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

    public class InvalidValueExceptionEventArgs : EventArgs
    {
        public InvalidValueExceptionEventArgs(Exception exception, string errorText, object value)
        {
            Exception = exception; ErrorText = errorText; Value = value;
        }
        public Exception Exception { get; private set; }
        public string ErrorText { get; set; }
        public object Value { get; private set; }
        public ExceptionMode ExceptionMode { get; set; }
        public string WindowCaption { get; set; }
        public string WindowText { get; set; }
    }
    public delegate void InvalidValueExceptionEventHandler(object sender, InvalidValueExceptionEventArgs e);
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>
    /// A panel whose border is given in DevExpress' terms.
    /// </summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        private BorderStyles borderStyle;

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();

        public PanelControl()
        {
            BorderStyle = BorderStyles.Default;
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }
    }

    /// <summary>
    /// A panel with its caption in a bar along the top.
    /// </summary>
    public class GroupControl : PanelControl
    {

        private bool showCaption = true;

        public GroupControl()
        {
            Padding = new Padding(2, CaptionHeight, 2, 2);
        }

        private int CaptionHeight { get { return showCaption ? Font.Height + 6 : 2; } }

        public bool ShowCaption
        {
            get { return showCaption; }
            set { showCaption = value; Padding = new Padding(2, CaptionHeight, 2, 2); Invalidate(); }
        }

        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showCaption)
                return;
            Rectangle bar = new Rectangle(0, 0, Width, CaptionHeight - 2);
            e.Graphics.FillRectangle(SystemBrushes.ControlLight, bar);
            TextRenderer.DrawText(e.Graphics, Text, Font, Rectangle.Inflate(bar, -4, 0), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;

        public LabelControl()
        {
            AutoSize = true;
            Appearance.Changed += delegate
            {
                Appearance.ApplyTo(this);
                if (Appearance.Options.UseTextOptions)
                    TextAlign = Appearance.TextOptions.ContentAlignment;
            };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public new BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Simple; }
            set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public new LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set { autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None; }
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }

        public new AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public ToolTipController ToolTipController { get; set; }
        public bool AllowFocus { get { return GetStyle(ControlStyles.Selectable); } set { SetStyle(ControlStyles.Selectable, value); } }
        public ImageLocation ImageLocation { get { return ImageAlign == ContentAlignment.MiddleCenter ? ImageLocation.MiddleCenter : ImageLocation.Default; } set { ImageAlign = value == ImageLocation.MiddleCenter ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft; } }
    }

    public enum ImageLocation { Default, MiddleCenter }

    public class SplitterControl : Splitter
    {
        public SplitterControl()
        {
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>
    /// A text box whose value is EditValue; Text and EditValue stay in step.
    /// </summary>
    public class TextEdit : TextBox
    {
        private RepositoryItemTextEdit properties;
        private object editValue;
        private bool settingText;

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        public TextEdit()
        {
            properties = CreateProperties();
            properties.Changed += delegate { ApplyProperties(); };
        }

        protected virtual RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemTextEdit();
        }

        public RepositoryItemTextEdit Properties { get { return properties; } }

        /// <summary>
        /// SuperTip is only stored in this stub and never shown, unlike DevExpress, which shows it
        /// as a tooltip when the pointer rests on the editor.
        /// </summary>
        public SuperToolTip SuperTip { get; set; }

        private System.Windows.Forms.ToolTip toolTip;
        public string ToolTip
        {
            get { return toolTip == null ? "" : toolTip.GetToolTip(this); }
            set { if (toolTip == null) toolTip = new System.Windows.Forms.ToolTip(); toolTip.SetToolTip(this, value); }
        }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        /// <summary>
        /// ErrorText is only stored in this stub and nothing is drawn. In DevExpress, setting it
        /// shows an error icon in the editor with this text as its hint.
        /// </summary>
        public string ErrorText { get; set; }

        protected virtual void ApplyProperties()
        {
            properties.Appearance.ApplyTo(this);
            if (properties.PasswordChar != '\0')
                PasswordChar = properties.PasswordChar;
            ReadOnly = properties.ReadOnly;
            BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
        }

        [Bindable(true)]
        public virtual object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value))
                    return;
                ChangingEventArgs e = new ChangingEventArgs(editValue, value);
                OnEditValueChanging(e);
                if (e.Cancel)
                    return;
                editValue = e.NewValue;
                settingText = true;
                try { base.Text = properties.DisplayFormat.GetDisplayText(editValue); }
                finally { settingText = false; }
                OnEditValueChanged(EventArgs.Empty);
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set { EditValue = value; base.Text = value; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!settingText)
                EditValue = base.Text;
        }

        protected virtual void OnEditValueChanging(ChangingEventArgs e)
        {
            if (EditValueChanging != null) EditValueChanging(this, e);
            properties.RaiseEditValueChanging(this, e);
        }

        protected virtual void OnEditValueChanged(EventArgs e)
        {
            if (EditValueChanged != null) EditValueChanged(this, e);
            properties.RaiseEditValueChanged(this, e);
        }
    }

    public class MemoEdit : TextEdit
    {
        /// <summary>
        /// The bar manager or ribbon whose look the editor's menus take; kept, not used here.
        /// </summary>
        public object MenuManager { get; set; }

        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = System.Windows.Forms.ScrollBars.Both;
            // Lines never wrap in this stub, unlike DevExpress, whose memo editor wraps words by
            // default.
            WordWrap = false;
        }
    }

    /// <summary>
    /// A text box with buttons on its right; a click raises ButtonClick with the button.
    /// </summary>
    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel strip = new FlowLayoutPanel();

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        public ButtonEdit()
        {
            strip.Dock = DockStyle.Right;
            strip.AutoSize = true;
            strip.WrapContents = false;
            strip.Margin = Padding.Empty;
            strip.Padding = Padding.Empty;
            Controls.Add(strip);
            Properties.Buttons.Changed += delegate { MakeButtons(); };
        }

        protected override RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemButtonEdit();
        }

        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

        private void MakeButtons()
        {
            strip.Controls.Clear();
            if (Properties.TextEditStyle == TextEditStyles.HideTextEditor)
                strip.Dock = DockStyle.Fill;
            foreach (EditorButton b in Properties.Buttons)
            {
                if (!b.Visible) continue;
                Button button = new Button { Text = b.Face, Width = 20, Height = Height, Enabled = b.Enabled, Tag = b, Margin = Padding.Empty, FlatStyle = FlatStyle.Flat };
                if (b.Image != null) { button.Image = b.Image; button.Text = ""; }
                button.Click += delegate { PerformClick(b); };
                strip.Controls.Add(button);
            }
        }

        public void PerformClick(EditorButton button)
        {
            ButtonPressedEventArgs e = new ButtonPressedEventArgs(button);
            if (ButtonPressed != null) ButtonPressed(this, e);
            if (ButtonClick != null) ButtonClick(this, e);
            Properties.RaiseButtonClick(this, e);
        }
    }

    /// <summary>
    /// A combo box whose items are Properties.Items.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        private object editValue;
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        public ComboBoxEdit()
        {
            Properties.Items.Changed += delegate
            {
                object keep = editValue;
                BeginUpdate();
                Items.Clear();
                foreach (object item in Properties.Items) Items.Add(item);
                EndUpdate();
                base.Text = keep == null ? "" : keep.ToString();
            };
            Properties.Changed += delegate
            {
                DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                Properties.Appearance.ApplyTo(this);
            };
        }

        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();
        /// <summary>
        /// As in TextEdit, SuperTip and ErrorText are only stored here, while DevExpress shows a
        /// tooltip and an error icon for them.
        /// </summary>
        public SuperToolTip SuperTip { get; set; }
        public string ErrorText { get; set; }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                ChangingEventArgs e = new ChangingEventArgs(editValue, value);
                if (EditValueChanging != null) EditValueChanging(this, e);
                if (e.Cancel) return;
                editValue = e.NewValue;
                int index = editValue == null ? -1 : Items.IndexOf(editValue);
                if (index >= 0) SelectedIndex = index;
                else base.Text = editValue == null ? "" : editValue.ToString();
                if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectedIndex >= 0) EditValue = SelectedItem;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (SelectedIndex < 0 && DropDownStyle == ComboBoxStyle.DropDown) EditValue = base.Text;
        }
    }

    /// <summary>
    /// A list box that draws the ImageList image of each item before its text.
    /// </summary>
    public class ImageListBoxControl : ListBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        public ImageListBoxControl()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = 18;
        }

        public ImageCollection ImageList { get; set; }

        public new BorderStyles BorderStyle
        {
            set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public new ImageListBoxItemCollection Items { get { return new ImageListBoxItemCollection(this); } }

        internal ObjectCollection BaseItems { get { return base.Items; } }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= base.Items.Count) return;
            ImageListBoxItem item = (ImageListBoxItem)base.Items[e.Index];
            int x = e.Bounds.Left + 2;
            if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
            {
                e.Graphics.DrawImage(ImageList.Images[item.ImageIndex], x, e.Bounds.Top + 1, 16, 16);
                x += 18;
            }
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, new Rectangle(x, e.Bounds.Top, e.Bounds.Right - x, e.Bounds.Height), e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            e.DrawFocusRectangle();
        }
    }

    public class ImageListBoxItem
    {
        public ImageListBoxItem(object value, int imageIndex) { Value = value; ImageIndex = imageIndex; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() { return Value == null ? "" : Value.ToString(); }
    }

    public class ImageListBoxItemCollection
    {
        private readonly ImageListBoxControl owner;
        internal ImageListBoxItemCollection(ImageListBoxControl owner) { this.owner = owner; }

        public int Add(object value, int imageIndex) { return owner.BaseItems.Add(new ImageListBoxItem(value, imageIndex)); }
        public void Clear() { owner.BaseItems.Clear(); }
        public int Count { get { return owner.BaseItems.Count; } }
        public ImageListBoxItem this[int index] { get { return (ImageListBoxItem)owner.BaseItems[index]; } }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }
}
