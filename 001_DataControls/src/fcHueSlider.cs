/*
 * Shows part of a larger hue image taken from the control's resources and lets the user pick a
 * colour from it. When the mouse enters the outer third of any side, the source rectangle src pans
 * across the image and ProjectImage redraws the visible bitmap. Otherwise the mouse position is
 * stored, and while a button is held OnClick samples the colour under it. visible is created in
 * OnResize or the first OnPaint. A picked colour that differs from Value raises Changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	[DefaultProperty("Value"),
		DefaultEvent("Changed")]
	public class fcHueSlider : UserControl
	{
		public fcHueSlider()
		{
			this.SetStyle(ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.SupportsTransparentBackColor
				| ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();

			// hues keeps its own copy of the resource image. src starts as the full image and is
			// cut to the control size on resize or first paint.
			this.hues = new Bitmap(BackgroundImage);
			this.src = new Rectangle(0, 0, hues.Width, hues.Height);

			this.dest = new Rectangle(0, 0, Width, Height);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(fcHueSlider));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Name = "fcHueSlider";
		}
		#endregion

		Bitmap hues;
		Bitmap visible;
		Color value;

		public virtual Color Value
		{
			get { return value; }

			set
			{
				// Setting Value only repaints. Changed is raised only by picks made with the
				// mouse.
				this.value = value;
				Invalidate();
			}
		}

		public event MouseEventHandler Changed;

		protected virtual void OnChanged(MouseEventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
		}
		protected override void OnClick(EventArgs e)
		{
			// Samples the projected bitmap at the position last stored by OnMouseMove, so a click
			// before any move samples (0, 0).
			Color c = visible.GetPixel(analogX, analogY);
			if (c == value)
				return;

			value = c;

			OnChanged(lastMouse);

			base.OnClick(e);
		}

		int analogX;
		int analogY;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			bool changed = false;
			// Example: with Width 90 and src.Left 50, a mouse at X 10 gives a new Left of 50 - 30
			// + 10 = 30. The deeper the pointer sits in the zone, the faster the view pans.
			if (src.Left > 0 && e.X < Width / 3)
			{
				src.Location = new Point(src.Left - Width / 3 + e.X, src.Top);
				if (src.Left < 0)
					src.Location = new Point(0, src.Top);
				changed = true;
				Cursor = Cursors.PanWest;
			}
			if (src.Top > 0 && e.Y < Height / 3)
			{
				src.Location = new Point(src.Left, src.Top - Height / 3 + e.Y);
				if (src.Top < 0)
					src.Location = new Point(src.Left, 0);
				changed = true;
				Cursor = Cursors.PanNorth;

			}
			// On the right edge, X 80 with Width 90 moves src 20 pixels. An overshoot sets Left to
			// hues.Width - Width.
			if (src.Right < hues.Width && e.X > 2 * Width / 3)
			{
				src.Location = new Point(src.Left - 2 * Width / 3 + e.X, src.Top);
				if (src.Right >= hues.Width)
					src.Location = new Point(hues.Width - Width, src.Top);
				changed = true;
				Cursor = Cursors.PanEast;

			}
			if (src.Bottom < hues.Height && e.Y > 2 * Height / 3)
			{
				src.Location = new Point(src.Left, src.Top - 2 * Height / 3 + e.Y);
				if (src.Bottom >= hues.Height)
					src.Location = new Point(src.Left, hues.Height - Height);
				Cursor = Cursors.PanSouth;
				changed = true;

			}

			// A pan step returns early, so no pick happens and lastMouse is not updated while
			// panning.
			if (changed)
			{
				ProjectImage();
				Invalidate(dest, false);
				return;
			}
			else
			{
				if (dest.Contains(e.X, e.Y))
				{
					analogX = e.X - dest.Left;
					analogY = e.Y - dest.Top;
					Cursor = Cursors.Cross;
				}
				else
					Cursor = null;
			}

			lastMouse = e;
			if (e.Button != MouseButtons.None)
				OnClick(e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			if (visible == null)
			{
				src.Intersect(ClientRectangle);
				visible = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				ProjectImage();
			}
			if (visible != null)
				e.Graphics.DrawImage(visible, dest.Left, dest.Top);

			// clip is the part of the control's bounds not covered by dest, in parent coordinates.
			// The parent redraws that area.
			if (Parent != null && clip != null && !clip.IsEmpty(e.Graphics))
				Parent.Invalidate(clip, false);
		}
		MouseEventArgs lastMouse;
		Rectangle dest;
		Rectangle src;
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			dest = ClientRectangle;

			// A resize resets the view to the image's top-left corner, at the client size, so the
			// image is drawn 1:1.
			src = new Rectangle(0, 0, hues.Width, hues.Height);
			src.Intersect(dest);

			visible = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			ProjectImage();
		}
		Region clip;
		void ProjectImage()
		{
			Graphics g = Graphics.FromImage(visible);
			g.Clear(Color.Transparent);

			// visible is created at the control's size, so dest normally comes out as (0, 0,
			// Width, Height).
			dest = new Rectangle((Width - visible.Width) / 2, (Height - visible.Height) / 2, visible.Width, visible.Height);
			clip = new Region(this.Bounds);
			Rectangle d = dest;
			d.Offset(Location);
			clip.Exclude(d);
			g.DrawImage(hues, dest, src, GraphicsUnit.Pixel);
		}
		private System.ComponentModel.Container components = null;
	}
}
