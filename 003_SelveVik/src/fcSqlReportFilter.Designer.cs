namespace SelveVik
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Drawing.Drawing2D;
	using System;
	using System.Windows.Forms;
	using SelveVik.Net2; 
	
	partial class fcSqlReportFilter
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private DevExpress.XtraEditors.LabelControl lblData;
		private Timer timer1;
		public DevExpress.XtraEditors.SplitterControl splitterVertical;
		private DevExpress.XtraEditors.PanelControl pRight;
		private ImageList imageList1;
		private DevExpress.XtraTab.XtraTabControl tabs;
		private DevExpress.XtraTab.XtraTabPage tabCriteria;
		private DevExpress.XtraTab.XtraTabPage tabMine;
		private DevExpress.XtraGrid.GridControl gridMine;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		private DataTable filteredColumnTable;
		private System.Threading.Thread worker;
		private SelveVik.fcCriteriaGrid lvCriteria;
		private System.Windows.Forms.MenuItem mnuInnerJoin;
		private System.Windows.Forms.MenuItem mnuLeftJoin;
		private System.Windows.Forms.MenuItem mnuRightJoin;
		private System.Windows.Forms.MenuItem mnuCrossJoin;
		private System.Windows.Forms.MenuItem mnuJoinType;
		private System.Windows.Forms.ContextMenu mnuTreeContext;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.XtraTreeList.TreeList tvFields;
		private DevExpress.XtraTreeList.Columns.TreeListColumn columnNameColumn;
		private DevExpress.XtraTreeList.Columns.TreeListColumn checkboxColumn;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
		private System.Windows.Forms.ToolStripMenuItem copyToClipboardToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
		private DevExpress.XtraEditors.PanelControl pLeftmost;
		private DevExpress.XtraEditors.GroupControl pFields;
		private DevExpress.XtraGrid.GridControl lvFilteredFields;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
		private System.Windows.Forms.Panel quickFindPanel;
		private SelveVik.fcImageCombo cbBaseTable;
		private DevExpress.XtraEditors.GroupControl pQuickFind;
		private DevExpress.XtraEditors.ButtonEdit txtQuickFind;
		private System.Windows.Forms.PictureBox pictureBox2;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuRemoveFromResults;
		private System.Windows.Forms.MenuItem mnuLocateInFilterGrid;
		private System.Windows.Forms.MenuItem mnuAddToResults;
		private System.Windows.Forms.PropertyGrid pgFuncParams;
		private DevExpress.XtraEditors.SplitterControl splitterControl1;
		private DevExpress.XtraEditors.SplitterControl splitterControl2;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblData = new DevExpress.XtraEditors.LabelControl();
			this.tvFields = new DevExpress.XtraTreeList.TreeList();
			this.columnNameColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.checkboxColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.mnuTreeContext = new System.Windows.Forms.ContextMenu();
			this.mnuAddToResults = new System.Windows.Forms.MenuItem();
			this.mnuRemoveFromResults = new System.Windows.Forms.MenuItem();
			this.mnuLocateInFilterGrid = new System.Windows.Forms.MenuItem();
			this.mnuJoinType = new System.Windows.Forms.MenuItem();
			this.mnuInnerJoin = new System.Windows.Forms.MenuItem();
			this.mnuLeftJoin = new System.Windows.Forms.MenuItem();
			this.mnuRightJoin = new System.Windows.Forms.MenuItem();
			this.mnuCrossJoin = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.splitterVertical = new DevExpress.XtraEditors.SplitterControl();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pRight = new DevExpress.XtraEditors.PanelControl();
			this.tabs = new DevExpress.XtraTab.XtraTabControl();
			this.tabCriteria = new DevExpress.XtraTab.XtraTabPage();
			this.lvCriteria = new SelveVik.fcCriteriaGrid();
			this.tabMine = new DevExpress.XtraTab.XtraTabPage();
			this.gridMine = new DevExpress.XtraGrid.GridControl();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
			this.pLeftmost = new DevExpress.XtraEditors.PanelControl();
			this.quickFindPanel = new System.Windows.Forms.Panel();
			this.pQuickFind = new DevExpress.XtraEditors.GroupControl();
			this.txtQuickFind = new DevExpress.XtraEditors.ButtonEdit();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pFields = new DevExpress.XtraEditors.GroupControl();
			this.lvFilteredFields = new DevExpress.XtraGrid.GridControl();
			this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemCheckEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
			this.pgFuncParams = new System.Windows.Forms.PropertyGrid();
			this.splitterControl2 = new DevExpress.XtraEditors.SplitterControl();
			this.cbBaseTable = new SelveVik.fcImageCombo();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.tvFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pRight)).BeginInit();
			this.pRight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tabs)).BeginInit();
			this.tabs.SuspendLayout();
			this.tabCriteria.SuspendLayout();
			this.tabMine.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridMine)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pLeftmost)).BeginInit();
			this.pLeftmost.SuspendLayout();
			this.quickFindPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pQuickFind)).BeginInit();
			this.pQuickFind.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtQuickFind.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pFields)).BeginInit();
			this.pFields.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.lvFilteredFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).BeginInit();
			this.SuspendLayout();
			// 
			// lblData
			// 
			this.lblData.Appearance.Options.UseTextOptions = true;
			this.lblData.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.lblData.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lblData.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblData.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lblData.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblData.Location = new System.Drawing.Point(2, 2);
			this.lblData.Name = "lblData";
			this.lblData.Size = new System.Drawing.Size(670, 18);
			this.lblData.TabIndex = 0;
			// 
			// tvFields
			// 
			this.tvFields.Appearance.EvenRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(238)))), ((int)(((byte)(221)))));
			this.tvFields.Appearance.EvenRow.Options.UseBackColor = true;
			this.tvFields.Appearance.OddRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(230)))), ((int)(((byte)(213)))));
			this.tvFields.Appearance.OddRow.Options.UseBackColor = true;
			this.tvFields.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.tvFields.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.columnNameColumn,
            this.checkboxColumn});
			this.tvFields.ContextMenu = this.mnuTreeContext;
			this.tvFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tvFields.Location = new System.Drawing.Point(2, 20);
			this.tvFields.Name = "tvFields";
			this.tvFields.OptionsBehavior.AllowIncrementalSearch = true;
			this.tvFields.OptionsBehavior.EnableFiltering = true;
			this.tvFields.OptionsBehavior.UseTabKey = true;
			this.tvFields.OptionsView.ShowColumns = false;
			this.tvFields.OptionsView.ShowHorzLines = false;
			this.tvFields.OptionsView.ShowIndicator = false;
			this.tvFields.OptionsView.ShowVertLines = false;
			this.tvFields.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
			this.tvFields.Size = new System.Drawing.Size(192, 116);
			this.tvFields.StateImageList = this.imageList1;
			this.tvFields.TabIndex = 2;
			this.tvFields.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvFields_MouseDown);
			this.tvFields.ColumnWidthChanged += new DevExpress.XtraTreeList.ColumnWidthChangedEventHandler(this.tvFields_ColumnWidthChanged);
			this.tvFields.CellValueChanging += new DevExpress.XtraTreeList.CellValueChangedEventHandler(this.tvFields_CellValueChanging);
			this.tvFields.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.tvFields_BeforeExpand);
			this.tvFields.DoubleClick += new System.EventHandler(this.tvFields_DoubleClick);
			this.tvFields.CellValueChanged += new DevExpress.XtraTreeList.CellValueChangedEventHandler(this.tvFields_CellValueChanged);
			// 
			// columnNameColumn
			// 
			this.columnNameColumn.Caption = "Columns";
			this.columnNameColumn.FieldName = "Table/View/Column";
			this.columnNameColumn.MinWidth = 75;
			this.columnNameColumn.Name = "columnNameColumn";
			this.columnNameColumn.OptionsColumn.AllowEdit = false;
			this.columnNameColumn.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
			this.columnNameColumn.Visible = true;
			this.columnNameColumn.VisibleIndex = 0;
			this.columnNameColumn.Width = 140;
			// 
			// checkboxColumn
			// 
			this.checkboxColumn.AllowIncrementalSearch = false;
			this.checkboxColumn.Caption = "Select";
			this.checkboxColumn.ColumnEdit = this.repositoryItemCheckEdit1;
			this.checkboxColumn.FieldName = "Select";
			this.checkboxColumn.MinWidth = 15;
			this.checkboxColumn.Name = "checkboxColumn";
			this.checkboxColumn.OptionsColumn.AllowSize = false;
			this.checkboxColumn.OptionsColumn.FixedWidth = true;
			this.checkboxColumn.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.Boolean;
			this.checkboxColumn.Visible = true;
			this.checkboxColumn.VisibleIndex = 1;
			this.checkboxColumn.Width = 39;
			// 
			// repositoryItemCheckEdit1
			// 
			this.repositoryItemCheckEdit1.AutoHeight = false;
			this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
			// 
			// mnuTreeContext
			// 
			this.mnuTreeContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAddToResults,
            this.mnuRemoveFromResults,
            this.mnuLocateInFilterGrid,
            this.mnuJoinType});
			this.mnuTreeContext.Popup += new System.EventHandler(this.mnuTreeContext_Popup);
			// 
			// mnuAddToResults
			// 
			this.mnuAddToResults.Index = 0;
			this.mnuAddToResults.Text = "Add to results";
			this.mnuAddToResults.Click += new System.EventHandler(this.mnuAddToResults_Click);
			// 
			// mnuRemoveFromResults
			// 
			this.mnuRemoveFromResults.Index = 1;
			this.mnuRemoveFromResults.Text = "Remove from results";
			this.mnuRemoveFromResults.Click += new System.EventHandler(this.mnuRemoveFromResults_Click);
			// 
			// mnuLocateInFilterGrid
			// 
			this.mnuLocateInFilterGrid.Index = 2;
			this.mnuLocateInFilterGrid.Text = "Locate in filter grid";
			this.mnuLocateInFilterGrid.Click += new System.EventHandler(this.mnuLocateInFilterGrid_Click);
			// 
			// mnuJoinType
			// 
			this.mnuJoinType.Index = 3;
			this.mnuJoinType.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuInnerJoin,
            this.mnuLeftJoin,
            this.mnuRightJoin,
            this.mnuCrossJoin});
			this.mnuJoinType.Text = "Join type";
			this.mnuJoinType.Popup += new System.EventHandler(this.mnuJoinType_Popup);
			// 
			// mnuInnerJoin
			// 
			this.mnuInnerJoin.Checked = true;
			this.mnuInnerJoin.DefaultItem = true;
			this.mnuInnerJoin.Index = 0;
			this.mnuInnerJoin.RadioCheck = true;
			this.mnuInnerJoin.Text = "&Inner join";
			this.mnuInnerJoin.Click += new System.EventHandler(this.mnuInnerJoin_Click);
			// 
			// mnuLeftJoin
			// 
			this.mnuLeftJoin.Index = 1;
			this.mnuLeftJoin.RadioCheck = true;
			this.mnuLeftJoin.Text = "&Left outer join";
			this.mnuLeftJoin.Click += new System.EventHandler(this.mnuLeftJoin_Click);
			// 
			// mnuRightJoin
			// 
			this.mnuRightJoin.Index = 2;
			this.mnuRightJoin.RadioCheck = true;
			this.mnuRightJoin.Text = "&Right outer join";
			this.mnuRightJoin.Click += new System.EventHandler(this.mnuRightJoin_Click);
			// 
			// mnuCrossJoin
			// 
			this.mnuCrossJoin.Index = 3;
			this.mnuCrossJoin.RadioCheck = true;
			this.mnuCrossJoin.Text = "&Full join";
			this.mnuCrossJoin.Click += new System.EventHandler(this.mnuCrossJoin_Click);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitterVertical
			// 
			this.splitterVertical.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.splitterVertical.Appearance.Options.UseBackColor = true;
			this.splitterVertical.Location = new System.Drawing.Point(200, 0);
			this.splitterVertical.Name = "splitterVertical";
			this.splitterVertical.Size = new System.Drawing.Size(6, 472);
			this.splitterVertical.TabIndex = 2;
			this.splitterVertical.TabStop = false;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pRight
			// 
			this.pRight.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pRight.Controls.Add(this.lblData);
			this.pRight.Controls.Add(this.tabs);
			this.pRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pRight.Location = new System.Drawing.Point(206, 0);
			this.pRight.Name = "pRight";
			this.pRight.Padding = new System.Windows.Forms.Padding(2);
			this.pRight.Size = new System.Drawing.Size(674, 472);
			this.pRight.TabIndex = 1;
			// 
			// tabs
			// 
			this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabs.HeaderAutoFill = DevExpress.Utils.DefaultBoolean.True;
			this.tabs.Location = new System.Drawing.Point(2, 21);
			this.tabs.Name = "tabs";
			this.tabs.SelectedTabPage = this.tabCriteria;
			this.tabs.Size = new System.Drawing.Size(670, 449);
			this.tabs.TabIndex = 10;
			this.tabs.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabCriteria,
            this.tabMine});
			this.tabs.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabs_SelectedPageChanged);
			// 
			// tabCriteria
			// 
			this.tabCriteria.Controls.Add(this.lvCriteria);
			this.tabCriteria.Image = global::SelveVik.Net2.Properties.Resources.Filter_16_n_p_yellow;
			this.tabCriteria.Name = "tabCriteria";
			this.tabCriteria.Size = new System.Drawing.Size(661, 416);
			this.tabCriteria.Text = " Filter && Sort Criteria";
			// 
			// lvCriteria
			// 
			this.lvCriteria.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvCriteria.Location = new System.Drawing.Point(0, 0);
			this.lvCriteria.Name = "lvCriteria";
			this.lvCriteria.SelectedCriterion = null;
			this.lvCriteria.Size = new System.Drawing.Size(661, 416);
			this.lvCriteria.TabIndex = 0;
			this.lvCriteria.CriterionSelected += new System.EventHandler(this.lvCriteria_SelectedItemChanged);
			this.lvCriteria.CriteriaChanged += new System.ComponentModel.ListChangedEventHandler(this.lvCriteria_Changed);
			// 
			// tabMine
			// 
			this.tabMine.Controls.Add(this.gridMine);
			this.tabMine.Image = global::SelveVik.Net2.Properties.Resources.Insert_Table_16_n_p;
			this.tabMine.Name = "tabMine";
			this.tabMine.Size = new System.Drawing.Size(661, 416);
			this.tabMine.Text = "  Data Mining";
			// 
			// gridMine
			// 
			this.gridMine.ContextMenuStrip = this.contextMenuStrip1;
			this.gridMine.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridMine.Location = new System.Drawing.Point(0, 0);
			this.gridMine.MainView = this.gridView1;
			this.gridMine.Name = "gridMine";
			this.gridMine.Size = new System.Drawing.Size(661, 416);
			this.gridMine.TabIndex = 0;
			this.gridMine.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToClipboardToolStripMenuItem,
            this.selectAllToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(170, 48);
			// 
			// copyToClipboardToolStripMenuItem
			// 
			this.copyToClipboardToolStripMenuItem.Image = global::SelveVik.Net2.Properties.Resources.Copy_16_n_p;
			this.copyToClipboardToolStripMenuItem.Name = "copyToClipboardToolStripMenuItem";
			this.copyToClipboardToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.copyToClipboardToolStripMenuItem.Text = "&Copy to clipboard";
			this.copyToClipboardToolStripMenuItem.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Image = global::SelveVik.Net2.Properties.Resources.Selection_16_n_p;
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.selectAllToolStripMenuItem.Text = "Select &All";
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// gridView1
			// 
			this.gridView1.GridControl = this.gridMine;
			this.gridView1.Name = "gridView1";
			this.gridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
			this.gridView1.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
			this.gridView1.OptionsBehavior.AllowIncrementalSearch = true;
			this.gridView1.OptionsBehavior.Editable = false;
			this.gridView1.OptionsCustomization.AllowRowSizing = true;
			this.gridView1.OptionsFilter.UseNewCustomFilterDialog = true;
			this.gridView1.OptionsSelection.MultiSelect = true;
			this.gridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
			this.gridView1.OptionsView.ColumnAutoWidth = false;
			this.gridView1.OptionsView.ShowAutoFilterRow = true;
			// 
			// pLeftmost
			// 
			this.pLeftmost.Controls.Add(this.quickFindPanel);
			this.pLeftmost.Controls.Add(this.pFields);
			this.pLeftmost.Controls.Add(this.splitterControl1);
			this.pLeftmost.Controls.Add(this.pgFuncParams);
			this.pLeftmost.Controls.Add(this.splitterControl2);
			this.pLeftmost.Controls.Add(this.cbBaseTable);
			this.pLeftmost.Dock = System.Windows.Forms.DockStyle.Left;
			this.pLeftmost.Location = new System.Drawing.Point(0, 0);
			this.pLeftmost.Name = "pLeftmost";
			this.pLeftmost.Size = new System.Drawing.Size(200, 472);
			this.pLeftmost.TabIndex = 3;
			// 
			// quickFindPanel
			// 
			this.quickFindPanel.Controls.Add(this.pQuickFind);
			this.quickFindPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.quickFindPanel.Location = new System.Drawing.Point(2, 425);
			this.quickFindPanel.Name = "quickFindPanel";
			this.quickFindPanel.Size = new System.Drawing.Size(196, 45);
			this.quickFindPanel.TabIndex = 5;
			// 
			// pQuickFind
			// 
			this.pQuickFind.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.pQuickFind.Controls.Add(this.txtQuickFind);
			this.pQuickFind.Controls.Add(this.pictureBox2);
			this.pQuickFind.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pQuickFind.Location = new System.Drawing.Point(0, 5);
			this.pQuickFind.Name = "pQuickFind";
			this.pQuickFind.Size = new System.Drawing.Size(196, 40);
			this.pQuickFind.TabIndex = 2;
			this.pQuickFind.Text = "&Quick column name filter:";
			// 
			// txtQuickFind
			// 
			this.txtQuickFind.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtQuickFind.Location = new System.Drawing.Point(18, 20);
			this.txtQuickFind.Name = "txtQuickFind";
			this.txtQuickFind.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtQuickFind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Right)});
			this.txtQuickFind.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txtQuickFind_Properties_ButtonClick);
			this.txtQuickFind.Size = new System.Drawing.Size(176, 18);
			this.txtQuickFind.TabIndex = 0;
			this.txtQuickFind.TextChanged += new System.EventHandler(this.txtQuickFind_TextChanged);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.White;
			this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Left;
			this.pictureBox2.Image = global::SelveVik.Net2.Properties.Resources.Search_16_n_p;
			this.pictureBox2.Location = new System.Drawing.Point(2, 20);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(16, 18);
			this.pictureBox2.TabIndex = 9;
			this.pictureBox2.TabStop = false;
			// 
			// pFields
			// 
			this.pFields.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.pFields.Controls.Add(this.lvFilteredFields);
			this.pFields.Controls.Add(this.tvFields);
			this.pFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pFields.Location = new System.Drawing.Point(2, 332);
			this.pFields.Name = "pFields";
			this.pFields.Size = new System.Drawing.Size(196, 138);
			this.pFields.TabIndex = 2;
			this.pFields.Text = "&Choose columns:";
			// 
			// lvFilteredFields
			// 
			this.lvFilteredFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvFilteredFields.Location = new System.Drawing.Point(2, 20);
			this.lvFilteredFields.LookAndFeel.UseDefaultLookAndFeel = false;
			this.lvFilteredFields.MainView = this.gridView2;
			this.lvFilteredFields.Name = "lvFilteredFields";
			this.lvFilteredFields.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit2});
			this.lvFilteredFields.Size = new System.Drawing.Size(192, 116);
			this.lvFilteredFields.TabIndex = 3;
			this.lvFilteredFields.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
			this.lvFilteredFields.Visible = false;
			this.lvFilteredFields.Resize += new System.EventHandler(this.lvFilteredFields_Resize);
			// 
			// gridView2
			// 
			this.gridView2.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.gridView2.Appearance.FocusedCell.Options.UseBackColor = true;
			this.gridView2.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			this.gridView2.Appearance.FocusedRow.Options.UseBackColor = true;
			this.gridView2.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.gridView2.Appearance.SelectedRow.Options.UseBackColor = true;
			this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn3,
            this.gridColumn2});
			this.gridView2.GridControl = this.lvFilteredFields;
			this.gridView2.Name = "gridView2";
			this.gridView2.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
			this.gridView2.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
			this.gridView2.OptionsBehavior.AllowIncrementalSearch = true;
			this.gridView2.OptionsNavigation.UseTabKey = false;
			this.gridView2.OptionsView.ColumnAutoWidth = false;
			this.gridView2.OptionsView.ShowDetailButtons = false;
			this.gridView2.OptionsView.ShowGroupPanel = false;
			this.gridView2.OptionsView.ShowIndicator = false;
			this.gridView2.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView2_CellValueChanged);
			this.gridView2.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView2_CellValueChanging);
			// 
			// gridColumn1
			// 
			this.gridColumn1.Caption = "Column";
			this.gridColumn1.FieldName = "Col";
			this.gridColumn1.MinWidth = 40;
			this.gridColumn1.Name = "gridColumn1";
			this.gridColumn1.OptionsColumn.AllowEdit = false;
			this.gridColumn1.Visible = true;
			this.gridColumn1.VisibleIndex = 0;
			// 
			// gridColumn3
			// 
			this.gridColumn3.Caption = "Source";
			this.gridColumn3.FieldName = "Tbl";
			this.gridColumn3.MinWidth = 40;
			this.gridColumn3.Name = "gridColumn3";
			this.gridColumn3.OptionsColumn.AllowEdit = false;
			this.gridColumn3.Visible = true;
			this.gridColumn3.VisibleIndex = 1;
			// 
			// gridColumn2
			// 
			this.gridColumn2.Caption = "Selected";
			this.gridColumn2.ColumnEdit = this.repositoryItemCheckEdit2;
			this.gridColumn2.FieldName = "Sel";
			this.gridColumn2.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Right;
			this.gridColumn2.MaxWidth = 25;
			this.gridColumn2.Name = "gridColumn2";
			this.gridColumn2.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
			this.gridColumn2.Visible = true;
			this.gridColumn2.VisibleIndex = 2;
			this.gridColumn2.Width = 20;
			// 
			// repositoryItemCheckEdit2
			// 
			this.repositoryItemCheckEdit2.AutoHeight = false;
			this.repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
			// 
			// splitterControl1
			// 
			this.splitterControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterControl1.Location = new System.Drawing.Point(2, 326);
			this.splitterControl1.MinSize = 50;
			this.splitterControl1.Name = "splitterControl1";
			this.splitterControl1.Size = new System.Drawing.Size(196, 6);
			this.splitterControl1.TabIndex = 8;
			this.splitterControl1.TabStop = false;
			this.splitterControl1.Visible = false;
			// 
			// pgFuncParams
			// 
			this.pgFuncParams.Dock = System.Windows.Forms.DockStyle.Top;
			this.pgFuncParams.HelpVisible = false;
			this.pgFuncParams.Location = new System.Drawing.Point(2, 172);
			this.pgFuncParams.Name = "pgFuncParams";
			this.pgFuncParams.Size = new System.Drawing.Size(196, 154);
			this.pgFuncParams.TabIndex = 4;
			this.pgFuncParams.ToolbarVisible = false;
			this.pgFuncParams.Visible = false;
			this.pgFuncParams.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGridValueChanged);
			// 
			// splitterControl2
			// 
			this.splitterControl2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterControl2.Location = new System.Drawing.Point(2, 166);
			this.splitterControl2.MinSize = 50;
			this.splitterControl2.Name = "splitterControl2";
			this.splitterControl2.Size = new System.Drawing.Size(196, 6);
			this.splitterControl2.TabIndex = 9;
			this.splitterControl2.TabStop = false;
			// 
			// cbBaseTable
			// 
			this.cbBaseTable.Caption = "&Base Table:";
			this.cbBaseTable.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbBaseTable.DropDownHeight = 122;
			this.cbBaseTable.IsDropDownListVisible = true;
			this.cbBaseTable.Location = new System.Drawing.Point(2, 2);
			this.cbBaseTable.Name = "cbBaseTable";
			this.cbBaseTable.SelectedIndex = 0;
			this.cbBaseTable.Size = new System.Drawing.Size(196, 164);
			this.cbBaseTable.TabIndex = 6;
			this.cbBaseTable.SelectedValueChanged += new System.EventHandler(this.BaseTableChanged);
			this.cbBaseTable.Leave += new System.EventHandler(this.cbBaseTable_Leave);
			this.cbBaseTable.DropDownStateChanged += new System.EventHandler(this.cbBaseTable_DropDownStateChanged);
			this.cbBaseTable.Enter += new System.EventHandler(this.cbBaseTable_Enter);
			// 
			// menuItem5
			// 
			this.menuItem5.Checked = true;
			this.menuItem5.DefaultItem = true;
			this.menuItem5.Index = -1;
			this.menuItem5.RadioCheck = true;
			this.menuItem5.Text = "&Inner join";
			// 
			// fcSqlReportFilter
			// 
			this.Controls.Add(this.pRight);
			this.Controls.Add(this.splitterVertical);
			this.Controls.Add(this.pLeftmost);
			this.Name = "fcSqlReportFilter";
			this.Size = new System.Drawing.Size(880, 472);
			((System.ComponentModel.ISupportInitialize)(this.tvFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pRight)).EndInit();
			this.pRight.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tabs)).EndInit();
			this.tabs.ResumeLayout(false);
			this.tabCriteria.ResumeLayout(false);
			this.tabMine.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridMine)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pLeftmost)).EndInit();
			this.pLeftmost.ResumeLayout(false);
			this.quickFindPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pQuickFind)).EndInit();
			this.pQuickFind.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtQuickFind.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pFields)).EndInit();
			this.pFields.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.lvFilteredFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
	}

}
