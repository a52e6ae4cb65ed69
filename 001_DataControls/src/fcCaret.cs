using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// The text caret of an owner-drawn editor: a thin bar over the owner, at the position set
	/// in the owner's client coordinates, shown while the owner has the focus.
	/// </summary>
	public class fcCaret
	{
		private Control owner;
		private Control bar;

		public fcCaret(Control owner)
		{
			this.owner = owner;
			bar = new Control();
			bar.BackColor = Color.Black;
			bar.Enabled = false;
			bar.Visible = owner.Focused;
			bar.Bounds = new Rectangle(0, 0, 2, owner.Font.Height);
			owner.Controls.Add(bar);
			owner.GotFocus += delegate { bar.Visible = true; };
			owner.LostFocus += delegate { bar.Visible = false; };
			owner.FontChanged += delegate { bar.Height = owner.Font.Height; };
		}

		public int X
		{
			get { return bar.Left; }
			set { bar.Left = value; }
		}

		public int Y
		{
			get { return bar.Top; }
			set { bar.Top = value; }
		}

		public Point Point
		{
			get { return bar.Location; }
			set { bar.Location = value; }
		}

		public PointF PointF
		{
			get { return bar.Location; }
			set { bar.Location = Point.Round(value); }
		}
	}
}
