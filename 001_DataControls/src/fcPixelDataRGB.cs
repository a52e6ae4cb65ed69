/*
 * A pixel as three bytes laid out in blue, green, red order.
 */
namespace DataControls
{
	using System.Windows.Forms;

	public struct fcPixelDataRGB
	{
		public byte B;
		public byte G;
		public byte R;
	}
}
