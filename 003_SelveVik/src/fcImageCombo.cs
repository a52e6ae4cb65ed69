/*
 * A user control that joins a text box, an icon, a drop-down button and a DevExpress image list
 * into a searchable combo. Options are loaded between BeginSetOptions and EndSetOptions and kept
 * sorted case-insensitively by display text, while OriginalIndex records the order of the
 * AddOption calls, which SelectedIndex uses. Typing runs through SelectedText into FindItem, a
 * binary search that sets the current value, index and icon and raises SelectedValueChanged. Popup
 * snapshots the current state, filters the list by the typed text and grows the control; Escape
 * calls Restore to return to that snapshot. BetterSort, a merge sort extension, keeps the option
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SelveVik.Net2.Properties;

namespace SelveVik
{
	[DefaultEvent("SelectedValueChangedChanged")]
	[DefaultProperty("SelectedText")]
	public class fcImageCombo : XtraUserControl
	{
		#region Private/Internal Classes

		/// <summary>
		/// One option: Display is shown in the list through ToString, ImageIndex indexes Images
		/// with -1 for no image, and OriginalIndex is the option's position in the order of the
		/// AddOption calls, which sorting does not change.
		/// </summary>
		private class Tuple
		{
			#region Public Fields

			public string Display;

			public int ImageIndex;

			public int OriginalIndex;

			public object Value;

			#endregion

			public override string ToString()
			{
				return Display;
			}
		}

		#endregion

		/// <summary>
		/// Empty index-argument array for PropertyInfo.GetValue on non-indexed properties.
		/// </summary>
		private readonly object[] _Nulls = new object[] {};
		/// <summary>
		/// OriginalIndex of the current option, or -1 when the text matches none.
		/// </summary>
		private int _curIndex;
		private object _curValue = null;
		private int _dropDownHeight = 50;
		private string _curText = string.Empty;
		private Func<object, string> _displayFormula;
		private string _displayMember;
		private PropertyInfo _displayProp;
		private Func<object, int> _imageFormula;

		/// <summary>
		/// Set while FilterPopupList rebuilds the list, so the list's own SelectedIndexChanged does
		/// not alter the selection.
		/// </summary>
		private bool _ignoreIndexChangeEvent;
		/// <summary>
		/// True only between BeginSetOptions and EndSetOptions; AddOption throws outside that
		/// window.
		/// </summary>
		private bool _inOptionsAdd;
		/// <summary>
		/// Snapshot taken by Popup and put back by Restore.
		/// </summary>
		private int _originalIndex;
		/// <summary>
		/// The designer's default icon, shown whenever the current option has no match.
		/// </summary>
		private Image _originalIcon;

		private string _originalText;
		private object _originalValue;

		private readonly List<Tuple> _options = new List<Tuple>();

		#region Designer Fields

		private IContainer components;
		private ImageCollection imageCollection;
		private GroupControl groupControl;
		private ImageListBoxControl optionsList;
		private Panel panel;
		private Panel panel1;
		private TextBox textBox;
		private PictureBox pictureBox;
		private SimpleButton dropDownButton;

		#endregion

		#region Delegates and Events

		public event EventHandler SelectedValueChanged;
		public event EventHandler DropDownStateChanged;

		#endregion

		public fcImageCombo()
		{
			InitializeComponent();

			_originalIcon = pictureBox.Image;
		}

		/// <summary>
		/// Tuple.ImageIndex and the image formula index into this collection.
		/// </summary>
		public Images Images
		{
			get
			{
				return imageCollection.Images;
			}
		}

		[DefaultValue("")]
		public string Caption
		{
			get
			{
				return groupControl.Text;
			}
			set
			{
				groupControl.Text = value;

				var flag = value == null ||
				       value.Length == 0;

				// A hidden caption also drops the base height in CalculateHeight from 42 to 24.
				groupControl.ShowCaption = !flag;

				AdjustHeight(IsDropDownListVisible);
			}
		}

		[DefaultValue(null)]
		public string DisplayMember
		{
			get
			{
				return _displayMember;
			}
			set
			{
				if (_displayMember == value)
				{
					return;
				}

				_displayMember = value;

				if (value != null)
				{
					// A non-null member clears the formula, because ToString prefers the formula
					// over the property.
					_displayFormula = null;
				}

				ReformatOptions();
			}
		}

		[DefaultValue(null)]
		public Func<object, string> DisplayFormula
		{
			get
			{
				return _displayFormula;
			}
			set
			{
				if (value == _displayFormula)
				{
					return;
				}

				_displayFormula = value;

				if (value != null)
				{
					// The formula takes precedence, so any looked-up property is dropped.
					_displayProp = null;
				}

				ReformatOptions();
			}
		}

		[DefaultValue(50)]
		public int DropDownHeight
		{
			get
			{
				return _dropDownHeight;
			}
			set
			{
				if (value == _dropDownHeight)
				{
					return;
				}

				// Clamped to at least 20: a value of 10 is stored as 20.
				if (value < 20)
				{
					value = 20;
				}

				_dropDownHeight = value;

				AdjustHeight(IsDropDownListVisible);
			}
		}

		[DefaultValue(null)]
		public Func<object, int> ImageFormula
		{
			get
			{
				return _imageFormula;
			}

			set
			{
				if (value == _imageFormula)
				{
					return;
				}

				_imageFormula = value;

				// The formula is applied to every existing option at once and to later AddOption
				// calls that pass no image index.
				ReformatOptions();
			}
		}

		[DefaultValue(false)]
		public bool IsDropDownListVisible
		{
			get
			{
				return optionsList.Visible;
			}
			set
			{
				if (value)
				{
					Popup();
				}
				else
				{
					Popdown();
				}
			}
		}

		/// <summary>
		/// The comparison is on object operands, so it is reference equality; a separately boxed
		/// value type never matches.
		/// </summary>
		[DefaultValue(null)]
		public object SelectedItem
		{
			get
			{
				return _curValue;
			}
			set
			{
				if (_curValue == value)
				{
					return;
				}

				_curValue = value;

				foreach (var item in _options)
				{
					if (item.Value == value)
					{
						_curIndex = item.OriginalIndex;
						_curText = item.Display;

						textBox.Text = _curText;

						OnSelectedValueChanged();

						return;
					}
				}

				// No option holds the value, so the selection is cleared through SelectedIndex.
				SelectedIndex = -1;
			}
		}

		[DefaultValue(-1)]
		public int SelectedIndex
		{
			get
			{
				return _curIndex;
			}
			set
			{
				// Out-of-range values, including any index when there are no options, become -1.
				if (value < 0 ||
				    value >= _options.Count)
				{
					value = -1;
				}

				if (_curIndex == value)
				{
					return;
				}

				if (value < 0)
				{
					_curIndex = -1;
					_curValue = null;
					_curText = string.Empty;

					textBox.Text = _curText;

					OnSelectedValueChanged();

					return;
				}

				// Searches by OriginalIndex because the list is sorted by display text: after
				// adding Zeta then Alpha, index 0 is Zeta even though it sorts second.
				foreach (var item in _options)
				{
					if (item.OriginalIndex == value)
					{
						_curIndex = item.OriginalIndex;
						_curValue = item.Value;
						_curText = item.Display;

						textBox.Text = _curText;

						break;
					}
				}
			}
		}

		[DefaultValue("")]
		public string SelectedText
		{
			get
			{
				return _curText;
			}
			set
			{
				// The comparison ignores case, so changing only the case of the text does nothing.
				if (string.Compare(_curText, value, true) == 0)
				{
					return;
				}

				_curText = value;

				textBox.Text = value;

				FindItem(value);
			}
		}

		public void Popup()
		{
			//
			// A Popup that opens the list starts a new life cycle: Escape
			// goes back to the state from here
			//
			if (!IsDropDownListVisible)
			{
				_originalIndex = _curIndex;
				_originalText = _curText;
				_originalValue = _curValue;
			}

			FilterPopupList();
			AdjustHeight(true);

			// Focus moves to the list so Enter, F4 and Escape reach imageListBox_KeyDown.
			optionsList.Focus();

			OnDropDownStateChanged();
		}

		public void Popdown()
		{
			textBox.Focus();
			AdjustHeight(false);

			OnDropDownStateChanged();
		}

		public void Toggle()
		{
			if (IsDropDownListVisible)
			{
				Popdown();
			}
			else
			{
				Popup();
			}
		}

		public void AddOption(object item)
		{
			// The display text comes from the formula, the display property or item.ToString(), in
			// that order; the image is -1 when there is no image formula.
			AddOption(item, ToString(item), _imageFormula == null ? -1 : _imageFormula(item));
		}

		public void AddOption(object item, int imageIndex)
		{
			AddOption(item, ToString(item), imageIndex);
		}

		public void AddOption(object item, string display)
		{
			AddOption(item, display, _imageFormula == null ? -1 : _imageFormula(item));
		}

		public void AddOption(object item, string display, int imageIndex)
		{
			if (!_inOptionsAdd)
			{
				throw new Exception("You must call BeginSetOptions before adding options");
			}

			// OriginalIndex is the count before adding, so options get 0, 1, 2 in call order;
			// sorting waits until EndSetOptions.
			_options.Add(new Tuple
				      {
					      Value = item,
					      Display = display,
					      OriginalIndex = _options.Count,
					      ImageIndex = imageIndex
				      });
		}

		public void BeginSetOptions()
		{
			// Existing options are discarded, so each Begin/End pair replaces the whole set.
			_options.Clear();
			_inOptionsAdd = true;
		}

		public void EndSetOptions()
		{
			_inOptionsAdd = false;
			// Sorting happens here, once, for the whole new set.
			ParseOptions();
		}

		private void AdjustHeight(bool dropDownVisible)
		{
			optionsList.Visible = dropDownVisible;

			// Setting Height triggers OnSizeChanged, which keeps DropDownHeight in step with it.
			Height = CalculateHeight(dropDownVisible);
		}

		/// <summary>
		/// Example: with a caption and the list open at the default 50, the height is 42 + 50 = 92;
		/// with no caption and the list closed it is 24.
		/// </summary>
		private int CalculateHeight(bool dropDownVisible)
		{
			int existingHeight = Caption == null ||
			                     Caption.Length == 0
				                     ? 24
				                     : 42;

			if (dropDownVisible)
			{
				existingHeight += DropDownHeight;
			}

			return existingHeight;
		}

		private void FilterPopupList()
		{
			_ignoreIndexChangeEvent = true;
			try
			{
				optionsList.BeginUpdate();
				optionsList.Items.Clear();

				// Position in the filtered list of the option whose text equals the whole text box
				// ignoring case; stays -1 when none does.
				int index = -1;

				string textLower = textBox.Text.ToLower();
				string screen = textLower;

				
				if (_curIndex >= 0)
				{
					//
					// If we have a _curIndex != -1, then
					// what we have in the TextBox is probably
					// just the value of that option, in which
					// case we need to show all options.
					screen = string.Empty;
				}
				else if (textBox.SelectionLength > 0)
				{
					//
					// If there is a selection in the TextBox
					// then that is the autocomplete suffix,
					// so just search for the bit up until the
					// selection
					screen = screen.Substring(0, textBox.SelectionStart);
				}

				//
				// Go through the list of options, and add them back in only if they
				// contain the text in the TextBox - but keep track of the index in
				// the condensed list of the one that matches the entire TextBox
				// exactly so that it can be the selection
				int i;
				foreach (var t in _options)
				{
					var displayText = t.Display;
					var displayLower = displayText.ToLower();
					// Example: typing "al" with no current option shows Alpha but not Zeta, and
					// selects nothing, since "alpha" differs from "al".
					if (screen.Length == 0 || displayLower.IndexOf(screen) >= 0)
					{
						i = optionsList.Items.Add(t, t.ImageIndex);

						if (displayLower == textLower)
						{
							index = i;
						}
					}
				}

				// This raises SelectedIndexChanged, which the flag above makes the handler ignore.
				optionsList.SelectedIndex = index;

				optionsList.EndUpdate();
			}
			finally
			{
				_ignoreIndexChangeEvent = false;
			}
		}

		/// <summary>
		/// Looks up a public property named by DisplayMember on the runtime type of the given item;
		/// the result is null if there is no member or no such property.
		/// </summary>
		private void FindDisplayProp(object p)
		{
			var type = p.GetType();
			_displayProp = _displayMember == null ? null : type.GetProperty(_displayMember);
		}

		private void ParseOptions()
		{
			// Must come before FindItem, whose binary search needs the sorted order.
			SortItems();

			textBox.AutoCompleteCustomSource.Clear();
			foreach (var item in _options)
			{
				textBox.AutoCompleteCustomSource.Add(item.Display);
			}

			// Closes the list through Popdown, which also raises DropDownStateChanged.
			IsDropDownListVisible = false;

			// Matches the existing text against the new options, updating index, value and icon.
			FindItem(_curText);
		}

		private void ReformatOptions()
		{
			// With no options there is nothing to rebuild.
			if (_options.Count > 0)
			{
				if (_displayFormula == null)
				{
					// The property is looked up on the first option's type and then used for every
					// option.
					FindDisplayProp(_options[0].Value);
				}

				// Each caller has just changed the member or a formula, so texts and images are
				// always rebuilt.
				foreach (var item in _options)
				{
					item.Display = ToString(item.Value);
					if (_imageFormula != null)
					{
						item.ImageIndex = _imageFormula(item.Value);
					}
				}

				// New display texts can change the order, so the options are sorted again.
				SortItems();
			}
		}

		/// <summary>
		/// Escape handler: puts back the state from the Popup that opened the list and raises
		/// SelectedValueChanged even if nothing changed.
		/// </summary>
		private void Restore()
		{
			_curIndex = _originalIndex;
			_curText = _originalText;
			_curValue = _originalValue;
			// The icon returns to the constructor's default image, which is not part of the Popup
			// snapshot.
			pictureBox.Image = _originalIcon;
			textBox.Text = _originalText;
			Popdown();
			OnSelectedValueChanged();
		}
		/// <summary>
		/// Precedence is the display formula, then the display property, then item.ToString().
		/// </summary>
		private string ToString(object item)
		{
			if (_displayFormula != null)
			{
				return _displayFormula(item);
			}

			if (_displayProp == null)
			{
				return item.ToString();
			}

			try
			{
				var value = _displayProp.GetValue(item, _Nulls);
				return value.ToString();
			}
			catch (Exception e)
			{
				// A getter that throws, or a property value that is null, makes the exception
				// message the display text.
				return e.Message;
			}
		}

		/// <summary>
		/// Every call raises SelectedValueChanged, matched or not. Example with Alpha, Beta, Gamma:
		/// "delta" probes Beta (greater, begin 2) then Gamma (less, end 2), so nothing matches.
		/// </summary>
		private void FindItem(string value)
		{
			_curText = value;

			//
			// This code assumes the options are sorted, and does a binary tree search for
			// the option that matches the TextBox
			int begin = 0;
			int end = _options.Count;
			int dif;
			int comp;

			while (end > begin)
			{
				dif = begin + end;
				dif /= 2;
				// Uses the same case-insensitive comparison as SortItems, so the search order
				// agrees with the sort order.
				comp = string.Compare(value, _options[dif].Display, true);
				if (comp == 0)
				{
					_curIndex = _options[dif].OriginalIndex;
					_curValue = _options[dif].Value;
					// An option without an image leaves the previous icon in place.
					if (_options[dif].ImageIndex >= 0)
					{
						pictureBox.Image = Images[_options[dif].ImageIndex];
					}

					OnSelectedValueChanged();
					return;
				}
				if (comp < 0)
				{
					end = dif;
				}
				else
				{
					begin = dif + 1;
					if (begin == end)
					{
						break;
					}
				}
			}

			// The typed text is kept; only the value, index and icon are cleared.
			_curValue = null;
			_curIndex = -1;
			pictureBox.Image = _originalIcon;

			OnSelectedValueChanged();
		}

		private void SortItems()
		{
			// Swapping when a's text sorts after b's, ignoring case, gives ascending order.
			_options.BetterSort((a, b) =>
			                    string.Compare(a.Display, b.Display, true) > 0);
		}

		#region Event Handlers

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// While open, resizing turns the extra height into DropDownHeight: with a caption, a
			// height of 142 gives 100. While closed, the height snaps back to the base.
			if (IsDropDownListVisible)
			{
				DropDownHeight = Height - CalculateHeight(false);
			}
			else
			{
				Height = CalculateHeight(false);
			}
		}

		private void simpleButton_Click(object sender, EventArgs e)
		{
			Toggle();
		}

		private void imageListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_ignoreIndexChangeEvent)
			{
				return;
			}

			//
			// kinda obscene, but DevExpress probably subclassed this to make it work with their data binding
			// so we have to assume that the type of the selected item isn't exactly the type in _options
			var selectedItem = optionsList.SelectedItem;

			if (selectedItem == null)
			{
				return;
			}

			var type = selectedItem.GetType();
			var valueProp = type.GetProperty("Value");
			var tuple = valueProp.GetValue(selectedItem, _Nulls) as Tuple;

			// An entry that holds no Tuple clears the selection.
			if (tuple == null)
			{
				_curIndex = -1;
				_curText = string.Empty;
				_curValue = null;
				pictureBox.Image = _originalIcon;

				OnSelectedValueChanged();

				return;
			}

			_curValue = tuple.Value;
			_curIndex = tuple.OriginalIndex;
			_curText = tuple.Display;

			textBox.Text = _curText;
			//
			// This does not keep blank images - this might be the right thing to do
			// or it might not, but the alternative would be to make the image for
			// the currently selected item stay the same once chosen, even if you changed
			// focus to somewhere else in the parent form and changed selection through
			// the dialog. If necessary, might want to keep 2 image indexes - one for the
			// selected item and one for the dropdown list...
			if (tuple.ImageIndex >= 0)
			{
				pictureBox.Image = Images[tuple.ImageIndex];
			}

			OnSelectedValueChanged();
		}

		private void imageListBox_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Escape:
					// Escape returns to the Popup snapshot; Enter and F4 close the list and keep
					// the current choice.
					Restore();
					break;

				case Keys.Enter:
				case Keys.F4:
					Popdown();
					break;
			}
		}

		private void imageListBox_Leave(object sender, EventArgs e)
		{
			Popdown();
		}

		private void imageListBox_MouseUp(object sender, MouseEventArgs e)
		{
			textBox.Focus();
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Up:
				case Keys.Down:
					Popup();
					break;

				case Keys.Escape:
					Restore();
					break;

				case Keys.F4:
					Toggle();
					break;
			}
		}

		/// <summary>
		/// Each edit is matched through SelectedText unless the text equals the control's own Text
		/// property.
		/// </summary>
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			var text = textBox.Text;

			if (text == Text)
			{
				return;
			}

			SelectedText = text;
		}
		
		protected virtual void OnSelectedValueChanged()
		{
			if (SelectedValueChanged != null)
			{
				SelectedValueChanged(this, new EventArgs());
			}
		}

		protected virtual void OnDropDownStateChanged()
		{
			if (DropDownStateChanged != null)
			{
				var eventArgs = new EventArgs();
				DropDownStateChanged(this, eventArgs);
			}
		}

		private void optionsList_Click(object sender, EventArgs e)
		{
			if (IsDropDownListVisible)
			{
				Popdown();
			}
		}
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The group control holds the list, which fills it, and a top panel with the icon on the
		/// left, the text box filling the rest and the drop-down button on the right; event
		/// handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(fcImageCombo));
			imageCollection = new ImageCollection(components);
			groupControl = new GroupControl();
			optionsList = new ImageListBoxControl();
			panel = new Panel();
			panel1 = new Panel();
			textBox = new TextBox();
			pictureBox = new PictureBox();
			dropDownButton = new SimpleButton();
			((ISupportInitialize)imageCollection).BeginInit();
			((ISupportInitialize)groupControl).BeginInit();
			groupControl.SuspendLayout();
			((ISupportInitialize)optionsList).BeginInit();
			panel.SuspendLayout();
			panel1.SuspendLayout();
			((ISupportInitialize)pictureBox).BeginInit();
			SuspendLayout();
			//
			// imageCollection
			//
			imageCollection.ImageStream = (ImageCollectionStreamer)resources.GetObject("imageCollection.ImageStream");
			imageCollection.Images.SetKeyName(0, "Text Document 16 n p.png");
			imageCollection.Images.SetKeyName(1, "Insert Table 16 n p.png");
			imageCollection.Images.SetKeyName(2, "Database Record 16 n p.png");
			//
			// groupControl
			//
			groupControl.Controls.Add(optionsList);
			groupControl.Controls.Add(panel);
			groupControl.Dock = DockStyle.Fill;
			groupControl.Location = new Point(0, 0);
			groupControl.Name = "groupControl";
			groupControl.Size = new Size(150, 262);
			groupControl.TabIndex = 0;
			groupControl.Text = "ImageCombo";
			//
			// optionsList
			//
			optionsList.BorderStyle = BorderStyles.NoBorder;
			optionsList.Dock = DockStyle.Fill;
			optionsList.ImageList = imageCollection;
			optionsList.Location = new Point(2, 40);
			optionsList.Name = "optionsList";
			optionsList.Size = new Size(146, 220);
			optionsList.TabIndex = 10;
			optionsList.Click += optionsList_Click;
			optionsList.Leave += imageListBox_Leave;
			optionsList.SelectedIndexChanged += imageListBox_SelectedIndexChanged;
			optionsList.KeyDown += imageListBox_KeyDown;
			//
			// panel
			//
			panel.BackColor = Color.White;
			panel.Controls.Add(panel1);
			panel.Controls.Add(dropDownButton);
			panel.Dock = DockStyle.Top;
			panel.Location = new Point(2, 20);
			panel.Name = "panel";
			panel.Size = new Size(146, 20);
			panel.TabIndex = 11;
			//
			// panel1
			//
			panel1.Controls.Add(textBox);
			panel1.Controls.Add(pictureBox);
			panel1.Dock = DockStyle.Fill;
			panel1.Location = new Point(0, 0);
			panel1.Name = "panel1";
			panel1.Padding = new Padding(0, 2, 0, 0);
			panel1.Size = new Size(124, 20);
			panel1.TabIndex = 11;
			//
			// textBox
			//
			textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			textBox.BorderStyle = BorderStyle.None;
			textBox.Dock = DockStyle.Fill;
			textBox.Location = new Point(18, 2);
			textBox.Margin = new Padding(0);
			textBox.Name = "textBox";
			textBox.Size = new Size(106, 14);
			textBox.TabIndex = 3;
			textBox.TextChanged += textBox_TextChanged;
			textBox.KeyDown += textBox_KeyDown;
			//
			// pictureBox
			//
			pictureBox.Dock = DockStyle.Left;
			pictureBox.Image = Resources.Database_Record_16_n_p;
			pictureBox.Location = new Point(0, 2);
			pictureBox.Name = "pictureBox";
			pictureBox.Size = new Size(18, 18);
			pictureBox.TabIndex = 11;
			pictureBox.TabStop = false;
			//
			// dropDownButton
			//
			dropDownButton.AllowFocus = false;
			dropDownButton.Dock = DockStyle.Right;
			dropDownButton.Image = Resources.Blue_Arrow_Down_16_n_p_old;
			dropDownButton.ImageLocation = ImageLocation.MiddleCenter;
			dropDownButton.Location = new Point(124, 0);
			dropDownButton.Name = "dropDownButton";
			dropDownButton.Size = new Size(22, 20);
			dropDownButton.TabIndex = 3;
			dropDownButton.Click += simpleButton_Click;
			//
			// fcImageCombo
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(groupControl);
			Name = "fcImageCombo";
			Size = new Size(150, 262);
			((ISupportInitialize)imageCollection).EndInit();
			((ISupportInitialize)groupControl).EndInit();
			groupControl.ResumeLayout(false);
			((ISupportInitialize)optionsList).EndInit();
			panel.ResumeLayout(false);
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			((ISupportInitialize)pictureBox).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}

	#region Extension Methods for doing sorts

	/// <summary>
	/// shouldSwap(x, y) returning true means x belongs after y.
	/// </summary>
	public static class ImageComboExtensions
	{
		/// <summary>
		/// Runs of length 0 to 3 are ordered directly; longer runs are split in half, each half
		/// sorted, then merged.
		/// </summary>
		private static void SortRange<T>(List<T> list, Func<T, T, bool> shouldSwap, int start, int length)
		{
			switch (length)
			{
				case 0:
				case 1:
					return;

				case 2:
					var x = list[start];
					var y = list[start + 1];
					if (shouldSwap(x, y))
					{
						T t = y;
						y = x;
						x = t;
					}
					list[start] = x;
					list[start + 1] = y;
					return;

				case 3:
					{
						T a = list[start];
						T b = list[start + 1];
						T c = list[start + 2];
						bool ab = shouldSwap(a, b);
						bool bc = shouldSwap(b, c);
						bool ac = shouldSwap(a, c);
						// Bit 1 is a>b, bit 2 b>c, bit 4 a>c; e.g. 5 means a>b and a>c are true,
						// b>c false, giving b, c, a.
						int number = (ab ? 1 : 0) + (bc ? 2 : 0) + (ac ? 4 : 0);

						switch (number)
						{
							// Combinations 3 and 4 contradict a transitive ordering (for example
							// a>b and b>c but not a>c), so the run is left unchanged.
							case 0:
							case 3:
							case 4:
								return;

							case 1:
								list[start] = b;
								list[start + 1] = a;
								return;

							case 2:
								list[start + 1] = c;
								list[start + 2] = b;
								return;

							case 5:
								list[start] = b;
								list[start + 1] = c;
								list[start + 2] = a;
								return;

							case 6:
								list[start] = c;
								list[start + 1] = a;
								list[start + 2] = b;
								return;

							case 7:
								list[start] = c;
								list[start + 1] = b;
								list[start + 2] = a;
								return;
						}
						break;
					}
			}


			// Example: length 7 splits into 3 and 4, and the 4 into 2 and 2.
			int L = length / 2;
			// Sort the left.
			SortRange(list, shouldSwap, start, L);
			// Sort the right.
			SortRange(list, shouldSwap, start + L, length - L);
			// Merge them.
			MergeSort(list, shouldSwap, start, L, length - L);
		}

		/// <summary>
		/// Both runs must be non-empty, since list[b] is read at once; SortRange only merges runs
		/// of 2 or more. On ties the left element is taken first.
		/// </summary>
		private static void MergeSort<T>(List<T> list, Func<T, T, bool> shouldSwap, int start, int aLength, int bLength)
		{
			// A is the first half of the list, B the second.
			int a = start;
			int b = a + aLength;
			// We're going to sort both runs into this array.
			T[] result = new T[aLength + bLength];
			int counter = 0;

			T x = list[a];
			T y = list[b];

			// Merge
			while (aLength > 0 && bLength > 0)
			{
				// Example: merging [1,4] with [2,3] takes 1, 2 and 3 here, then the copy loop
				// appends 4.
				if (shouldSwap(x, y))
				{
					result[counter++] = y;
					if (--bLength > 0)
					{
						y = list[++b];
					}
				}
				else
				{
					result[counter++] = x;
					if (--aLength > 0)
					{
						x = list[++a];
					}
				}
			}

			// Copy
			while (aLength-- > 0)
			{
				// a and b still point at the first element not yet taken, because they advance
				// only while elements remain.
				result[counter++] = list[a++];
			}
			while (bLength-- > 0)
			{
				result[counter++] = list[b++];
			}
			foreach (var item in result)
			{
				list[start++] = item;
			}
		}

		/// <summary>
		/// Sorts the whole list in place.
		/// </summary>
		public static void BetterSort<T>(this List<T> list, Func<T, T, bool> shouldSwap)
		{
			SortRange(list, shouldSwap, 0, list.Count);
		}
	}
	#endregion

}
