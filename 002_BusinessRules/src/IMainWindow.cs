using System.Windows.Forms;

namespace BusinessRules
{
	/// <summary>
	/// This interface is implemented by main-window forms in order to 
	/// standardize access to some of their features on the part of 
	/// sub-forms. 
	/// </summary>
	public interface IMainWindow
	{
		//Returns an open form that is a member of the ChildForms collection
		//and whose type matches the passed name
		Form GetOpenForm(string childType);

		//Returns the notes user control container for the form:
		UserControl NotesForm {get;}

		//Gets and sets the title bar text displayed
		string Title {get; set;}

		//Indexer property for the status bar panels
		[System.Runtime.CompilerServices.IndexerName("StatusPanel")] 
		string this[int index] {get; set;}

		//A reference to this object's current form
		Form Form{get;}
		
		//Provides easy access to the MDI child forms
		Form[] ChildForms {get;}
	}
}
