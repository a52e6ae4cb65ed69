/*
 * A GroupBox that fills its display area with the Value colour, inset two pixels on each side;
 * setting Value invalidates the box so the new colour is drawn.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// A captioned frame filled with its Value colour.
	/// </summary>
	public class fcColorPreview : GroupBox
	{
		private Color value = Color.Black;

		public Color Value
		{
			get { return value; }
			set { this.value = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = DisplayRectangle;
			r.Inflate(-2, -2);
			using (SolidBrush brush = new SolidBrush(value))
				e.Graphics.FillRectangle(brush, r);
		}
	}
}
