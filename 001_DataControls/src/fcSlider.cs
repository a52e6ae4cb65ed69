/*
 * A draggable Windows Forms slider whose vertical position inside its parent encodes an integer
 * Value between ValueMinimum and ValueMaximum. Dragging the control or its caption label turns the
 * new Top into a Value. The Value setter then clamps it, rewrites the caption and snaps the
 * control to the exact position for that value before raising ValueChanged. On getting a parent,
 * the control adds a two-pixel horizontal line across that parent, and OnMove keeps the line at
 * the slider's vertical centre.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// Summary description for fcSlider.
	/// </summary>
	[ToolboxItem(true)]
	[DefaultEvent("ValueChanged")]
	[DefaultProperty("Value")]
	public class fcSlider : System.Windows.Forms.UserControl
	{
		internal System.Windows.Forms.Label CaptionText;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		private bool IsDragging = false;
		private Control buddyLine;

		private int prevX;
		private int prevY;
        
        public event EventHandler ValueChanged;

		private Color lineColor  = System.Drawing.Color.Green;
		private int min;
		private int max  = 100;
		private int val  = 50;

		public fcSlider()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The label sits over the control, so its mouse events go to the same drag handlers
			// that the control's own mouse overrides call.
			CaptionText.MouseDown += new MouseEventHandler(MyLabel_MouseDown);
			CaptionText.MouseUp += new MouseEventHandler(MyLabel_MouseUp);
			CaptionText.MouseMove += new MouseEventHandler(MyLabel_MouseMove);
			Text = "Off: {0}";
			SetCaption();
		}
		/// <summary>
		/// Maximum value
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(100), Localizable(true)]
		[Description("Maximum allowed Value property")]
		public int ValueMaximum 
		{
			get 
			{
				return max;
			}
			set 
			{
				max = value;
			}
		}

		/// <summary>
		/// Minimum Value
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(0), Localizable(true)]
		[Description("Minimum allowed Value property")]
		public int ValueMinimum 
		{
			get 
			{
				return min;
			}
			set 
			{
				min = value;
			}
		}

		/// <summary>
		/// Current Value
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(50), Localizable(true)]
		[Description("Current Value property. Must be between ValueMinimum and ValueMaximum inclusive.")]
		public int Value 
		{
			get 
			{
				return val;
			}
			set 
			{
				// The equality test runs before clamping, so an out-of-range value that clamps to
				// the current one still repositions the control and raises ValueChanged.
				if (val == value)
					return;
				val = value;
				if (val < min)
					val = min;
				if (val > max)
					val = max;
				SetCaption();
				// Without a parent there is no track height, so the value is stored and captioned
				// but the control is not moved and no event is raised.
				if (this.Parent == null)
					return;
				// Maps the value onto the free track height. With a parent height of 216, a
				// control height of 16, min 0, max 100 and val 50, Top becomes 200*50/100 = 100.
				this.Top = (this.Parent.ClientSize.Height - this.Height) * (val - min) / (max - min);
				if (ValueChanged != null)
					ValueChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Cation text
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Off: {0}"), Localizable(true), Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Format of the text to show on the slider. Use {0} to represent the current value or {1} for the current value as a %")]
		public override string Text
		{
			set
			{
				base.Text = value;
				SetCaption();
			}
			get
			{
				return base.Text;
			}
		}

		private void SetCaption()
		{
			// {1} receives the percentage through the range. With min 20, max 120 and val 70, per
			// is 50.
			float per = (float)((val - min) * 100f/ (max - min));
			CaptionText.Text = String.Format(base.Text, val, per);
		}

		/// <summary>
		/// Line color
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Color.DarkGreen"), Localizable(true)]
		[Description("Color of the crosshair line.")]
		public Color LineColor
		{
			get
			{
				return lineColor;
			}
			set
			{
				lineColor = value;
				if (buddyLine != null)
					buddyLine.BackColor = lineColor;
			}
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			// Keeps the caption label's background matching the control's background.
			CaptionText.BackColor = this.BackColor;
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove (e);
			// Centres the line on the slider. With Top 100 and Bottom 116, the line's y is 107.
			if (buddyLine != null)
				buddyLine.Location = new Point(0, (this.Top + this.Bottom - 1)/2);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			MyLabel_MouseDown(this, e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			MyLabel_MouseUp(this, e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			MyLabel_MouseMove(this, e);		
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged (e);
			// Takes the line out of the old parent before a new one is built for the new parent.
			if (buddyLine != null && buddyLine.Parent != null)
				buddyLine.Parent.Controls.Remove(buddyLine);
			if (this.Parent == null)
			{
				buddyLine = null;
				return;
			}
			buddyLine = new Control(this.Parent, "", 0, (this.Top + this.Bottom - 1)/2,
				this.Parent.ClientSize.Width, 2);
			buddyLine.BackColor = lineColor;
			buddyLine.Visible = true;
			// Places the control at the position for the stored value, as the Value setter does.
			this.Top = (this.Parent.ClientSize.Height - this.Height) * (val - min) / (max - min);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CaptionText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CaptionText
			// 
			this.CaptionText.AutoSize = true;
			this.CaptionText.BackColor = System.Drawing.SystemColors.Control;
			this.CaptionText.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CaptionText.Location = new System.Drawing.Point(0, 0);
			this.CaptionText.Name = "CaptionText";
			this.CaptionText.Size = new System.Drawing.Size(39, 19);
			this.CaptionText.TabIndex = 3;
			this.CaptionText.Text = "Off: 0";
			// 
			// fcSlider
			// 
			this.Controls.Add(this.CaptionText);
			this.Cursor = System.Windows.Forms.Cursors.SizeAll;
			this.Name = "fcSlider";
			this.Size = new System.Drawing.Size(104, 16);
			this.ResumeLayout(false);

		}
		#endregion

		private void MyLabel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			IsDragging = true;
			prevX = e.X;
			prevY = e.Y;
		}

		private void MyLabel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			IsDragging = false;	
		}

		private void MyLabel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int diff;
			int newLoc;

			if (IsDragging)
			{
				// prevY is never updated because e.Y is relative to the control, which moves with
				// the pointer. With Top 100, diff +10, a range of 100 and a track of 200, Value =
				// 110*100/200 = 55, and the setter then puts Top at 110.
				if (e.Y != prevY)
				{
					diff = e.Y - prevY;
					newLoc = this.Top + diff;
					Value = newLoc * (max - min) / (this.Parent.ClientSize.Height - this.Height) + min;
				}

				if (e.X != prevX)
				{
					diff = e.X - prevX;
					newLoc = this.Left + diff;
					// Limits a leftward move so the left edge stops at 0.
					if (newLoc < 0)
						diff = -this.Left;

					newLoc = this.Left + this.Width + diff;
					// Limits a rightward move so the right edge stops at the parent's client
					// width.
					if (newLoc > this.Parent.ClientSize.Width)
						diff = this.Parent.ClientSize.Width - this.Left - this.Width;
					this.Left = this.Left + diff;
				}
				
			}
					
		}
		
	}

}
