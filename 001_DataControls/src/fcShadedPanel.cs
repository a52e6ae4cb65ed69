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
	/// A panel with a gradient background
	/// </summary>
	[DefaultProperty("ShadeFrom")]
	public class fcShadedPanel : System.Windows.Forms.Panel
	{
		private System.ComponentModel.Container components = null;
		private ArrayList colors = new ArrayList();
		private ArrayList positions = new ArrayList();
		private float angle = 45.0f;

		public fcShadedPanel()
		{
			InitializeComponent();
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
				if ( colors.Count == 0 )
				{
					colors.Add( value );
				}
				else
				{
					colors[ 0 ] = value;
				}
				brush = null;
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
				if ( colors.Count < 2 )
				{
					if ( colors.Count == 0 )
					{
						colors.Add( BackColor );
					}
					colors.Add( value );
				}
				else
				{
					colors[ colors.Count - 1 ] = value;
				}
				brush = null;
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
				colors.Clear();
				if ( value != null )
				{
					colors.AddRange( value );
				}
				brush = null;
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
				if ( positions.Count != colors.Count )
				{
					positions.Clear();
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
				brush = null;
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
				angle = ( value / 360 );
				angle -= (float) Math.Floor( angle );
				angle *= 360;
				brush = null;
				Invalidate();
			}
		}

		Brush brush;

		/// <summary>
		/// Overrides the default background paint event to paint the gradient
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			if ( brush == null )
			{
				// might be controls fitting the form up exactly
				// display region allows for that.
				Rectangle ClientDisplayRect = new Rectangle( 0, 0, DisplayRectangle.Width, DisplayRectangle.Height );
				// A gradient brush cannot be built over an empty rectangle, so nothing is painted
				// while the panel has no size.
				if ( ClientDisplayRect.Width == 0 || ClientDisplayRect.Height == 0 )
				{
					return;
				}
				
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
					brush = new SolidBrush( ShadeFrom );
				}
				// have we just 2 colours only?
				else if ( colors.Count == 2 )
				{
					brush = new LinearGradientBrush( ClientDisplayRect, ShadeFrom, ShadeTo, angle );
				}
				// otherwise I'll have to support the different colours across the gradient: HARD WORK!
				else
				{
					LinearGradientBrush br = new LinearGradientBrush( ClientDisplayRect, ShadeFrom, ShadeTo, angle );
					// One position per colour; ShadePositions rebuilds them evenly when the counts
					// differ.
					ColorBlend blend = new ColorBlend( colors.Count );
					blend.Colors = ShadeColours;
					blend.Positions = ShadePositions;
					br.InterpolationColors = blend;
					brush = br;
				}
			}
			// Fills only the client area, while the gradient is laid out over the display
			// rectangle.
			pevent.Graphics.FillRectangle( brush, this.ClientRectangle );
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );
			// The cached brush is bound to the old size, so resizing drops it; Invalidate(false)
			// repaints without child controls.
			brush = null;
			Invalidate( false );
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
