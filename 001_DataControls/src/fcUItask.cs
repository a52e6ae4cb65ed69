/*
 * A single contract: implementers refresh their user interface when UpdateUI is called.
 */
namespace DataControls
{
	using System.Windows.Forms;

	public interface fcUItask
	{
		void UpdateUI();
	}
}
