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
	/// A label with a gradient background
	/// </summary>
	[DefaultProperty("ShadeFrom")]
	public class fcShadedLabel : System.Windows.Forms.Label
	{
		private System.ComponentModel.Container components = null;
		private ArrayList colors = new ArrayList();
		private ArrayList positions = new ArrayList();
		private float angle = 45.0f;

		public fcShadedLabel()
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
				// The cached brush is built from the colours, so it is dropped and rebuilt on the
				// next paint.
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
				// With fewer than two colours the value is appended, so it becomes the last entry.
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
				// Positions are regenerated evenly when their count no longer matches the colours,
				// e.g. three colours give 0, 0.5 and 1.
				if ( positions.Count != colors.Count )
				{
					positions.Clear();
					for ( int i = 0; i < colors.Count; i++ )
					{
						positions.Add( colors.Count > 1 ? (float) i / ( colors.Count - 1 ) : 0f );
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
				// Wraps the angle into 0 to 360, e.g. 405 gives 45.
				angle = ( value / 360 );
				angle -= (float) Math.Floor( angle );
				angle *= 360;
				brush = null;
				Invalidate();
			}
		}

		Brush brush;

		/// <summary>
		/// Rebuilds the background brush for the new size
		/// </summary>
		protected override void OnResize( EventArgs e )
		{
			brush = null;
			base.OnResize( e );
			Invalidate();
		}

		/// <summary>
		/// Overrides the default background paint event to paint the gradient
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			if ( brush == null )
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
					brush = new SolidBrush( ShadeFrom );
				}
				// have we just 2 colours only?
				else if ( colors.Count == 2 )
				{
					// The brush is sized to the client area when it is built and kept until a
					// property changes or the control is resized.
					brush = new LinearGradientBrush( this.ClientRectangle, ShadeFrom, ShadeTo, angle );
				}
				// otherwise I'll have to support the different colours across the gradient: HARD WORK!
				else
				{
					LinearGradientBrush br = new LinearGradientBrush( this.ClientRectangle, ShadeFrom, ShadeTo, angle );
					// One position per colour; ShadePositions rebuilds them evenly when the counts
					// differ.
					ColorBlend blend = new ColorBlend( colors.Count );
					blend.Colors = ShadeColours;
					blend.Positions = ShadePositions;
					br.InterpolationColors = blend;
					brush = br;
				}
			}
			pevent.Graphics.FillRectangle( brush, ClientRectangle );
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
