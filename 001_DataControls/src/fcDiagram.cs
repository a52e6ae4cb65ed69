/*
 * A user control that places one fcVisualTable child for each table of the assigned DataSet, on a
 * transparent, double-buffered surface that scrolls automatically. Setting DataSet replaces all
 * child controls; the designer method only sets the control's name and size.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace DataControls
{
	public class fcDiagram : System.Windows.Forms.UserControl
	{
		#region private variables
		private System.Data.DataSet dataset;
		#endregion
	
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		#region construction/destructor

		public fcDiagram()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		    SetStyle(ControlStyles.DoubleBuffer, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.AutoScroll = true;
		}

		#endregion

		#region properties

		/// <summary>
		/// Assigning the same DataSet again does nothing. Tables are placed 150 pixels apart from
		/// left to right, starting at (10, 10), and each is 100 by 100. Once x passes the control
		/// width, the next table starts a new row 150 pixels lower. For example, at width 344, x
		/// goes 10, 160, 310; then 460 exceeds 344, so the fourth table lands at (10, 160).
		/// </summary>
		public DataSet DataSet
		{
			get { return dataset; }
			set
			{
				if (dataset == value)
					return;
				this.Controls.Clear();
				dataset = value;
				int x = 10, y = 10;
				foreach (DataTable table in dataset.Tables)
				{
					fcVisualTable vis = new fcVisualTable(table);
					vis.BackColor = Color.Transparent;
					vis.Location = new System.Drawing.Point(x, y);
					vis.Size = new System.Drawing.Size(100, 100);
					x += 150;
					if (x > this.Width)
					{
						y += 150;
						x = 10;
					}
					this.Controls.Add(vis);
				}
			}
		}

		#endregion
	
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// fcDiagram
			// 
			this.Name = "fcDiagram";
			this.Size = new System.Drawing.Size(344, 296);
		}
		#endregion
	}
}
