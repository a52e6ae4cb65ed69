using System;
using System.Drawing;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;



namespace DataControls
{
	///<summary>
	///fcTabControlDesigner class provides a designer for the fcTabControl control. The main 
	///purpose of this class is to provide designer verbs that would be displayed to the user when 
	///he right clicks on the control to show the context menu. The designer verbs are used to 
	///provide functionalities of inserting TabPages to and deleting TabPages from the control at 
	///design time.
	///</summary> 

	internal class fcTabControlDesigner : ParentControlDesigner
	{
		//Last hit test point in client coordinates
		private Point last;
		///<summary>
		///CanParent function is used to specify the type of controls that can be parented by this 
		///control. If true is returned, the control cen parent the control passed as the argument 
		///otherwise not. Note that this is an overloaded method and this is used to specify the type 
		///of controls to parent. In this case fcTabControl accepts fcTabPages.
		///</summary> 
		///<returns>A boolean indicating whether contol passed can be parented by control represented 
		///by this designer.</returns> 
		///<param name="control">The class System.Windows.Forms.Control is the base class of the 
		///control.</param>
		public override bool CanParent(Control control)
		{
			// Only an fcTabPage passes this check, matching the designer overload below,
			// which tests for fcTabPageDesigner.
			return(control is fcTabPage);
		}
		///<summary>
		///CanParent function is used to specify the type of designers of the controls that can be 
		///parented by this control. If true is returned, the control cen parent the control 
		///designer passed as the argument otherwise not. Note that this is an overloaded method and 
		///this is used to specify the type of control designers to parent. In this case 
		///fcTabControl accepts designers of fcTabPage type.
		///</summary> 
		///<returns>A boolean indicating whether designer of contol passed can be parented by control 
		///represented by this designer.</returns> 
		///<param name="controlDesigner">The class System.Windows.Forms.Design.ControlDesigner is the base class of 
		///the designer of the control.</param>
		public override bool CanParent(ControlDesigner controlDesigner)
		{
			// Paired with fcTabPageDesigner.CanBeParentedTo, this keeps tab pages from being
			// dropped anywhere except inside an fcTabControl.
			return(controlDesigner is fcTabPageDesigner);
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
			// A new collection is built on every read, so each call hands out fresh verbs bound to
			// this designer's handlers.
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
		///<summary>
		///GetHitTest function is used to provide the mouse functionality on the control at design 
		///time. Mouse click and drag operations can be perfromed on a TabPage only when that tab is 
		///active. This function returns false if the point lies on the active page or on the 
		///underlying fcTabControl, and true if it lies on one of the dormant pages.
		///</summary> 
		///<returns>A boolean value which if true indicates that the container should be hit instead of 
		///the controls and false indicates that the controls inside are to be hit.</returns> 
		///<param name="point">The point where the user has clicked the mouse or from where user has 
		///started to drag the mouse.</param>
		protected override bool GetHitTest(Point point)
		{
			// Returning true gives the click to the designer instead of the control under the
			// point. Any failure here shows a message box and falls back to false, so the control
			// still gets the click.
			try
			{
				fcTabControl objfcTabControl = this.Control as fcTabControl;  //Get hold of the instance
				// The designer passes screen coordinates, but HitTest works in client coordinates;
				// the converted point is also kept in "last".
				last = objfcTabControl.PointToClient(point);                  //Convert to client coordinates
				Control objControl = objfcTabControl.HitTest(last);           //Identify the Control which contains the point
				// A page that is not the selected one falls through to the final return true, so
				// only the active page can be clicked or dragged into.
				if(objControl is fcTabPage)
				{
					//If the point lies on the active tab, the control hit must be allowed to happen
					if(objControl == objfcTabControl.SelectedTab)
					{
						return false;
					}
				}
				else if(objControl is fcTabControl)
				{
					//If the point lies on the fcTabControl, the control hit must be allowed to happen
					return false;
				}
				// Reached for a dormant page, and also when HitTest returns null or any other
				// control type.
				return true;
			}
			catch(Exception err)
			{
				//Display Error
				MessageBox.Show(err.StackTrace, err.Message);
				return false;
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
				// The host and selection service are fetched each time the verb runs; if either is
				// missing, the later dereference throws into the catch below.
				IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost;
				IContainer cont = host.Container;   //Get a reference to the container
				ISelectionService selectionService = this.GetService(typeof(ISelectionService)) as ISelectionService;
				fcTabControl objfcTabControl = this.Control as fcTabControl;    //Get a reference to the control
				fcTabPage newPage = new fcTabPage();    //Create a new tabpage
				// The number comes from the current tab count, so with three tabs the new one is
				// "Tab 4". After a deletion the number can repeat a name that is still in use.
				newPage.Text = "Tab " + (objfcTabControl.TabCount + 1);
				// The page is sited in the designer container before it joins the control tree, so
				// it becomes a designed component that serialization and selection can see.
				cont.Add(newPage);                      //Add the page to container
				objfcTabControl.Controls.Add(newPage);  //Update the tabpage collection of the control
				// SelectedTab is switched before the selection service changes, so the page shown
				// is the one that then receives the designer selection.
				objfcTabControl.SelectedTab = newPage;  //Make the new tabpage active
				//Make the new TabPage the selected one
				ArrayList selectionList = new ArrayList(1);
				selectionList.Add(newPage);
				// Click selection replaces the current designer selection with the single new
				// page.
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
				fcTabControl objfcTabControl = this.Control as fcTabControl;    //Get a reference to the control
				// SelectedTab may be null when the control holds no pages; in that case the verb
				// does nothing.
				fcTabPage selectedPage = objfcTabControl.SelectedTab;                //Get a reference to the selected tabpage
				if(selectedPage != null)
				{
					// The page is disposed but not removed from the host container or from
					// Controls first, unlike the delete verb on the page designer.
					selectedPage.Dispose();         //If the selected page is not null, delete it
				}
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
				fcTabControl objfcTabControl = this.Control as fcTabControl;  //Get a reference to the control
				// Unlike the page designer, this override does not call base.OnPaintAdornments, so
				// only the dashed border is drawn.
				DrawDesignTimeBorder(pe.Graphics, objfcTabControl);           //Provide the design rectangle
			}
			catch(Exception err)
			{
				//Display Error
				MessageBox.Show(err.StackTrace, err.Message);
			}
		}
		/// <summary>
		/// This function is used to provide the design rectangle for the fcTabControl control.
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
				// Brightness is 0.0 to 1.0. Backgrounds at 0.5 or above get a darker dash and
				// darker ones get a lighter dash, so the border stays visible against either.
				Color dashColor = backColor.GetBrightness() >= 0.5 ? ControlPaint.Dark(control.BackColor) : ControlPaint.Light(control.BackColor);
				Pen framePen    = new Pen(dashColor);
				framePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				// DrawRectangle with a one-pixel pen covers Width+1 by Height+1 pixels. Shrinking
				// by one keeps the right and bottom edges inside the client area; a 100x50 client
				// draws from 0,0 to 99,49.
				r.Width -= 1;
				r.Height -= 1;
				g.DrawRectangle(framePen, r);
				// If DrawRectangle throws, the catch is taken and this Dispose is skipped.
				framePen.Dispose();
			}
			catch(Exception err)
			{
				//Display error
				MessageBox.Show(err.StackTrace, err.Message);
			}
		}
	}
}
