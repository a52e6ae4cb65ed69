using System;
using System.Drawing;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;

namespace DataControls
{
	/// <summary>
	/// fcTabPageDesigner class provides a designer for the fcTabPage control. The main purpose of 
	/// this class is to provide designer verbs that would be displayed to the user when he right 
	/// clicks on the control to show the context menu. The designer verbs are used to provide 
	/// functionalities of inserting TabPages to and deleting TabPages from the control at design 
	/// time.
	/// </summary>
	internal class fcTabPageDesigner : ParentControlDesigner
	{
		/// <summary>
		/// CanBeParentedTo function is used to specify the type of designers of the controls that 
		/// list of types of designers acceptable by this control as its parent. If true is returned, 
		/// the designer of the type passed as the first argument is acceptable to be the parent of 
		/// this control otherwise alternative place needs to be identified to locate this control.
		/// </summary> 
		/// <returns>A boolean indicating whether the user is allowed to drag this control and drop it 
		/// to the designer of the contol passed.</returns> 
		/// <param name="parentDesigner">The class System.ComponentModel.Design.IDesigner is the base class of the designer of the control.</param>
		public override bool CanBeParentedTo(IDesigner parentDesigner)
		{
			// Pages may only be dropped onto a control whose designer is fcTabControlDesigner, so
			// a tab page cannot be placed on the form or in other containers.
			return(parentDesigner is fcTabControlDesigner);
		}
		/// <summary>
		/// This function is used to enable or disable the mouse selection of the fcTabPage control.
		/// </summary>
		/// <returns>The class SelectionRules represents the type of handles and container functionalities 
		/// provided. Visible specifies that the control is visible but cannot be sized or 
		/// moved.</returns> 
		public override SelectionRules SelectionRules
		{
			// Visible alone gives no move or resize grips, so the page's bounds stay under the tab
			// control's layout.
			get
			{
				//Return the selection rules
				return SelectionRules.Visible;
			}
		}
		/// <summary>
		/// This function is used to display two designer verbs to the user when he right clicks the 
		/// control at design time. One is for inserting TabPages to the control and the other is 
		/// for deleting the selected TabPage from the control.
		/// </summary>
		/// <returns>The class System.Windows.Forms.Design.DesignVerbCollection represents a collection of 
		/// DesignVerb objects.</returns> 
		public override DesignerVerbCollection Verbs
		{
			// These verbs repeat the tab control designer's verbs, so the same commands work when
			// a page is selected; a fresh collection is built on every read.
			get
			{
				//List to store verb names
				DesignerVerbCollection colVerbNames = new DesignerVerbCollection();
				//Load verb names
				colVerbNames.Add(new DesignerVerb("&Insert Tab", new System.EventHandler(InsertTab)));
				colVerbNames.Add(new DesignerVerb("&Delete Tab", new System.EventHandler(DeleteTab)));
				        
				return colVerbNames;
			}
		}
		/// <summary>
		/// This function is used to perform the insert tabpage operation when the user chooses the 
		/// insert verb.
		/// </summary> 
		private void InsertTab(object sender, EventArgs e)
		{
			try
			{
				IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost;
				IContainer cont = host.Container;   //Get a reference to the container
				ISelectionService selectionService = this.GetService(typeof(ISelectionService)) as ISelectionService;   //Get a reference to the selection service object
				fcTabPage objfcTabPage = this.Control as fcTabPage;	//Get a reference to the control
				// Parent is cast without a check; a page not hosted in an fcTabControl throws here
				// and the catch shows the error.
				fcTabControl objfcTabControl = objfcTabPage.Parent as fcTabControl;		//Get a reference to the parent control
				// The variable is reused for the new page, so the page that invoked the verb is no
				// longer referenced past this point.
				objfcTabPage = new fcTabPage();		//Create a new tab
				// The name follows the count taken before the add, so two existing tabs give "Tab
				// 3".
				objfcTabPage.Text = "Tab " + (objfcTabControl.TabCount + 1);
				// The page is sited in the designer container first so the host tracks it before
				// it is added to the control tree.
				cont.Add(objfcTabPage);				//Add the tab page to the container
				objfcTabControl.Controls.Add(objfcTabPage);	//Add the tab page to the control
				objfcTabControl.SelectedTab = objfcTabPage;	//Make the new tab active
				//Make the new tabpage the selected one
				ArrayList selectionList = new ArrayList(1);
				selectionList.Add(objfcTabPage);
				// Click selection replaces the current selection with just the new page.
				selectionService.SetSelectedComponents(selectionList, SelectionTypes.Click);
			}
			catch(Exception err)
			{
				//Display error
				MessageBox.Show(err.StackTrace, err.Message);
			}
		}
		/// <summary>
		/// This function is used to perform the delete operation when the user has chosen the delete 
		/// op.
		/// </summary> 
		private void DeleteTab(object sender, EventArgs e)
		{
			try
			{
				fcTabPage objfcTabPage = this.Control as fcTabPage;  //Get a reference to the control
				fcTabControl objfcTabControl = objfcTabPage.Parent as fcTabControl;  //Get a reference to the parent control
				// The page is taken out of the tab control before disposal; unlike the tab control
				// designer's delete, this verb always deletes the page it was invoked on, whether
				// or not that page is the selected one.
				objfcTabControl.Controls.Remove(objfcTabPage);  //Remove the control from the tabcontrol
				objfcTabPage.Dispose();							//Dispose off the control
			}
			catch(Exception err)
			{
				//Display error
				MessageBox.Show(err.StackTrace, err.Message);
			}
		}
		//protected function OnPaintAdornments overrides OnPaintAdornments and displays a rectangle around the control
		///<summary>
		///OnPaintAdornments function is a virtual function which may be overridden to provide a 
		///design rectangle for the control. A design rectangle enables the user to distinguish 
		///between the boundaries of the control. Although we could alter the visual appearence of 
		///the control with the help of Control paint class, as the control is already a .NET 
		///control, and there is no need for any change in the visual sense, the designer just draws 
		///a border around the control to specify the boundaries to give the visual effect as though 
		///the control is bigger than it is.
		///</summary> 
		///<param name="pe">A PaintEventArgs class which various information about the paint onto the 
		///control which can be used for the designer.</param>
		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			try
			{
				fcTabPage objfcTabPage = this.Control as fcTabPage;		//Get a reference to the control
				DrawDesignTimeBorder(pe.Graphics, objfcTabPage);		//Provide the design rectangle
				// The base adornments are painted after the dashed border, so they draw on top of
				// it.
				base.OnPaintAdornments (pe);							//Call Base function
			}
			catch(Exception err)
			{
				//Display Error
				MessageBox.Show(err.StackTrace, err.Message);
			}
		}
		/// <summary>
		/// This function is used to provide the design rectangle for the fcTabPage control.
		/// </summary>
		/// Arguments:
		///     g       = Graphics object
		///     control = Reference to the control on which it is drawn
		public void DrawDesignTimeBorder(Graphics g, Control control)
		{
			try
			{
				Rectangle r     = control.ClientRectangle;
				Color backColor = control.BackColor;
				Color dashColor = backColor.GetBrightness() >= 0.5 ? ControlPaint.Dark(control.BackColor) : ControlPaint.Light(control.BackColor);
				Pen framePen    = new Pen(dashColor);
				framePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				// One pixel is taken off each size so the one-pixel outline stays inside the
				// client area; 200x100 draws from 0,0 to 199,99.
				r.Width -= 1;
				r.Height -= 1;
				g.DrawRectangle(framePen, r);
				framePen.Dispose();
			}
			catch(Exception err)
			{
				//Display Error
				MessageBox.Show(err.StackTrace, err.Message);
			}
		}
	}
}
