/*
 * A rectangle stored as four float edges; Width and Height are computed as Right minus Left and
 * Bottom minus Top.
 */
namespace DataControls
{
	using System.Windows.Forms;
	
	internal struct DisplayRect
	{
		public DisplayRect(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
		public float Left, Top, Right, Bottom;
		public float Width
		{
			get
			{
				return Right - Left;
			}
		}
		public float Height
		{
			get
			{
				return Bottom - Top;
			}
		}
	}
}
