using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
namespace DataControls
{
	#region fcPropertyViewNode
	/// <summary>
	/// A node inside a fcPropertyView container
	/// </summary>
	public class fcPropertyViewNode : fcPropertyCell
	{
        private fcPropertyView container;
		internal fcPropertyViewNodeList nodes = new fcPropertyViewNodeList();
		private string display;
		private bool expanded;
		private fcRowGuid id;
		private bool ignore_change = false;
		internal int left;
		// custom properties
		public object Tag;
		// parent item
		private fcPropertyViewNode parent;
		// controls
		private ArrayList controls = new ArrayList();
		// currently selected?
		private bool selected;
		private Color foreColor = Color.Empty;
		// optional tooltip
		internal string tip;

		// nodes have independent top and left positions, used to draw connecting lines
		internal int top;

		/// <summary>
		/// Initializes a node item onto fcPropertyView
		/// </summary>
		internal fcPropertyViewNode(fcPropertyView container, fcRowGuid id, string text)
		{
			// A missing id gets a fresh one, so every node has a key for FindID and EnumerateIDs.
			if (id == null) id = fcRowGuid.NewGuid();
			this.container = container;
			this.display = text;			
			this.id = id;
			// Root nodes register in the container list; child nodes register in their parent and
			// borrow its container.
			container.nodes.Add(this);
		}
		/// <summary>
		/// Initializes a node item onto another node
		/// </summary>
		internal fcPropertyViewNode(fcPropertyViewNode parent, fcRowGuid id, string text)
		{
			if (id == null) id = fcRowGuid.NewGuid();
			this.display = text;
			this.parent = parent;
			this.id = id;
			parent.nodes.Add(this);
			container = parent.container;
		}
		/// <summary>
		/// Adds a new node item to this node's nodes
		/// </summary>
		public fcPropertyViewNode Add(fcRowGuid id, string text)
		{
			return new fcPropertyViewNode(this, id, text);
		}
		/// <summary>
		/// Adds a new node item to this node's nodes
		/// </summary>
		public fcPropertyViewNode Add(fcRowGuid id, string text, fcPropertyCellTypes type)		
		{
			fcPropertyViewNode nd = new fcPropertyViewNode(this, id, text);
			nd.Type=type;
			return nd;
		}
		/// <summary>
		/// Computes layout coordinates of the active controls
		/// </summary>
		internal void ComputeLayout()
		{
			int j = controls.Count;
			if (j == 0) return;
			int x = container.widthLeft;
			// The right column is split evenly; for example a width of 200 with two yes/no buttons
			// gives each 100 pixels.
			int delta = container.widthRight / j;
			// The stored top is in unscrolled coordinates, so the scroll offset is added to place
			// controls on screen.
			int mutualTop = top + container.AutoScrollPosition.Y;
			foreach (Control c in controls)
			{
				c.Bounds=new Rectangle(x, mutualTop, delta, container.itemHeight);
				c.Visible=true;
				c.Enabled=true;
				x+=delta;
			}
		}
		public fcPropertyView Container
		{
			get
			{
				return container;
			}
		}
		/// <summary>
		/// returns an array of active controls
		/// </summary>
		public Control[] Controls
		{
			get
			{
				return controls.ToArray(typeof(Control)) as Control[];
			}
		}
		/// <summary>
		/// Recursively adds this node into a hash table
		/// </summary>
		public void EnumerateIDs(System.Collections.Hashtable destination)
		{
			destination[id]=this;
			foreach (fcPropertyViewNode subnode in nodes)
				subnode.EnumerateIDs(destination);
		}
		/// <summary>
		/// Gets or sets if the node layout is expanded
		/// </summary>
		public bool Expanded
		{
			get
			{
				return expanded;
			}
			set
			{
				// Returns early so the container events fire only on a real change.
				if (expanded==value) return;
				expanded=value;
				if (expanded)
				{
					container.OnItemExpanded(this);
				}
				else
				{
					container.OnItemCollapsed(this);
					// if any of our child nodes are selected, select this node
					fcPropertyViewNode nd = container.SelectedItem;
					while (nd!=null && nd!=this) nd=nd.parent;
					if (nd!=null)
						container.SelectedItem=this;
				}
				Invalidate();
			}
		}
		/// <summary>
		/// Finds a node by its ID. Returns null if not found.
		/// </summary>
		public fcPropertyViewNode FindID(fcRowGuid id)
		{
			if (this.id == id)
				return this;
			else
			{
				foreach (fcPropertyViewNode node in nodes)
				{
					fcPropertyViewNode t = node.FindID(id);
					if (t != null)
						return t;
				}
			}
			return null;

		}
		/// <summary>
		/// Gets the brush used to draw the node text
		/// </summary>
		public Brush ForeBrush
		{
			get
			{
				// An empty color means the container color is used, so the shared brush serves; a
				// custom color makes a new brush on each call.
				if (this.foreColor.IsEmpty)
					return container.textBrush;
				else
					return new SolidBrush(ForeColor);
				
			}
		}
		/// <summary>
		/// Gets the associated container's forecolor
		/// </summary>
		public Color ForeColor
		{
			get
			{
				if (!foreColor.IsEmpty)
					return foreColor;
				return container.ForeColor;
			}
			set
			{
				// Setting the container color stores Empty, so the node keeps following later
				// container color changes.
				if (value==container.ForeColor)
					value=Color.Empty;
				if (value==foreColor) return;
				this.foreColor=value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Gets the property GUID ID
		/// </summary>
		public fcRowGuid ID
		{
			get
			{
				return id;
			}
		}
		/// <summary>
		/// Invalidates the current node in the Owner property view
		/// </summary>
		internal void Invalidate()
		{
			// Invalidation goes up the chain and ends at the container, which repaints the whole
			// control.
			if (parent!=null)
				parent.Invalidate();
			else
				container.Invalidate();
		}
		/// <summary>
		/// Returns the node at the specified point, or null if none
		/// </summary>
		public fcPropertyViewNode ItemAt(int x, int y)
		{
			// Only the vertical position decides a hit; x is passed down but not tested.
			if (y >= top && y < top + container.itemHeight)
				return this;
			else if (expanded && nodes.Count > 0)
			{
				foreach (fcPropertyViewNode node in nodes)
				{
					fcPropertyViewNode t = node.ItemAt(x, y);
					if (t != null)
						return t;
				}
			}
			return null;
		}
		/// <summary>
		/// Handles mouse down in the entire node
		/// </summary>
		internal void MouseDown(int x, int y, MouseButtons button)
		{
			// The expand box is centred in the indent column; a click within 4 pixels of its
			// centre toggles and any other click selects and opens the editor.
			int xc = left + container.itemIndent/2;
			int yc = top + container.itemHeight/2;
			//
			if (x >= xc - 4 && x <= xc + 4 && y >= yc - 4 && y <= yc + 4)
			{
				Expanded=!Expanded;
				
			}
			else
			{
				Selected=true;
				Popup();
				
			}
		}
		/// <summary>
		/// Handles mouse movement in the node
		/// </summary>
		internal void MouseMove(int x, int y, MouseButtons button)
		{
			int xc = left + container.itemIndent/2;
			int yc = top + container.itemHeight/2;
			// The expand cursor shows only when the node has children, while MouseDown toggles on
			// the box area either way.
			if (nodes.Count > 0 && x >= xc - 4 && x <= xc + 4 && y >= yc - 4 && y <= yc + 4)
				if (expanded)
					container.Cursor = Cursors.UpArrow;
				else
					container.Cursor = Cursors.SizeNS;
			else
			{
				container.Cursor = null;

				container.toolTip1.SetToolTip(container,tip);
			}
		}
		/// <summary>
		/// Gets the collection of node items (i.e. subnodes)
		/// </summary>
		public fcPropertyViewNodeList Nodes
		{
			get
			{
				return nodes;
			}
		}
		/// <summary>
		/// Handles editing change events on the node's value
		/// </summary>
		public override void OnChanged()
		{
			// A value or settings change reopens the editor only for a selected, enabled node;
			// otherwise any open editor is hidden.
			if (selected && cEnabled)
				Popup();
			else
				Popdown();
		}
		/// <summary>
		/// Paints the node.
		/// </summary>
		internal void Paint(System.Drawing.Graphics g, int x, ref int y)
		{
			this.left = x;
			// Layout is redone only when the row moved, such as after a scroll or a collapse above
			// it, so the editor follows its row.
			if (this.top != y)
			{
				this.top = y;
				if (selected)
					ComputeLayout();
			}
				// y is advanced before the children are painted, so each call leaves y just below
				// the last visible row of its subtree.
				y += container.itemHeight;
			bool haveNodes = nodes.Count > 0;
			// Centres the 8 by 8 expand box in the indent and row; for example an indent of 16 and
			// a row height of 18 give offsets of 4 and 5.
			int delta = (container.itemIndent - 8) / 2;
			int yDelta = (container.itemHeight - 8) / 2;
			//
			int mutualLeft = left + delta;
			int mutualCenter = mutualLeft + 4;
			int mutualRight = mutualCenter + 4;
			// One indent to the left is the parent's vertical line, where the connector to this
			// row starts.
			int mutualParentRight = mutualCenter - container.itemIndent;
			//
			int mutualTop = top + yDelta;
			int mutualMiddle = mutualTop + 4;
			int mutualBottom = mutualMiddle + 4;
			//
			if (haveNodes)
			{
				g.DrawRectangle(container.boxPen, mutualLeft, mutualTop, 8, 8);
				if (!expanded)
					g.DrawLine(container.boxPen, mutualCenter, mutualTop + 2, mutualCenter, mutualBottom - 2);
				g.DrawLine(container.boxPen, mutualLeft + 2, mutualMiddle, mutualRight - 2, mutualMiddle);
				g.DrawLine(container.linePen, mutualRight, mutualMiddle, mutualRight + 3, mutualMiddle);
				if (parent!=null)
					g.DrawLine(container.linePen, mutualParentRight, mutualMiddle, mutualLeft, mutualMiddle);
			}
			else if (parent!=null)
				g.DrawLine(container.linePen, mutualParentRight, mutualMiddle, mutualRight + 3, mutualMiddle);
			if (parent != null)
				g.DrawLine(container.linePen, mutualParentRight, mutualBottom - (top - parent.top), mutualParentRight, mutualMiddle);
			//
			x += container.itemIndent;
			//
			Rectangle rect = new Rectangle(x, top, container.widthLeft - x, container.itemHeight);
			if (selected)
				g.FillRectangle(container.selectedItemBrush, rect);
			//
			StringFormat sf = new StringFormat(StringFormatFlags.FitBlackBox|StringFormatFlags.NoWrap);
			if (display!=null)
			{
				SizeF si = g.MeasureString(display, container.Font, rect.Width, sf);

				rect=new Rectangle(rect.X, top + (int)(container.itemHeight - si.Height) / 2, rect.Width, container.Font.Height);
				g.DrawString(display, container.Font, ForeBrush, rect, sf);
			}
			//
			if (controls.Count==0)
			{
				// The painted value is skipped while an edit control covers the cell, and also for
				// an empty value when null is allowed.
				if (cVal!=null || !cAllownull)
				{		
					rect=new Rectangle(
						container.widthLeft + 2,
						top,
						container.widthRight - 2,
						container.itemHeight);
					string text;
					switch (cType)
					{
						case fcPropertyCellTypes.YesNo:
							if (cVal==null || !Convert.ToBoolean(cVal))
								text="No";
							else
								text="Yes";
							break;
						case fcPropertyCellTypes.Date:
							if (cVal==null)
								cVal=DateTime.Now;
							DateTime vdate = Convert.ToDateTime(cVal);
							text=vdate.ToString("dd/MM/yyyy");
							break;
						case fcPropertyCellTypes.Time:
							if (cVal==null)
								cVal=DateTime.Now;
							DateTime vtime = Convert.ToDateTime(cVal);
							// "HH" is the 24-hour clock, so afternoon times stay distinct.
							text=vtime.ToString("HH:mm:ss");
							break;
						case fcPropertyCellTypes.DateTime:
							if (cVal==null)
								cVal=DateTime.Now;
							text=Convert.ToDateTime(cVal).ToString("dd/MM/yyyy HH:mm:ss");
							break;
						default:
							text=(cVal==null?"":cVal.ToString());
							break;
					}						
					SizeF si = g.MeasureString(text, container.Font, rect.Width, sf);

					g.DrawString(text, container.Font, ForeBrush, (float)rect.X,
						top + ((float)container.itemHeight - si.Height) / 2, sf);
				}
			}
			//
			g.DrawLine(container.gridPen, 0, y, container.ClientWidth, y);
			//
			if (haveNodes && expanded)
			{
				foreach (fcPropertyViewNode subNode in nodes)
				{	subNode.Paint(g, x, ref y);
				}
			}
		}
		/// <summary>
		/// Gets the parent node if specified
		/// </summary>
		public fcPropertyViewNode Parent
		{
			get
			{
				return parent;
			}
		}
		/// <summary>
		/// Removes all assigned controls from this node, returns true if any was removed
		/// </summary>
		internal bool Popdown()
		{
			bool anyRemoved=false;
			try
			{
				// The edit controls belong to the container and are shared by all nodes, so they
				// are only hidden, never disposed.
				foreach (System.Windows.Forms.Control ctrl in controls)
				{
					if (ctrl.Visible)
					{
						ctrl.Visible=false;
						ctrl.Enabled=false;
						anyRemoved=true;
					}
				}
			}catch{}
			controls.Clear();
			return anyRemoved;
		}
		/// <summary>
		/// Pops up a editing type of this node
		/// </summary>
		public void Popup()
		{
			if (!selected || !this.cEnabled)
				return;
			
			// Clears editors left from an earlier type before new ones are added.
			Popdown();
			switch (cType)
			{
				case fcPropertyCellTypes.NoValue: return;
				case fcPropertyCellTypes.Alphanumeric: PopupText(false); break;
				case fcPropertyCellTypes.Multiline: PopupText(true); break;
				case fcPropertyCellTypes.List: PopupList(); break;
				case fcPropertyCellTypes.Numeric: PopupNumeric(); break;
				case fcPropertyCellTypes.Date: PopupDate("dd/MM/yyyy"); break;
				case fcPropertyCellTypes.Time: PopupDate("HH:mm:ss"); break;
				case fcPropertyCellTypes.DateTime: PopupDate("dd/MM/yyyy HH:mm:ss"); break;
				case fcPropertyCellTypes.YesNo: PopupBoolean(); break;
				case fcPropertyCellTypes.URL: PopupURL(); break;
			}
			// Every type except NoValue adds at least one control, so controls[0] exists here.
			ComputeLayout();
			(controls[0] as System.Windows.Forms.Control).Focus();
		}
		/// <summary>
		/// Pops up a boolean selector
		/// </summary>
		internal void PopupBoolean()
		{
			// Nullable values use two check boxes so both may be cleared; otherwise radio buttons
			// always hold Yes or No.
			if (this.cAllownull)
			{
				CheckBox rad1 = container.checkNo;
				CheckBox rad2 = container.checkYes;
				controls.Add(rad1);
				controls.Add(rad2);
				if (cVal!=null)
					if (!Convert.ToBoolean(cVal))
					{
						rad1.Checked=true;
						rad2.Checked=false;
					}
					else
					{
						rad1.Checked=false;
						rad2.Checked=true;
					}
				else
				{
					rad1.Checked=false;
					rad2.Checked=false;
				}
			}
			else
			{
				RadioButton rad1 = container.radioNo;
				RadioButton rad2 = container.radioYes;
				controls.Add(rad1);
				controls.Add(rad2);
				if (cVal==null || !Convert.ToBoolean(cVal))
				{
					rad1.Checked=true;
					rad2.Checked=false;
				}
				else
				{
					rad1.Checked=false;
					rad2.Checked=true;
				}
			}
		}
		/// <summary>
		/// Pops up a date editor
		/// </summary>
		internal void PopupDate(string format)
		{
			System.Windows.Forms.DateTimePicker dtp = container.dateTimePicker;
			controls.Add(dtp);
			dtp.Format=DateTimePickerFormat.Custom;
			dtp.CustomFormat=format;
			if (cMin!=null)
				dtp.MinDate=Convert.ToDateTime(cMin);
			else
				dtp.MinDate=DateTimePicker.MinDateTime;
			if (cMax!=null)
				dtp.MaxDate=Convert.ToDateTime(cMax);
			else
				dtp.MaxDate=DateTimePicker.MaxDateTime;
			// With a null value the check box is shown even when null is not allowed, so the
			// picker can appear unset.
			dtp.ShowCheckBox=cAllownull;
			if (cVal!=null)
			{
				dtp.Value=Convert.ToDateTime(cVal);
				dtp.Checked=true;
			}
			else
			{
				dtp.Checked=false;
				dtp.ShowCheckBox=true;
			}
		}

		/// <summary>
		/// Pops up a listbox with node options
		/// </summary>
		internal void PopupList()
		{
			System.Windows.Forms.ComboBox cmb = container.comboBox;
			controls.Add(cmb);
			// Suppresses the Value setter while the shared combo box is refilled, since its change
			// events may write back into this node.
			ignore_change=true;
			cmb.Items.Clear();
			cmb.Text="";
			foreach (object item in cOptions)
			{
				int index = cmb.Items.Add(item);
				 // Options match the current value by their text, not by equality of the objects.
				 if (this.Value!=null && item.ToString()==this.Value.ToString())
						cmb.SelectedIndex=index;
			}
			ignore_change=false;
		}
		/// <summary>
		/// Pops up a text editor in a NumericUpDown control
		/// </summary>
		internal void PopupNumeric()
		{
			NumericUpDown num = container.numericUpDown;
			controls.Add(num);
			ignore_change=true;
			if (cMin!=null)
				num.Minimum=Convert.ToDecimal(cMin);
			else
				num.Minimum=Decimal.MinValue;
			if (cMax!=null)
				num.Maximum=Convert.ToDecimal(cMax);
			else
				num.Maximum=Decimal.MaxValue;
			if (cVal!=null)
			{
				decimal val=Convert.ToDecimal(cVal);
				// The limits widen to hold a stored value outside them, since NumericUpDown
				// rejects a value out of range.
				if (val<num.Minimum)
					num.Minimum=val;
				if (val>num.Maximum)
					num.Maximum=val;
				num.Value=val;
			}
			ignore_change=false;
		}
		
		/// <summary>
		/// Pops up a text editor in a edit box
		/// </summary>
		internal void PopupText(bool multiline)
		{
			System.Windows.Forms.TextBox tb = container.textBox;
			controls.Add(tb);
			tb.Multiline=multiline;
			tb.Text=(cVal==null?"":cVal.ToString());
		}
		/// <summary>
		/// Pops up a URL editor in a richtextbox
		/// </summary>
		internal void PopupURL()
		{
			System.Windows.Forms.RichTextBox rtb = container.richTextBox1;
			controls.Add(rtb);
			rtb.Text=(cVal==null?"":cVal.ToString());
		}
		/// <summary>
		/// Gets or sets if the node is currently selected
		/// </summary>
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				if (selected == value) return;
				selected = value;
				if (selected)
				{
					container.SelectedItem = this;
					container.OnItemSelected(this);
				}
				else
				{
					// Only drops references; the controls stay visible until a Popdown or another
					// node's Popup hides them.
					this.controls.Clear();
				}
				Invalidate();				
			}
		}
		/// <summary>
		/// Gets or sets the node text
		/// </summary>
		public string Text
		{
			get
			{
				return display;
			}
			set
			{
				if (display == value) return;
				display = value;
				Invalidate();
			}
		}
		/// <summary>
		/// Shows this description as a tool tip of the container when the mouse hovers over the node
		/// </summary>
		public string Tooltip
		{
			get
			{
				return tip;
			}
			set
			{
				tip=value;
			}
		}
		/// <summary>
		/// Overridden to invalidate the container when value changes
		/// </summary>
		public override object Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				// Skips reentry during refill and repeat assignments, so OnItemChanged fires only
				// for a real change; the test compares references, so a new boxed equal number
				// still counts as a change.
				if (ignore_change || value==cVal) return;
				base.Value = value;
				Invalidate();
				container.OnItemChanged(this);
			}
		}

	}
	#endregion fcPropertyViewNode
	/// <summary>
	/// An array of nodes
	/// </summary>
	public class fcPropertyViewNodeList : ArrayList
	{
		/// <summary>
		/// takes care of casting the item
		/// </summary>
        public fcPropertyViewNode this[int index]
		{
			get
			{
                // A non-node item added through the base ArrayList methods reads back as null.
                return base[index] as fcPropertyViewNode;
			}
		}
		/// <summary>
		/// Keeps the list strictly typed
		/// </summary>
        public void Add(fcPropertyViewNode value)
        {
            base.Add(value);
        }
	}


}
