/*
 * Paints a window caption bar over the whole client area through fcNativeMethods.DrawCaption. Four
 * boolean properties pick buttons, icon, taskbar and tool-window styling, and the Text override
 * supplies the caption. Each setter invalidates, so OnPaint redraws with the new flags.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataControls
{
	public class fcSystemTitleBar : System.Windows.Forms.UserControl
	{
		private bool bButtons=true;

		private bool bIcon=true;

		private bool bTaskbar;

		private bool bToolwindow;

		private System.ComponentModel.Container components = null;

		public fcSystemTitleBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}
		public bool Buttons
		{
			get
			{
				return bButtons;
			}
			set
			{
				if (bButtons==value) return;

				bButtons=value;
				this.Invalidate();
			}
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
		public bool Icon
		{
			get
			{
				return bIcon;
			}
			set
			{
				if (bIcon==value) return;

				bIcon=value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle r=this.ClientRectangle;
			// The last argument is true only for a non-empty Text, so an empty caption is drawn
			// without text; the third argument is always true.
			fcNativeMethods.DrawCaption(this,e.Graphics, ref r,Enabled, bButtons, true, bIcon, bTaskbar, bToolwindow, this.Text!=null && this.Text.Length>0);
		}
		public bool Taskbar
		{
			get
			{
				return bTaskbar;
			}
			set
			{
				if (bTaskbar==value) return;

				bTaskbar=value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// UserControl hides Text from the designer, and these attributes show and serialize it;
		/// the setter invalidates because the caption drawing depends on it.
		/// </summary>
		[DesignerSerializationVisibility( 
		DesignerSerializationVisibility.Visible), 
		Browsable(true)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text=value;
				Invalidate();
			}
		}
		public bool Toolwindow
		{
			get
			{
				return bToolwindow;
			}
			set
			{
				if (bToolwindow==value) return;

				bToolwindow=value;
				this.Invalidate();
			}
		}
	}
}
