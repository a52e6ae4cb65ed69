using System.Collections;

namespace DataControls
{
	/// <summary>
	/// The value of a property cell with its editing settings: type, whether it may be edited or
	/// left empty, its limits and, for a list, its options (fcPropertyCellOption). A change of
	/// value or type calls OnChanged.
	/// </summary>
	public class fcPropertyCell
	{
		protected object cVal;
		protected fcPropertyCellTypes cType = fcPropertyCellTypes.Alphanumeric;
		protected bool cEnabled = true;
		protected bool cAllownull = true;
		protected object cMin;
		protected object cMax;
		protected ArrayList cOptions = new ArrayList();

		public virtual void OnChanged()
		{
		}

		public virtual object Value
		{
			get { return cVal; }
			set
			{
				cVal = value;
				OnChanged();
			}
		}

		public fcPropertyCellTypes Type
		{
			get { return cType; }
			set
			{
				if (cType == value)
					return;
				cType = value;
				OnChanged();
			}
		}
	}
}
