/*
 * A tab page panel that fills its tab control and holds a caption, tooltip text, an image index
 * and an optional image built from a bitmap or an icon. Most setters store their value and then
 * ask the parent, cast to fcTabControl, to recompute its layout; the Bitmap setter refreshes the
 * parent instead. Focusing an unselected page makes the parent select it, and changing its tab
 * index removes and re-adds it in the parent's tab collection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DataControls
{
	[Designer(typeof(fcTabPageDesigner))]
	[Browsable(true), DesignTimeVisible(true)]
	public class fcTabPage : Panel {
		private fcRawBitmap image;
		private int imageindex;
		internal bool selected;
		internal Rectangle tab;
		private string tooltip;

		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// Pages fill the parent and scroll when their content is larger than the page.
		/// </summary>
		public fcTabPage() {
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			Dock = DockStyle.Fill;
			AutoScroll = true;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Bitmap Bitmap {
			set {
				if (value == null) {
					image = null;
				} else {
					image = new fcRawBitmap(value);
				}
				if (Parent != null)
					((fcTabControl)Parent).Refresh();
			}
			get {
				if (image == null) {
					return null;
				} else {
					return image.Bitmap;
				}
			}
		}

		[Browsable(false)]
		public override DockStyle Dock {
			set {
				base.Dock = value;
			}
			get {
				return base.Dock;
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		public virtual Icon Icon {
			set {
				if (value == null) {
					image = null;
				} else {
					int i = 0;
					// Icon size comes from the shorter tab side minus 4, halved until 3 or less,
					// then shifted back. For a 30x24 tab: 20 becomes 10, 5, 2 with i = 3, and 2 <<
					// 3 gives 16.
					int size = (tab.Width > tab.Height)? tab.Height: tab.Width;
					size -= 4;
					for(;size > 3;size /= 2)
						i++;
					size = size << i;
					image = new fcRawBitmap(value, size, size);
				}
				if (Parent != null)
					((fcTabControl)Parent).ComputeLayout();
			}
			get {
				if (image == null)
					return null;
				IntPtr iconHandle = image.Bitmap.GetHicon();
				Icon tmp = Icon.FromHandle(iconHandle);
				// Cloning before disposing tmp keeps the returned icon valid after the native
				// handle is released.
				Icon result = (Icon)tmp.Clone();
				tmp.Dispose();
				// Only Windows hands out a native icon handle that must be destroyed.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					DestroyIcon(iconHandle);
				return result;
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		public virtual int ImageIndex {
			set {
				imageindex = value;
				if (Parent != null)
					((fcTabControl)Parent).ComputeLayout();
			}
			get {
				return imageindex;
			}
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus (e);
			// The selected check skips reassigning a page that is already the selected tab.
			if (!selected && Parent != null)
				((fcTabControl)Parent).SelectedTab = this;
		}

		protected override void OnTabIndexChanged(EventArgs e) {
			base.OnTabIndexChanged (e);
			if (Parent == null)
				return;
			fcTabPageCollection coll = ((fcTabControl)Parent).tabs;
			// Removing and adding again moves this page's entry within the parent's collection;
			// where Add puts it is up to that collection.
			coll.Remove(this);
			coll.Add(this);
		}

		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged (e);
			if (Parent != null)
				((fcTabControl)Parent).ComputeLayout();
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance")]
		public override string Text {
			set {
				base.Text = value;
				if (Parent != null)
					((fcTabControl)Parent).ComputeLayout();
			}
			get {
				return base.Text;
			}
		}
		
		[Browsable(false)]
		public virtual Size TextSize(int maxWidth, bool inflate) {
			// The small scratch bitmap only supplies a Graphics for measuring the text.
			Image im = new Bitmap(10, 10);
			Graphics g = Graphics.FromImage(im);
			SizeF size = g.MeasureString(Text, Font, maxWidth);
			g.Dispose();
			im.Dispose();
			if (inflate) {
				// Inflating adds 16 pixels of width plus the image width, and 8 pixels of height.
				// For example, 50x13 text with a 16-wide image gives 82x21.
				return new Size(16 + (int)size.Width + ((image != null)? image.Bitmap.Width: 0), 8 + (int)size.Height);
			} else {
				return new Size((int)size.Width, (int)size.Height);
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		public virtual string ToolTipText {
			set {
				tooltip = value;
				if (Parent != null)
					((fcTabControl)Parent).ComputeLayout();
			}
			get {
				return tooltip;
			}
		}
	}
}
