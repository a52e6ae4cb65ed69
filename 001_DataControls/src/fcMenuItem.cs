using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// The menu item that fcTransparentButton puts in its context menu.
	/// </summary>
	public class fcMenuItem : MenuItem
	{
	}
}
