namespace BusinessRules
{
	/// <summary>
	/// This interface is implemented by forms in order to store state that 
	/// known persistence managers may persist across app instances
	/// </summary>
	public interface IPersistPropGridState
	{
		//Determine which properties are expanded:
		string GetExpandedPropListString();

		//Restore which properties are expanded:
		void SetExpandedPropListString(string val);
	} //end of interface IPersistPropGridState
}
