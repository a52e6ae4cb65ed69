/*
 * Paints a two-column property list whose nodes draw themselves row by row and answer hit tests,
 * and edits the selected node's value with one set of editor controls made here and kept hidden.
 * Each editor's change event hands its value to the selected node through SetValue. Painting,
 * mouse hits and scrolling share content coordinates: the graphics are shifted by
 * AutoScrollPosition.Y, and mouse y is shifted back before NodeAt. Selection goes through
 * SelectedItem, which pops down the old node's editor before marking the new node selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// A property grid of fcPropertyViewNode: the names in a tree on the left, the values on the
	/// right. The selected node edits its value in one of the shared editors, which the node
	/// places over its row.
	/// </summary>
	public class fcPropertyView : UserControl
	{
		internal fcPropertyViewNodeList nodes = new fcPropertyViewNodeList();
		internal int widthLeft;
		internal int widthRight;
		/// <summary>
		/// Row height is the font height plus 6, set again whenever the font changes.
		/// </summary>
		internal int itemHeight;
		internal int itemIndent = 16;
		private fcPropertyViewNode selectedItem;

		internal Pen boxPen = new Pen(SystemColors.GrayText);
		internal Pen linePen = new Pen(SystemColors.ControlDark) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
		internal Pen gridPen = new Pen(SystemColors.ControlLight);
		internal Brush textBrush = SystemBrushes.WindowText;
		internal Brush selectedItemBrush = new SolidBrush(Color.FromArgb(196, 216, 240));
		internal ToolTip toolTip1 = new ToolTip();

		internal CheckBox checkNo = new CheckBox();
		internal CheckBox checkYes = new CheckBox();
		internal RadioButton radioNo = new RadioButton();
		internal RadioButton radioYes = new RadioButton();
		internal ComboBox comboBox = new ComboBox();
		internal DateTimePicker dateTimePicker = new DateTimePicker();
		internal NumericUpDown numericUpDown = new NumericUpDown();
		internal TextBox textBox = new TextBox();
		internal RichTextBox richTextBox1 = new RichTextBox();

		public event EventHandler ItemSelected;
		public event EventHandler ItemChanged;
		public event EventHandler ItemExpanded;
		public event EventHandler ItemCollapsed;

		public fcPropertyView()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			AutoScroll = true;
			itemHeight = Font.Height + 6;
			checkNo.Text = radioNo.Text = "No";
			checkYes.Text = radioYes.Text = "Yes";
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			textBox.BorderStyle = BorderStyle.None;
			richTextBox1.DetectUrls = true;

			// Every editor starts hidden and disabled as a child of this control.
			foreach (Control c in new Control[] { checkNo, checkYes, radioNo, radioYes, comboBox, dateTimePicker, numericUpDown, textBox, richTextBox1 })
			{
				c.Visible = false;
				c.Enabled = false;
				Controls.Add(c);
			}
			// The check boxes act as a three-state pair: checking one clears the other and stores
			// false or true, and with neither checked the value is null. Clearing checkYes from
			// here re-enters its handler, which sees checkNo checked and stores nothing more.
			checkNo.CheckedChanged += delegate { if (checkNo.Checked) { checkYes.Checked = false; SetValue(false); } else if (!checkYes.Checked) SetValue(null); };
			checkYes.CheckedChanged += delegate { if (checkYes.Checked) { checkNo.Checked = false; SetValue(true); } else if (!checkNo.Checked) SetValue(null); };
			// Only radioYes is watched: both radios share this control as parent, so checking
			// radioNo unchecks radioYes and its handler stores false.
			radioYes.CheckedChanged += delegate { SetValue(radioYes.Checked); };
			comboBox.SelectedIndexChanged += delegate
			{
				// A list item that is an fcPropertyCellOption stores its Value; any other item is
				// stored as it is.
				fcPropertyCellOption option = comboBox.SelectedItem as fcPropertyCellOption;
				SetValue(option == null ? comboBox.SelectedItem : option.Value);
			};
			// Checked is false only when the picker shows its check box cleared, which stores
			// null.
			dateTimePicker.ValueChanged += delegate { SetValue(dateTimePicker.Checked ? (object)dateTimePicker.Value : null); };
			numericUpDown.ValueChanged += delegate { SetValue(numericUpDown.Value); };
			// Text is taken when the editor is left or Enter is pressed, not on each key.
			textBox.Validated += delegate { SetValue(textBox.Text); };
			// In a multiline box Enter starts a new line, and the text is stored when the box is
			// validated.
			textBox.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter && !textBox.Multiline) SetValue(textBox.Text); };
			richTextBox1.Validated += delegate { SetValue(richTextBox1.Text); };
			LayoutColumns();
		}

		/// <summary>
		/// Hands an editor's value to the selected node, whose editors they are; filling an
		/// editor with the node's own value changes nothing.
		/// </summary>
		private void SetValue(object value)
		{
			// The static Equals handles null on either side and then compares by the value's own
			// Equals, so a boxed false equals a stored false.
			if (selectedItem != null && !Equals(selectedItem.Value, value))
				selectedItem.Value = value;
		}

		#region Nodes
		public fcPropertyViewNodeList Nodes
		{
			get { return nodes; }
		}

		public fcPropertyViewNode Add(fcRowGuid id, string text)
		{
			fcPropertyViewNode node = new fcPropertyViewNode(this, id, text);
			Invalidate();
			return node;
		}

		public fcPropertyViewNode Add(fcRowGuid id, string text, fcPropertyCellTypes type)
		{
			fcPropertyViewNode node = Add(id, text);
			// Type is set after construction, through the node's own setter.
			node.Type = type;
			return node;
		}

		public fcPropertyViewNode SelectedItem
		{
			get { return selectedItem; }
			set
			{
				// Selecting the node that is already selected does nothing, so its editor stays as
				// it is.
				if (selectedItem == value)
					return;
				fcPropertyViewNode old = selectedItem;
				selectedItem = value;
				if (old != null)
				{
					old.Popdown();
					old.Selected = false;
				}
				if (value != null)
					value.Selected = true;
				Invalidate();
			}
		}

		internal void OnItemSelected(fcPropertyViewNode node)
		{
			// Handlers receive the node as sender, not this control.
			if (ItemSelected != null)
				ItemSelected(node, EventArgs.Empty);
		}

		internal void OnItemChanged(fcPropertyViewNode node)
		{
			if (ItemChanged != null)
				ItemChanged(node, EventArgs.Empty);
		}

		internal void OnItemExpanded(fcPropertyViewNode node)
		{
			Invalidate();
			if (ItemExpanded != null)
				ItemExpanded(node, EventArgs.Empty);
		}

		internal void OnItemCollapsed(fcPropertyViewNode node)
		{
			// Editors of rows that fold away are hidden with them.
			if (selectedItem != null)
				selectedItem.Popdown();
			Invalidate();
			if (ItemCollapsed != null)
				ItemCollapsed(node, EventArgs.Empty);
		}
		#endregion

		#region Layout and painting
		internal int ClientWidth
		{
			get { return ClientSize.Width; }
		}

		private void LayoutColumns()
		{
			// The left column takes half the width rounded down and the right the rest; a client
			// width of 301 gives 150 and 151.
			widthLeft = ClientWidth / 2;
			widthRight = ClientWidth - widthLeft;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutColumns();
			// The selected node places its editor again once the columns or the scroll offset
			// change.
			if (selectedItem != null)
				selectedItem.ComputeLayout();
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			if (selectedItem != null)
				selectedItem.ComputeLayout();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Set before the base call, so FontChanged handlers already see the new row height.
			itemHeight = Font.Height + 6;
			base.OnFontChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			// AutoScrollPosition.Y is zero or negative, so rows drawn at content y move up as the
			// view scrolls down.
			g.TranslateTransform(0, AutoScrollPosition.Y);
			int y = 0;
			foreach (fcPropertyViewNode node in nodes)
				node.Paint(g, 0, ref y);
			// The column divider runs from the top to the last painted row.
			g.DrawLine(gridPen, widthLeft, 0, widthLeft, y);
			// The scroll range follows the painted height and is set only when it differs.
			if (AutoScrollMinSize.Height != y)
				AutoScrollMinSize = new Size(0, y);
			base.OnPaint(e);
		}
		#endregion

		#region Mouse
		private fcPropertyViewNode NodeAt(int x, int y)
		{
			foreach (fcPropertyViewNode node in nodes)
			{
				// The first top-level node whose ItemAt finds a row at the point wins.
				fcPropertyViewNode found = node.ItemAt(x, y);
				if (found != null)
					return found;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			// Subtracting the negative scroll offset turns a window y into a content y: scrolled
			// 40 down, a click at 10 hits content y 50.
			int y = e.Y - AutoScrollPosition.Y;
			fcPropertyViewNode node = NodeAt(e.X, y);
			if (node != null)
				node.MouseDown(e.X, y, e.Button);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int y = e.Y - AutoScrollPosition.Y;
			fcPropertyViewNode node = NodeAt(e.X, y);
			if (node != null)
				node.MouseMove(e.X, y, e.Button);
		}
		#endregion
	}
}
