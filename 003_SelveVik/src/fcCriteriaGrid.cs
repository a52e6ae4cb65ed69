/*
 * A WinForms user control that shows a list of report columns in a DevExpress grid and lets the
 * user edit each column's name, min/max bounds, include/exclude value lists, sort, aggregate and
 * visibility. The bound fcFilterCriteria list is the shared state: its ListChanged events, cell
 * edits, new rows, drag-and-drop moves and the SQL expression dialog all end in OnCriteriaChanged
 * so a host can react. GetEditor picks each cell's editor at runtime from the row's value Type and
 * the column's position, and a null editor makes the cell read-only because ShowingEditor then
 * cancels editing. Include/exclude text is checked line by line against the row's Type, and the
 * Validating handler passes its message to InvalidValueException through the curError field.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace SelveVik
{
	/// <summary>
	/// Grid for editing report column criteria.
	/// </summary>
	public class fcCriteriaGrid : System.Windows.Forms.UserControl
	{
		#region Data Members

		/// <summary>
		/// The list bound to the grid; only the Columns setter should replace it, so the
		/// ListChanged subscription follows the current list.
		/// </summary>
		private fcFilterCriteria criteria;
		private RepositoryItemComboBox cbSortOptions;
		private RepositoryItemMemoExEdit txtMultiline;
		private RepositoryItemTextEdit txtString;
		private RepositoryItemSpinEdit txtNumeric;
		private RepositoryItemDateEdit dtpDate;
		private RepositoryItemComboBox cbBinary;
		private RepositoryItemCalcEdit calcMoney;
		private GridControl grid;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Events

		/// <summary>
		/// Raised for list changes forwarded from the bound list and for edits made in the grid
		/// itself.
		/// </summary>
		public event ListChangedEventHandler CriteriaChanged;
		public event EventHandler CriterionSelected;

		#endregion

		#region Constructors

		//---------------------------------------------------------------
		public fcCriteriaGrid()
		{
			InitializeComponent();

			// Going through the property rather than the field hooks ListChanged on the new list.
			Columns = new fcFilterCriteria();
			grid.DataSource = criteria;
			grid.AllowDrop = true;
			txtMultiline.ShowIcon = false;
		}

		#endregion

		#region Columns

		//---------------------------------------------------------------
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public fcFilterCriteria Columns
		{
			get
			{
				return criteria;
			}

			set
			{
				// Returning early on the same instance stops the handler from being subscribed
				// twice to one list.
				if(this.criteria == value)
					return;

				// unbind
				if(criteria != null)
					criteria.ListChanged -= new ListChangedEventHandler(Columns_Changed);

				// set
				criteria = value;
		
				// link
				if(criteria != null)
					criteria.ListChanged += new ListChangedEventHandler(Columns_Changed);

				RefreshData();
			}
		}

		//---------------------------------------------------------------
		private void Columns_Changed(object sender, ListChangedEventArgs e)
		{
			// The event is forwarded first, then the grid is rebound so it matches the changed
			// list.
			OnCriteriaChanged(e);
			RefreshData();
		}

		#endregion

		#region DesignMode

		//---------------------------------------------------------------
		public bool DesignMode
		{
			get{return designMode;}
			set{designMode = value;}
		}

		#endregion

		#region Dispose

		//---------------------------------------------------------------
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

		#endregion

		#region GetEditor

		//---------------------------------------------------------------
		private RepositoryItem GetEditor(int rowHandle, int columnIndex)
		{
			// A row handle that maps to no fcReportColumn gives null, and then neither type editor
			// nor name editor is chosen from row data.
			fcReportColumn criterion = gridView1.GetRow(rowHandle) as fcReportColumn;

			RepositoryItem control = null;

			// value editor
			RepositoryItem valueEditor = txtMultiline;
			// With a null Type, control stays null, so Min and Max cannot be edited while
			// Include/Exclude keep the multiline editor.
			if(criterion != null && criterion.Type != null)
			{
				// Type.Name is the short type name, so this switch matches on names like "Int32"
				// rather than full names.
				switch(criterion.Type.Name)
				{
					case "Byte[]":
						// Binary columns get no Include, Exclude or Sort editor; control also
						// stays null, so Min and Max are read-only too.
						valueEditor = null;
						break;
					case "DateTime":
						control = dtpDate;
						break;
					case "Boolean":
						control = cbBinary;
						break;
					case "Double":
						control = calcMoney;
						break;		
					case "Int32":
						control = txtNumeric;
						// txtNumeric is one shared editor for all integer types, so its Tag is
						// rewritten on every call and holds the type of the row asked for last.
						control.Tag = typeof(int);
						break;
					case "Int16":
						control = txtNumeric;
						control.Tag = typeof(short);
						break;					
					case "Byte":
						control = txtNumeric;
						control.Tag = typeof(byte);
						break;					
					case "UInt32":
						control = txtNumeric;
						control.Tag = typeof(uint);
						break;					
					case "UInt16":
						control = txtNumeric;
						control.Tag = typeof(ushort);
						break;					
					case "SByte":
						control = txtNumeric;
						control.Tag = typeof(sbyte);
						break;					
					default:
						control = txtString;
						break;
				}
			}

			// pass the criterion to the include/exclude editor
			txtMultiline.Tag = criterion;

			// Indexes follow the order columns were added to gridView1: 0 name, 1 Min, 2 Max, 3
			// Include, 4 Exclude, 5 Sort, 6 Aggregate, 7 Order, 8 Visible.
			switch(columnIndex)
			{
				case 0:
					// A row with no source column caption gets the expression button editor; a row
					// with one is read-only unless DesignMode is set.
					return (criterion == null || criterion.SourceColumn == null || criterion.SourceColumn.Caption == null || criterion.SourceColumn.Caption == "") ? this.txtExpression : (DesignMode ? txtString : null);
				case 1:
				case 2:
					return control;
				case 3:
				case 4:
					return valueEditor;
				case 5:
					// Sort is editable exactly when Include/Exclude are, so Byte[] rows cannot be
					// sorted.
					return valueEditor == null ? null : colSort.ColumnEdit;
				case 6:
					return  colAggregate.ColumnEdit;
				case 7:
				case 8:
					return this.chkVisible;
			}

			return null;
		}

		#endregion

		#region InitializeComponent

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
			this.grid = new DevExpress.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colOutputColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colMin = new DevExpress.XtraGrid.Columns.GridColumn();
			this.txtString = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.colMax = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colInclude = new DevExpress.XtraGrid.Columns.GridColumn();
			this.txtMultiline = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
			this.colExclude = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colSort = new DevExpress.XtraGrid.Columns.GridColumn();
			this.cbSortOptions = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.colAggregate = new DevExpress.XtraGrid.Columns.GridColumn();
			this.cbAggregateOptions = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.colOrder = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colVisible = new DevExpress.XtraGrid.Columns.GridColumn();
			this.chkVisible = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.txtNumeric = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.dtpDate = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
			this.cbBinary = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.calcMoney = new DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit();
			this.txtExpression = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemMemoExEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
			this.repositoryItemMemoExEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtString)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMultiline)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSortOptions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbAggregateOptions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVisible)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dtpDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dtpDate.VistaTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbBinary)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.calcMoney)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit2)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			gridLevelNode1.RelationName = "Level1";
			this.grid.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
																		  gridLevelNode1});
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.MainView = this.gridView1;
			this.grid.Name = "grid";
			this.grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																										  this.cbSortOptions,
																										  this.txtMultiline,
																										  this.txtString,
																										  this.txtNumeric,
																										  this.dtpDate,
																										  this.cbBinary,
																										  this.calcMoney,
																										  this.cbAggregateOptions,
																										  this.txtExpression,
																										  this.chkVisible});
			this.grid.Size = new System.Drawing.Size(755, 414);
			this.grid.TabIndex = 0;
			this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																								this.gridView1});
			this.grid.DragOver += new System.Windows.Forms.DragEventHandler(this.gridControl1_DragOver);
			this.grid.DragDrop += new System.Windows.Forms.DragEventHandler(this.gridControl1_DragDrop);
			// 
			// gridView1
			// 
			this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																							 this.colOutputColumnName,
																							 this.colMin,
																							 this.colMax,
																							 this.colInclude,
																							 this.colExclude,
																							 this.colSort,
																							 this.colAggregate,
																							 this.colOrder,
																							 this.colVisible});
			this.gridView1.FixedLineWidth = 1;
			this.gridView1.GridControl = this.grid;
			this.gridView1.Name = "gridView1";
			this.gridView1.NewItemRowText = "Add Calculated Column";
			this.gridView1.OptionsCustomization.AllowSort = false;
			this.gridView1.OptionsView.ColumnAutoWidth = false;
			this.gridView1.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			this.gridView1.OptionsView.ShowGroupPanel = false;
			this.gridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
																									  new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colOrder, DevExpress.Data.ColumnSortOrder.Ascending)});
			this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
			this.gridView1.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView1_CellValueChanged);
			this.gridView1.InvalidValueException += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.gridView1_InvalidValueException);
			this.gridView1.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridView1_InitNewRow);
			this.gridView1.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView1_CustomColumnDisplayText);
			this.gridView1.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView1_CustomRowCellEdit);
			this.gridView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gridView1_MouseMove);
			this.gridView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView1_MouseDown);
			this.gridView1.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridView1_ShowingEditor);
			this.gridView1.InvalidRowException += new DevExpress.XtraGrid.Views.Base.InvalidRowExceptionEventHandler(this.gridView1_InvalidRowException);
			this.gridView1.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.gridView1_ValidateRow);
			// 
			// colOutputColumnName
			// 
			this.colOutputColumnName.Caption = "Column Name";
			this.colOutputColumnName.FieldName = "Name";
			this.colOutputColumnName.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
			this.colOutputColumnName.MinWidth = 120;
			this.colOutputColumnName.Name = "colOutputColumnName";
			this.colOutputColumnName.Visible = true;
			this.colOutputColumnName.VisibleIndex = 0;
			this.colOutputColumnName.Width = 120;
			// 
			// colMin
			// 
			this.colMin.Caption = "Min";
			this.colMin.ColumnEdit = this.txtString;
			this.colMin.FieldName = "Min";
			this.colMin.MinWidth = 62;
			this.colMin.Name = "colMin";
			this.colMin.Visible = true;
			this.colMin.VisibleIndex = 2;
			this.colMin.Width = 62;
			// 
			// txtString
			// 
			this.txtString.AutoHeight = false;
			this.txtString.Name = "txtString";
			// 
			// colMax
			// 
			this.colMax.Caption = "Max";
			this.colMax.ColumnEdit = this.txtString;
			this.colMax.FieldName = "Max";
			this.colMax.MinWidth = 62;
			this.colMax.Name = "colMax";
			this.colMax.Visible = true;
			this.colMax.VisibleIndex = 3;
			this.colMax.Width = 65;
			// 
			// colInclude
			// 
			this.colInclude.Caption = "Include";
			this.colInclude.ColumnEdit = this.txtMultiline;
			this.colInclude.FieldName = "Include";
			this.colInclude.MinWidth = 130;
			this.colInclude.Name = "colInclude";
			this.colInclude.Visible = true;
			this.colInclude.VisibleIndex = 4;
			this.colInclude.Width = 130;
			// 
			// txtMultiline
			// 
			this.txtMultiline.AcceptsTab = false;
			this.txtMultiline.AutoHeight = false;
			this.txtMultiline.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																									   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.txtMultiline.Name = "txtMultiline";
			this.txtMultiline.ValidateOnEnterKey = true;
			this.txtMultiline.WordWrap = false;
			this.txtMultiline.Validating += new System.ComponentModel.CancelEventHandler(this.txtMultiline_Validating);
			this.txtMultiline.FormatEditValue += new DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler(this.txtMultiline_FormatEditValue);
			// 
			// colExclude
			// 
			this.colExclude.Caption = "Exclude";
			this.colExclude.ColumnEdit = this.txtMultiline;
			this.colExclude.FieldName = "Exclude";
			this.colExclude.MinWidth = 130;
			this.colExclude.Name = "colExclude";
			this.colExclude.Visible = true;
			this.colExclude.VisibleIndex = 5;
			this.colExclude.Width = 130;
			// 
			// colSort
			// 
			this.colSort.Caption = "Sort";
			this.colSort.ColumnEdit = this.cbSortOptions;
			this.colSort.FieldName = "Sort";
			this.colSort.MinWidth = 80;
			this.colSort.Name = "colSort";
			this.colSort.Visible = true;
			this.colSort.VisibleIndex = 7;
			this.colSort.Width = 80;
			// 
			// cbSortOptions
			// 
			this.cbSortOptions.AutoHeight = false;
			this.cbSortOptions.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																										new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbSortOptions.Items.AddRange(new object[] {
															   "",
															   "Ascending",
															   "Descending"});
			this.cbSortOptions.Name = "cbSortOptions";
			this.cbSortOptions.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			// 
			// colAggregate
			// 
			this.colAggregate.Caption = "Aggregate";
			this.colAggregate.ColumnEdit = this.cbAggregateOptions;
			this.colAggregate.FieldName = "Aggregate";
			this.colAggregate.MinWidth = 80;
			this.colAggregate.Name = "colAggregate";
			this.colAggregate.Visible = true;
			this.colAggregate.VisibleIndex = 6;
			this.colAggregate.Width = 80;
			// 
			// cbAggregateOptions
			// 
			this.cbAggregateOptions.AutoHeight = false;
			this.cbAggregateOptions.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																											new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbAggregateOptions.Items.AddRange(new object[] {
																	"",
																	"Min",
																	"Max",
																	"Avg",
																	"Sum",
																	"StDev",
																	"Count"});
			this.cbAggregateOptions.Name = "cbAggregateOptions";
			this.cbAggregateOptions.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			// 
			// colOrder
			// 
			this.colOrder.Name = "colOrder";
			// 
			// colVisible
			// 
			this.colVisible.Caption = "Visible";
			this.colVisible.ColumnEdit = this.chkVisible;
			this.colVisible.FieldName = "Visible";
			this.colVisible.Name = "colVisible";
			this.colVisible.Visible = true;
			this.colVisible.VisibleIndex = 1;
			this.colVisible.Width = 41;
			// 
			// chkVisible
			// 
			this.chkVisible.AutoHeight = false;
			this.chkVisible.Name = "chkVisible";
			// 
			// txtNumeric
			// 
			this.txtNumeric.AutoHeight = false;
			this.txtNumeric.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																									new DevExpress.XtraEditors.Controls.EditorButton()});
			this.txtNumeric.Name = "txtNumeric";
			// 
			// dtpDate
			// 
			this.dtpDate.AutoHeight = false;
			this.dtpDate.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																								  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.dtpDate.DisplayFormat.FormatString = "dd/MM/yyyy";
			this.dtpDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
			this.dtpDate.EditFormat.FormatString = "dd/MM/yyyy";
			this.dtpDate.EditFormat.FormatType = DevExpress.Utils.FormatType.Custom;
			this.dtpDate.Mask.EditMask = "dd/MM/yyyy";
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																													 new DevExpress.XtraEditors.Controls.EditorButton()});
			// 
			// cbBinary
			// 
			this.cbBinary.AutoHeight = false;
			this.cbBinary.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																								   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbBinary.Items.AddRange(new object[] {
														  "",
														  "No",
														  "Yes"});
			this.cbBinary.Name = "cbBinary";
			this.cbBinary.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			// 
			// calcMoney
			// 
			this.calcMoney.AutoHeight = false;
			this.calcMoney.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.calcMoney.Name = "calcMoney";
			// 
			// txtExpression
			// 
			this.txtExpression.AutoHeight = false;
			this.txtExpression.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																									   new DevExpress.XtraEditors.Controls.EditorButton()});
			this.txtExpression.Name = "txtExpression";
			this.txtExpression.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txtExpression_ButtonClick);
			// 
			// gridColumn1
			// 
			this.gridColumn1.Name = "gridColumn1";
			// 
			// gridColumn2
			// 
			this.gridColumn2.Name = "gridColumn2";
			// 
			// gridColumn3
			// 
			this.gridColumn3.Name = "gridColumn3";
			// 
			// gridColumn4
			// 
			this.gridColumn4.Name = "gridColumn4";
			// 
			// gridColumn5
			// 
			this.gridColumn5.Name = "gridColumn5";
			// 
			// gridColumn6
			// 
			this.gridColumn6.Caption = "Sort";
			this.gridColumn6.ColumnEdit = this.cbSortOptions;
			this.gridColumn6.FieldName = "Sort";
			this.gridColumn6.MinWidth = 80;
			this.gridColumn6.Name = "gridColumn6";
			this.gridColumn6.Visible = true;
			this.gridColumn6.VisibleIndex = 5;
			this.gridColumn6.Width = 80;
			// 
			// repositoryItemMemoExEdit1
			// 
			this.repositoryItemMemoExEdit1.AcceptsTab = false;
			this.repositoryItemMemoExEdit1.AutoHeight = false;
			this.repositoryItemMemoExEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryItemMemoExEdit1.Name = "repositoryItemMemoExEdit1";
			this.repositoryItemMemoExEdit1.ValidateOnEnterKey = true;
			this.repositoryItemMemoExEdit1.WordWrap = false;
			// 
			// repositoryItemMemoExEdit2
			// 
			this.repositoryItemMemoExEdit2.AcceptsTab = false;
			this.repositoryItemMemoExEdit2.AutoHeight = false;
			this.repositoryItemMemoExEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryItemMemoExEdit2.Name = "repositoryItemMemoExEdit2";
			this.repositoryItemMemoExEdit2.ValidateOnEnterKey = true;
			this.repositoryItemMemoExEdit2.WordWrap = false;
			// 
			// fcCriteriaGrid
			// 
			this.Controls.Add(this.grid);
			this.Name = "fcCriteriaGrid";
			this.Size = new System.Drawing.Size(755, 414);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtString)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMultiline)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSortOptions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbAggregateOptions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVisible)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dtpDate.VistaTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dtpDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbBinary)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.calcMoney)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit2)).EndInit();
			this.ResumeLayout(false);

		}
	
		#endregion

		#region OnCriteriaChanged

		//---------------------------------------------------------------
		public virtual void OnCriteriaChanged(ListChangedEventArgs e)
		{
			if(CriteriaChanged != null)
				CriteriaChanged(this, e);
		}

		#endregion

		#region OnCriterionSelected

		//---------------------------------------------------------------
		public virtual void OnCriterionSelected()
		{
			if(CriterionSelected != null)
				CriterionSelected(this, new EventArgs());
		}

		#endregion

		#region OnVisibleChanged

		//---------------------------------------------------------------
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
		
			// adjust column widths
			if(this.Visible)
			{
				foreach(GridColumn column in this.gridView1.Columns)
				{
					// Every column gets an equal share of the width: a 755-pixel client area with
					// 9 columns gives (755 - 20) / 9 - 1 = 81 - 1 = 80.
					column.Width = (this.grid.ClientSize.Width - 20) / this.gridView1.Columns.Count - 1;
				}
			}

			RefreshData();
		}

		#endregion

		#region RefreshData

		//---------------------------------------------------------------
		public void RefreshData()
		{
			// The grid is rebound only when it has no source, a different source, or a row count
			// different from the list's; otherwise this call does nothing.
			if(	this.grid.DataSource == null || 
				this.Columns == null || 
				this.grid.DataSource != this.Columns || 
(this.grid.DataSource as IList<fcReportColumn>).Count != this.Columns.Count)
			{
				this.grid.DataSource = this.Columns == null ? null : this.Columns;
				if(this.grid.DataSource != null)
					this.grid.RefreshDataSource();
			}
		}

		#endregion

		#region SelectedCriterion

		//---------------------------------------------------------------
		public fcReportColumn SelectedCriterion
		{
			get
			{
				if(this.gridView1.SelectedRowsCount == 0)
					return null;

				// Only the first selected row is reported, even when several are selected.
				int control = this.gridView1.GetSelectedRows()[0];
				return gridView1.GetRow(control) as fcReportColumn;
			}

			set
			{
				this.gridView1.ClearSelection();

				if(value == null)
					return;

				// The list index is turned into a row handle because the view's sorting can put
				// rows in a different order from the list.
				int index = this.criteria.IndexOf(value);
				index = this.gridView1.GetRowHandle(index);
				this.gridView1.FocusedRowHandle = index;
			}
		}

		#endregion

		#region Member Event Handlers

		//---------------------------------------------------------------
		private void gridView1_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
		{
			// Any single cell edit is reported as a Reset with index -1, so listeners cannot tell
			// which row changed.
			OnCriteriaChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		//---------------------------------------------------------------
		private void gridView1_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
		{
			switch(e.Column.AbsoluteIndex)
			{
				case 1:
				case 2:
					if(e.Value is DateTime)
					{
						// Min and Max dates are shown in the same dd/MM/yyyy form that the dtpDate
						// editor uses.
						e.DisplayText = ((DateTime)e.Value).ToString("dd/MM/yyyy");
					}
					break;
				case 3:
				case 4:
					this.txtMultiline.Appearance.Options.UseImage = false;
					// The shared multiline editor's Tag is overwritten here with the column being
					// drawn, replacing the criterion GetEditor stored in it.
					this.txtMultiline.Tag = e.Column;
					break;
			}
		}

		//---------------------------------------------------------------
		private void gridView1_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
		{
			// Editors are resolved per cell so rows of different types in the same column get
			// different editors.
			e.RepositoryItem = GetEditor(e.RowHandle, e.Column.AbsoluteIndex);
		}

		//---------------------------------------------------------------
		private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			OnCriterionSelected();
			// A null SourceNode puts a warning on the row, since the column parameter is null,
			// telling the user to delete the column name.
			if(this.SelectedCriterion == null || this.SelectedCriterion.SourceNode == null)
				this.gridView1.SetColumnError(null, "This column does not exist in the database. \r\nRemove it by deleting the column name here.",DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning);
			else
				this.gridView1.ClearColumnErrors();

		}
		//---------------------------------------------------------------
		private void gridView1_InvalidValueException(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
		{
			if(curError == null || curError.Length == 0)
			{
				e.ErrorText = "aaaaa";
				
			}
			else
			{
				// curError holds the text built by txtMultiline_Validating, which runs before this
				// handler when validation is cancelled.
				e.ErrorText = curError;
			}
		}

		/// <summary>
		/// curColumn and curEdit cache the focused column and its editor each time ShowingEditor
		/// runs; curError is shared between the two validation handlers.
		/// </summary>
		private GridColumn curColumn;
		private string curError;
		private RepositoryItem curEdit;

		//---------------------------------------------------------------
		private void gridView1_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			curColumn = this.gridView1.FocusedColumn;
			curEdit = GetEditor(this.gridView1.FocusedRowHandle, this.curColumn.AbsoluteIndex);
			// Cancelling when GetEditor gives null is what makes those cells read-only.
			e.Cancel = curEdit == null;
		}

		private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		private DevExpress.XtraGrid.Columns.GridColumn colOutputColumnName;
		private DevExpress.XtraGrid.Columns.GridColumn colMin;
		private DevExpress.XtraGrid.Columns.GridColumn colMax;
		private DevExpress.XtraGrid.Columns.GridColumn colInclude;
		private DevExpress.XtraGrid.Columns.GridColumn colExclude;
		private DevExpress.XtraGrid.Columns.GridColumn colSort;
		private DevExpress.XtraGrid.Columns.GridColumn colOrder;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
		private DevExpress.XtraGrid.Columns.GridColumn colAggregate;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox cbAggregateOptions;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit repositoryItemMemoExEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit repositoryItemMemoExEdit2;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit txtExpression;
		private DevExpress.XtraGrid.Columns.GridColumn colVisible;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit chkVisible;
		private bool designMode = false;

		//---------------------------------------------------------------
		private void txtMultiline_FormatEditValue(object sender, DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e)
		{
			if(e.Value != null)
			{
				// Multi-line lists are shown on one line with commas: "10\r\n20" is displayed as
				// "10,20".
				e.Value = (e.Value as string).Replace("\r\n",",");
				e.Handled = true;
			}
		}

		//---------------------------------------------------------------
		private void txtMultiline_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string text = Convert.ToString(this.gridView1.EditingValue);
			// Splitting on '\r' and '\n' separately leaves an empty entry between each pair, and
			// the Length check below skips those.
			string[] values = text.Split(new char[]{'\r','\n'});

			fcReportColumn column = this.gridView1.GetRow(this.gridView1.FocusedRowHandle) as fcReportColumn;
			if(column == null)
				return;

			// Reset before each check so a previous failure does not block a now-valid value.
			this.curError = "";

			foreach(string value in values)
			{
				try
				{
					// A column of unknown type takes any text.
					if(value.Length > 0 && column.Type != null)
						Convert.ChangeType(value.Replace(",",""), column.Type);
				}
				catch(Exception ex)
				{
					// Each bad entry adds its own line; for an Int16 column "abc" gives "'abc': "
					// plus the conversion message plus ", between -32,768 and 32,767".
					this.curError += "'" + value + "': " + ex.Message;
					switch(column.Type.Name)
					{
						case "DateTime":
							curError += ", YYYY/MM/DD, eg. " + 
								DateTime.Today.ToString("yyyy/MM/dd");
							break;
						case "Boolean":
							curError += ", enter either 'true' for Yes or 'false' for No";
							break;
						case "Double":
							curError += ", eg. 9,999.99";
							break;
						case "Int32":
							curError += ", between " + 
								Int32.MinValue.ToString("#,##0") + 
								" and " +
								Int32.MaxValue.ToString("#,##0");
							break;
						case "Int16":
							curError += ", between " + 
								Int16.MinValue.ToString("#,##0") + 
								" and " +
								Int16.MaxValue.ToString("#,##0");
							break;
						case "Byte":
							curError += ", between " + 
								Byte.MinValue.ToString("#,##0") + 
								" and " +
								Byte.MaxValue.ToString("#,##0");
							break;
						case "UInt32":
							curError += ", between " + 
								UInt32.MinValue.ToString("#,##0") + 
								" and " +
								UInt32.MaxValue.ToString("#,##0");
							break;
						case "UInt16":
							curError += ", between " + 
								UInt16.MinValue.ToString("#,##0") + 
								" and " +
								UInt16.MaxValue.ToString("#,##0");
							break;
						case "SByte":
							curError += ", between " + 
								SByte.MinValue.ToString("#,##0") + 
								" and " +
								SByte.MaxValue.ToString("#,##0");
							break;
					}
					this.curError += "\r\n";
				}
			}

			// Cancelling keeps the editor open and leads the grid to raise InvalidValueException,
			// which shows curError.
			if(this.curError.Length > 0)
				e.Cancel = true;
		}
		#endregion

		#region Drag And Drop

		//---------------------------------------------------------------
		private GridHitInfo downHitInfo;
		private void gridView1_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicks with Shift, Ctrl or Alt held are left for selection and never start a drag.
			if(ModifierKeys != Keys.None)
				return;

			GridView view = sender as GridView;
			GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X,e.Y));

			// Only a left click on a data row arms a drag; any other click clears the stored hit.
			if(e.Button == MouseButtons.Left && hitInfo.InRow)
				this.downHitInfo = hitInfo;
			else
				this.downHitInfo = null;
		}

		//---------------------------------------------------------------
		private void gridView1_MouseMove(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left && this.downHitInfo != null)
			{
				Size dragSize = SystemInformation.DragSize;
				// A rectangle of the system drag size is centred on the press point; the drag
				// starts once the pointer leaves it, so small jitters stay plain clicks.
				Rectangle dragRect = new Rectangle(
					new Point(this.downHitInfo.HitPoint.X - dragSize.Width / 2,
					this.downHitInfo.HitPoint.Y - dragSize.Height / 2),dragSize);
				if(!dragRect.Contains(new Point(e.X, e.Y))) 
				{
					this.grid.DoDragDrop(this.downHitInfo, DragDropEffects.All);
					// Clearing the stored hit after DoDragDrop returns stops further mouse moves
					// from starting a second drag.
					this.downHitInfo = null;
				}
			}
		}
		//---------------------------------------------------------------
		private void gridControl1_DragOver(object sender, DragEventArgs e)
		{
			if(e.Data.GetData(typeof(GridHitInfo)) is GridHitInfo)
			{
				GridHitInfo myDownHitInfo = (GridHitInfo)e.Data.GetData(typeof(GridHitInfo));

				GridControl grid = sender as GridControl;
				GridView view = grid.MainView as GridView;
				GridHitInfo hitInfo = view.CalcHitInfo(
					grid.PointToClient(new Point(e.X,e.Y)));
				// A move is allowed only onto a different data row; over other areas the effect is
				// left as the drag framework set it.
				if(hitInfo.InRow && hitInfo.RowHandle != myDownHitInfo.RowHandle)
					e.Effect = DragDropEffects.Move;
			}
			else
				e.Effect = DragDropEffects.None;
		}

		//---------------------------------------------------------------
		private void gridControl1_DragDrop(object sender, DragEventArgs e)
		{
			GridControl grid = sender as GridControl;
			GridView view = grid.MainView as GridView;
			GridHitInfo myDownHitInfo = (GridHitInfo)e.Data.GetData(
				typeof(GridHitInfo));
			GridHitInfo hitInfo = view.CalcHitInfo(grid.PointToClient(
				new Point(e.X,e.Y)));

			// Both positions are row handles; MoveRow turns them into list indexes.
			int source = myDownHitInfo.RowHandle;
			int target = hitInfo.RowHandle;
			MoveRow(source, target);
		}

		//---------------------------------------------------------------
		private void MoveRow(int sourceRow, int targetRow)
		{
			// Negative target handles do not point at an ordinary data row, so dropping there does
			// nothing.
			if(sourceRow == targetRow || targetRow < 0)
				return;

			GridView view = this.gridView1;
			int position = view.GetDataSourceRowIndex(targetRow);
			int index = view.GetDataSourceRowIndex(sourceRow);

			fcReportColumn column = this.Columns[index];
			// The item is removed before it is inserted, so a downward move lands after the
			// target: in [A,B,C,D] dropping A on C gives [B,C,A,D], and dropping D on B gives
			// [A,D,B,C].
			this.Columns.RemoveAt(index);
			this.Columns.Insert(position, column);

			this.gridView1.RefreshData();
			// Selecting the moved item keeps focus on it after the reorder.
			this.SelectedCriterion = column;
		}
		#endregion

		#region Validation and Initialisation

		//---------------------------------------------------------------
		private void gridView1_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
		{
			// Column 0 is the name column, so names are what must be unique.
			GridColumn column = this.gridView1.Columns[0];
			string value = this.gridView1.GetRowCellValue(e.RowHandle, column) as string;

			//-------- if no column name, remove it --------
			if(value == null || value.Length == 0)
			{
				// A row whose name is blank is deleted from the list at once; the duplicate scan
				// below still runs.
				this.Columns.RemoveAt(this.gridView1.GetDataSourceRowIndex(e.RowHandle));
			}

			//-------- ensure unique column names --------
			int control = 0;
			// The loop walks visible row indexes until GetVisibleRowHandle returns Int32.MinValue,
			// which marks the end of the rows.
			int j = this.gridView1.GetVisibleRowHandle(control);

			while(j != Int32.MinValue)
			{
				if(e.RowHandle != j)
				{
					string name = this.gridView1.GetRowCellValue(j, column) as string;
					if(name == value)
					{
						// The first other row with the same name makes this row invalid and ends
						// validation with an error on the name column.
						e.Valid = false;
						this.gridView1.SetColumnError(column, "The column name must be unique.");
						return;
					}
				}
				control = this.gridView1.GetNextVisibleRow(control);
				j = this.gridView1.GetVisibleRowHandle(control);
			}

			//-------- add a new blank column --------
			if(j == this.gridView1.RowCount - 1 && value != null && value.Length > 0)
				this.gridView1.AddNewRow();
		}
		//---------------------------------------------------------------
		private void gridView1_InvalidRowException(object sender, DevExpress.XtraGrid.Views.Base.InvalidRowExceptionEventArgs e)
		{
			// NoAction keeps the grid from taking its default action for the invalid row.
			e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.NoAction;
			e.ErrorText = "You cannot have two columns with the same name, please change the value.";
			e.WindowCaption = "Duplicate Column Names";
		}

		//---------------------------------------------------------------
		private void gridView1_InitNewRow(object sender, InitNewRowEventArgs e)
		{
			GridView view = sender as GridView;
			// The new row is taken to be the last item in the list, and its name is copied from
			// the value being typed.
			fcReportColumn newColumn = this.Columns[this.Columns.Count - 1];
			newColumn.Name = view.EditingValue as string;
			OnCriteriaChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, -1));
		}
		#endregion

		#region Expression Editor

		//---------------------------------------------------------------
		private void txtExpression_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			fcReportColumn column = this.SelectedCriterion;
			if(column == null)
			{
				// With no row selected, a new row is created to hold the expression, added to the
				// list and selected before the dialog opens.
				column = new fcReportColumn();
				column.Name = "Custom Sql Expression";
				this.Columns.Append(column);
				this.SelectedCriterion = column;
				OnCriteriaChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, -1));
			}

			SqlExpressionForm form = new SqlExpressionForm();
			form.StartPosition = FormStartPosition.CenterParent;
			// The dialog starts from the current expression, and its SqlExpression is written back
			// to the column after the modal dialog closes.
			form.setSqlExpression(column.Expression);
			form.ShowDialog();
			column.Expression = form.SqlExpression;

			// ItemChanged carries the column's list index so listeners can tell which row's
			// expression changed.
			OnCriteriaChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, Columns.IndexOf(column)));
		}

		#endregion
	}
}
