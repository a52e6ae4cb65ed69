/*
 * Pairs an option value with the text that list controls show through ToString. The one-argument
 * constructor derives that text from the value, while the two-argument one keeps its own caption.
 */
using System.DirectoryServices;

namespace DataControls
{
	#region NodeProperty
	/// <summary>
	/// represents an option in a fcPropertyViewNode entry list
	/// </summary>
	public class fcPropertyCellOption
	{
		protected string cText;
		protected object cValue;

		public fcPropertyCellOption(object item)
		{
			Value=item;
		}
		public fcPropertyCellOption(string text, object item)
		{
			cText = text;
			cValue = item;
		}
		//
		public override string ToString()
		{
			return cText;
		}
		//
		public object Value
		{
			get
			{
				return cValue;
			}
			set
			{
				cValue=value;
				// Any later assignment to Value replaces a caption given to the two-argument
				// constructor.
				cText=value.ToString();
			}

		}

	}
	#endregion NodeProperty


}
