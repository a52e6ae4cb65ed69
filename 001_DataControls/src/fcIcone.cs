using System.Collections.Generic;

namespace DataControls
{
	/// <summary>
	/// A list of icons, kept as fcRawBitmap, that fcGantt draws beside its tasks by index.
	/// </summary>
	public class fcIcone
	{
		private List<fcRawBitmap> images = new List<fcRawBitmap>();

		public List<fcRawBitmap> Images
		{
			get { return images; }
		}
	}
}
