/*
 * Links one control to one column of a DataRowView and tracks the shown value against the value
 * last read or written. Each constructor stores the row and column and subscribes a handler to the
 * control's change event. The handlers all feed OnDataChanged, which records the new value and
 * notifies the manifest field. Load copies the column into old and into the control, with change
 * events muted by the loaded flag, and Save or SavedValue writes back to the row. RemoveFrom
 * detaches the handlers and removes the binding from a list.
 */
namespace DataControls
{
	using System;
	using System.Windows.Forms;
	using System.Data;
	using System.Collections;

	public class fcBinding
	{
		private Control							control;
		internal DataRowView					data;
		private string							column;
		/// <summary>
		/// Holds the column value as of the last Load or Save, while value holds what the control
		/// shows now.
		/// </summary>
		private object							old;
		private object							value;
		/// <summary>
		/// Stays false until the first Load finishes, so changes raised while filling the control
		/// are ignored.
		/// </summary>
		private bool							loaded;
		/// <summary>
		/// Kept so RemoveFrom can detach the same delegate that was added.
		/// </summary>
		private EventHandler					eventHandler;
		private fcTreeViewEventHandler			treeEventHandler;
		internal fcManifest						manifest;

		//---------------------------------
		// CONSTRUCTORS
		//---------------------------------
		public fcBinding(Control control, DataRowView data, string column)
		{
			this.control = control;
			this.data = data;
			this.column = column;
			eventHandler = new EventHandler(control_TextChanged);
			control.TextChanged += eventHandler;
		}
		//---------------------------------
		public fcBinding(ComboBox control, DataRowView data, string column)
		{
			this.control = control;
			this.data = data;
			this.column = column;
			eventHandler = new EventHandler(combobox_SelectedValueChanged);
			control.SelectedValueChanged += eventHandler;
			// Editable combo boxes also track typed text, and this replaces the stored handler.
			if(control.DropDownStyle != ComboBoxStyle.DropDownList)
			{
				eventHandler = new EventHandler(control_TextChanged);
				control.TextChanged += eventHandler;
			}
		}
		//---------------------------------
		public fcBinding(ListBox control, DataRowView data, string column)
		{
			this.control = control;
			this.data = data;
			this.column = column;
			eventHandler = new EventHandler(control_SelectedValueChanged);
			control.SelectedValueChanged += eventHandler;
		}
		//---------------------------------
		public fcBinding(CheckBox control, DataRowView data, string column)
		{
			this.control = control;
			this.data = data;
			this.column = column;
			eventHandler = new EventHandler(control_CheckedChanged);
			control.CheckedChanged += eventHandler;
		}
		//---------------------------------
		public fcBinding(DateTimePicker control, DataRowView data, string column)
		{
			this.control = control;
			this.data = data;
			this.column = column;
			eventHandler = new EventHandler(control_DateChanged);
			// The date binding listens to TextChanged, which RemoveFrom matches in its
			// DateTimePicker case.
			control.TextChanged += eventHandler;
		}
		//---------------------------------
		public fcBinding(fcDropTree control, DataRowView data, string column)
		{
			this.control = control;
			this.data = data;
			this.column = column;
			treeEventHandler = new fcTreeViewEventHandler(control_TreeNodeChanged);
			control.NodeChanged += treeEventHandler;
		}
		//---------------------------------
		// PROPERTIES
		//---------------------------------
		public object DisplayedValue
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
				// The switch uses the exact type name, so subclasses of these controls take the
				// default text path.
				switch(control.GetType().Name)
				{
				case "CheckBox":
					if(value == null || value is DBNull)
						(control as CheckBox).Checked = false;
					else
						(control as CheckBox).Checked = (bool)value;
					break;
				case "ComboBox":
					ComboBox cb = control as ComboBox;
					// While the list is dropped down, the selection is left alone.
					if(!cb.DroppedDown)
					{
						// Items are matched on ValueMember with Equals, and a match returns before
						// the text step below. With no match, the selection is cleared.
						if(cb.Items.Count > 0)
						{
							object i1 = cb.Items[0];
							if(i1 is DataRowView)
							{
								foreach(DataRowView item in cb.Items)
								{
									if(item[cb.ValueMember].Equals(value))
									{
										if(cb.SelectedItem != item)
											cb.SelectedItem = item;
										return;
									}
								}
							}
							else if(i1 is DataRow)
							{
								foreach(DataRow item in cb.Items)
								{
									if(item[cb.ValueMember].Equals(value))
									{
										if(cb.SelectedItem != item)
											cb.SelectedItem = item;
										return;
									}
								}
							}
						}
						cb.SelectedItem = null;
					}
					// Only the editable DropDown style shows, as text, a value not found among the
					// items.
					if(cb.DropDownStyle == ComboBoxStyle.DropDown)
						cb.Text = value.ToString();
					break;
				case "fcDropTree":
					fcDropTree ft = control as fcDropTree;
					// A Guid selects a node by ID, and any other value is shown as text.
					if(value is Guid)
						ft.ID = (Guid)value;
					else
						ft.Text = value.ToString();
					break;
				case "ListBox":
					(control as ListBox).SelectedValue = value;
					break;
				case "DateTimePicker":
					DateTimePicker dp = control as DateTimePicker;
					// An empty value is shown as an unchecked date box, and a value that does not
					// convert to DateTime also unchecks it.
					if(value == null || value is DBNull)
					{
						if(!dp.ShowCheckBox)
							dp.ShowCheckBox = true;
						dp.Checked = false;
					}
					else
					{
						try
						{
							dp.Value = Convert.ToDateTime(value);
							dp.Checked = true;
						}
						catch
						{
							dp.Checked = false;
						}
					}
					break;
				default:
					// Here value is the setter parameter, turned into text, while the field keeps
					// the original. The text is assigned only when it differs, which avoids a
					// TextChanged that OnDataChanged would then have to filter out.
					if(value == null || value is DBNull)
						value = "";
					else
						value = value.ToString();
					if(control.Text != value as string)
						control.Text = value as string;
					break;
				}
			}
		}
		//---------------------------------
		public Control Control
		{
			get
			{
				return control;
			}
		}
		//---------------------------------
		public string ColumnName
		{
			get
			{
				return column;
			}
		}
		//---------------------------------
		public object SavedValue
		{
			get
			{
				return old;
			}
			set
			{
				// Sets both the saved value and the row column, and leaves the shown value
				// unchanged.
				old = value;
				data[column] = old;
			}
		}
		//---------------------------------
		// CONTROL EVENTS
		//---------------------------------
		private void control_DateChanged(object sender, EventArgs e)
		{
			OnDataChanged((control as DateTimePicker).Value);
		}
		//---------------------------------
		private void control_CheckedChanged(object sender, EventArgs e)
		{
			OnDataChanged((control as CheckBox).Checked);
		}
		//---------------------------------
		private void control_SelectedValueChanged(object sender, EventArgs e)
		{
			ListBox lb = control as ListBox;
			OnDataChanged(lb.SelectedValue);
		}
		//---------------------------------
		private void combobox_SelectedValueChanged(object sender, EventArgs e)
		{
			ComboBox co = control as ComboBox;
			DataRowView drv = co.SelectedItem as DataRowView;
			DataRow dr = co.SelectedItem as DataRow;
			// Takes ValueMember from the selected row, whether items are DataRowView or DataRow,
			// and gives null when nothing is selected.
			object val = drv != null ? drv[co.ValueMember] : (dr != null ? dr[co.ValueMember] : null);
			OnDataChanged(val);
		}
		//---------------------------------
		private void control_TextChanged(object sender, EventArgs e)
		{
			OnDataChanged(control.Text);
		}
		//---------------------------------
		private void control_TreeNodeChanged(object sender, fcTreeViewEventArgs e)
		{
			// Nodes that are not fcDataTreeNode do not change the value.
			fcDataTreeNode fldr = e.Node as fcDataTreeNode;
			if(fldr != null)
				OnDataChanged(fldr.ID);
		}
		//---------------------------------
		// BINDING PROPERTIES
		//---------------------------------
		public bool ChangedByUser
		{
			get
			{
				// Compares by reference, not with Equals. Right after Load both fields hold the
				// same object, so this stays false until a handler stores another one.
				return value != old;
			}
		}
		//---------------------------------
		public bool ChangedByDB
		{
			get
			{
				// True when the row column no longer equals the value seen at the last Load or
				// Save.
				return !object.Equals(old, data[column]);
			}
		}
		//---------------------------------
		public bool IsBound
		{
			get
			{
				return data != null;
			}
		}
		//---------------------------------
		// BINDING METHODS
		//---------------------------------
		public bool IsChildOf(Control owner)
		{
			// The walk starts at the control itself, so a binding counts as a child of its own
			// control.
			for(Control c = control; c != null; c = c.Parent)
				if(c == owner)
					return true;
			return false;
		}
		//---------------------------------
		public void RemoveFrom(IList bindings)
		{
			switch(control.GetType().Name)
			{
			case "CheckBox":
				(control as CheckBox).CheckedChanged -= eventHandler;
				break;
			case "ComboBox":
				(control as ComboBox).SelectedValueChanged -= new EventHandler(combobox_SelectedValueChanged);
				control.TextChanged -= new EventHandler(control_TextChanged);
				break;
			case "fcDropTree":
				(control as fcDropTree).NodeChanged -= treeEventHandler;
				break;
			case "ListBox":
				(control as ListBox).SelectedValueChanged -= eventHandler;
				break;
			case "DateTimePicker":
				(control as DateTimePicker).TextChanged -= eventHandler;
				break;
			default:
				control.TextChanged -= eventHandler;
				break;
			}
			bindings.Remove(this);
		}
		//---------------------------------
		private void OnDataChanged(object value)
		{
			if(!loaded)
				return;
			// Null replaced by null, or a value equal to the current one, is not a change and does
			// not reach the manifest.
			if(this.value == null)
			{
				if(value == null)
					return;
			}
			else if(this.value.Equals(value))
				return;
			this.value = value;
			if(manifest != null)
				manifest.OnDataChanged(this);
		}
		//---------------------------------
		public void Load()
		{
			if(!IsBound)
				return;
			// Turning loaded off first makes the control's own change events ignored while
			// DisplayedValue fills it.
			loaded = false;
			old = data[column];
			DisplayedValue = old;
			loaded = true;
		}
		//---------------------------------
		public void Save()
		{
			// The shown value becomes the saved one, so ChangedByUser turns false.
			old = value;
			data[column] = old;
		}
	}
}
