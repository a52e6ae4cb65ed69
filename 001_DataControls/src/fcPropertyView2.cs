/*
 * A property grid built on a DevExpress TreeList: each row pairs an attribute caption with a value
 * cell, and the value cell's editor is swapped to match the row's fcPropertyCellTypes whenever a
 * row gets focus. LoadStructure builds the row tree from a DataTable of parent-linked rows, and
 * LoadValues then fills values by ID through the table that Map returns. Edits flow back into each
 * fcPropertyViewNode2 through HiddenEditor, NodeChanged and the Clear menu, which mark the node
 * dirty and raise ItemChanged. Expanded nodes are remembered in the expanded list by ID or
 * caption, and LoadStructure reapplies that list after a reload. A user security level, compared
 * with each node's level, gates editing and clearing and sets the caption colour, and the search
 * box filters rows by caption.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;

namespace DataControls
{
	[ DefaultProperty("Nodes") ]
	[ DefaultEvent("ItemSelected") ]
	public class fcPropertyView2 : UserControl, ISupportInitialize, IDisposable
	{
		#region Designer-generated controls
		/// <summary>
		/// Holds the two columns: column 0 for captions, column 1 for values; handlers read column
		/// 1 either through treeListColumn2 or through Columns[1].
		/// </summary>
		internal DevExpress.XtraTreeList.TreeList treeList1;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		/// <summary>
		/// Repository editors are shared by every row of the value column, so the editor's
		/// settings, such as min/max or combo items, are rewritten each time a row is focused.
		/// </summary>
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit repositoryItemTimeEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit repositoryItemMemoExEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit1;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn2;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.TextEdit txtSearch;
		private System.Windows.Forms.Panel pnlSearchPanel;
		private System.Windows.Forms.Label label1;
		#endregion

		/// <summary>
		/// Raised with the fcPropertyViewNode2 as sender, from both selection changes and focus
		/// changes, so a single click can raise it twice.
		/// </summary>
		public event System.EventHandler ItemSelected;
		/// <summary>
		/// Raised with the edited fcPropertyViewNode2 as sender, after its Value has been updated
		/// and dirty set.
		/// </summary>
		public event System.EventHandler ItemChanged;

		public fcPropertyView2()
		{
			InitializeComponent();
		}

		#region Designer-generated initialization
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
        	this.treeList1 = new DevExpress.XtraTreeList.TreeList();
        	this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        	this.treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        	this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        	this.contextMenu1 = new System.Windows.Forms.ContextMenu();
        	this.menuItem1 = new System.Windows.Forms.MenuItem();
        	this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
        	this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
        	this.repositoryItemTimeEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
        	this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        	this.repositoryItemMemoExEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
        	this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
        	this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
        	this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        	this.txtSearch = new DevExpress.XtraEditors.TextEdit();
        	this.pnlSearchPanel = new System.Windows.Forms.Panel();
        	this.label1 = new System.Windows.Forms.Label();
        	((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.VistaTimeProperties)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).BeginInit();
        	this.pnlSearchPanel.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// treeList1
        	// 
        	this.treeList1.Appearance.FocusedCell.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeList1.Appearance.FocusedCell.Options.UseFont = true;
        	this.treeList1.Appearance.FocusedRow.BackColor = System.Drawing.Color.DodgerBlue;
        	this.treeList1.Appearance.FocusedRow.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeList1.Appearance.FocusedRow.ForeColor = System.Drawing.Color.White;
        	this.treeList1.Appearance.FocusedRow.Options.UseBackColor = true;
        	this.treeList1.Appearance.FocusedRow.Options.UseFont = true;
        	this.treeList1.Appearance.FocusedRow.Options.UseForeColor = true;
        	this.treeList1.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.DodgerBlue;
        	this.treeList1.Appearance.HideSelectionRow.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeList1.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.White;
        	this.treeList1.Appearance.HideSelectionRow.Options.UseBackColor = true;
        	this.treeList1.Appearance.HideSelectionRow.Options.UseFont = true;
        	this.treeList1.Appearance.HideSelectionRow.Options.UseForeColor = true;
        	this.treeList1.Appearance.Row.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeList1.Appearance.Row.Options.UseFont = true;
        	this.treeList1.Appearance.SelectedRow.BackColor = System.Drawing.Color.DodgerBlue;
        	this.treeList1.Appearance.SelectedRow.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeList1.Appearance.SelectedRow.ForeColor = System.Drawing.Color.White;
        	this.treeList1.Appearance.SelectedRow.Options.UseBackColor = true;
        	this.treeList1.Appearance.SelectedRow.Options.UseFont = true;
        	this.treeList1.Appearance.SelectedRow.Options.UseForeColor = true;
        	this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
                    this.treeListColumn1,
                    this.treeListColumn2});
        	this.treeList1.ContextMenu = this.contextMenu1;
        	this.treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.treeList1.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeList1.Location = new System.Drawing.Point(0, 21);
        	this.treeList1.Name = "treeList1";
        	this.treeList1.OptionsBehavior.EnableFiltering = true;
        	this.treeList1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                    this.repositoryItemTextEdit1,
                    this.repositoryItemSpinEdit1,
                    this.repositoryItemDateEdit1,
                    this.repositoryItemTimeEdit1,
                    this.repositoryItemComboBox1,
                    this.repositoryItemMemoExEdit1,
                    this.repositoryItemMemoEdit1,
                    this.repositoryItemButtonEdit1});
        	this.treeList1.Size = new System.Drawing.Size(216, 251);
        	this.treeList1.TabIndex = 0;
        	this.treeList1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeList1_MouseDown);
        	this.treeList1.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeList1_CustomDrawNodeCell);
        	this.treeList1.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.treeList1_AfterFocusNode);
        	this.treeList1.SelectionChanged += new System.EventHandler(this.treeList1_SelectionChanged);
        	this.treeList1.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList1_FocusedNodeChanged);
        	this.treeList1.FocusedColumnChanged += new DevExpress.XtraTreeList.FocusedColumnChangedEventHandler(this.treeList1_FocusedColumnChanged);
        	this.treeList1.HiddenEditor += new System.EventHandler(this.treeList1_HiddenEditor);
        	this.treeList1.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeList1_ShowingEditor);
        	this.treeList1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeList1_MouseMove);
        	this.treeList1.NodeChanged += new DevExpress.XtraTreeList.NodeChangedEventHandler(this.treeList1_NodeChanged);
        	this.treeList1.FilterNode += new DevExpress.XtraTreeList.FilterNodeEventHandler(this.treeList1_FilterNode);
        	// 
        	// treeListColumn1
        	// 
        	this.treeListColumn1.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeListColumn1.AppearanceCell.Options.UseFont = true;
        	this.treeListColumn1.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeListColumn1.AppearanceHeader.Options.UseFont = true;
        	this.treeListColumn1.Caption = "Attribute";
        	this.treeListColumn1.FieldName = "treeListColumn1";
        	this.treeListColumn1.MinWidth = 46;
        	this.treeListColumn1.Name = "treeListColumn1";
        	this.treeListColumn1.Visible = true;
        	this.treeListColumn1.VisibleIndex = 0;
        	// 
        	// treeListColumn2
        	// 
        	this.treeListColumn2.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeListColumn2.AppearanceCell.Options.UseFont = true;
        	this.treeListColumn2.AppearanceHeader.Font = new System.Drawing.Font("Tahoma", 9F);
        	this.treeListColumn2.AppearanceHeader.Options.UseFont = true;
        	this.treeListColumn2.Caption = "Value";
        	this.treeListColumn2.ColumnEdit = this.repositoryItemTextEdit1;
        	this.treeListColumn2.FieldName = "treeListColumn2";
        	this.treeListColumn2.Name = "treeListColumn2";
        	this.treeListColumn2.Visible = true;
        	this.treeListColumn2.VisibleIndex = 1;
        	// 
        	// repositoryItemTextEdit1
        	// 
        	this.repositoryItemTextEdit1.AutoHeight = false;
        	this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
        	// 
        	// contextMenu1
        	// 
        	this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                    this.menuItem1});
        	// 
        	// menuItem1
        	// 
        	this.menuItem1.Index = 0;
        	this.menuItem1.Text = "&Clear";
        	this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
        	// 
        	// repositoryItemSpinEdit1
        	// 
        	this.repositoryItemSpinEdit1.AutoHeight = false;
        	this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton()});
        	this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
        	this.repositoryItemSpinEdit1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.repositoryItemSpinEdit1_MouseWheel);
        	this.repositoryItemSpinEdit1.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.repositoryItemSpinEdit1_EditValueChanging);
        	// 
        	// repositoryItemDateEdit1
        	// 
        	this.repositoryItemDateEdit1.AutoHeight = false;
        	this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.repositoryItemDateEdit1.Mask.EditMask = "dd/MM/yyyy";
        	this.repositoryItemDateEdit1.MaxValue = new System.DateTime(2100, 1, 1, 0, 0, 0, 0);
        	this.repositoryItemDateEdit1.MinValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
        	this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
        	this.repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton()});
        	this.repositoryItemDateEdit1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.repositoryItemDateEdit1_MouseWheel);
        	this.repositoryItemDateEdit1.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.repositoryItemDateEdit1_EditValueChanging);
        	// 
        	// repositoryItemTimeEdit1
        	// 
        	this.repositoryItemTimeEdit1.AutoHeight = false;
        	this.repositoryItemTimeEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.repositoryItemTimeEdit1.Name = "repositoryItemTimeEdit1";
        	this.repositoryItemTimeEdit1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.repositoryItemTimeEdit1_MouseWheel);
        	this.repositoryItemTimeEdit1.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.repositoryItemTimeEdit1_EditValueChanging);
        	// 
        	// repositoryItemComboBox1
        	// 
        	this.repositoryItemComboBox1.AutoHeight = false;
        	this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
        	this.repositoryItemComboBox1.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.repositoryItemComboBox1_EditValueChanging);
        	this.repositoryItemComboBox1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.repositoryItemComboBox1_MouseWheel);
        	// 
        	// repositoryItemMemoExEdit1
        	// 
        	this.repositoryItemMemoExEdit1.AutoHeight = false;
        	this.repositoryItemMemoExEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        	this.repositoryItemMemoExEdit1.Name = "repositoryItemMemoExEdit1";
        	// 
        	// repositoryItemMemoEdit1
        	// 
        	this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
        	// 
        	// repositoryItemButtonEdit1
        	// 
        	this.repositoryItemButtonEdit1.AutoHeight = false;
        	this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                    new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Right, "Navigate to"),
                    new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis, "Edit")});
        	this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
        	this.repositoryItemButtonEdit1.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.repositoryItemButtonEdit1_ButtonPressed);
        	// 
        	// txtSearch
        	// 
        	this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right));
        	this.txtSearch.Location = new System.Drawing.Point(50, 1);
        	this.txtSearch.Name = "txtSearch";
        	this.txtSearch.Properties.Appearance.Options.UseTextOptions = true;
        	this.txtSearch.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
        	this.txtSearch.Size = new System.Drawing.Size(165, 20);
        	toolTipTitleItem1.Text = "Quick Search";
        	toolTipItem1.LeftIndent = 6;
        	toolTipItem1.Text = "Type here to filter the list of attributes";
        	superToolTip1.Items.Add(toolTipTitleItem1);
        	superToolTip1.Items.Add(toolTipItem1);
        	this.txtSearch.SuperTip = superToolTip1;
        	this.txtSearch.TabIndex = 1;
        	this.txtSearch.EditValueChanged += new System.EventHandler(this.txtSearch_EditValueChanged);
        	// 
        	// pnlSearchPanel
        	// 
        	this.pnlSearchPanel.Controls.Add(this.label1);
        	this.pnlSearchPanel.Controls.Add(this.txtSearch);
        	this.pnlSearchPanel.Dock = System.Windows.Forms.DockStyle.Top;
        	this.pnlSearchPanel.Location = new System.Drawing.Point(0, 0);
        	this.pnlSearchPanel.Name = "pnlSearchPanel";
        	this.pnlSearchPanel.Size = new System.Drawing.Size(216, 21);
        	this.pnlSearchPanel.TabIndex = 2;
        	// 
        	// label1
        	// 
        	this.label1.AutoSize = true;
        	this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F);
        	this.label1.Location = new System.Drawing.Point(3, 4);
        	this.label1.Name = "label1";
        	this.label1.Size = new System.Drawing.Size(44, 13);
        	this.label1.TabIndex = 2;
        	this.label1.Text = "Search:";
        	this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        	// 
        	// fcPropertyView2
        	// 
        	this.Controls.Add(this.treeList1);
        	this.Controls.Add(this.pnlSearchPanel);
        	this.Name = "fcPropertyView2";
        	this.Size = new System.Drawing.Size(216, 272);
        	((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.VistaTimeProperties)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).EndInit();
        	this.pnlSearchPanel.ResumeLayout(false);
        	this.pnlSearchPanel.PerformLayout();
        	this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Creates a node for this view with the given ID and caption; LoadStructure uses this for
		/// rows that have no parent when no root is given.
		/// </summary>
		public fcPropertyViewNode2 Add(fcRowGuid id, string text)
		{
			return new fcPropertyViewNode2(this, id, text);
		}

		/// <summary>
		/// Same as the two-argument Add, but sets the cell type, which decides the editor chosen in
		/// treeList1_AfterFocusNode.
		/// </summary>
		public fcPropertyViewNode2 Add(fcRowGuid id, string text, fcPropertyCellTypes type)
		{
			fcPropertyViewNode2 result = new fcPropertyViewNode2(this, id, text);
			result.Type = type;
			return result;
		}

		public fcPropertyViewNode2 SelectedItem
		{
			// Only the first selected tree node counts; its Tag must hold the fcPropertyViewNode2
			// wrapper.
			get
			{
				if (treeList1.Selection.Count > 0)
				{
					return treeList1.Selection[0].Tag as fcPropertyViewNode2;
				}
				else
				{
					return null;
				}
			}
			set
			{
				// Replaces any current selection; assigning null leaves nothing selected.
				treeList1.Selection.Clear();
				if (value != null)
				{
					treeList1.Selection.Add(value.treeNode);
				}
			}
		}

		/// <summary>
		/// Each field argument is resolved to a DataColumn by fcManifest.MapDataColumn; a column
		/// that maps to null switches to a default: no parent column means every row is top-level,
		/// and no type, min, max, null or tooltip column gives type 1, null limits, nulls allowed
		/// and no tooltip.
		/// </summary>
		public void LoadStructure(fcPropertyViewNode2 root, DataTable source, object idField, object displayField, object parentIdField, object typeField, object minField, object maxField, object allowNullField, object tooltipField, object secLevelField)
		{
			// Paired with EndInit at the end so the tree does not redraw while many nodes are
			// added.
			this.treeList1.BeginInit();
			if (root == null)
			{
				treeList1.Nodes.Clear();
			}
			else
			{
				root.treeNode.Nodes.Clear();
			}
			// Maps each loaded row's fcRowGuid to its node, so that children can find their
			// parents and already loaded rows are skipped on later passes.
			Hashtable pointers = new Hashtable();
			DataColumn dataIdField = fcManifest.MapDataColumn(source, idField);
			DataColumn dataDisplayField = fcManifest.MapDataColumn(source, displayField);
			DataColumn dataParentIdField = fcManifest.MapDataColumn(source, parentIdField);
			DataColumn dataTypeField = fcManifest.MapDataColumn(source, typeField);
			DataColumn dataMinField = fcManifest.MapDataColumn(source, minField);
			DataColumn dataMaxField = fcManifest.MapDataColumn(source, maxField);
			DataColumn dataAllowNullField = fcManifest.MapDataColumn(source, allowNullField);
			DataColumn dataTooltipField = fcManifest.MapDataColumn(source, tooltipField);
			DataColumn dataSecLevelField = fcManifest.MapDataColumn(source, secLevelField);
			bool repeat;
			int known;
			// Rows may come before their parents, so the table is scanned in passes: a row whose
			// parent is not loaded yet sets repeat and waits. For example, child B listed before
			// its parent A is skipped on pass one and attached on pass two.
			do
			{
				repeat = false;
				known = pointers.Count;
				foreach (DataRow row in source.Rows)
				{
					fcRowGuid id = new fcRowGuid(row[dataIdField]);
					if (!pointers.ContainsKey(id))
					{
						fcRowGuid parentId = (dataParentIdField == null ? fcRowGuid.Empty : new fcRowGuid(row[dataParentIdField]));
						string textEntry = row[dataDisplayField].ToString();
						// With no type column, every row gets the type cast from 1.
						fcPropertyCellTypes type = (fcPropertyCellTypes)(dataTypeField == null ? 1 : Convert.ToInt32(row[dataTypeField]));
						object minimumValue = (dataMinField == null ? null : row[dataMinField]);
						object maximumValue = (dataMaxField == null ? null : row[dataMaxField]);
						bool allowNull = (dataAllowNullField == null ? true : Convert.ToBoolean(row[dataAllowNullField]));
						string tooltip = (dataTooltipField == null ? null : row[dataTooltipField].ToString());
						int securityLevel = Convert.ToInt32(row[dataSecLevelField]);
						if (parentId.isEmpty)
						{
							fcPropertyViewNode2 thisNode = (root == null ? Add(id, textEntry) : root.Add(id, textEntry));
							thisNode.Type = type;
							thisNode.MinimumValue = minimumValue;
							thisNode.MaximumValue = maximumValue;
							thisNode.AllowNull = allowNull;
							thisNode.Tooltip = tooltip;
							thisNode.SecurityLevel = securityLevel;
							pointers.Add(id, thisNode);
						}
						else if (pointers.ContainsKey(parentId))
						{
							fcPropertyViewNode2 lastNode = pointers[parentId] as fcPropertyViewNode2;
							// A NoValue row under a List row becomes one of the list's drop-down
							// options instead of a child node, and it is not entered in pointers.
							if (lastNode.Type == fcPropertyCellTypes.List && type == fcPropertyCellTypes.NoValue)
							{
								lastNode.AddOption(textEntry);
							}
							else
							{
								fcPropertyViewNode2 thisNode = (fcPropertyViewNode2)lastNode.Add(id, textEntry);
								thisNode.Type = type;
								thisNode.MinimumValue = minimumValue;
								thisNode.MaximumValue = maximumValue;
								thisNode.AllowNull = allowNull;
								thisNode.Tooltip = tooltip;
								thisNode.SecurityLevel = securityLevel;
								pointers.Add(id, thisNode);
							}
						}
						else
						{
							repeat = true;
						}
					}
				}
			}
			while (repeat && pointers.Count > known);
			// Expansion recorded by an earlier GetState or SetState is restored on the rebuilt
			// nodes, matched by ID or caption.
			if (expanded.Count > 0)
			{
				SetState(expanded, null);
			}
			this.treeList1.EndInit();
		}

		/// <summary>
		/// Returns a new list of the top-level wrappers only; child nodes are not included.
		/// </summary>
		public ArrayList Nodes
		{
			get
			{
				ArrayList result = new ArrayList();
				foreach (TreeListNode node in treeList1.Nodes)
				{
					result.Add(node.Tag as fcPropertyViewNode2);
				}
				return result;
			}
		}

		/// <summary>
		/// Searches only the top-level nodes, so a nested ID returns null.
		/// </summary>
		public fcPropertyViewNode2 Item(fcRowGuid id)
		{
			foreach (fcPropertyViewNode2 n in this.Nodes)
			{
				if (n.ID == id)
				{
					return n;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the ID-to-node table that LoadValues uses, letting each top-level node add its
		/// own IDs through EnumerateIDs.
		/// </summary>
		public Hashtable Map()
		{
			Hashtable result = new Hashtable();
			foreach (TreeListNode node in treeList1.Nodes)
			{
				fcPropertyViewNode2 pn = node.Tag as fcPropertyViewNode2;
				if (pn != null)
				{
					pn.EnumerateIDs(result);
				}
			}
			return result;
		}

		/// <summary>
		/// Last recorded expansion state: a list of ID strings, or captions for nodes with an empty
		/// ID, shared by GetState, SetState and LoadStructure.
		/// </summary>
		private ArrayList expanded = new System.Collections.ArrayList();

		/// <summary>
		/// Walks depth-first and collects only nodes that are expanded and have children; the
		/// top-level call (root null) also stores the result in expanded.
		/// </summary>
		private ArrayList GetState(TreeListNode root)
		{
			ArrayList states = new ArrayList();
			if (treeList1 == null)
			{
				return states;
			}
			foreach (TreeListNode node in (root == null ? treeList1.Nodes : root.Nodes))
			{
				if (node.Expanded && node.HasChildren)
				{
					fcPropertyViewNode2 pn = node.Tag as fcPropertyViewNode2;
					if (pn != null)
					{
						states.Add(pn.ID.isEmpty ? pn.Text : pn.ID.ToString());
						states.AddRange(GetState(node));
					}
				}
			}
			if (root == null)
			{
				expanded = states;
			}
			return states;
		}

		/// <summary>
		/// Expands each node with children whose ID string or caption is in the list and recurses
		/// into it, and collapses the rest; nodes sharing a caption are therefore expanded
		/// together.
		/// </summary>
		public void SetState(ArrayList state, TreeListNode root)
		{
			if (root == null)
			{
				TreeListNodes nodes = treeList1.Nodes;
				expanded = state;
			}
			else
			{
				TreeListNodes nodes = root.Nodes;
			}
			foreach (TreeListNode node in (root == null ? treeList1.Nodes : root.Nodes))
			{
				if (node.HasChildren)
				{
					fcPropertyViewNode2 pn = node.Tag as fcPropertyViewNode2;
					if (pn != null)
					{
						if (state.Contains(pn.ID.ToString()) || state.Contains(pn.Text))
						{
							node.Expanded = true;
							SetState(state, node);
						}
						else
						{
							node.Expanded = false;
						}
					}
				}
			}
		}

		public ArrayList State
		{
			get
			{
				return GetState(null);
			}
			// An empty list is ignored, so the current expansion is kept.
			set
			{
				if (value.Count > 0)
				{
					SetState(value, null);
				}
			}
		}

		/// <summary>
		/// Every mapped node's value is cleared first, so IDs missing from the source end up null.
		/// Values that fail conversion for the node's type stay null; each type check is tried in
		/// turn, and at most one applies.
		/// </summary>
		public void LoadValues(DataTable source, object idField, object valueField, object diffField)
		{
			Hashtable pointers = this.Map();
			DataColumn dataIdField = fcManifest.MapDataColumn(source, idField);
			DataColumn dataValueField = fcManifest.MapDataColumn(source, valueField);
			DataColumn dataDiffField = (diffField == null ? null : fcManifest.MapDataColumn(source, diffField));
			foreach (fcPropertyViewNode2 p in pointers.Values)
			{
				p.Value = null;
			}
			foreach (DataRow row in source.Rows)
			{
				fcRowGuid id = new fcRowGuid(row[dataIdField]);
				if (pointers.ContainsKey(id))
				{
					fcPropertyViewNode2 p = pointers[id] as fcPropertyViewNode2;
					if (p.Type != fcPropertyCellTypes.NoValue)
					{
						if (p.Type == fcPropertyCellTypes.Alphanumeric || p.Type == fcPropertyCellTypes.List || p.Type == fcPropertyCellTypes.Multiline || p.Type == fcPropertyCellTypes.URL)
						{
							p.Value = row[dataValueField];
						}
						if (p.Type == fcPropertyCellTypes.Date || p.Type == fcPropertyCellTypes.DateTime || p.Type == fcPropertyCellTypes.Time)
						{
							try
							{
								// The conversion result is not used; it only makes a non-date
								// value throw so that it is skipped, while the raw cell value is
								// what gets stored.
								DateTime t = Convert.ToDateTime(row[dataValueField]);
								p.Value = row[dataValueField];
							}
							catch
							{
							}
						}
						if (p.Type == fcPropertyCellTypes.Numeric)
						{
							try
							{
								double t = Convert.ToDouble(row[dataValueField]);
								p.Value = row[dataValueField];
							}
							catch
							{
							}
						}
						if (p.Type == fcPropertyCellTypes.YesNo)
						{
							try
							{
								// Accepts yes/no, 1/0 and true/false in any case and stores "Yes"
								// or "No", the two combo items offered for YesNo rows; any other
								// text leaves the value null.
								switch (row[dataValueField].ToString().ToLower())
								{
									case "yes":
									case "1":
									case "true":
										p.Value = "Yes";
										break;
									case "no":
									case "0":
									case "false":
										p.Value = "No";
										break;
									default:
										break;
								}
							}
							catch
							{
							}
						}
						// The diff column must hold a boolean; IsDifferent marks the value cell
						// with a silver background in treeList1_CustomDrawNodeCell.
						if (dataDiffField != null)
						{
							p.IsDifferent = (bool)row[dataDiffField];
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes every node, not only the values, so LoadStructure must run again before
		/// LoadValues can fill anything.
		/// </summary>
		public void ClearValues()
		{
			treeList1.Nodes.Clear();
			this.Invalidate();
		}

		private void treeList1_AfterFocusNode(object sender, NodeEventArgs e)
		{
			if (e.Node == null)
			{
				return;
			}
			fcPropertyViewNode2 node = e.Node.Tag as fcPropertyViewNode2;
			// Focus is forced onto the value column so that typing always edits the value and
			// never the caption.
			e.Node.TreeList.FocusedColumn = this.treeListColumn2;
			// A disabled node keeps whatever editor the previous focused row left on the column.
			if (node.Enabled == false)
			{
				return;
			}
			fcPropertyCellTypes t = node.Type;
			switch (t)
			{
				case fcPropertyCellTypes.Alphanumeric:
					this.treeListColumn2.ColumnEdit = this.repositoryItemTextEdit1;
					break;
				case fcPropertyCellTypes.Date:
					this.treeListColumn2.ColumnEdit = this.repositoryItemDateEdit1;
					break;
				case fcPropertyCellTypes.DateTime:
					this.treeListColumn2.ColumnEdit = this.repositoryItemDateEdit1;
					break;
				case fcPropertyCellTypes.List:
					this.treeListColumn2.ColumnEdit = this.repositoryItemComboBox1;
					this.repositoryItemComboBox1.Items.Clear();
					this.repositoryItemComboBox1.Items.AddRange(node.options);
					this.repositoryItemComboBox1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
					break;
				case fcPropertyCellTypes.Multiline:
					this.treeListColumn2.ColumnEdit = this.repositoryItemMemoEdit1;
					break;
				case fcPropertyCellTypes.NoValue:
					this.treeListColumn2.ColumnEdit = null;
					break;
				case fcPropertyCellTypes.Numeric:
					this.treeListColumn2.ColumnEdit = this.repositoryItemSpinEdit1;
					this.treeListColumn2.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
					this.repositoryItemSpinEdit1.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
					// Missing or DBNull limits widen the spin range to the full decimal range; for
					// example, a node with minimum 0 and no maximum allows 0 up to
					// decimal.MaxValue.
					repositoryItemSpinEdit1.MinValue = (node.MinimumValue == null || node.MinimumValue is DBNull) ? decimal.MinValue : Convert.ToDecimal(node.MinimumValue);
					repositoryItemSpinEdit1.MaxValue = (node.MaximumValue == null || node.MaximumValue is DBNull) ? decimal.MaxValue : Convert.ToDecimal(node.MaximumValue);
					break;
				case fcPropertyCellTypes.Time:
					this.treeListColumn2.ColumnEdit = this.repositoryItemTimeEdit1;
					FormatInfo fmt = new FormatInfo();
					// Time cells are shown and edited as 24-hour hours, minutes and seconds.
					fmt.FormatString = "HH:mm:ss";
					repositoryItemTimeEdit1.DisplayFormat.Assign(fmt);
					repositoryItemTimeEdit1.EditFormat.Assign(fmt);
					break;
				case fcPropertyCellTypes.URL:
					this.treeListColumn2.ColumnEdit = this.repositoryItemButtonEdit1;
					break;
				case fcPropertyCellTypes.YesNo:
					this.treeListColumn2.ColumnEdit = this.repositoryItemComboBox1;
					this.repositoryItemComboBox1.Items.Clear();
					this.repositoryItemComboBox1.Items.AddRange(new string[] { "Yes", "No" });
					break;
			}
		}

		private void treeList1_FocusedColumnChanged(object sender, DevExpress.XtraTreeList.FocusedColumnChangedEventArgs e)
		{
			// Re-selects the value column whenever focus moves to the caption column, so keyboard
			// navigation stays on values.
			if (treeList1.FocusedColumn != this.treeListColumn2)
			{
				treeList1.FocusedColumn = this.treeListColumn2;
			}
		}

		/// <summary>
		/// Copies the value-column cell of each selected node back into its wrapper when the editor
		/// closes, marks it dirty and raises ItemChanged once for each changed node.
		/// </summary>
		private void treeList1_HiddenEditor(object sender, System.EventArgs e)
		{
			foreach (TreeListNode node in treeList1.Selection)
			{
				fcPropertyViewNode2 pn = node.Tag as fcPropertyViewNode2;
				object val = node.GetValue(treeList1.Columns[1]);
				if (pn.Value != val)
				{
					pn.Value = val;
					pn.dirty = true;
					if (ItemChanged != null)
					{
						ItemChanged(pn, new EventArgs());
					}
				}
			}
		}

		private void treeList1_SelectionChanged(object sender, System.EventArgs e)
		{
			if (ItemSelected != null && SelectedItem != null)
			{
				ItemSelected(SelectedItem, new EventArgs());
			}
		}

		/// <summary>
		/// Same write-back as treeList1_HiddenEditor, run when the tree reports a node change;
		/// nodes without a wrapper are skipped.
		/// </summary>
		private void treeList1_NodeChanged(object sender, DevExpress.XtraTreeList.NodeChangedEventArgs e)
		{
			foreach (TreeListNode node in treeList1.Selection)
			{
				fcPropertyViewNode2 pn = node.Tag as fcPropertyViewNode2;
				object val = node.GetValue(treeList1.Columns[1]);
				if (pn != null && pn.Value != val)
				{
					pn.Value = val;
					pn.dirty = true;
					if (ItemChanged != null)
					{
						ItemChanged(pn, new EventArgs());
					}
				}
			}
		}

		private void treeList1_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			if (e.Node != null)
			{
				if (ItemSelected != null)
				{
					if (e.Node.Tag != null)
					{
						ItemSelected(e.Node.Tag, new EventArgs());
					}
				}
			}
		}

		/// <summary>
		/// Editing is refused when nothing usable is selected, for NoValue rows, when
		/// GridIsReadOnly is set, or when the node's SecurityLevel is above UserSecurityLevel; for
		/// example, node level 3 against user level 2 cancels.
		/// </summary>
		private void treeList1_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (treeList1.Selection.Count == 0 || treeList1.Selection[0] == null)
			{
				e.Cancel = true;
				return;
			}
			fcPropertyViewNode2 node = treeList1.Selection[0].Tag as fcPropertyViewNode2;
			if (node == null)
			{
				e.Cancel = true;
				return;
			}
			if (node.Type == fcPropertyCellTypes.NoValue)
			{
				e.Cancel = true;
			}
			if (GridIsReadOnly == true)
			{
				e.Cancel = true;
			}
			if (node.SecurityLevel > this.UserSecurityLevel)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// One tooltip serves the whole tree control, so its text is replaced each time the pointer
		/// crosses a node; a node without text turns the tooltip off, and empty space leaves it as
		/// it was.
		/// </summary>
		private void treeList1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeListNode n = treeList1.CalcHitInfo(new Point(e.X, e.Y)).Node;
			if (n != null)
			{
				fcPropertyViewNode2 ln = (fcPropertyViewNode2)n.Tag;
				if (ln != null)
				{
					if (ln.Tooltip != null && ln.Tooltip.Length > 0)
					{
						toolTip1.SetToolTip(treeList1, ln.Tooltip);
						toolTip1.Active = true;
					}
					else
					{
						toolTip1.Active = false;
					}
				}
			}
		}

		private void treeList1_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			// Value cells: Date and Time values are re-rendered through DateTime.Parse in the
			// short date or time format, and IsDifferent rows get a silver background unless
			// focused.
			if (e.Column == treeListColumn2)
			{
				fcPropertyViewNode2 node = e.Node.Tag as fcPropertyViewNode2;
				if (node.Type == fcPropertyCellTypes.Date)
				{
					if (e.CellValue != null && e.CellValue != DBNull.Value)
					{
						DateTime dt = DateTime.Parse(e.CellValue.ToString());
						e.CellText = dt.ToShortDateString();
					}
				}
				else if (node.Type == fcPropertyCellTypes.Time)
				{
					if (e.CellValue != null && e.CellValue != DBNull.Value)
					{
						DateTime dt = DateTime.Parse(e.CellValue.ToString());
						e.CellText = dt.ToShortTimeString();
					}
				}
				if (node.IsDifferent && !e.Focused)
				{
					e.Appearance.BackColor = Color.Silver;
				}
				else
				{
					e.Appearance.BackColor = Color.White;
				}
			}
			else
			{
				// Caption cells: dark gray when the user's level is too low to edit; otherwise red
				// when the row's own value is empty but nulls are not allowed, or when any
				// descendant is in that state, as found by HasNullChildren.
				e.Appearance.ForeColor = Color.Black;
				object val = e.Node.GetValue(treeListColumn2);
				if ((e.Node.Tag as fcPropertyViewNode2).SecurityLevel > this.UserSecurityLevel)
				{
					e.Appearance.ForeColor = Color.DarkGray;
				}
				else
				{
					if ((val == null || val is DBNull || val.ToString().Length == 0) && !(e.Node.Tag as fcPropertyViewNode2).AllowNull)
					{
						e.Appearance.ForeColor = Color.Red;
					}
					if (e.Node.HasChildren)
					{
						foreach (TreeListNode node in e.Node.Nodes)
						{
							if (HasNullChildren(node))
							{
								e.Appearance.ForeColor = Color.Red;
							}
						}
					}
				}
			}
		}

		private void treeList1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Right-click rebuilds the selection under the pointer: the Clear item stays disabled
			// unless the hit node's level allows the user to edit it.
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				treeList1.Selection.Clear();
				treeList1.Refresh();
				this.menuItem1.Enabled = false;
				TreeListNode n = treeList1.CalcHitInfo(new Point(e.X, e.Y)).Node;
				if (n != null)
				{
					fcPropertyViewNode2 ln = n.Tag as fcPropertyViewNode2;
					if (ln.SecurityLevel <= this.UserSecurityLevel)
					{
						treeList1.Selection.Add(n);
						this.menuItem1.Enabled = true;
					}
				}
			}
		}

		#region EpicPropertyView member implementation

		public BorderStyle BorderStyle
		{
			get { return BorderStyle.None; }
			set { return; }
		}
		/// <summary>
		/// One colour drives both vertical and horizontal grid lines; the getter reads the vertical
		/// one.
		/// </summary>
		public Color GridLineColor
		{
			get
			{
				return treeList1.Appearance.VertLine.ForeColor;
			}
			set
			{
				treeList1.Appearance.VertLine.ForeColor = value;
				treeList1.Appearance.HorzLine.ForeColor = value;
			}
		}
		public int ItemHeight
		{
			get
			{
				return treeList1.RowHeight;
			}
			set
			{
				treeList1.RowHeight = value;
			}
		}
		public int ItemIndent
		{
			get
			{
				return 10;
			}
			set
			{
				return;
			}
		}
		public Color SelectedItemBackground
		{
			get
			{
				return treeList1.Appearance.SelectedRow.BackColor;
			}
			set
			{
				treeList1.Appearance.SelectedRow.BackColor = value;
			}
		}
		public Color TreeLineColor
		{
			get
			{
				return treeList1.Appearance.TreeLine.ForeColor;
			}
			set
			{
				treeList1.Appearance.TreeLine.ForeColor = value;
			}
		}
		private bool gridIsReadOnly = false;
		/// <summary>
		/// When true, treeList1_ShowingEditor cancels every edit; Clear from the context menu
		/// checks only the security level.
		/// </summary>
		public bool GridIsReadOnly
		{
			get
			{
				return gridIsReadOnly;
			}
			set
			{
				gridIsReadOnly = value;
			}
		}
		public float WidthDivider
		{
			get
			{
				return 0.5f;
			}
			set
			{
				return;
			}
		}
		private int userSecurityLevel = 0;
		/// <summary>
		/// Compared with each node's SecurityLevel: nodes at or below this level can be edited and
		/// cleared.
		/// </summary>
		public int UserSecurityLevel
		{
			get
			{
				return userSecurityLevel;
			}
			set
			{
				userSecurityLevel = value;
			}
		}

		#endregion

		public void BeginInit()
		{
			this.treeList1.BeginInit();
		}

		public void EndInit()
		{
			this.treeList1.EndInit();
		}

		/// <summary>
		/// Ellipsis writes the chosen file's URI into the selected row's value cell, and a
		/// cancelled dialog writes an empty string; the Right button opens the cell's current value
		/// through NavigateTo.
		/// </summary>
		private void repositoryItemButtonEdit1_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == ButtonPredefines.Ellipsis)
			{
				if (this.treeList1.Selection.Count > 0)
				{
					this.treeList1.Selection[0].SetValue(this.treeListColumn2, ShowFileBrowser());
				}
			}
			else if (e.Button.Kind == ButtonPredefines.Right)
			{
				if (treeList1.Selection.Count > 0)
				{
					if (treeList1.Selection[0].GetValue(this.treeListColumn2) != null)
					{
						NavigateTo(treeList1.Selection[0].GetValue(this.treeListColumn2) as string);
					}
				}
			}
		}

		/// <summary>
		/// Closes any open editor first, then clears the selected node's value if the user's level
		/// allows it, marks it dirty and raises ItemChanged.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			treeList1.HideEditor();
			if (treeList1.Selection.Count > 0)
			{
				fcPropertyViewNode2 node = treeList1.Selection[0].Tag as fcPropertyViewNode2;
				if (node.SecurityLevel <= this.UserSecurityLevel)
				{
					node.Value = null;
					node.dirty = true;
					if (ItemChanged != null)
					{
						ItemChanged(node, new EventArgs());
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			this.repositoryItemTextEdit1.Dispose();
			this.repositoryItemComboBox1.Dispose();
			this.repositoryItemDateEdit1.Dispose();
			this.repositoryItemTimeEdit1.Dispose();
			this.repositoryItemMemoEdit1.Dispose();
			this.repositoryItemMemoExEdit1.Dispose();
			this.repositoryItemSpinEdit1.Dispose();
			this.treeList1.Dispose();
			treeList1 = null;
			base.Dispose(disposing);
		}

		private void NavigateTo(string url)
		{
			System.Diagnostics.Process readme = new System.Diagnostics.Process();
			string fileName = url;
			try
			{
				if (fileName.StartsWith("http") || fileName.StartsWith("www") || fileName.StartsWith("ftp"))
				{
					if (fileName.ToLower().StartsWith("www"))
					{
						fileName = "http://" + fileName;
					}
					System.Diagnostics.Process.Start(fileName);
				}
				else
				{
					// Drops two leading characters when the drive colon sits at index 3; for
					// example, \\C:\docs\a.txt becomes C:\docs\a.txt.
					if (fileName.StartsWith(@"\") && fileName.IndexOf(":") == 3)
					{
						fileName = fileName.Substring(2);
					}
					readme.StartInfo.FileName = fileName;
					readme.StartInfo.Verb = "open";
					readme.StartInfo.ErrorDialog = true;
					readme.StartInfo.CreateNoWindow = false;
					System.Diagnostics.Process.Start(readme.StartInfo);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Error navigating to destination.", ex);
			}
		}

		/// <summary>
		/// Returns the selected file as an absolute URI, or an empty string when the dialog is
		/// cancelled or no name is chosen.
		/// </summary>
		private string ShowFileBrowser()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = "Open File";
			dlg.AddExtension = true;
			dlg.Filter = "All Files|*.*";
			dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			try
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					if (dlg.FileName.Length > 0)
					{
						Uri fileUri = new Uri(dlg.FileName);
						string text = fileUri.AbsoluteUri;
						// For a drive path, the AbsolutePath of the URI begins with the drive
						// letter, so a file on drive C or D triggers the warning, but the link is
						// still returned.
						if (fileUri.AbsolutePath.StartsWith("C") || fileUri.AbsolutePath.StartsWith("D"))
						{
							MessageBox.Show("This file appears to be on your local computer.  Other users will not be able to access this file via this link, if this is the case.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						return text;
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				throw new Exception("Error getting file path.", ex);
			}
		}
		
		/// <summary>
		/// True when this node or any descendant has an empty, null or DBNull value while its
		/// wrapper disallows null; the search stops at the first hit.
		/// </summary>
		private bool HasNullChildren(TreeListNode node)
		{
			object val = node.GetValue(treeListColumn2);
			if ((val == null || val is DBNull || val.ToString().Length == 0) && !(node.Tag as fcPropertyViewNode2).AllowNull)
			{
				return true;
			}
			else
			{
				if (node.HasChildren)
				{
					foreach (TreeListNode n in node.Nodes)
					{
						if (HasNullChildren(n))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Disposes every wrapper, then empties the tree and the saved expansion list.
		/// </summary>
		public void Dispose()
		{
			Dispose(null);
			treeList1.ClearNodes();
			expanded.Clear();
		}

		/// <summary>
		/// Depth-first: each wrapper's children are disposed before the wrapper itself, and every
		/// node's child collection is cleared afterwards.
		/// </summary>
		public void Dispose(fcPropertyViewNode2 root)
		{
			foreach (TreeListNode n in (root == null ? treeList1.Nodes : root.treeNode.Nodes))
			{
				fcPropertyViewNode2 thisNode = n.Tag as fcPropertyViewNode2;
				if (thisNode != null)
				{
					Dispose(thisNode);
					thisNode.Dispose();
				}
				n.Nodes.Clear();
			}
		}

		/// <summary>
		/// Static, so one flag is shared by all instances: a mouse-wheel turn over a shared editor
		/// sets it, and the next EditValueChanging on any of those editors is cancelled and resets
		/// it, so scrolling does not change a value.
		/// </summary>
		private static bool cancelScrollEvent = false;

		private void txtSearch_EditValueChanged(object sender, EventArgs e)
		{
			// Re-runs treeList1_FilterNode over all nodes on each keystroke.
			this.treeList1.FilterNodes();
		}

		/// <summary>
		/// Matches the search text case-insensitively against the caption in column 0; nodes with
		/// children stay visible so matching descendants remain reachable, and an empty search
		/// shows everything.
		/// </summary>
		private void treeList1_FilterNode(object sender, FilterNodeEventArgs e)
		{
			if (this.txtSearch.Text.Length == 0)
			{
				e.Node.Visible = true;
				e.Handled = true;
				return;
			}
			if (e.Node[0].ToString().ToLower().Contains(this.txtSearch.Text.ToLower()))
			{
				e.Node.Visible = true;
			}
			else if(e.Node.HasChildren)
			{
				e.Node.Visible = true;
			}
			else
			{
				e.Node.Visible = false;
			}
			e.Handled = true;
		}

		private void repositoryItemComboBox1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			cancelScrollEvent = true;
		}

		private void repositoryItemComboBox1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			if (cancelScrollEvent)
			{
				e.Cancel = true;
				cancelScrollEvent = false;
			}
		}

		private void repositoryItemSpinEdit1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			if (cancelScrollEvent)
			{
				e.Cancel = true;
				cancelScrollEvent = false;
			}
		}

		private void repositoryItemSpinEdit1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			cancelScrollEvent = true;
		}

		private void repositoryItemDateEdit1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			if (cancelScrollEvent)
			{
				e.Cancel = true;
				cancelScrollEvent = false;
			}
		}

		private void repositoryItemDateEdit1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			cancelScrollEvent = true;
		}

		private void repositoryItemTimeEdit1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			if (cancelScrollEvent)
			{
				e.Cancel = true;
				cancelScrollEvent = false;
			}
		}

		private void repositoryItemTimeEdit1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			cancelScrollEvent = true;
		}

	}
}
