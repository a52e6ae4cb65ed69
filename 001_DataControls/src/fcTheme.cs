/*
 * Holds the application's appearance settings as three fcThemeElement objects for toolbars, menus
 * and forms. They are loaded in the constructor and persisted under a per-user registry key.
 * Elements report edits through the internal OnChange, which raises Changed, and Clone and Restore
 * copy element values to and from a snapshot. Static helpers load embedded resources and draw text
 * with an underlined access key. SaveLayout and RestoreLayout keep form bounds, splitter positions
 * and ListView column widths under the same key, and need store set first, which a read of
 * RegistryKey (as in Load) does.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using System.Drawing;
using Microsoft.Win32;

namespace DataControls
{
	[DefaultProperty("Parent"),DefaultEvent("Changed"),DesignTimeVisible(true),ToolboxItem(false)]
	public class fcTheme : System.ComponentModel.Component
	{
		/// <summary>
		/// Shared instance, created on the first AppTheme call and returned by every later call.
		/// </summary>
		private static fcTheme appTheme;

		/************************************ Appearance Event Handlers ************************************/

		public event System.EventHandler Changed;

		/********************************* End Appearance Event Handlers *********************************/

		private System.ComponentModel.Container components = null;

		internal fcThemeElement toolbar;
		internal fcThemeElement menu;
		internal fcThemeElement form;

		private Microsoft.Win32.RegistryKey store;

		public fcTheme()
		{
			InitializeComponent();
			Load();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/********************************* Static Public Theme Utilities *********************************/

		static public System.Reflection.Assembly AppAssembly
		{
    		get
    		{
				return System.Reflection.Assembly.GetExecutingAssembly();
    		}
		}
	
		static public fcTheme AppTheme()
		{
			if (appTheme==null)
			{
				appTheme=new fcTheme();
				return appTheme;
			}
			else return appTheme;
		}
	
		static public Hashtable AppResources()
		{
			return AppResources(typeof(fcTheme));
		}
		/// <summary>
		/// Keys are the last two dot-separated parts of each resource name, so
		/// "MyApp.Images.open.bmp" becomes "open.bmp" and holds a Bitmap. Extensions not listed
		/// store the full resource name string instead. Hashtable.Add throws on a repeated key, so
		/// two resources with the same file name in different folders cannot both be added, and a
		/// name with no dot makes q.Length-2 negative.
		/// </summary>
		static public Hashtable AppResources(System.Type aType)
		{
			Hashtable ht=new Hashtable();
			Assembly a=System.Reflection.Assembly.GetAssembly(aType);

			foreach(string r in a.GetManifestResourceNames())
			{
				string[] q=r.Split('.');
				string s=q[q.Length-1];
				string at=q[q.Length-2];
				string u=at+"."+s;
				object o=r;
				switch(s.ToUpper())
				{
					case "ICO":
						o=new Icon(GetResource(a,r));
						break;
					case "BMP":
					case "JPG":
					case "GIF":
					case "WMF":
						o=new Bitmap(GetResource(a,r));
						break;
					case "CUR":
						o=new Cursor(GetResource(a,r));
						break;
				}
				ht.Add(u,o);
			}
			return ht;
		}
		/// <summary>
		/// Only the first '&amp;' is honored and removed. "Save &amp;As" draws "Save As" centered
		/// in r, and the underline starts one sixth and ends three quarters of the way across 'A',
		/// offset by the width of "Save ". Without '&amp;', i is -1, so m is the whole string and
		/// no underline is drawn; an empty string draws a single space.
		/// </summary>
		static public void DrawMnemonicString(Graphics g, string s, Font f, Rectangle  r, Brush ForeBrush)
		{
			int i=s.IndexOf('&');
			string p=((i>=0)?s.Substring(0,i):"");
			string m=((i+1<s.Length)?s.Substring(i+1):" ");
			string w=p+m;
			SizeF size0=g.MeasureString(p,f);
			SizeF size1=g.MeasureString(m.Substring(0,1),f);
			SizeF size=g.MeasureString(w,f);
			float x=r.Left+(r.Width-size.Width)/2;
			float y=r.Top+(r.Height-size.Height)/2;
			g.DrawString(w,f,ForeBrush,x,y);
			if (i>=0)
			{//draw underline
				// The underline sits two pixels above the bottom of the measured text box, floored
				// to a whole pixel.
				y=(float)Math.Floor(y+size.Height-2);
				g.DrawLine(new Pen(ForeBrush,1),x+size0.Width+size1.Width/6,y,x+size0.Width+size1.Width*3/4,y);
			}
		}
		static public fcStream GetResource(Assembly source, string resourceName)
		{
			return new fcStream(source.GetManifestResourceStream(resourceName));
		}
		static public fcStream GetResource(string resourceName)
		{
			return new fcStream(AppAssembly.GetManifestResourceStream(resourceName));
		}

		/******************************** End Static Public Theme Utilities *******************************/


		/**************************************** Appearance Methods ***************************************/

		/***************************************** Change Handling *****************************************/
		internal virtual void OnChange()
		{
			EventArgs a=new EventArgs();
			if (Changed!=null)Changed(this,a);
		}

		/**************************************** End Change Handling **************************************/

		/************************************** End Appearance Methods *************************************/

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}


		/****************************************** Apearance Theme Properties *******************************************/
		[Browsable(true), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden), Category("Appearance")]
		public fcThemeElement ToolbarTheme
		{
			get
			{
				return toolbar;
			}
		}
		[Browsable(true), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden), Category("Appearance")]
		public fcThemeElement MenuTheme
		{
			get
			{
				return menu;
			}
		}
		[Browsable(true), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden), Category("Appearance")]
		public fcThemeElement FormTheme
		{
			get
			{
				return form;
			}
		}
		public void Load()
		{
			Application.EnableVisualStyles();

			// Reading RegistryKey resets store. If that fails, the elements keep their previous
			// values, which are null on a new instance.
			if (RegistryKey==null) return;
			
			// The colors and angle are defaults for values the registry lacks; the toolbar element
			// differs from the menu element only by the angle of 90.
			toolbar=new fcThemeElement(this,store.CreateSubKey("Toolbars"),System.Drawing.Color.FromArgb(198,167,72),System.Drawing.Color.FromArgb(255,255,240),90F);
			menu=new fcThemeElement(this,store.CreateSubKey("Menus"),System.Drawing.Color.FromArgb(198,167,72),System.Drawing.Color.FromArgb(255,255,240),0F);
			form=new fcThemeElement(this,store.CreateSubKey("Forms"),System.Drawing.Color.FromArgb(231,217,177),System.Drawing.Color.FromArgb(255,255,240),0F);
		}

		public void Save()
		{
			if (RegistryKey==null) return;

			toolbar.Save(store.CreateSubKey("Toolbars"));
			menu.Save(store.CreateSubKey("Menus"));
			form.Save(store.CreateSubKey("Forms"));
		}
		[Browsable(false)]
		public Microsoft.Win32.RegistryKey RegistryKey
		{
			// Every read rebuilds HKCU\SOFTWARE\<CompanyName>\<ProductName>\SampleControlTheme
			// from Registry.CurrentUser, creates any missing keys and stores the result in store.
			// A key given to the setter therefore lasts only until the next read. On an exception
			// a message box shows the error with the path, and null is returned.
			get
			{
				string s="SOFTWARE";
				store=Registry.CurrentUser;
				try
				{
					store=store.OpenSubKey(s,true);
					s=Application.CompanyName;
					store=store.CreateSubKey(s);
					s=Application.ProductName;
					store=store.CreateSubKey(s);
					s="SampleControlTheme";
					store=store.CreateSubKey(s);
				}
				catch(Exception err)
				{
					MessageBox.Show(err.Message+" "+store.Name+"\\"+s);
					store=null;
				}
				return store;
			}	
			set
			{
				store=value;
			}
		}
		public fcTheme Clone() 
		{
			// The constructor has already run Load against the registry. Its elements are then
			// replaced by clones parented to result, and store is shared.
			fcTheme result=new fcTheme();
			result.menu=menu.Clone(result);
			result.toolbar=toolbar.Clone(result);
			result.store=store;
			result.form=form.Clone(result);
			return result;
		}
		public void Restore(fcTheme clone)
		{
			// Values are copied into the existing element objects rather than replacing them, so
			// the objects returned by ToolbarTheme, MenuTheme and FormTheme stay current.
			menu.Restore(clone.menu);
			toolbar.Restore(clone.toolbar);
			form.Restore(clone.form);
			store=clone.store;
		}



		/// <summary>
		/// A form "Main" with panel "p1" holding splitter "s1" and ListView "lv" writes
		/// Left/Top/Width/Height under Main, s1=position under Main\p1, and Column0, Column1… under
		/// Main\p1\lv.
		/// </summary>
		public void SaveLayout(System.Windows.Forms.Form parent)
		{
			RegistryKey key=store.CreateSubKey(parent.Name);
			key.SetValue("Left",parent.Left);
			key.SetValue("Top",parent.Top);
			key.SetValue("Width",parent.Width);
			key.SetValue("Height",parent.Height);
			foreach(Control c in parent.Controls)
			{
				SaveLayout(c,key);
			}
		}

		public void SaveLayout(System.Windows.Forms.Control parent,Microsoft.Win32.RegistryKey key)
		{
			// Only containers and ListViews get their own subkey. A childless Splitter writes its
			// position into its parent's key under its own name, and controls with the same Name
			// under one parent share a subkey.
			if (parent.Controls.Count>0 || parent is System.Windows.Forms.ListView) key=key.CreateSubKey(parent.Name);
			if (parent is System.Windows.Forms.Splitter) key.SetValue(parent.Name,(parent as System.Windows.Forms.Splitter).SplitPosition);
			if (parent is System.Windows.Forms.ListView) 
			{
				System.Windows.Forms.ListView lv=parent as System.Windows.Forms.ListView;
				foreach(System.Windows.Forms.ColumnHeader ch in lv.Columns)
					key.SetValue("Column"+ch.Index.ToString(),ch.Width);
			}
			else
			{
				foreach(Control c in parent.Controls)
				{
					SaveLayout(c,key);
				}
			}
		}
		public void RestoreLayout(System.Windows.Forms.Form parent)
		{
			// Opened read-only; a form that was never saved keeps its bounds.
			RegistryKey key=store.OpenSubKey(parent.Name);
			if (key==null) return;
			parent.Bounds=new Rectangle(
				(int)key.GetValue("Left",parent.Left),
				(int)key.GetValue("Top",parent.Top),
				(int)key.GetValue("Width",parent.Width),
				(int)key.GetValue("Height",parent.Height));
			foreach(Control c in parent.Controls)
				RestoreLayout(c,key);
		}
		public void RestoreLayout(System.Windows.Forms.Control parent,Microsoft.Win32.RegistryKey key)
		{
			// Mirrors SaveLayout's key layout. A missing subkey skips this control and all its
			// children, and each missing value falls back to the control's current setting.
			if (parent.Controls.Count>0 || parent is System.Windows.Forms.ListView) key=key.OpenSubKey(parent.Name);
			if (key==null) return;
			if (parent is System.Windows.Forms.Splitter) 
			{
				System.Windows.Forms.Splitter split=parent as System.Windows.Forms.Splitter;
				split.SplitPosition=(int)key.GetValue(parent.Name,split.SplitPosition);
			} 
			if (parent is System.Windows.Forms.ListView) 
			{
				System.Windows.Forms.ListView lv=parent as System.Windows.Forms.ListView;
				foreach(System.Windows.Forms.ColumnHeader ch in lv.Columns)
				{
					// The int cast matches SetValue storing int widths as DWORD values.
					ch.Width=(int)key.GetValue("Column"+ch.Index.ToString(),ch.Width);
				}
			}
			else
			{
				foreach(Control c in parent.Controls)
					RestoreLayout(c,key);
			}
		}
	}
}
