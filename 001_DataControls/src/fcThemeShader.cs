/*
 * Holds a fill description (colours, an angle and an optional texture image) that is loaded from
 * and saved to a registry key, and turns it into a GDI+ brush. CreateBrush picks the brush kind by
 * the number of colours, and when a texture is set it paints the texture and then the gradient
 * into a bitmap that becomes the brush. The brush field caches that result. Setters that change
 * colours, angle or texture clear the cache and call OnChange, which forwards to the parent
 * element.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;



namespace DataControls
{
	public class fcThemeShader
	{				
		internal fcThemeElement parent;
		internal Image texture;          
		internal string texture_source;
		internal Color[] colors;
		internal float angle;
		internal Brush brush;            // backing store for the brush


		public fcThemeShader(fcThemeElement parent, 
			RegistryKey loadFrom, 
			Color defaultDark, 
			Color defaultLight, 
			float defaultAngle)
		{
			this.parent = parent;
			// Light comes first, so a two-colour gradient runs from the light colour at the start
			// to the dark colour at the end.
			this.colors = new Color[]{ defaultLight, defaultDark };
			this.angle = defaultAngle;

			if(loadFrom != null)
			{
				texture_source = (string)loadFrom.GetValue("Texture",texture_source);
				if(texture_source != null && File.Exists(texture_source))
				{
					texture = Image.FromFile(texture_source,true);
				}

				// Passing the current ColorString as the default keeps the two default colours
				// when the key has no "Colours" value; the angle is stored under the "FontSize"
				// value name.
				ColorString = loadFrom.GetValue("Colours", ColorString).ToString();
				angle = Convert.ToSingle(loadFrom.GetValue("FontSize",angle));
			}
		}

		private fcThemeShader()
		{ }

		/// <summary>
		/// The text form is each colour's ARGB value in hex, joined by ';'. For example, opaque red
		/// then blue gives "0xFFFF0000;0xFF0000FF". Convert.ToInt32 with base 16 accepts the "0x"
		/// prefix when reading it back. An empty array gives null, which Save turns into deleting
		/// the value.
		/// </summary>
		internal string ColorString
		{
			get
			{
				string result = "";
				foreach(Color cl in colors)
				{
					result += ";0x" + cl.ToArgb().ToString("X");
				}
				if(result.Length > 0)
				{
					return result.Substring(1);
				}
				return null;
			}
			set
			{
				string[] sources = value.Split(new char[] { ';' });
				colors = new Color[sources.Length];
				for(int i = 0; i < sources.Length; i++)
				{
					colors[i] = Color.FromArgb( Convert.ToInt32(sources[i],16) );
				}
			}
		}

		//generates a brush using the theme as a template
		public Brush CreateBrush(Rectangle toFill)
		{
			int noOfSources = colors==null? 0 : colors.Length;

			switch(noOfSources)
			{
				case 0	: 
					brush = Brushes.Transparent;
					break;
				case 1 :
					brush = new SolidBrush(colors[0]);
					break;
				case 2 :
					LinearGradientBrush twoC_Brush = new LinearGradientBrush(toFill,colors[0],colors[1],angle,true);
					brush = twoC_Brush;
					break;
				default:
					ColorBlend c = new ColorBlend(noOfSources);
					c.Colors = colors;
					c.Positions = new float[noOfSources];
					for(int index = 0; index < noOfSources; index++)
					{
						// Stops are spread evenly from 0 to 1, as InterpolationColors requires;
						// four colours give 0, 1/3, 2/3 and 1.
						c.Positions[index] = (float)(index)/(noOfSources-1);
					}
					LinearGradientBrush multiC_Brush = 
						new LinearGradientBrush(toFill, colors[0], colors[colors.Length-1], angle,true);
					multiC_Brush.InterpolationColors = c;
					
					brush = multiC_Brush;
					break;
			}
			
			if(texture == null)
			{
				return brush;
			}

			//use the gradient as a mask over the texture
			Bitmap maskBitmap = new Bitmap(toFill.Width,toFill.Height,PixelFormat.Format32bppArgb);
			
			Graphics gr = Graphics.FromImage(maskBitmap);
			if(noOfSources == 0)
			{
				gr.Clear(Color.Black);      // there is no colour to use
			}
			else
			{
				gr.Clear(colors[0]);
			}

			TextureBrush tb = new TextureBrush(texture,System.Drawing.Drawing2D.WrapMode.TileFlipXY);
			// Starting at (-Left, -Top) lines the texture tiling up with the surface origin rather
			// than the rectangle's corner.
			gr.FillRectangle(tb,-toFill.Left,-toFill.Top,toFill.Right,toFill.Bottom);
			// The gradient is drawn over the texture, so only its translucent colours let the
			// texture show through.
			gr.FillRectangle(brush,0,0,toFill.Width,toFill.Height);


			brush = new TextureBrush(maskBitmap);
			return brush;
		}

		public void Save(RegistryKey saveTo)
		{
			if(saveTo == null) return;
			
			if(texture_source == null)
			{
				saveTo.DeleteValue("Texture",false);
			}
			else
			{
				saveTo.SetValue("Texture",texture_source);
			}

			string colorString = ColorString;
			if(colorString == null)
			{
				saveTo.DeleteValue("Colours",false);
			}
			else
			{
				saveTo.SetValue("Colours",colorString);
			}

			saveTo.SetValue("FontSize",angle);
		}


		internal void OnChange()
		{
			parent.OnChange();
		}
	
	#region members

		[Category("Appearance")]
		public float Angle
		{
			get{return angle;}
			set
			{
				// Wraps the value into 0 up to but not including 360. For example, 370 becomes 10,
				// -30 becomes 330, and -360 and 0 both become 0.
				if(value > 0)
				{
					value -= 360f * (float)Math.Floor(value / 360);
				}
				else
				{
					value += 360f * (float)Math.Ceiling(value / -360);
				}
				if(angle == value) return;
				angle = value;
				brush = null;
				
				OnChange();
			}
		}

		[Category("Appearance")]
		public Brush Brush
		{
			get
			{
				// The brush is built lazily at 32×32, or at the texture's size when there is one,
				// and then cached until a setter clears it.
				if(brush == null)
				{
					int width = 32;
					int height = 32;
					if(texture != null)
					{
						width = texture.Width;
						height = texture.Height;
					}
					brush = CreateBrush(new Rectangle(0,0,width,height));				
				}
				return brush;
			}
			set
			{
				if(brush == value) return;
				brush = value;
				OnChange();
			}
		}

		[Category("Appearance")]
		public Color[] ColorArray
		{
			set
			{
				colors = value;				
				brush = null;
				OnChange();
			}
		}

		
		public int Colors
		{
			get
			{
				if(colors == null)
				{
					return 0;
				}
				return colors.Length;
			}
		}


		public Color this[int index]
		{
			get
			{
				// An out-of-range index reads as Color.Empty rather than throwing.
				if(index < 0 || index >= colors.Length) return Color.Empty;
				return colors[index];
			}
			set
			{
				if(index < 0)
				{
					throw new Exception("Color index can't be less than zero");
				}
				
				// Setting past the end grows the array. For example, with two colours, setting
				// index 3 gives length 4, and slot 2 is left as an empty Color.
				if(colors == null || index >= colors.Length)
				{
					//resize it to fit
					Color[] newColors = new Color[index+1];
					if(colors != null)
					{
						colors.CopyTo(newColors,0);
					}
					colors = newColors;
				}

				if(colors[index] == value) return;
				colors[index] = value;
				brush = null;
				OnChange();
			}
		}      

		public Image Texture
		{
			get{return texture;}
			set
			{
				if(texture == value) return;
				texture = value;
				brush = null;
				OnChange();
			}
		}

		public string TextureSource
		{
			get{return texture_source;}
			set
			{
				texture_source = value;
				if(texture_source != null && File.Exists(texture_source))
				{
					try
					{
						// This goes through Texture so the cache is cleared and OnChange fires. If
						// the load fails, both texture and source are cleared; if the file is
						// missing, the path is kept but the texture is cleared.
						Texture = Image.FromFile(texture_source,true);
					}
					catch
					{	// can't load the file
						Texture = null;
						texture_source = null;
					}
				}
				else
				{
					Texture = null;
				}
			}
		}

#endregion


		//returns a target clone
		public fcThemeShader Clone(fcThemeElement parent)
		{
			// Only the colour array is copied; texture and cached brush are shared with this
			// instance.
			return new fcThemeShader()
			{
				texture_source = texture_source,
				texture = texture,
				parent = parent,
				colors = (Color[])colors.Clone(),
				brush = brush,
				angle = angle
			};
		}

		/// <summary>
		/// Copies the snapshot back without calling OnChange, so the parent is not notified.
		/// </summary>
		public void Restore(fcThemeShader clone)
		{
			texture = clone.texture;
			texture_source = clone.texture_source;
			colors = (Color[])clone.colors.Clone();
			angle = clone.angle;
			brush = clone.brush;
		}
	}
}
