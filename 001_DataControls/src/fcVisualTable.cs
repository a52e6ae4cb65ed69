/*
 * Shows a DataTable as a box on a parent surface, with the table name in a title strip and a list
 * view holding one row per column. The user drags the box with the left mouse button. OnMouseDown
 * saves the press point and the current bounds. OnMouseMove then either moves the box or resizes
 * one of its edges, depending on the zone GetMouseZone gave, and otherwise sets a matching cursor.
 * OnPaint draws the rounded outline, and OnSizeChanged keeps the list view under the title strip.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DataControls {

	public class fcVisualTable : System.Windows.Forms.UserControl {

		private System.Data.DataTable tbl;
		private int mouseZone;
		private System.Drawing.Point mousePos;
		private System.Drawing.Rectangle mouseRect;

		private System.Windows.Forms.ListView lvCols;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.ComponentModel.Container components = null;

		public fcVisualTable(System.Data.DataTable dt) {

			tbl = dt;
			this.Text = tbl.TableName;

			// ResizeRedraw repaints the whole outline after a resize; double buffering with all
			// painting in WM_PAINT avoids flicker.
			this.SetStyle(ControlStyles.ResizeRedraw
				| ControlStyles.SupportsTransparentBackColor
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer,
				true);
			InitializeComponent();

			ListViewItem lvi;
			foreach (System.Data.DataColumn dc in dt.Columns) {
				// Cells follow the header order; Size shows MaxLength, which is -1 when no limit
				// is set, and Seed+Step reads like "0+1".
				lvi = new ListViewItem(new string[] {
							dc.ColumnName,
							dc.DataType.Name,
							dc.MaxLength.ToString(),
							(dc.AutoIncrement ? "Yes" : ""),
							dc.AutoIncrementSeed.ToString() + '+' + dc.AutoIncrementStep.ToString(),
							(dc.AllowDBNull ? "Yes" : ""),
							(dc.Unique ? "Yes" : "")
						});
				lvCols.Items.Add(lvi);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) if (components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lvCols = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvCols
			// 
			this.lvCols.BackColor = System.Drawing.Color.White;
			this.lvCols.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvCols.CheckBoxes = true;
			this.lvCols.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2,
																					  this.columnHeader3,
																					  this.columnHeader4,
																					  this.columnHeader5,
																					  this.columnHeader6,
																					  this.columnHeader7});
			this.lvCols.FullRowSelect = true;
			this.lvCols.GridLines = true;
			this.lvCols.Location = new System.Drawing.Point(0, 24);
			this.lvCols.Name = "lvCols";
			this.lvCols.Size = new System.Drawing.Size(224, 112);
			this.lvCols.TabIndex = 0;
			this.lvCols.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Size";
			this.columnHeader3.Width = 33;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Auto Increment";
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Seed+Step";
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Nullable";
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Unique";
			// 
			// fcVisualTable
			// 
			this.Controls.Add(this.lvCols);
			this.Name = "fcVisualTable";
			this.Size = new System.Drawing.Size(240, 150);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Edge zones are 8 pixels wide and checked top band first, then right, bottom and left.
		/// With Width 240, Height 150 and a 13-pixel font, (236,3) is zone 2, (3,145) is zone 6,
		/// (100,10) is title zone 8, and (100,40) is zone 9, which neither moves nor resizes.
		/// </summary>
		private int GetMouseZone(int x, int y) {
			int r = 8;
			if (y <= r) {
				if (x < r) return 0; //topleft
				if (x >= this.Width-r) return 2; //topright
				return 1; //top
			}
			if (x >= this.Width-r) {
				if (y >= this.Height-r) return 4; //bottomright
				return 3; //right
			}
			if (y >= this.Height-r) {
				if (x < r) return 6; //bottomleft
				return 5; //bottom
			}
			if (x < r) return 7; //left
			if (y <= this.Font.Height+2) return 8; //title
			return 9;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			mousePos = this.PointToScreen(new Point(e.X, e.Y));
			this.mouseZone = GetMouseZone(e.X, e.Y);
			// Every press saves the starting bounds here, so zone 8 moves from the current
			// bounds.
			this.mouseRect = this.Bounds;
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left) {
				int left = mouseRect.Left;
				int right = mouseRect.Right;
				int top = mouseRect.Top;
				int bottom = mouseRect.Bottom;
				// The delta is in screen coordinates from the press point, so it stays correct
				// while moving the left or top edge moves the control.
				Point screenPos = this.PointToScreen(new Point(e.X, e.Y));
				int deltaX = screenPos.X - mousePos.X;
				int deltaY = screenPos.Y - mousePos.Y;
				// Each case shifts only its own edges from the saved bounds. Example: bounds
				// (50,50,240,150) in zone 6, with the mouse 10 pixels left of and 20 below the
				// press point, gives left 40 and bottom 220, so Bounds become (40,50,250,170).
				switch (mouseZone) {
					case 0:
						left += deltaX;
						top += deltaY;
						break;
					case 1:
						top += deltaY;
						break;
					case 2:
						right += deltaX;
						top += deltaY;
						break;
					case 3:
						right += deltaX;
						break;
					case 4:
						right += deltaX;
						bottom += deltaY;
						break;
					case 5:
						bottom += deltaY;
						break;
					case 6:
						left += deltaX;
						bottom += deltaY;
						break;
					case 7:
						left += deltaX;
						break;
					case 8:
						left += deltaX;
						top += deltaY;
						right += deltaX;
						bottom += deltaY;
						break;
				}
				this.Bounds = new Rectangle(left, top, (right - left), (bottom - top));
				return;
			}
			// Zone 9 has no case, so the cursor keeps its last shape there.
			mouseZone = GetMouseZone(e.X, e.Y);
			switch (mouseZone) {
				case 0:
				case 4:
					this.Cursor = Cursors.SizeNWSE;
					break;
				case 1:
				case 5:
					this.Cursor = Cursors.SizeNS;
					break;
				case 2:
				case 6:
					this.Cursor = Cursors.SizeNESW;
					break;
				case 3:
				case 7:
					this.Cursor = Cursors.SizeWE;
					break;
				case 8:
					this.Cursor = Cursors.SizeAll;
					break;
			}
		}

		protected override void OnPaint(PaintEventArgs pe) {

			// The path has rounded top corners of radius 8 and square bottom corners; the -1
			// offsets keep the right and bottom lines inside the control.
			GraphicsPath path = new GraphicsPath();
			int arcDiam = 16;
			path.AddArc(0, 0, arcDiam, arcDiam, 180, 90);
			path.AddLine(arcDiam / 2, 0, this.Width - (arcDiam / 2 + 1), 0);
			path.AddArc(this.Width - (arcDiam+1), 0, arcDiam, arcDiam, 270, 90);
			path.AddLine(this.Width - 1, arcDiam / 2, this.Width - 1, this.Height - 1);
			path.AddLine(this.Width - 1, this.Height - 1, 0, this.Height - 1);
			path.AddLine(0, this.Height - 1, 0, arcDiam / 2);

			pe.Graphics.FillPath(Brushes.White, path);

			pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			pe.Graphics.DrawPath(Pens.Black, path);
			// The line at Font.Height+2 marks the bottom of zone 8 in GetMouseZone.
			pe.Graphics.DrawLine(Pens.Black, 0, this.Font.Height + 2, this.Width, this.Font.Height + 2);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			pe.Graphics.DrawString(this.Text, this.Font, Brushes.Black, this.Width / 2, 0, sf);

			base.OnPaint(pe);
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged (e);
			// Leaves a one-pixel border at left, right and bottom, and starts just under the title
			// line, so the outline stays visible.
			this.lvCols.Bounds = new Rectangle(1, this.Font.Height + 4, this.Width - 2, this.Height - this.Font.Height - 5);
		}
	}
}
