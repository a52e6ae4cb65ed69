/*
 * Base control for content drawn at a scroll offset. ScrollArea holds the content size and decides
 * whether horizontal and vertical scroll bars are needed, sizing them to fit. The offset
 * (scrollLeft, scrollTop) changes through scroll bar events, the mouse wheel or ScrollPosition,
 * and each change calls Refresh so a subclass can repaint at the new offset. On resize the control
 * reapplies ScrollArea and moves the bars back to the right and bottom edges. The frame panel is
 * disabled and provides the border; OnPaint fills only the strips behind visible bars.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls {
	/// <summary>
	/// Summary description for ScrollableFrame.
	/// </summary>
	public class fcScrollableFrame : UserControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		protected System.Windows.Forms.Panel frame;
		protected System.Windows.Forms.VScrollBar vScrollBar;
		protected System.Windows.Forms.HScrollBar hScrollBar;
		/// <summary>
		/// Current scroll offset in content pixels; VisibleWindow places its origin here.
		/// </summary>
		internal int scrollLeft = 0, scrollTop = 0;
        /// <summary>
        /// Content size last given to ScrollArea; the scroll limits are measured against it.
        /// </summary>
        internal int totalHeight = 0, totalWidth = 0;
        #region Constructors and Destructors
        public fcScrollableFrame()
        {
            // All painting goes through OnPaint with no background erase and double buffering, so
            // a subclass must paint everything outside the scroll bar strips.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        #endregion

        #region Properties
        public virtual BorderStyle BorderStyle
		{
			get
			{
				return frame.BorderStyle;
			}
			set
			{
				if (frame.BorderStyle == value)
					return;
				frame.BorderStyle = value;
			}
		}
        /// <summary>
        /// Whenever a bar is needed, the ScrollArea setter overwrites its LargeChange with the
        /// visible extent.
        /// </summary>
        public virtual System.Drawing.Size LargeScrollChange
        {
            get
            {
                return new System.Drawing.Size(hScrollBar.LargeChange, vScrollBar.LargeChange);
            }
            set
            {
                if (hScrollBar.LargeChange != value.Width)
                    hScrollBar.LargeChange = value.Width;
                if (vScrollBar.LargeChange != value.Height)
                    vScrollBar.LargeChange = value.Height;
            }
        }
        #endregion

        #region Events
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);
            if (hScrollBar.Visible)
                e.Graphics.FillRectangle(SystemBrushes.Control, 0, hScrollBar.Top, ClientSize.Width , hScrollBar.Height);
            if (vScrollBar.Visible)
                e.Graphics.FillRectangle(SystemBrushes.Control, vScrollBar.Left, 0, vScrollBar.Width, ClientSize.Height);
        }
        #endregion
        
        #region Designer Generated Code
        private void InitializeComponent()
		{
			 this.frame = new System.Windows.Forms.Panel();
			 this.vScrollBar = new System.Windows.Forms.VScrollBar();
			 this.hScrollBar = new System.Windows.Forms.HScrollBar();
			 this.SuspendLayout();
			 // 
			 // frame
			 // 
			 this.frame.BackColor = System.Drawing.Color.Transparent;
			 this.frame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			 this.frame.Enabled = false;
			 this.frame.Location = new System.Drawing.Point(0, 0);
			 this.frame.Name = "frame";
			 this.frame.Size = new System.Drawing.Size(304, 120);
			 this.frame.TabIndex = 1;
			 // 
			 // vScrollBar
			 // 
			 this.vScrollBar.LargeChange = 1;
			 this.vScrollBar.Location = new System.Drawing.Point(304, 0);
			 this.vScrollBar.Name = "vScrollBar";
			 this.vScrollBar.Size = new System.Drawing.Size(16, 122);
			 this.vScrollBar.TabIndex = 2;
			 this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScroll_Scroll);
			 // 
			 // hScrollBar
			 // 
			 this.hScrollBar.LargeChange = 1;
			 this.hScrollBar.Location = new System.Drawing.Point(0, 120);
			 this.hScrollBar.Name = "hScrollBar";
			 this.hScrollBar.Size = new System.Drawing.Size(306, 16);
			 this.hScrollBar.TabIndex = 3;
			 this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScroll_Scroll);
			 // 
			 // ScrollableFrame
			 // 
			 this.Controls.Add(this.hScrollBar);
			 this.Controls.Add(this.vScrollBar);
			 this.Controls.Add(this.frame);
			 this.Name = "ScrollableFrame";
			 this.Size = new System.Drawing.Size(320, 136);
			 this.ResumeLayout(false);

		}
		#endregion

        #region Layout and Size
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged (e);

            // Reassigning the same size reruns the bar layout against the new client size.
            ScrollArea = ScrollArea;
            vScrollBar.Left = this.ClientSize.Width - vScrollBar.Width;
            hScrollBar.Top = this.ClientSize.Height - hScrollBar.Height;
        }
        public virtual System.Drawing.Size ScrollArea
		{
			get
			{
                return new Size(totalWidth, totalHeight);
			}
			set
			{
                totalWidth = value.Width;
                totalHeight = value.Height;
				System.Drawing.Size clientsize = this.ClientSize;
				System.Drawing.Size vscrollsize = vScrollBar.Size;
				System.Drawing.Size hscrollsize = hScrollBar.Size;
				bool needh = false;
				bool needv = false;
				bool calculate = false;
                // Showing one bar reduces space in the other direction and can force the second
                // bar, so the check repeats with space already taken by chosen bars removed. Flags
                // only go from false to true. Example: client 320x136, bars 16 thick, content
                // 310x140. Pass 1 needs the vertical bar (140 > 136). Pass 2 finds width 304 < 310
                // and needs the horizontal bar. Pass 3 changes nothing and stops.
                for (int i = 0; i < 4; i++)
                {
                    calculate = false;
                    clientsize = new Size(this.ClientSize.Width - (needv ? vscrollsize.Width : 0), this.ClientSize.Height - (needh ? hscrollsize.Height : 0));
                    if (totalWidth > clientsize.Width && needh == false)
                    {
                        needh = true;
                        calculate = true;
                    }
                    if (totalHeight > clientsize.Height && needv == false)
                    {
                        needv = true;
                        calculate = true;
                    }
                    if (calculate == false)
                        break;
                }
				if (frame.Size != clientsize)
					frame.Size = ClientSize;
                if (needh)
                {
                    hscrollsize = new System.Drawing.Size(clientsize.Width, hscrollsize.Height);
                    if (hScrollBar.Size != hscrollsize)
                        hScrollBar.Size = hscrollsize;
                    // Brings Value down to the new content size before Maximum is set, so Value
                    // stays within the bar's range.
                    if (hScrollBar.Value > totalWidth)
                        hScrollBar.Value = totalWidth;
                    hScrollBar.Maximum = totalWidth;
                    // The page size equals the visible width. Abs keeps it non-negative when the
                    // control is narrower than the vertical bar.
                    hScrollBar.LargeChange = System.Math.Abs(clientsize.Width);
                    hScrollBar.Visible = true;
                }
                else
                    hScrollBar.Visible = false;
                if (needv)
                {
                    vscrollsize = new System.Drawing.Size(vscrollsize.Width, clientsize.Height);
                    if (vScrollBar.Size != vscrollsize)
                        vScrollBar.Size = vscrollsize;
                    if (vScrollBar.Value > totalHeight)
                        vScrollBar.Value = totalHeight;
                    vScrollBar.Maximum = totalHeight;
                    vScrollBar.LargeChange = System.Math.Abs(clientsize.Height);
                    vScrollBar.Visible = true;
                }
                else
                    vScrollBar.Visible = false;	
            }
		}
		public virtual System.Drawing.Point ScrollPosition
		{
			get
			{
				return new Point(scrollLeft, scrollTop);
			}
			set
			{
				if (scrollLeft == value.X && scrollTop == value.Y)
					return;
				scrollLeft = value.X;
                scrollTop = value.Y;
                // Clamps so the visible window stays inside the content, then floors at 0.
                // Example: content 500 wide, view 300, requested X 400 gives 200. Content 200 wide
                // in a 300 view gives -100, which becomes 0.
                System.Drawing.Rectangle visibleWindow = VisibleWindow;
                if (visibleWindow.Right > totalWidth)
                    scrollLeft = totalWidth - visibleWindow.Width;
                if (visibleWindow.Bottom > totalHeight)
                    scrollTop = totalHeight - visibleWindow.Height;
                if (scrollLeft < 0)
                    scrollLeft = 0;
                if (scrollTop < 0)
                    scrollTop = 0;
                // Any exception from the bars' Value setters is discarded; the clamped offset is
                // kept either way.
                try
                {
                    hScrollBar.Value = scrollLeft;
                    vScrollBar.Value = scrollTop;
                }
                catch { }
                Refresh();
            }
		}
		public virtual System.Drawing.Size SmallScrollChange
		{
			get
			{
				return new Size(hScrollBar.SmallChange, vScrollBar.SmallChange);
			}
			set
			{
				if (hScrollBar.SmallChange != value.Width)
					hScrollBar.SmallChange = value.Width;
				if (vScrollBar.SmallChange != value.Height)
					vScrollBar.SmallChange = value.Height;
			}
		}
		public virtual System.Drawing.Size VisibleSize
		{
			get
			{
				System.Drawing.Size size = this.ClientSize;
				// Depends on bar visibility, which ScrollArea sets; before ScrollArea has run, it
				// reflects the designer's visible bars.
				return new Size(size.Width - (vScrollBar.Visible ? vScrollBar.Width : 0), this.ClientSize.Height - (hScrollBar.Visible ? hScrollBar.Height : 0));
			}
		}
		public virtual System.Drawing.Rectangle VisibleWindow
		{
			get
			{
				return new Rectangle(ScrollPosition, VisibleSize);
			}
		}
        private void vScroll_Scroll(object sender, ScrollEventArgs e)
        {
            // The offset is taken straight from the bar's new value; the bar's range keeps it in
            // bounds.
            scrollTop = e.NewValue;
            Refresh();
        }
		private void hScroll_Scroll(object sender, ScrollEventArgs e)
		{
			scrollLeft = e.NewValue;
            Refresh();
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel (e);
            // Delta is 120 per wheel notch. Example: one notch away from the user with 3 lines per
            // notch gives clicks of 3. That scrolls up by 3 x SmallScrollChange.Height pixels,
            // clamped to 0 through the last full page of content.
            int clicks = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
            int amount = clicks * SmallScrollChange.Height;
            int newpos = scrollTop - amount;
            // Content shorter than the view gives maxpos 0, so the wheel leaves it pinned to the
            // top.
            int maxpos = System.Math.Max(0, totalHeight - VisibleSize.Height);
            if (newpos < 0)
                scrollTop = 0;
            else if (newpos > maxpos)
                scrollTop = maxpos;
            else
                scrollTop = newpos;
            // Keeps the thumb in step with the offset the wheel produced.
            vScrollBar.Value = scrollTop;
            Refresh();
        }
        #endregion
	}
}
