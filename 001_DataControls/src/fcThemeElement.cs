/*
 * Represents one themed area: background and foreground fcThemeShader objects, a font and an icon
 * size. The public constructor reads these from a registry key with caller-supplied defaults, and
 * Save writes them back in the same layout. Clone and Restore serve fcTheme's snapshot copying.
 * The Font and IconSize setters forward changes to the owning fcTheme, which raises its Changed
 * event.
 */
using System;
using Microsoft.Win32;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DataControls
{
	public class fcThemeElement
	{
		/*****************************************  Appearance Variables ****************************************/
		internal fcTheme parent;
		internal fcThemeShader background;
		internal fcThemeShader foreground;
		internal System.Drawing.Font font;
		internal int icon_size;

		/**************************************** End Appearance Variables *************************************/
		public fcThemeElement(fcTheme parent, Microsoft.Win32.RegistryKey loadFrom, Color defaultDark, Color defaultLight, float defaultAngle)
		{
			this.parent=parent;
			// Defaults used when a value is missing or no key is given: icon size 32 and the
			// system menu font.
			icon_size=32;
			font=SystemInformation.MenuFont;
			if (loadFrom!=null)
			{
				background=new fcThemeShader(this,loadFrom.CreateSubKey("Background"),defaultDark,defaultLight,defaultAngle);
				foreground=new fcThemeShader(this,loadFrom.CreateSubKey("Foreground"),Color.Black,Color.Brown,defaultAngle);
				// SetValue stores the font name as a string and writes float and bool values as
				// their ToString text, so those are read back through Convert; IconSize is an int
				// stored as a DWORD, so it is cast.
				string s=loadFrom.GetValue("FontFamily",font.FontFamily.Name).ToString();
				float f=Convert.ToSingle(loadFrom.GetValue("FontSize",font.SizeInPoints));
				bool b=Convert.ToBoolean(loadFrom.GetValue("Bold",font.Bold));
				bool i=Convert.ToBoolean(loadFrom.GetValue("Italic",font.Italic));
				// Only bold and italic are kept; other styles of the stored or system font, such
				// as underline, are dropped.
				font=new Font(s,f,(b?FontStyle.Bold:0)|(i?FontStyle.Italic:0));
				icon_size=(int)loadFrom.GetValue("IconSize",icon_size);
			}
			else
			{
				// Without a key, both shaders receive a null key along with the defaults.
				background=new fcThemeShader(this,null,defaultDark,defaultLight,defaultAngle);
				foreground=new fcThemeShader(this,null,Color.Black,Color.Brown,defaultAngle);
			}
		}
		/// <summary>
		/// Used only by Clone, which fills every field itself.
		/// </summary>
		private fcThemeElement()
		{}
		public void Save(Microsoft.Win32.RegistryKey saveTo)
		{
			if (saveTo==null) return;
			background.Save(saveTo.CreateSubKey("Background"));
			foreground.Save(saveTo.CreateSubKey("Foreground"));
			saveTo.SetValue("FontFamily",font.FontFamily.Name);
			saveTo.SetValue("FontSize",font.SizeInPoints);
			saveTo.SetValue("Bold",font.Bold);
			saveTo.SetValue("Italic",font.Italic);
			saveTo.SetValue("IconSize",icon_size);
		}
		/************************************ Appearance Element Properties ***********************************/
		[Browsable(true), Category("Appearance")]
		public fcThemeShader Background
		{
			get
			{
				return background;
			}
		}
		[Browsable(true), Category("Appearance")]
		public fcThemeShader Foreground
		{
			get
			{
				return foreground;
			}
		}
		[Browsable(true), Category("Appearance")]
		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				// Fonts that match in family, size, bold and italic count as unchanged and raise
				// no event.
				if (font.FontFamily==value.FontFamily && font.SizeInPoints==value.SizeInPoints && font.Bold==value.Bold && font.Italic==value.Italic) return;
				font=value;
				OnChange();
			}
		}
		[Browsable(true), Category("Appearance")]
		public int IconSize
		{
			get
			{
				return icon_size;
			}
			set
			{
				if (icon_size==value) return;
				icon_size=value;
				OnChange();
			}
		}

		/********************************* End Appearance Element Properties **********************************/
		internal void OnChange()
		{
			parent.OnChange();
		}

		/*********************************** Appearance Element Clone and Restore ******************************/

		public fcThemeElement Clone(fcTheme parent)
		{
			// The clone shares the same Font reference, while the shaders are cloned with the new
			// element as their owner.
			fcThemeElement result=new fcThemeElement();
			result.parent=parent;
			result.background=background.Clone(result);
			result.foreground=foreground.Clone(result);
			result.font=font;
			result.icon_size=icon_size;
			return result;
		}

		public void Restore(fcThemeElement clone)
		{
			// Copies into the existing shaders and raises no Changed event.
			background.Restore(clone.background);
			foreground.Restore(clone.foreground);
			font=clone.font;
			icon_size=clone.icon_size;
		}
	}
}
