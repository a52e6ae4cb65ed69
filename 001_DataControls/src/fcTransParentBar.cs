/*
 * A self-drawn toolbar strip: each paint lays down a base layer, either BackColor or the tiled
 * BackgroundImage, then overlays a fill brush across the area. The fill is an explicitly assigned
 * brush or, when none is set, one built from the application theme's toolbar background. The
 * control repaints itself and its children whenever that theme raises Changed. PaintRegion is
 * internal so other code can render the same look into any Graphics.
 */
namespace DataControls {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Security.Permissions ;
	using System.Windows.Forms;

	[Designer(typeof(fcTransparentBarDesigner))]
	[ToolboxBitmap(typeof(fcTransparentBar), "TransparentBar.ico")]
	[ToolboxItem(true), DesignTimeVisible(true), DefaultProperty("Angle")]
	public class fcTransparentBar : System.Windows.Forms.UserControl {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;

		fcTheme theme;
		System.Drawing.Brush fill_brush;

		public fcTransparentBar() {
			InitializeComponent();
			this.Height = 40;
			theme = fcTheme.AppTheme();
			theme.Changed += new EventHandler(theme_Changed);

			// Opaque stops the base class painting a background, so PaintRegion must cover the
			// whole client area itself.
			SetStyle(ControlStyles.UserPaint 
					| ControlStyles.Opaque 
					| ControlStyles.ResizeRedraw 
					| ControlStyles.SupportsTransparentBackColor
					| ControlStyles.AllPaintingInWmPaint
					| ControlStyles.DoubleBuffer, true);
		}
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		[System.ComponentModel.Browsable(false)]
		public System.Drawing.Brush Fill {
			// Without an assigned brush, a brush is built from the theme for the current
			// ClientRectangle.
			get {
				if (fill_brush != null)
					return fill_brush;
				else
					return theme.ToolbarTheme.Background.CreateBrush(this.ClientRectangle);
			} 
			set {
				fill_brush = value;
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);
			PaintRegion(e.Graphics, this.ClientRectangle);
		}

		internal void PaintRegion(Graphics g, Rectangle bounds) {
			GraphicsState gs = g.Save();
			// Shifts drawing so bounds land at the origin; bounds (10,5,100,40) fill the device
			// area (0,0)-(100,40).
			g.TranslateTransform(-bounds.Left, -bounds.Top);

			if (BackgroundImage == null) {
				g.Clear(BackColor);
			}
			else {
				Brush tb = new TextureBrush(BackgroundImage);
				g.FillRectangle(tb, bounds);
			}
			// Drawn over the base layer, so a translucent fill lets the colour or image show
			// through.
			g.FillRectangle(this.Fill, bounds);
			// Undoes the translation so the caller's Graphics is left as it was.
			g.Restore(gs);
		}

		#region Properties
		[ Category("Appearance") ]
		public fcTheme Theme {
			get {
				return theme;
			}
			set {
				theme = value;
			}
		}

		public ToolTip ToolTip {
			get {
				return toolTip1;
			}
		}
		#endregion

		#region Component Designer generated code
		/* Required method for Designer support - do not modify
		 * the contents of this method with the code editor.
		 */
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			// 
			// fcTransparentBar
			//
			this.Name = "fcTransparentBar";
			this.Size = new System.Drawing.Size(472, 40);
		}
		#endregion

		private void theme_Changed(object sender, System.EventArgs e) {
			// Passing true also invalidates child controls so they pick up the new theme.
			this.Invalidate(true);
		}
	}


}
