using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace DataControls
{
	/// <summary>
	/// A button with a gradient background
	/// </summary>
	[DefaultProperty("ShadeFrom")]
	public class fcShadedButton : System.Windows.Forms.Button
	{
		private System.ComponentModel.Container components = null;
		private ArrayList colors = new ArrayList();
		private ArrayList positions = new ArrayList();
		private float angle = 45.0f;

		public fcShadedButton()
		{
			InitializeComponent();
			// Not opaque, so the background pass still runs and paints the gradient under the
			// text.
			SetStyle( ControlStyles.Opaque, false );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		[
		Browsable( true ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		/// <summary>
		/// Gets/sets the starting color
		/// </summary>
		public Color ShadeFrom
		{
			get
			{
				if ( colors.Count == 0 )
				{
					return BackColor;
				}
				return (Color) colors[ 0 ];
			}
			set
			{
				// With no colours this becomes the first entry; otherwise only the first entry is
				// replaced.
				if ( colors.Count == 0 )
				{
					colors.Add( value );
				}
				else
				{
					colors[ 0 ] = value;
				}
				// Cached brushes are built from the colours, so they are dropped and rebuilt on
				// the next paint.
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		[
		Browsable( true ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		/// <summary>
		/// Gets/sets the ending color
		/// </summary>
		public Color ShadeTo
		{
			get
			{
				if ( colors.Count == 0 )
				{
					return BackColor;
				}
				return (Color) colors[ colors.Count - 1 ];
			}
			set
			{
				// With fewer than two colours the value is appended, so it becomes the last entry;
				// with one colour already set it becomes the second.
				if ( colors.Count == 0 )
				{
					colors.Add( BackColor );
				}
				if ( colors.Count < 2 )
				{
					colors.Add( value );
				}
				else
				{
					colors[ colors.Count - 1 ] = value;
				}
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		[
		Browsable( true ),
		DefaultValue( null )
		]
		/// <summary>
		/// Gets/sets an array of colours. The first and last colours also determine the gradient from and to colours
		/// </summary>
		public Color[] ShadeColours
		{
			get
			{
				if ( colors.Count == 0 )
				{
					return null;
				}
				return colors.ToArray( typeof( Color ) ) as Color[];
			}
			set
			{
				// Replaces the whole list; the first and last entries then also serve as ShadeFrom
				// and ShadeTo.
				colors.Clear();
				if ( value != null )
				{
					colors.AddRange( value );
				}
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		[
		Browsable( true ),
		DefaultValue( null )
		]
		/// <summary>
		/// Gets/sets an array of positions (0-1) for each corresponding colour in the ShadeColours property
		/// </summary>
		public float[] ShadePositions
		{
			get
			{
				// Positions are regenerated evenly whenever their count no longer matches the
				// colours, so stale or mismatched positions are discarded here.
				if ( positions.Count != colors.Count )
				{
					positions.Clear();
					// Even spacing, e.g. three colours give 0, 0.5 and 1. With one colour only 0
					// is added.
					for ( int i = 0; i < colors.Count; i++ )
					{
						positions.Add( colors.Count == 1 ? 0.0f : (float) i / ( colors.Count - 1 ) );
					}
				}
				return positions.ToArray( typeof( float ) ) as float[];
			}
			set
			{
				positions.Clear();
				positions.AddRange( value );
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		[
		Browsable( true ),
		DefaultValue( 45 )
		]
		/// <summary>
		/// Gets/sets the angle of the gradient
		/// </summary>
		public float ShadeAngle
		{
			get
			{
				return angle;
			}
			set
			{
				// Wraps the angle into 0 to 360, e.g. 405 gives 45 and -90 gives 270.
				angle = ( value / 360 );
				angle -= (float) Math.Floor( angle );
				angle *= 360;
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Overrides the default paint method to paint the border
		/// </summary>
		protected override void OnPaint( PaintEventArgs e )
		{
			// ask for the "default" client rectangle and offset the rectangle based on the button "style"
			// this way we get the correct area in which to paint the text.
			RectangleF rc = this.ClientRectangle;
			// Insets match the area the standard and popup styles keep for their own borders;
			// other styles use the whole client area.
			switch ( this.FlatStyle )
			{
				case FlatStyle.Standard :
					rc = new RectangleF( 2, 2, this.ClientSize.Width - 4, this.ClientSize.Height - 4 );
					break;
				case FlatStyle.Popup :
					rc = new RectangleF( 1, 1, this.ClientSize.Width - 2, this.ClientSize.Height - 2 );
					break;
			}

			// see if we have an image to draw
			if ( this.Image != null )
			{
				// ok so we have an image.
				float x=rc.Left, y=rc.Top;
				// find out where to draw the image, taking the image align into account
				// this will be the top-left corner of the drawing
				float iw=this.Image.Width, ih=this.Image.Height;
				switch ( this.ImageAlign )
				{
					case ContentAlignment.TopLeft :
						break;
					case ContentAlignment.TopCenter :
						x += ( rc.Width - iw ) / 2;
						break;
					case ContentAlignment.TopRight :
						x = rc.Right - iw;
						break;
					case ContentAlignment.MiddleLeft :
						y += ( rc.Height - ih ) / 2;
						break;
					case ContentAlignment.MiddleCenter :
						x += ( rc.Width - iw ) / 2;
						y += ( rc.Height - ih ) / 2;
						break;
					case ContentAlignment.MiddleRight :
						x = rc.Right - iw;
						y += ( rc.Height - ih ) / 2;
						break;
					case ContentAlignment.BottomLeft :
						y = rc.Bottom - ih;
						break;
					case ContentAlignment.BottomCenter :
						x += ( rc.Width - iw ) / 2;
						y = rc.Bottom - ih;
						break;
					case ContentAlignment.BottomRight :
						x = rc.Right - iw;
						y = rc.Bottom - ih;
						break;
				}
				// finally, draw the image in the correct location
				e.Graphics.DrawImage( this.Image, x, y );
			}
			// see if we have text to draw
			if ( this.Text != null )
			{
				// ok, we have text too! use the button's font, text colour and alignment and draw it onto the button
				Font font = this.Font;
				// HotkeyPrefix.Show underlines the character after an ampersand instead of
				// printing the ampersand.
				StringFormat format = new StringFormat();
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				switch ( this.TextAlign )
				{
					case ContentAlignment.TopLeft :
						break;
					case ContentAlignment.TopCenter :
						format.Alignment = StringAlignment.Center;
						break;
					case ContentAlignment.TopRight :
						format.Alignment = StringAlignment.Far;
						break;
					case ContentAlignment.MiddleLeft :
						format.LineAlignment = StringAlignment.Center;
						break;
					case ContentAlignment.MiddleCenter :
						format.Alignment = StringAlignment.Center;
						format.LineAlignment = StringAlignment.Center;
						break;
					case ContentAlignment.MiddleRight :
						format.Alignment = StringAlignment.Far;
						format.LineAlignment = StringAlignment.Center;
						break;
					case ContentAlignment.BottomLeft :
						format.LineAlignment = StringAlignment.Far;
						break;
					case ContentAlignment.BottomCenter :
						format.Alignment = StringAlignment.Center;
						format.LineAlignment = StringAlignment.Far;
						break;
					case ContentAlignment.BottomRight :
						format.Alignment = StringAlignment.Far;
						format.LineAlignment = StringAlignment.Far;
						break;
				}
				Brush brush = new SolidBrush( this.ForeColor );
				e.Graphics.DrawString( this.Text, font, brush, rc, format );
			}

			// only draw a border if we have to (button not pressed, flat style, etc)
			bool drawBorder = false;
			// This bevel is drawn only with fewer than two colours; with a gradient the border
			// comes from OnPaintBackground instead.
			switch ( this.FlatStyle )
			{
				case FlatStyle.Popup :
					// must have mouse over the button on a Popup FlatStyle...
					drawBorder = ( mouseOver && colors.Count < 2 );
					break;
				case FlatStyle.Standard :
					// or just A standard flatstyle. this will draw a border around the button for all states
					drawBorder = colors.Count < 2;
					break;
			}
			if ( drawBorder )
			{
				// drawing the standard border...
				int x = 0, y = 0, x2, y2;
				// x2 holds the bottom edge and y2 the right edge, so the lines below pair them
				// that way round.
				x2 = ClientSize.Height - 1;
				y2 = ClientSize.Width - 1;
				Pen pen;
				pen = new Pen( SystemBrushes.ControlLight, 1.0f );
				e.Graphics.DrawLine( pen, x, x2, x, y );
				e.Graphics.DrawLine( pen, x, y, y2, y );
				pen = new Pen( SystemBrushes.ControlDarkDark, 1.0f );
				e.Graphics.DrawLine( pen, y2, y, y2, x2 );
				e.Graphics.DrawLine( pen, y2, x2, x, x2 );
				// Steps one pixel inwards for the inner bevel line.
				x++;
				y++;
				x2--;
				y2--;
				pen = new Pen( SystemBrushes.ControlLightLight, 1.0f );
				e.Graphics.DrawLine( pen, x, x2, x, y );
				e.Graphics.DrawLine( pen, x, y, y2, y );
				pen = new Pen( SystemBrushes.ControlDark, 1.0f );
				e.Graphics.DrawLine( pen, y2, y, y2, x2 );
				e.Graphics.DrawLine( pen, y2, x2, x, x2 );
			}
		}

		bool mouseOver = false, mouseDown = false;
		Brush backBrush, borderBrush;

		/// <summary>
		/// Overrides the default background paint event to paint the gradient
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			// paint the gradient using our knowledge of the colors and angle
			Rectangle rect = this.ClientRectangle;
			bool drawBorder = false;
			switch ( this.FlatStyle )
			{
				case FlatStyle.Popup :
					// must have mouse over the button on a Popup FlatStyle...
					drawBorder = ( mouseOver && colors.Count >= 2 );
					break;
				case FlatStyle.Standard :
					// or just A standard flatstyle. this will draw a border around the button for all states
					drawBorder = colors.Count >= 2;
					break;
			}
			// if we're supposed to draw a border, do it here using a rectangle
			if ( drawBorder )
			{
				if ( borderBrush == null )
				{
					// the border gradient is turned 90 degrees against the background gradient
					float ang = ( mouseDown ? angle - 90 : angle + 90 );
					if ( colors.Count == 2 )
					{
						borderBrush = new LinearGradientBrush( ClientRectangle, ShadeFrom, ShadeTo, ang );
					}
					else
					{
						LinearGradientBrush br = new LinearGradientBrush( ClientRectangle, ShadeFrom, ShadeTo, ang );
						// The ColorBlend gets one position per colour; ShadePositions rebuilds
						// evenly spaced positions when the counts differ.
						ColorBlend blend = new ColorBlend( colors.Count );
						blend.Colors = ShadeColours;
						blend.Positions = ShadePositions;
						br.InterpolationColors = blend;
						borderBrush = br;
					}
				}
				pevent.Graphics.FillRectangle( borderBrush, rect );
				// The background is then filled two pixels inside, leaving the gradient border
				// showing around it.
				rect = new Rectangle( 2, 2, rect.Width - 4, rect.Height - 4 );
			}

			// and finally, a brush for the background
			if ( backBrush == null )
			{
				// have we no colors?
				if ( colors.Count == 0 )
				{
					// ok no colors, so just use the normal background paint and exit this function
					base.OnPaintBackground( pevent );
					return;
				}
				// have we just 1 colour?
				else if ( colors.Count == 1 )
				{
					// if we have transparent colour and background
					// colour is non-trasparent, then toggle
					// base painting so to allow control's background
					// color to be seen.  If not, draw the background
					// as normal.
					if ( ShadeFrom== Color.Transparent )
					{
						base.OnPaintBackground( pevent );
						return;
					}
					backBrush = new SolidBrush( ShadeFrom );
				}
				// have we just 2 colours only?
				else if ( colors.Count == 2 )
				{
					// The brush is sized to the client area when it is built; any later change
					// that keeps the cache must reset the brush.
					backBrush = new LinearGradientBrush( this.ClientRectangle, ShadeFrom, ShadeTo, angle );
				}
				// otherwise I'll have to support the different colours across the gradient: HARD WORK!
				else
				{
					LinearGradientBrush br = new LinearGradientBrush( this.ClientRectangle, ShadeFrom, ShadeTo, angle );
					ColorBlend blend = new ColorBlend( colors.Count );
					blend.Colors = ShadeColours;
					blend.Positions = ShadePositions;
					br.InterpolationColors = blend;
					backBrush = br;
				}
			}
			pevent.Graphics.FillRectangle( backBrush, rect );
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );
			backBrush = null;
			borderBrush = null;
			Invalidate();
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			base.OnMouseEnter( e );
			mouseOver = true;
			// only need to bother repainting if this is a popup flat style
			if ( this.FlatStyle == FlatStyle.Popup )
			{
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			base.OnMouseLeave( e );
			mouseOver = false;
			// only need to bother repainting if this is a popup flat style
			if ( this.FlatStyle == FlatStyle.Popup )
			{
				backBrush = null;
				borderBrush = null;
				Invalidate();
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );
			// Pressing and releasing reverse the border angle, so both brushes are rebuilt.
			mouseDown = true;
			backBrush = null;
			borderBrush = null;
			Invalidate();
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			mouseDown = false;
			backBrush = null;
			borderBrush = null;
			Invalidate();
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

		}

		#endregion
	}
}
