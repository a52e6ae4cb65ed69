/*
 * A button drawn over its parent's background. It shows an icon scaled to a power of two, optional
 * text beside or below it, and a rounded frame whose 3D style follows hover, press and a latched
 * down state. Mouse handlers set the hover and pressed flags, and CalcBorderState turns them and
 * down into a Border3DStyle before repainting. Setting Down shows or hides the linked controls and
 * clears the other buttons of a radio chain built through NextRadioControl. The icon bitmap and
 * its disabled copy are cached and rebuilt lazily after Icon or TintImage changes.
 */
namespace DataControls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;
    using System.Diagnostics;

	/// <summary>
	/// A transparent button control.
	/// </summary>
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[System.Drawing.ToolboxBitmap(typeof(fcTransparentBar), "TransparentBar.ico")]
	[DefaultProperty("Image")]
	[DefaultEvent("Click")]
	public class fcTransparentButton : UserControl, IDisposable
	{
		#region Private Fields...

        private Container components;		
        /// <summary>
        /// Only Fixed3D gets a painted frame; None enables the one-pixel icon nudge.
        /// </summary>
        private BorderStyle border;
		/// <summary>
		/// Icon rendered at paint size, cached until Icon changes; the disabled copy is derived
		/// from it.
		/// </summary>
		private fcRawBitmap image;
		private fcRawBitmap disabled_image;
		private Icon icon;
		/// <summary>
		/// Current frame style, computed by CalcBorderState or set through State.
		/// </summary>
		private Border3DStyle state;
		private bool down;
		private bool hover;
		private bool pressed;
		private string tooltip;
		private Shortcut accellerator;
		private fcTransparentBar parentBar;
		private fcTheme thisTheme;
		/// <summary>
		/// 0 centres the icon vertically and puts text to its right; any other value puts text
		/// below the icon, and 1 also centres the icon horizontally.
		/// </summary>
		private int textLocation;
		private Control autoHideWhenDown;
		private Control autoShowWhenDown;
		/// <summary>
		/// With prevRadioControl, forms a doubly linked chain of mutually exclusive buttons.
		/// </summary>
		private fcTransparentButton nextRadioControl;
		private fcTransparentButton prevRadioControl;
        private bool bMouseHoverEffect = true;

		#endregion

		#region Public Components + Methods...

		public fcTransparentButton()
		{
			InitializeComponent();
			Width = 40;
			Height = 40;
			Text = "";
			border = BorderStyle.None;
			state = Border3DStyle.Flat;
			// The control paints its whole surface itself, which is why OnPaintBackground does
			// nothing.
			SetStyle(ControlStyles.UserPaint 
				| ControlStyles.Opaque 
				| ControlStyles.ResizeRedraw
			    | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer	, true );
			Cursor = System.Windows.Forms.Cursors.Hand;
			// Empty makes OnPaint use the theme's toolbar foreground brush for text.
			ForeColor = System.Drawing.Color.Empty;
		}
		[Category("Appearance")]
		public override Color BackColor 
		{
			get
			{
				// Always reports Transparent; assigned values are discarded.
				return Color.Transparent;
			}
			set
			{
				// do nothing
			}
		}
		[Category("Appearance")]
		public BorderStyle Border 
		{
			get
			{
				return border;
			}
			set
			{
				border = value;
				Invalidate();
			}
		}
		[Category("Appearance")]
		public string ButtonText
		{
			get
			{
				return Text;
			}
			set
			{
				Text = value;
				// Non-empty text turns this into a text button: the icon is dropped, and the
				// button gets a Fixed3D border in the flat state.
				if ( value != null && value.Length > 0 )
				{
					icon = null;
					border = BorderStyle.Fixed3D;
					state = Border3DStyle.Flat;
					Enabled = Enabled;
				}
				Invalidate();
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				if ( image != null )
				{
					image.Dispose(); 
					image = null;
				}
				if ( disabled_image != null )
				{
					disabled_image.Dispose(); 
					disabled_image = null;
				}
				if(icon!=null)
				{
					icon.Dispose();
				}
				parentBar = null;
				thisTheme = null;
				tooltip = null;
			}
			base.Dispose( disposing );
		}
		public bool Down
		{
			get
			{
				return down;
			}
			set
			{
				SetDownState ( value, true, true );
			}
		}
		private void CalcBorderState()
		{
			// Mapping: down+hover+pressed gives Bump, down+hover gives Etched and down alone gives
			// Sunken; hover+pressed gives SunkenInner, hover alone gives RaisedInner, otherwise
			// Flat. Bump and Flat have no frame colours in OnPaint, so no frame is drawn for them.
			if ( down )
			{
				if ( hover )
				{
					if ( pressed )
					{
						state = Border3DStyle.Bump;
					}
					else
					{
						state = Border3DStyle.Etched;
					}
				}
				else
				{
					state = Border3DStyle.Sunken;
				}
			}
			else if ( hover )
			{
				if ( pressed )
				{
					state = Border3DStyle.SunkenInner;
				}
				else
				{
					state = Border3DStyle.RaisedInner;
				}
			}
			else
			{
				state = Border3DStyle.Flat;
			}
			Invalidate();
		}
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
			}
		}
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Icon Icon
		{
			get
			{
				return icon;
			}
			set
			{
				icon = value;
				image = null;
				disabled_image = null;
				Invalidate();
			}
		}
		public int ImageSize 
		{
			get
			{
				int size = Width;
				if ( Height < size )
				{
					size = Height;
				}
				fcTheme theTheme = fcTheme.AppTheme();
				if ( size > theTheme.ToolbarTheme.IconSize )
				{
					size = theTheme.ToolbarTheme.IconSize;
				}
				// Rounds down to a power of two after taking the smaller side and capping at the
				// theme icon size, e.g. 30x40 with a cap of 32 gives 30 and then 16.
				size = (int) Math.Pow(2, Math.Floor ( Math.Log ( (double) size ) / Math.Log(2) ) );
				return size;
			}
		}
		private void InitializeComponent()
		{
			this.Name = "fcTransparentButton";
			this.Size = new System.Drawing.Size(32, 32);
		}
		public bool MouseHoverEffect {
			get {
				return bMouseHoverEffect;
			} set {
				bMouseHoverEffect = value;
                // The hand cursor appears only while enabled with the effect on; the flag also
                // gates the icon nudge in OnPaint.
                if ( this.Enabled && bMouseHoverEffect ) {
				    this.Cursor = System.Windows.Forms.Cursors.Hand;
                } else {
                    this.Cursor = null;
                }
				Invalidate();
			}
		}
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
		}
		protected override void OnContextMenuChanged(EventArgs e)
		{
			base.OnContextMenuChanged (e);
			// Each plain MenuItem is replaced at the same index by an fcMenuItem carrying its
			// text, its click and its submenu items.
			if ( ContextMenu != null )
			{
				foreach ( MenuItem m in ContextMenu.MenuItems )
				{
					if ( m is fcMenuItem == false )
					{
						fcMenuItem fcM = new fcMenuItem();
						fcM.Text = m.Text;
						// The replacement forwards its click to the original item.
						fcM.Click += delegate { m.PerformClick(); };
						fcM.MergeMenu( (Menu) m );
						// The index is saved before removal so the replacement goes back to the
						// same position.
						int idx = m.Index;
						ContextMenu.MenuItems.Remove( m );
						ContextMenu.MenuItems.Add ( idx, fcM );
					}
				}
			}
		}
		protected override void OnDoubleClick(EventArgs e)
		{
			// Raises a second Click, so a quick double press counts as two clicks.
			OnClick(e);
		}
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
            if ( this.Enabled && bMouseHoverEffect ) {
				this.Cursor = System.Windows.Forms.Cursors.Hand;
            } else {
             	this.Cursor = null;
            }
			// A disabled framed button drops to Flat; while disabled, no frame is drawn.
			if ( !Enabled && border == BorderStyle.Fixed3D )
			{
				state = Border3DStyle.Flat;
			}
			Invalidate();
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			if (Enabled) 
			{
				hover = true;
				CalcBorderState();
			}
			base.OnMouseEnter (e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			hover = false;
			CalcBorderState();
			base.OnMouseLeave (e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ( Enabled )
			{
				// With a context menu, a press opens the menu under the button and returns without
				// pressing or raising MouseDown.
				if ( ContextMenu != null )
				{
					ContextMenu.Show( this, new Point ( 0, Height ) );
					return;
				}
				else
				{
					// Capture keeps mouse messages coming here so the release is seen even outside
					// the button.
					Capture = true;
					pressed = true;
					CalcBorderState();
				}
			}
			base.OnMouseDown (e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if ( Enabled || Capture )
			{
				Capture = false;
				pressed = false;

				// Radio buttons always latch down on release and cannot be clicked up; buttons
				// with auto hide/show controls toggle; the rest stay momentary.
				if ( nextRadioControl != null || prevRadioControl != null )
				{
					Down = true;
				}
				else if ( AutoHideWhenDown != null || AutoShowWhenDown != null )
				{
					Down = !down; 
				}

				CalcBorderState();
			}
			base.OnMouseUp (e);
		}
		public fcTheme Theme
		{
			get
			{
				// Falls back to the application theme on every read.
				return (thisTheme!=null) ? thisTheme : fcTheme.AppTheme();
			}
			set
			{
				thisTheme=value;
			}
		}
		public int TextLocation 
		{
			get
			{
				return textLocation;
			}
			set
			{
				textLocation = value;
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				fcTheme theme = Theme;		
				// Builds a rounded outline with corner arcs of size 10. path0 and path1 are its
				// top-left and bottom-right halves, split at 135 and 315 degrees. path2 and path3
				// are the same halves inset one pixel. For a 40x40 button, r=39, b=40, x2=29,
				// y2=30.
				float radius = 10.0F;
				float x = 0.0F;
				float y = 0.0F;
				float r = this.Width - 1;
				float b = this.Height;

				float x0 = x;
				float y0 = y;
				float x1 = x + radius;
				float y1 = y + radius;
				float x2 = r-radius;
				float y2 = b-radius;
				float x3 = r;
				float y3 = b;
				GraphicsPath path0 = new GraphicsPath();
				path0.AddArc( x0, y2, radius, radius, 135, 45 );
				path0.AddLine( x0, y2, x0, y1);
				path0.AddArc( x0, y0, radius, radius, 180, 90 );
				path0.AddLine( x1, y0, x2, y0);
				path0.AddArc( x2, y0, radius, radius, 270, 45 );

				GraphicsPath path1 = new GraphicsPath();
				path1.AddArc( x2, y0, radius, radius, 315, 45 );
				path1.AddLine( x3, y1, x3, y2);
				path1.AddArc( x2, y2, radius, radius, 0, 90 );
				path1.AddLine( x2, y3, x1, y3);
				path1.AddArc( x0, y2, radius, radius, 90, 45 );

				x0=x0+1;
				y0=y0+1;
				x1=x1+1;
				y1=y1+1;
				x2=x2-1;
				y2=y2-1;
				x3=x3-1;
				y3=y3-1;

				GraphicsPath path2 = new GraphicsPath();
				path2.AddArc( x0, y2, radius, radius, 135, 45 );
				path2.AddLine( x0, y2, x0, y1);
				path2.AddArc( x0, y0, radius, radius, 180, 90 );
				path2.AddLine( x1, y0, x2, y0);
				path2.AddArc( x2, y0, radius, radius, 270, 45 );

				GraphicsPath path3 = new GraphicsPath();
				path3.AddArc( x2, y0, radius, radius, 315, 45 );
				path3.AddLine( x3, y1, x3, y2);
				path3.AddArc( x2, y2, radius, radius, 0, 90 );
				path3.AddLine( x2, y3, x1, y3);
				path3.AddArc( x0, y2, radius, radius, 90, 45 );

				if ( this.Parent != null && this.Parent is fcTransparentBar )
				{
					fcTransparentBar bar = this.Parent as fcTransparentBar;
					// A parent bar paints its own background under the button's bounds.
					bar.PaintRegion ( e.Graphics, this.Bounds );
				}
				else
				{
					// Translating into parent coordinates lines the brush up with the parent's
					// background before filling this button's bounds.
					e.Graphics.TranslateTransform ( - this.Left, - this.Top );
					Brush brush = ( parentBar == null ) ? theme.toolbar.Background.CreateBrush( this.Bounds ) : parentBar.Fill;
					e.Graphics.Clear ( Color.White );
					e.Graphics.FillRectangle ( brush, this.Bounds );
					e.Graphics.ResetTransform();
					brush.Dispose();						
				}

				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

				int imgSz = ImageSize;
				int xpos = 2;
				int ypos = 2;
				if ( icon != null )
				{
					if ( image == null )
					{
						// Rendered 4 pixels smaller than ImageSize to leave a 2-pixel margin.
						image = new fcRawBitmap ( icon, imgSz - 4, imgSz - 4 );
					}

					if ( TextLocation == 0 )
					{
						// Vertically centred, e.g. height 40 and bitmap 28 gives ypos 6.
						ypos = ( this.Height - image.Bitmap.Height ) / 2;
					}

					if ( Text == null || Text.Length == 0 || TextLocation == 1 )
					{
						xpos = ( this.Width - image.Bitmap.Width ) / 2;
					}
					else
					{
						xpos = ypos;
					}

					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;		
					if ( Enabled )
					{
						e.Graphics.DrawImage( image.Bitmap, xpos, ypos );
					}
					else
					{
						if ( disabled_image == null )
						{
							// The disabled copy is made from the enabled bitmap the first time a
							// disabled paint needs it.
							disabled_image = new fcRawBitmap ( new Bitmap ( image.Bitmap ) );
							disabled_image.MakeDisabled();
						}
						e.Graphics.DrawImage( disabled_image.Bitmap, xpos, ypos );
					}

					switch ( border )
					{
						case BorderStyle.None:
							if ( icon != null && bMouseHoverEffect )
							{
								// Draws the icon again over the first copy: one pixel up-left
								// while hovered, one pixel down-right while down and not hovered.
								switch ( state )
								{
									case Border3DStyle.RaisedInner:
										e.Graphics.DrawImage( image.Bitmap, xpos - 1, ypos - 1 );						
										break;
									case Border3DStyle.Sunken:
										e.Graphics.DrawImage( image.Bitmap, xpos + 1, ypos + 1 );						
										break;
								}
							}
							break;
					}

					// Moves the text origin past the icon, or below it with x back at 0.
					if ( TextLocation == 0 )
					{
						xpos += image.Bitmap.Width;
					}
					else
					{
						xpos = 0;
						ypos += image.Bitmap.Height;
					}        
					
				}

				if ( Text != null && Text.Length > 0 )
				{
					Brush fgBrush;
					if ( ForeColor != Color.Empty )
					{
						fgBrush = new SolidBrush ( ForeColor );
					}
					else
					{
						fgBrush = theme.ToolbarTheme.Foreground.CreateBrush( this.ClientRectangle );
					}

					if ( xpos > 0 )
					{
						// Leaves a 4-pixel gap between the icon and the text.
						xpos += 4;
					}
					fcTheme.DrawMnemonicString ( e.Graphics, Text, this.Font, 
						new Rectangle( xpos, ypos,
						this.ClientRectangle.Width - xpos,
						this.ClientRectangle.Height - ypos ), fgBrush );
				}

				// draw the border
				if ( Enabled )
				{ 
					Color colorTopHighlight = Color.Transparent;
					Color colorBottomHighlight = Color.Transparent;
					Color colorTopShadow = Color.Transparent;
					Color colorBottomShadow = Color.Transparent;
					// Only Fixed3D picks frame colours; a colour left transparent skips its path.
					// Highlights go on the inset paths and shadows on the outer ones.
					switch ( border )
					{
						case BorderStyle.Fixed3D:
							switch ( state )
							{
								case Border3DStyle.Etched:
									colorTopShadow = Color.FromArgb ( 128, Color.Silver );
									colorTopHighlight = Color.FromArgb ( 224, Color.DarkGray ); 
									colorBottomHighlight = colorTopShadow;
									colorBottomShadow = colorTopHighlight;
									break;
								case Border3DStyle.Raised:
									colorBottomHighlight = Color.FromArgb ( 128, Color.DarkGray );
									colorTopHighlight = Color.FromArgb ( 224, Color.Silver ); 
									colorBottomShadow = Color.FromArgb ( 128, Color.DarkGray ); 
									colorTopShadow = Color.FromArgb ( 224, Color.Silver ); 
									break;
								case Border3DStyle.RaisedInner:
									colorBottomHighlight = Color.FromArgb ( 128, Color.DarkGray );
									colorTopHighlight = Color.FromArgb ( 224, Color.Silver ); 						
									break;
								case Border3DStyle.RaisedOuter:
									colorBottomShadow = Color.FromArgb ( 128, Color.DarkGray );
									colorTopShadow = Color.FromArgb ( 224, Color.Silver );
									break;
								case Border3DStyle.Sunken:
									colorTopShadow = Color.FromArgb ( 224, Color.DarkGray );
									colorTopHighlight = colorTopShadow;
									colorBottomShadow = Color.FromArgb ( 128, Color.Silver );
									colorBottomHighlight = colorBottomShadow;
									break;
								case Border3DStyle.SunkenInner:
									colorTopHighlight = Color.FromArgb ( 224, Color.DarkGray );
									colorBottomHighlight = Color.FromArgb ( 128, Color.Silver );
									break;
								case Border3DStyle.SunkenOuter:
									colorTopShadow = Color.FromArgb ( 224, Color.DarkGray );
									colorBottomShadow = Color.FromArgb ( 128, Color.Silver );
									break;
							}
							break;
					}                

					if ( colorTopHighlight.A > 0 )
					{
						Pen pen = new Pen ( colorTopHighlight, 1.0F );
						e.Graphics.DrawPath ( pen, path2);
						pen.Dispose();
					}

					if ( colorBottomHighlight.A > 0 )
					{
						Pen pen = new Pen ( colorBottomHighlight, 1.0F );
						e.Graphics.DrawPath ( pen, path3);
						pen.Dispose();
					}

					if ( colorTopShadow.A > 0 )
					{                    
						Pen pen = new Pen ( colorTopShadow, 1.0F );
						e.Graphics.DrawPath ( pen, path0);
						pen.Dispose();
					}

					if ( colorBottomShadow.A > 0 )
					{
						Pen pen = new Pen ( colorBottomShadow, 1.0F );
						e.Graphics.DrawPath ( pen, path1);
						pen.Dispose();
					}
				}
			}
			catch (Exception x)
			{
				// Paint errors go to the Windows event log under the product name, and
				// base.OnPaint still runs.
				EventLog.WriteEntry( Application.ProductName, x.Message + "\r\n" + x.StackTrace );
			}
			
			base.OnPaint (e);
		}
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// do nothing
		}
		protected override void OnParentChanged(EventArgs e)
		{
			if ( Parent != null && Parent is fcTransparentBar )
			{
				// Cached for the background brush and tooltip registration.
				parentBar = Parent as fcTransparentBar;
			}
			else
			{
				parentBar = null;
			}
			base.OnParentChanged (e);
		}
		private void SetDownState(bool value, bool propagateLeft, bool propagateRight)
		{
			// Linked controls and the frame change only when down actually changes.
			if ( down != value )
			{
				down = value; 
				CalcBorderState();
				if ( AutoHideWhenDown != null ) 
				{
					AutoHideWhenDown.Visible = !down;
				}
				if ( AutoShowWhenDown != null )
				{
					AutoShowWhenDown.Visible = down;
				}
			}

			// Clearing walks left only leftward and right only rightward, so it ends at both chain
			// ends, e.g. in A-B-C setting B clears A and C once each. It runs even when the value
			// is false or unchanged.
			if ( prevRadioControl != null )
			{
				if ( propagateLeft )
				{
					prevRadioControl.SetDownState ( false, true, false );
				}
			}

			if ( nextRadioControl != null )
			{
				if ( propagateRight )
				{
					nextRadioControl.SetDownState ( false, false, true );
				}
			}
		}
		[Category("Behaviour")]
		public Shortcut Shortcut
		{
			get
			{
				return accellerator;
			}
			set
			{
				accellerator = value;
			}
		}
		[Category("Appearance")]
		public Border3DStyle State 
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
				Invalidate();
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}
		public void TintImage ( double redScale, double greenScale, double blueScale, double alphaScale )
		{
			if ( icon != null )
			{
				// Without a cached image, it builds one at the full ImageSize, without the 4-pixel
				// margin OnPaint uses.
				if ( image == null )
				{
					int imgSz = ImageSize;
					image = new fcRawBitmap ( icon, imgSz, imgSz );
				}
				// Tints the cached bitmap in place; the disabled copy is dropped so it is rebuilt
				// from the tinted one. No repaint is requested here.
				image.Tint ( redScale, greenScale, blueScale, alphaScale );
				disabled_image = null;
			}
		}
		[Category("Behaviour")]
		public string Tooltip
		{
			get
			{
				return tooltip;
			}
			set
			{
				tooltip = value;
				// Only the displayed text gets the shortcut prefix, e.g. "F5: Refresh"; the stored
				// value stays plain. The prefix reflects the Shortcut value at the time of this
				// set.
				if ( accellerator != Shortcut.None )
				{
					value = accellerator.ToString() + ": " + value;
				}
				// Registered only if the button already sits on a bar.
				if ( parentBar != null ) 
				{
					parentBar.ToolTip.SetToolTip ( this, value );
				}
			}
		}
		public Control AutoHideWhenDown
		{
			get
			{
				return autoHideWhenDown;
			}
			set
			{
				autoHideWhenDown = value;
			}
		}
		public Control AutoShowWhenDown
		{
			get
			{
				return autoShowWhenDown;
			}
			set
			{
				autoShowWhenDown = value;
			}
		}
		public fcTransparentButton NextRadioControl
		{
			get
			{
				return nextRadioControl;
			}
			set
			{
				// First unlinks this button by joining its old neighbours, then inserts it just
				// before value, e.g. C.NextRadioControl = B on chain A-B gives A-C-B. Null only
				// unlinks.
				if ( nextRadioControl != null )
				{
					nextRadioControl.prevRadioControl = prevRadioControl;
				}
				if ( prevRadioControl != null )
				{
					prevRadioControl.nextRadioControl= nextRadioControl;
				}
				nextRadioControl = value;
				prevRadioControl = null;
				if ( nextRadioControl != null )
				{
					prevRadioControl = nextRadioControl.prevRadioControl;
					nextRadioControl.prevRadioControl = this;
				}
				if ( prevRadioControl != null )
				{
					prevRadioControl.nextRadioControl = this;
				}
			}
		}
		void IDisposable.Dispose()
		{
			// Unlinks from the radio chain and drops the linked controls before the normal
			// dispose.
			NextRadioControl = null;
			autoHideWhenDown = null;
			autoShowWhenDown = null;
			Dispose();
			icon = null;
			image = null;
			disabled_image = null;
		}
		#endregion
	 }
}
