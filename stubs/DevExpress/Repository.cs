// Stand-in for DevExpress XtraEditors repository items, which can't be had here: own code written
// from this project's callers. A repository item holds an editor's settings and makes the WinForms
// control that edits a grid or tree cell.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class MaskProperties
    {
        public string EditMask { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }

    public class RepositoryItem : Component, ISupportInitialize
    {
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;
        public event MouseEventHandler MouseWheel;
        public event CancelEventHandler Validating;
        public event ConvertEditValueEventHandler FormatEditValue;
        public event ConvertEditValueEventHandler ParseEditValue;
        internal event EventHandler Changed;

        private BorderStyles borderStyle;
        private bool readOnly;

        public RepositoryItem()
        {
            Appearance.Changed += delegate { OnChanged(); };
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public bool AutoHeight { get; set; } = true;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public MaskProperties Mask { get; } = new MaskProperties();
        public string NullText { get; set; }
        public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; OnChanged(); } }
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnChanged(); } }

        private int updateLock;

        public void BeginInit() { }
        public void EndInit() { OnChanged(); }

        /// <summary>
        /// Changes between BeginUpdate and EndUpdate reach the editors once, at EndUpdate.
        /// </summary>
        public void BeginUpdate() { updateLock++; }
        public void EndUpdate() { if (--updateLock == 0) OnChanged(); }

        /// <summary>
        /// The editor last made from these properties.
        /// </summary>
        public Control OwnerEdit { get; internal set; }

        internal void OnChanged()
        {
            if (updateLock == 0 && Changed != null) Changed(this, EventArgs.Empty);
        }

        internal void RaiseEditValueChanging(object sender, ChangingEventArgs e)
        {
            if (EditValueChanging != null) EditValueChanging(sender, e);
        }

        internal void RaiseEditValueChanged(object sender, EventArgs e)
        {
            if (EditValueChanged != null) EditValueChanged(sender, e);
        }

        internal void RaiseMouseWheel(object sender, MouseEventArgs e)
        {
            if (MouseWheel != null) MouseWheel(sender, e);
        }

        internal void RaiseValidating(object sender, CancelEventArgs e)
        {
            if (Validating != null) Validating(sender, e);
        }

        internal void RaiseParseEditValue(object sender, ConvertEditValueEventArgs e)
        {
            if (ParseEditValue != null) ParseEditValue(sender, e);
        }

        /// <summary>
        /// The text a cell shows for the value: FormatEditValue's, else the display format's.
        /// </summary>
        public virtual string GetDisplayText(object value)
        {
            ConvertEditValueEventArgs e = new ConvertEditValueEventArgs(value);
            if (FormatEditValue != null) FormatEditValue(this, e);
            if (e.Handled) return e.Value == null ? "" : e.Value.ToString();
            return DisplayFormat.GetDisplayText(value);
        }

        /// <summary>
        /// Makes the control that edits a cell: a text box unless the kind of item says otherwise.
        /// </summary>
        public virtual Control CreateEditor()
        {
            // Real repository items make DevExpress editors derived from BaseEdit, but this stub
            // and the overrides below make plain WinForms controls: a border-less TextBox here,
            // and a ComboBox, CheckBox, NumericUpDown or DateTimePicker in the subclasses.
            return new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.None };
        }

        /// <summary>
        /// The value an editor made by CreateEditor holds.
        /// </summary>
        public virtual object GetEditorValue(Control editor)
        {
            return editor.Text;
        }

        public virtual void SetEditorValue(Control editor, object value)
        {
            editor.Text = value == null || value is DBNull ? "" : value.ToString();
        }

        /// <summary>
        /// Wires the editor so that a change of its value is reported as an edit.
        /// </summary>
        public virtual void OnEditorChanged(Control editor, EventHandler changed)
        {
            editor.TextChanged += changed;
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private char passwordChar;
        public char PasswordChar { get { return passwordChar; } set { passwordChar = value; OnChanged(); } }
        public int MaxLength { get; set; }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles textEditStyle;
        public event ButtonPressedEventHandler ButtonPressed;
        public event ButtonPressedEventHandler ButtonClick;

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get { return textEditStyle; } set { textEditStyle = value; OnChanged(); } }

        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (ButtonPressed != null) ButtonPressed(sender, e);
            if (ButtonClick != null) ButtonClick(sender, e);
        }

        public override Control CreateEditor()
        {
            ButtonEdit edit = new ButtonEdit { BorderStyle = System.Windows.Forms.BorderStyle.None };
            edit.Properties.TextEditStyle = TextEditStyle;
            edit.Properties.Buttons.AddRange(new System.Collections.Generic.List<EditorButton>(Buttons).ToArray());
            edit.ButtonClick += delegate(object sender, ButtonPressedEventArgs e) { RaiseButtonClick(sender, e); };
            return edit;
        }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public bool PopupSizeable { get; set; }
        public int DropDownRows { get; set; } = 7;

        /// <summary>
        /// DropDownRows and PopupSizeable are never passed to the ComboBox, so they have no effect
        /// in this stub, whereas DevExpress uses them to set the height and sizing of the drop-down
        /// list.
        /// </summary>
        public override Control CreateEditor()
        {
            ComboBox box = new ComboBox { DropDownStyle = TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList };
            foreach (object item in Items) box.Items.Add(item);
            return box;
        }

        public override void SetEditorValue(Control editor, object value)
        {
            ComboBox box = (ComboBox)editor;
            int index = value == null ? -1 : box.Items.IndexOf(value);
            if (index < 0 && value != null)
                for (int i = 0; i < box.Items.Count; i++)
                    if (box.Items[i].ToString() == value.ToString()) index = i;
            if (index >= 0) box.SelectedIndex = index;
            else if (box.DropDownStyle == ComboBoxStyle.DropDown) box.Text = value == null ? "" : value.ToString();
        }

        public override object GetEditorValue(Control editor)
        {
            ComboBox box = (ComboBox)editor;
            return box.SelectedIndex >= 0 ? box.SelectedItem : box.Text;
        }

        public override void OnEditorChanged(Control editor, EventHandler changed)
        {
            ComboBox box = (ComboBox)editor;
            box.SelectedIndexChanged += changed;
            box.TextChanged += changed;
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public override Control CreateEditor()
        {
            return new CheckBox { CheckAlign = ContentAlignment.MiddleCenter };
        }

        public override object GetEditorValue(Control editor) { return ((CheckBox)editor).Checked; }

        public override void SetEditorValue(Control editor, object value)
        {
            ((CheckBox)editor).Checked = value is bool && (bool)value;
        }

        public override void OnEditorChanged(Control editor, EventHandler changed)
        {
            ((CheckBox)editor).CheckedChanged += changed;
        }

        public override string GetDisplayText(object value)
        {
            return value is bool ? ((bool)value ? "\u2611" : "\u2610") : base.GetDisplayText(value);
        }
    }

    /// <summary>
    /// A number editor: a NumericUpDown between MinValue and MaxValue.
    /// </summary>
    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        /// <summary>
        /// In DevExpress both limits default to 0, and 0 and 0 together mean no limit. In this
        /// stub, setting both to 0 fixes the range at 0 to 0, and the unset defaults become ±1e12
        /// in CreateEditor.
        /// </summary>
        public decimal MinValue { get; set; } = decimal.MinValue;
        public decimal MaxValue { get; set; } = decimal.MaxValue;
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;

        public override Control CreateEditor()
        {
            return new NumericUpDown
            {
                Minimum = MinValue == decimal.MinValue ? -1e12m : MinValue,
                Maximum = MaxValue == decimal.MaxValue ? 1e12m : MaxValue,
                Increment = Increment,
                DecimalPlaces = IsFloatValue ? 4 : 0
            };
        }

        public override object GetEditorValue(Control editor) { return ((NumericUpDown)editor).Value; }

        public override void SetEditorValue(Control editor, object value)
        {
            NumericUpDown number = (NumericUpDown)editor;
            decimal d;
            if (value != null && !(value is DBNull) && decimal.TryParse(value.ToString(), out d))
                number.Value = Math.Max(number.Minimum, Math.Min(number.Maximum, d));
        }

        public override void OnEditorChanged(Control editor, EventHandler changed)
        {
            ((NumericUpDown)editor).ValueChanged += changed;
        }
    }

    /// <summary>
    /// DevExpress's calc edit drops down a calculator, but this stub adds nothing to the spin item,
    /// so it edits with the same NumericUpDown.
    /// </summary>
    public class RepositoryItemCalcEdit : RepositoryItemSpinEdit
    {
    }

    /// <summary>
    /// A date editor: a DateTimePicker between MinValue and MaxValue.
    /// </summary>
    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public DateTime MinValue { get; set; } = DateTimePicker.MinimumDateTime;
        public DateTime MaxValue { get; set; } = DateTimePicker.MaximumDateTime;
        private RepositoryItemTimeEdit vistaTimeProperties;
        public RepositoryItemTimeEdit VistaTimeProperties { get { return vistaTimeProperties ?? (vistaTimeProperties = new RepositoryItemTimeEdit()); } }

        protected virtual string PickerFormat
        {
            get { return string.IsNullOrEmpty(Mask.EditMask) ? DisplayFormat.FormatString : Mask.EditMask; }
        }

        public override Control CreateEditor()
        {
            DateTimePicker picker = new DateTimePicker { MinDate = MinValue, MaxDate = MaxValue, ShowCheckBox = true };
            if (!string.IsNullOrEmpty(PickerFormat))
            {
                picker.Format = DateTimePickerFormat.Custom;
                picker.CustomFormat = PickerFormat;
            }
            return picker;
        }

        public override object GetEditorValue(Control editor)
        {
            DateTimePicker picker = (DateTimePicker)editor;
            return picker.Checked ? (object)picker.Value : null;
        }

        public override void SetEditorValue(Control editor, object value)
        {
            DateTimePicker picker = (DateTimePicker)editor;
            DateTime d;
            if (value is DateTime || (value != null && DateTime.TryParse(value.ToString(), out d)))
            {
                picker.Value = Convert.ToDateTime(value);
                picker.Checked = true;
            }
            else
                picker.Checked = false;
        }

        public override void OnEditorChanged(Control editor, EventHandler changed)
        {
            ((DateTimePicker)editor).ValueChanged += changed;
        }
    }

    public class RepositoryItemTimeEdit : RepositoryItemDateEdit
    {
        protected override string PickerFormat
        {
            get { string f = base.PickerFormat; return string.IsNullOrEmpty(f) ? "HH:mm:ss" : f; }
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public bool WordWrap { get; set; } = true;
        public bool AcceptsTab { get; set; }

        public override Control CreateEditor()
        {
            return new TextBox { Multiline = true, WordWrap = WordWrap, AcceptsTab = AcceptsTab, ScrollBars = ScrollBars.Vertical };
        }
    }

    /// <summary>
    /// A memo that drops down: here a multi-line text box over the cell.
    /// </summary>
    public class RepositoryItemMemoExEdit : RepositoryItemButtonEdit
    {
        public bool WordWrap { get; set; } = true;
        public bool AcceptsTab { get; set; }
        public bool ValidateOnEnterKey { get; set; }
        public bool ShowIcon { get; set; } = true;

        public override Control CreateEditor()
        {
            return new TextBox { Multiline = true, WordWrap = WordWrap, AcceptsTab = AcceptsTab, ScrollBars = ScrollBars.Vertical, AcceptsReturn = !ValidateOnEnterKey };
        }
    }

    public class RepositoryItemCollection : System.Collections.ObjectModel.Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (RepositoryItem item in items) Add(item);
        }
    }
}
