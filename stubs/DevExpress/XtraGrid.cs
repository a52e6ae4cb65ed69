// Stand-in for DevExpress XtraGrid, which can't be had here: own code written from this project's
// callers. The GridControl hosts a WinForms DataGridView bound to its DataSource; its GridView maps
// row handles to data-source rows, raises the view's events as the user edits, and edits cells in
// the columns' repository editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// GridControl.DataSource, DataMember and EndInit each rebind the main view unless BeginUpdate
    /// calls are still open. A view with no columns gets one per property of the data; otherwise
    /// Rebuild replaces the data grid's columns with one per visible GridColumn, ordered by
    /// VisibleIndex, and binds the data again. Row handles are the data grid's row indexes, and
    /// GetDataSourceRowIndex maps them to list positions through each row's bound item. The data
    /// grid's own cell editing is always cancelled: ShowEditor lays the control of the cell's
    /// repository item over the cell instead. PostEditor then validates and parses that control's
    /// value and writes it through ChangeCell, between CellValueChanging and CellValueChanged.
    /// </summary>
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; }
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class GridColumn
    {
        private bool visible = true;
        private int width = 75;
        internal GridView view;
        internal DataGridViewColumn dataColumn;

        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public FixedStyle Fixed { get; set; }
        public int VisibleIndex { get; set; }
        public int MinWidth { get; set; } = 20;
        public int MaxWidth { get; set; }
        internal int ClampWidth(int value) { value = Math.Max(MinWidth, value); return MaxWidth > 0 ? Math.Min(MaxWidth, value) : value; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        /// <summary>
        /// Nothing here reads SortOrder, so setting it sorts no rows, unlike XtraGrid, where it
        /// sorts the view by this column.
        /// </summary>
        public ColumnSortOrder SortOrder { get; set; }
        public int AbsoluteIndex { get { return view == null ? -1 : view.Columns.IndexOf(this); } }
        public GridView View { get { return view; } }

        /// <summary>
        /// The type of the data the column shows.
        /// </summary>
        public Type ColumnType
        {
            get
            {
                DataTable table = view == null ? null : view.Table;
                if (table != null && table.Columns.Contains(FieldName)) return table.Columns[FieldName].DataType;
                PropertyDescriptor p = view == null ? null : view.Property(FieldName);
                return p == null ? typeof(object) : p.PropertyType;
            }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; if (view != null) view.Rebuild(); }
        }

        public int Width
        {
            get { return dataColumn != null ? dataColumn.Width : width; }
            set { width = value; if (dataColumn != null) dataColumn.Width = ClampWidth(value); }
        }

        public void BestFit()
        {
            if (dataColumn != null && dataColumn.DataGridView != null)
                dataColumn.DataGridView.AutoResizeColumn(dataColumn.Index, DataGridViewAutoSizeColumnMode.AllCells);
        }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        private readonly GridView view;
        internal GridColumnCollection(GridView view) { this.view = view; }

        public new void Add(GridColumn column) { base.Add(column); column.view = view; view.Rebuild(); }
        public new void AddRange(IEnumerable<GridColumn> columns) { foreach (GridColumn c in columns) { base.Add(c); c.view = view; } view.Rebuild(); }
        public new void Clear() { base.Clear(); view.Rebuild(); }
        public GridColumn this[string fieldName] { get { return Find(c => c.FieldName == fieldName); } }
        public GridColumn ColumnByFieldName(string fieldName) { return this[fieldName]; }

        public GridColumn AddField(string fieldName)
        {
            GridColumn column = new GridColumn { FieldName = fieldName, Caption = fieldName, Name = "col" + fieldName, VisibleIndex = Count };
            Add(column);
            return column;
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; private set; }
        public ColumnSortOrder SortOrder { get; private set; }
    }

    public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
    {
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnView : BaseView
    {
    }

    /// <summary>
    /// A view of a grid's data; GridView is the one this program uses.
    /// </summary>
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; private set; }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; private set; }
        public int FocusedRowHandle { get; private set; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; internal set; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class ValidateRowEventArgs : RowEventArgs
    {
        public ValidateRowEventArgs(int rowHandle, object row) : base(rowHandle) { Row = row; Valid = true; }
        public object Row { get; private set; }
        public bool Valid { get; set; }
        public string ErrorText { get; set; }
    }
    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

    public class InvalidRowExceptionEventArgs : EventArgs
    {
        public InvalidRowExceptionEventArgs(int rowHandle, object row, string errorText) { RowHandle = rowHandle; Row = row; ErrorText = errorText; ExceptionMode = ExceptionMode.DisplayError; }
        public int RowHandle { get; private set; }
        public object Row { get; private set; }
        public string ErrorText { get; set; }
        public string WindowCaption { get; set; }
        public ExceptionMode ExceptionMode { get; set; }
    }
    public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum NewItemRowPosition { None, Top, Bottom }

    public class InitNewRowEventArgs : RowEventArgs
    {
        public InitNewRowEventArgs(int rowHandle) : base(rowHandle) { }
    }
    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public RepositoryItem RepositoryItem { get; set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    /// <summary>
    /// Only ColumnAutoWidth, ShowIndicator and NewItemRowPosition change the grid here;
    /// ShowGroupPanel, ShowFooter, ShowAutoFilterRow, the line switches and the even/odd row
    /// switches are only stored, whereas XtraGrid shows the group panel by default and shows the
    /// footer and the auto-filter row when they are on.
    /// </summary>
    public class GridOptionsView
    {
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowFooter { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public bool ShowDetailButtons { get; set; } = true;
    }

    /// <summary>
    /// AllowSort sets each column's sort mode in Rebuild; the other switches here are only stored,
    /// so the data grid's own settings decide moving, resizing and filtering instead.
    /// </summary>
    public class GridOptionsCustomization
    {
        public bool AllowSort { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowRowSizing { get; set; }
    }

    public class GridOptionsFilter
    {
        public bool UseNewCustomFilterDialog { get; set; }
    }

    public class GridOptionsNavigation
    {
        public bool UseTabKey { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public enum GridMultiSelectMode { RowSelect, CellSelect }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public bool AllowIncrementalSearch { get; set; }
    }

    /// <summary>
    /// These appearances are never applied to the data grid's cells or headers here, while XtraGrid
    /// paints rows, focused cells and headers with them.
    /// </summary>
    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
    }

    /// <summary>
    /// Rows and columns of the grid's data. A row handle is a row's place as shown; the new-item
    /// row has GridControl.NewItemRowHandle.
    /// </summary>
    public class GridView : ColumnView
    {
        private DataGridView dataGrid;
        private Button newItemRow;
        private int focusedRowHandle = GridControl.InvalidRowHandle;
        private GridColumn focusedColumn;
        private Control editor;
        private int editedRow;
        private GridColumn editedColumn;
        private readonly Dictionary<GridColumn, string> columnErrors = new Dictionary<GridColumn, string>();

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CellValueChangedEventHandler CellValueChanged;
        public event InvalidValueExceptionEventHandler InvalidValueException;
        public event InitNewRowEventHandler InitNewRow;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler HiddenEditor;
        public event InvalidRowExceptionEventHandler InvalidRowException;
        public event ValidateRowEventHandler ValidateRow;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;
        public event EventHandler DoubleClick;
        public event EventHandler SelectionChanged;

        public GridView() { Columns = new GridColumnCollection(this); }
        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridColumnCollection Columns { get; private set; }
        /// <summary>
        /// Rebuild never reads SortInfo, so entries added here sort nothing, unlike XtraGrid, where
        /// the view is sorted by them.
        /// </summary>
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public int FixedLineWidth { get; set; }
        public string NewItemRowText { get; set; }
        /// <summary>
        /// BestFitColumns ignores this and sizes from all cells, while XtraGrid limits best fit to
        /// this many rows when the value is positive.
        /// </summary>
        public int BestFitMaxRowCount { get; set; } = -1;
        public object EditingValue { get { return editor == null ? null : ItemFor(editedRow, editedColumn).GetEditorValue(editor); } }

        #region The data
        private object Source { get { return GridControl == null ? null : GridControl.DataSource; } }

        internal IList List
        {
            get
            {
                object source = Source;
                if (source is DataTable) return ((DataTable)source).DefaultView;
                if (source is DataSet)
                {
                    DataSet set = (DataSet)source;
                    string member = GridControl.DataMember;
                    DataTable t = string.IsNullOrEmpty(member) ? (set.Tables.Count > 0 ? set.Tables[0] : null) : set.Tables[member];
                    return t == null ? null : t.DefaultView;
                }
                if (source is IListSource) return ((IListSource)source).GetList();
                return source as IList;
            }
        }

        internal DataTable Table
        {
            get { DataView v = List as DataView; return v == null ? null : v.Table; }
        }

        internal PropertyDescriptor Property(string name)
        {
            IList list = List;
            if (list == null || string.IsNullOrEmpty(name)) return null;
            PropertyDescriptorCollection props = list is ITypedList ? ((ITypedList)list).GetItemProperties(null)
                : list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : null;
            return props == null ? null : props.Find(name, true);
        }

        public int RowCount { get { return dataGrid == null ? 0 : dataGrid.Rows.Count; } }
        public int DataRowCount { get { IList l = List; return l == null ? 0 : l.Count; } }
        public int SelectedRowsCount { get { return GetSelectedRows().Length; } }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            if (dataGrid == null || rowHandle < 0 || rowHandle >= dataGrid.Rows.Count) return -1;
            object item = dataGrid.Rows[rowHandle].DataBoundItem;
            IList list = List;
            return item == null || list == null ? rowHandle : IndexIn(list, item);
        }

        /// <summary>
        /// The item's place, found through the indexer alone, as lists may serve no IndexOf.
        /// </summary>
        private static int IndexIn(IList list, object item)
        {
            for (int i = 0; i < list.Count; i++) if (Equals(list[i], item)) return i;
            return -1;
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            IList list = List;
            if (dataGrid == null || list == null || dataSourceIndex < 0 || dataSourceIndex >= list.Count) return GridControl.InvalidRowHandle;
            object item = list[dataSourceIndex];
            foreach (DataGridViewRow row in dataGrid.Rows) if (row.DataBoundItem == item) return row.Index;
            return dataSourceIndex;
        }

        public int GetVisibleRowHandle(int visibleIndex) { return visibleIndex < RowCount ? visibleIndex : GridControl.InvalidRowHandle; }
        public int GetVisibleIndex(int rowHandle) { return rowHandle; }
        public int GetNextVisibleRow(int visibleIndex) { return visibleIndex + 1 < RowCount ? visibleIndex + 1 : GridControl.InvalidRowHandle; }

        public object GetRow(int rowHandle)
        {
            IList list = List;
            int index = GetDataSourceRowIndex(rowHandle);
            return list == null || index < 0 || index >= list.Count ? null : list[index];
        }

        public DataRow GetDataRow(int rowHandle)
        {
            DataRowView view = GetRow(rowHandle) as DataRowView;
            return view == null ? null : view.Row;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null) return null;
            DataRowView view = row as DataRowView;
            if (view != null) return view.Row.Table.Columns.Contains(column.FieldName) ? view[column.FieldName] : null;
            PropertyDescriptor p = TypeDescriptor.GetProperties(row).Find(column.FieldName, true);
            return p == null ? null : p.GetValue(row);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            return GetRowCellValue(rowHandle, Columns[fieldName]);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null) return;
            DataRowView view = row as DataRowView;
            if (view != null) view[column.FieldName] = value ?? DBNull.Value;
            else
            {
                PropertyDescriptor p = TypeDescriptor.GetProperties(row).Find(column.FieldName, true);
                if (p != null) p.SetValue(row, ConvertTo(value, p.PropertyType));
            }
            if (dataGrid != null && rowHandle < dataGrid.Rows.Count) dataGrid.InvalidateRow(rowHandle);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (target.IsEnum) return Enum.Parse(target, value.ToString(), true);
            return Convert.ChangeType(value, target);
        }

        public string GetDisplayTextByColumnValue(GridColumn column, object value)
        {
            CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs { Column = column, Value = value, DisplayText = column.DisplayFormat.GetDisplayText(value) };
            if (CustomColumnDisplayText != null) CustomColumnDisplayText(this, e);
            return e.DisplayText;
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            return GetDisplayTextByColumnValue(column, GetRowCellValue(rowHandle, column));
        }
        #endregion

        #region Columns and binding
        /// <summary>
        /// Makes a column for each field of the data.
        /// </summary>
        public void PopulateColumns()
        {
            base_Clear();
            IList list = List;
            if (list == null) { Rebuild(); return; }
            PropertyDescriptorCollection props = list is ITypedList ? ((ITypedList)list).GetItemProperties(null)
                : list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : new PropertyDescriptorCollection(null);
            int i = 0;
            foreach (PropertyDescriptor p in props)
            {
                GridColumn c = new GridColumn { FieldName = p.Name, Caption = p.DisplayName, Name = "col" + p.Name, VisibleIndex = i++ };
                c.view = this;
                Columns.Insert(Columns.Count, c);
            }
            Rebuild();
        }

        private void base_Clear()
        {
            ((List<GridColumn>)Columns).Clear();
        }

        internal void Attach(DataGridView grid)
        {
            dataGrid = grid;
            grid.CellFormatting += Grid_CellFormatting;
            grid.CellBeginEdit += Grid_CellBeginEdit;
            grid.CurrentCellChanged += Grid_CurrentCellChanged;
            grid.RowValidating += Grid_RowValidating;
            grid.CellContentClick += Grid_CellContentClick;
            grid.SelectionChanged += delegate { if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty); };
            grid.MouseDown += delegate(object s, MouseEventArgs e) { if (MouseDown != null) MouseDown(this, e); };
            grid.MouseMove += delegate(object s, MouseEventArgs e) { if (MouseMove != null) MouseMove(this, e); };
            grid.DoubleClick += delegate(object s, EventArgs e) { if (DoubleClick != null) DoubleClick(this, e); };
            grid.Scroll += delegate { HideEditor(); };
            grid.DataError += delegate(object s, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; };
            Rebuild();
        }

        /// <summary>
        /// Binds the data grid to the data with a column for each visible GridColumn.
        /// </summary>
        internal void Rebuild()
        {
            if (dataGrid == null) return;
            HideEditor();
            dataGrid.AutoGenerateColumns = false;
            dataGrid.Columns.Clear();
            List<GridColumn> visible = Columns.FindAll(c => c.Visible);
            visible.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
            foreach (GridColumn c in visible)
            {
                DataGridViewColumn column = c.ColumnEdit is RepositoryItemCheckEdit ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                column.DataPropertyName = c.FieldName;
                column.HeaderText = c.Caption ?? c.FieldName;
                column.Name = c.Name ?? c.FieldName;
                column.Tag = c;
                column.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly || OptionsBehavior.ReadOnly || !OptionsBehavior.Editable;
                column.SortMode = OptionsCustomization.AllowSort ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
                // Only FixedStyle.Left freezes a column; Right is kept but not applied, whereas
                // XtraGrid pins such a column at the right edge.
                column.Frozen = c.Fixed == FixedStyle.Left;
                c.dataColumn = column;
                dataGrid.Columns.Add(column);
                column.Width = c.ClampWidth(c.Width);
            }
            dataGrid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            // The new-item row is a button under the rows: the data grid's own new row would start
            // items by itself whenever the current cell reached it.
            dataGrid.AllowUserToAddRows = false;
            if (newItemRow == null && OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.AllowAddRows != DefaultBoolean.False)
            {
                newItemRow = new Button { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleLeft };
                newItemRow.Click += delegate
                {
                    AddNewRow();
                    GridColumn first = ColumnAt(FirstVisibleColumn());
                    if (first != null && FocusedRowHandle >= 0) ShowEditor(FocusedRowHandle, first);
                };
                dataGrid.Parent.Controls.Add(newItemRow);
            }
            if (newItemRow != null) newItemRow.Text = NewItemRowText ?? "Click here to add a new row";
            dataGrid.AllowUserToDeleteRows = OptionsBehavior.AllowDeleteRows != DefaultBoolean.False;
            dataGrid.MultiSelect = OptionsSelection.MultiSelect;
            dataGrid.SelectionMode = OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            dataGrid.RowHeadersVisible = OptionsView.ShowIndicator;
            dataGrid.DataSource = null;
            object source = Source;
            if (source != null)
            {
                dataGrid.DataMember = GridControl.DataMember ?? "";
                dataGrid.DataSource = source;
            }
        }

        public void RefreshData()
        {
            HideEditor();
            if (dataGrid == null) return;
            CurrencyManager manager = dataGrid.DataSource == null ? null : (CurrencyManager)dataGrid.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
            if (manager != null) manager.Refresh();
            dataGrid.Invalidate();
        }

        public void BestFitColumns()
        {
            if (dataGrid != null) dataGrid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private GridColumn ColumnAt(int index)
        {
            return dataGrid == null || index < 0 || index >= dataGrid.Columns.Count ? null : dataGrid.Columns[index].Tag as GridColumn;
        }
        #endregion

        #region Focus and selection
        /// <summary>
        /// Setting GridControl.NewItemRowHandle or any other negative handle does nothing here,
        /// whereas XtraGrid accepts NewItemRowHandle and moves focus to the new-item row.
        /// </summary>
        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set
            {
                // A handle past the bound rows (the list changed and the grid has not caught up) lands
                // on the new-item row, which would start a new item, so it is left alone.
                if (dataGrid == null || value < 0 || value >= dataGrid.Rows.Count || dataGrid.Rows[value].IsNewRow || dataGrid.Columns.Count == 0) return;
                int column = dataGrid.CurrentCell == null ? FirstVisibleColumn() : dataGrid.CurrentCell.ColumnIndex;
                if (column < 0) return;
                dataGrid.CurrentCell = dataGrid.Rows[value].Cells[column];
            }
        }

        private int FirstVisibleColumn()
        {
            foreach (DataGridViewColumn c in dataGrid.Columns) if (c.Visible) return c.Index;
            return -1;
        }

        public GridColumn FocusedColumn
        {
            get { return focusedColumn; }
            set
            {
                focusedColumn = value;
                if (dataGrid != null && value != null && value.dataColumn != null && dataGrid.CurrentCell != null)
                    dataGrid.CurrentCell = dataGrid.Rows[dataGrid.CurrentCell.RowIndex].Cells[value.dataColumn.Index];
            }
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            HideEditor();
            int previous = focusedRowHandle;
            DataGridViewCell cell = dataGrid.CurrentCell;
            focusedRowHandle = cell == null ? GridControl.InvalidRowHandle
                : dataGrid.Rows[cell.RowIndex].IsNewRow ? GridControl.NewItemRowHandle : cell.RowIndex;
            focusedColumn = cell == null ? null : ColumnAt(cell.ColumnIndex);
            if (previous != focusedRowHandle && FocusedRowChanged != null)
                FocusedRowChanged(this, new FocusedRowChangedEventArgs(previous, focusedRowHandle));
        }

        public int[] GetSelectedRows()
        {
            if (dataGrid == null) return new int[0];
            SortedSet<int> rows = new SortedSet<int>();
            foreach (DataGridViewRow row in dataGrid.SelectedRows) if (!row.IsNewRow) rows.Add(row.Index);
            foreach (DataGridViewCell cell in dataGrid.SelectedCells) if (!dataGrid.Rows[cell.RowIndex].IsNewRow) rows.Add(cell.RowIndex);
            if (rows.Count == 0 && focusedRowHandle >= 0) rows.Add(focusedRowHandle);
            return new List<int>(rows).ToArray();
        }

        public bool IsCellSelected(int rowHandle, GridColumn column)
        {
            if (dataGrid == null || column == null || column.dataColumn == null || rowHandle < 0 || rowHandle >= dataGrid.Rows.Count) return false;
            return dataGrid.Rows[rowHandle].Selected || dataGrid.Rows[rowHandle].Cells[column.dataColumn.Index].Selected;
        }

        public void SelectAll() { if (dataGrid != null) dataGrid.SelectAll(); }
        public void ClearSelection() { if (dataGrid != null) dataGrid.ClearSelection(); }
        public void SelectRow(int rowHandle) { if (dataGrid != null && rowHandle >= 0 && rowHandle < dataGrid.Rows.Count) dataGrid.Rows[rowHandle].Selected = true; }
        #endregion

        #region Hit test
        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo hit = new GridHitInfo { HitPoint = point, RowHandle = GridControl.InvalidRowHandle };
            if (dataGrid == null) return hit;
            DataGridView.HitTestInfo info = dataGrid.HitTest(point.X, point.Y);
            hit.Column = ColumnAt(info.ColumnIndex);
            if (info.RowIndex >= 0)
            {
                hit.RowHandle = dataGrid.Rows[info.RowIndex].IsNewRow ? GridControl.NewItemRowHandle : info.RowIndex;
                hit.InRow = true;
                hit.InRowCell = info.Type == DataGridViewHitTestType.Cell;
            }
            hit.InColumn = info.Type == DataGridViewHitTestType.ColumnHeader;
            return hit;
        }
        #endregion

        #region Editing
        /// <summary>
        /// The repository item that edits a cell: the column's, or one CustomRowCellEdit picks.
        /// </summary>
        private RepositoryItem ItemFor(int rowHandle, GridColumn column)
        {
            CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, column.ColumnEdit);
            if (CustomRowCellEdit != null) CustomRowCellEdit(this, e);
            return e.RepositoryItem ?? new RepositoryItemTextEdit();
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            GridColumn column = ColumnAt(e.ColumnIndex);
            if (column == null || e.RowIndex < 0 || column.ColumnEdit is RepositoryItemCheckEdit) return;
            CustomColumnDisplayTextEventArgs args = new CustomColumnDisplayTextEventArgs
            {
                Column = column, Value = e.Value, ListSourceRowIndex = GetDataSourceRowIndex(e.RowIndex),
                DisplayText = column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(e.Value) : column.DisplayFormat.GetDisplayText(e.Value)
            };
            if (CustomColumnDisplayText != null) CustomColumnDisplayText(this, args);
            e.Value = args.DisplayText;
            e.FormattingApplied = true;
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            GridColumn column = ColumnAt(e.ColumnIndex);
            if (column == null || e.RowIndex < 0 || !(column.ColumnEdit is RepositoryItemCheckEdit) || dataGrid.Columns[e.ColumnIndex].ReadOnly) return;
            dataGrid.EndEdit();
            object value = GetRowCellValue(e.RowIndex, column);
            ChangeCell(e.RowIndex, column, !(value is bool && (bool)value));
        }

        private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            GridColumn column = ColumnAt(e.ColumnIndex);
            e.Cancel = true;
            if (column == null || column.ColumnEdit is RepositoryItemCheckEdit) return;
            int rowHandle = dataGrid.Rows[e.RowIndex].IsNewRow ? GridControl.NewItemRowHandle : e.RowIndex;
            if (rowHandle == GridControl.NewItemRowHandle)
            {
                AddNewRow();
                rowHandle = dataGrid.CurrentCell == null ? e.RowIndex : dataGrid.CurrentCell.RowIndex;
            }
            ShowEditor(rowHandle, column);
        }

        public void ShowEditor()
        {
            if (focusedRowHandle >= 0 && focusedColumn != null) ShowEditor(focusedRowHandle, focusedColumn);
        }

        private void ShowEditor(int rowHandle, GridColumn column)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (ShowingEditor != null) ShowingEditor(this, e);
            if (e.Cancel) return;
            HideEditor();
            RepositoryItem item = ItemFor(rowHandle, column);
            Control control = item.CreateEditor();
            item.SetEditorValue(control, GetRowCellValue(rowHandle, column));
            Rectangle cell = dataGrid.GetCellDisplayRectangle(column.dataColumn.Index, rowHandle, false);
            control.Bounds = cell;
            if (control is TextBox && ((TextBox)control).Multiline) control.Height = Math.Max(cell.Height, 80);
            editor = control;
            editedRow = rowHandle;
            editedColumn = column;
            control.KeyDown += delegate(object s, KeyEventArgs k)
            {
                if (k.KeyCode == Keys.Escape) { editor = null; control.Dispose(); dataGrid.Focus(); }
                else if (k.KeyCode == Keys.Enter && !(control is TextBox && ((TextBox)control).AcceptsReturn)) { CloseEditor(); dataGrid.Focus(); }
            };
            control.Leave += delegate { if (editor == control) CloseEditor(); };
            dataGrid.Controls.Add(control);
            control.Focus();
        }

        /// <summary>
        /// Validates the editor's value (the item's Validating; InvalidValueException when it
        /// fails) and keeps it in its cell.
        /// </summary>
        public bool PostEditor()
        {
            if (editor == null) return true;
            RepositoryItem item = ItemFor(editedRow, editedColumn);
            CancelEventArgs validating = new CancelEventArgs();
            item.RaiseValidating(editor, validating);
            object value = item.GetEditorValue(editor);
            if (validating.Cancel)
            {
                InvalidValueExceptionEventArgs e = new InvalidValueExceptionEventArgs(null, "Invalid value", value);
                if (InvalidValueException != null) InvalidValueException(this, e);
                if (e.ExceptionMode == ExceptionMode.DisplayError) MessageBox.Show(dataGrid, e.ErrorText, e.WindowCaption ?? "Error");
                return false;
            }
            ConvertEditValueEventArgs parse = new ConvertEditValueEventArgs(value);
            item.RaiseParseEditValue(editor, parse);
            if (!Equals(parse.Value, GetRowCellValue(editedRow, editedColumn))) ChangeCell(editedRow, editedColumn, parse.Value);
            return true;
        }

        public void CloseEditor()
        {
            if (PostEditor()) HideEditor();
        }

        public void HideEditor()
        {
            if (editor == null) return;
            Control control = editor;
            editor = null;
            if (control.Parent != null) control.Parent.Controls.Remove(control);
            control.Dispose();
            if (HiddenEditor != null) HiddenEditor(this, EventArgs.Empty);
        }

        private void ChangeCell(int rowHandle, GridColumn column, object value)
        {
            if (CellValueChanging != null) CellValueChanging(this, new CellValueChangedEventArgs(rowHandle, column, value));
            SetRowCellValue(rowHandle, column, value);
            if (CellValueChanged != null) CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        /// <summary>
        /// Adds a row to the data, lets InitNewRow fill it, and focuses it.
        /// </summary>
        public void AddNewRow()
        {
            IBindingList list = List as IBindingList;
            if (list == null || !list.AllowNew) return;
            object item = list.AddNew();
            ICancelAddNew cancel = list as ICancelAddNew;
            // The added item is committed at once, before InitNewRow runs, so it gets an ordinary
            // row handle and counts as a data row; XtraGrid keeps an added row uncommitted until
            // it is posted.
            if (cancel != null) cancel.EndNew(IndexIn(list, item));
            RefreshData();
            int handle = GetRowHandle(IndexIn(list, item));
            if (InitNewRow != null) InitNewRow(this, new InitNewRowEventArgs(handle));
            RefreshData();
            FocusedRowHandle = handle;
        }

        public void DeleteRow(int rowHandle)
        {
            IList list = List;
            int index = GetDataSourceRowIndex(rowHandle);
            if (list != null && index >= 0 && index < list.Count) list.RemoveAt(index);
            RefreshData();
        }

        private void Grid_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (dataGrid.Rows[e.RowIndex].IsNewRow || ValidateRow == null) return;
            ValidateRowEventArgs args = new ValidateRowEventArgs(e.RowIndex, GetRow(e.RowIndex));
            ValidateRow(this, args);
            if (args.Valid) return;
            InvalidRowExceptionEventArgs invalid = new InvalidRowExceptionEventArgs(e.RowIndex, args.Row, args.ErrorText);
            if (InvalidRowException != null) InvalidRowException(this, invalid);
            if (invalid.ExceptionMode == ExceptionMode.DisplayError)
                MessageBox.Show(dataGrid, invalid.ErrorText, invalid.WindowCaption ?? "Error");
            e.Cancel = invalid.ExceptionMode != ExceptionMode.Ignore;
        }

        /// <summary>
        /// Shows an error on a column's header, or on the row when no column is given.
        /// </summary>
        public void SetColumnError(GridColumn column, string errorText)
        {
            SetColumnError(column, errorText, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Default);
        }

        /// <summary>
        /// errorType is ignored, and the text goes on the column header or on the current row,
        /// unlike XtraGrid, which marks the given cell of the focused row with an icon of that
        /// error type.
        /// </summary>
        public void SetColumnError(GridColumn column, string errorText, DevExpress.XtraEditors.DXErrorProvider.ErrorType errorType)
        {
            if (column != null) columnErrors[column] = errorText;
            if (dataGrid == null) return;
            if (column != null && column.dataColumn != null) column.dataColumn.HeaderCell.ErrorText = errorText;
            else if (dataGrid.CurrentRow != null) dataGrid.CurrentRow.ErrorText = errorText;
        }

        public void ClearColumnErrors()
        {
            columnErrors.Clear();
            if (dataGrid == null) return;
            foreach (DataGridViewColumn c in dataGrid.Columns) c.HeaderCell.ErrorText = "";
            foreach (DataGridViewRow r in dataGrid.Rows) r.ErrorText = "";
        }

        public string GetColumnError(GridColumn column)
        {
            string text;
            return column != null && columnErrors.TryGetValue(column, out text) ? text : null;
        }
        #endregion
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public Point HitPoint { get; internal set; }
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public bool InRow { get; internal set; }
        public bool InRowCell { get; internal set; }
        public bool InColumn { get; internal set; }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridLevelNode
    {
        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class GridLevelNodeCollection : List<GridLevelNode>
    {
    }

    public class GridLevelTree
    {
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class ViewRepositoryCollection : List<BaseView>
    {
    }

    /// <summary>
    /// The data grid inside a GridControl: a right click keeps the selection, for the context menu
    /// to act on.
    /// </summary>
    internal class SelectionKeepingGrid : DataGridView
    {
        protected override void OnMouseDown(MouseEventArgs e)
        {
            List<DataGridViewCell> selected = new List<DataGridViewCell>();
            if (e.Button == MouseButtons.Right) foreach (DataGridViewCell cell in SelectedCells) selected.Add(cell);
            base.OnMouseDown(e);
            foreach (DataGridViewCell cell in selected) cell.Selected = true;
        }
    }

    /// <summary>
    /// A grid of its DataSource's rows: a DataGridView that its MainView drives.
    /// </summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = -2147483647;

        private readonly DataGridView dataGrid = new SelectionKeepingGrid();
        private object dataSource;
        private string dataMember;
        private BaseView mainView;
        private int updateCount;

        public GridControl()
        {
            dataGrid.Dock = DockStyle.Fill;
            dataGrid.BackgroundColor = SystemColors.Window;
            dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGrid.AllowUserToResizeRows = false;
            dataGrid.RowHeadersWidth = 24;
            dataGrid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            dataGrid.DragOver += delegate(object s, DragEventArgs e) { OnDragOver(e); };
            dataGrid.DragDrop += delegate(object s, DragEventArgs e) { OnDragDrop(e); };
            dataGrid.DragEnter += delegate(object s, DragEventArgs e) { OnDragEnter(e); };
            dataGrid.AllowDrop = true;
            Controls.Add(dataGrid);
        }

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        /// <summary>
        /// Views and levels added here are never shown: the data grid shows only MainView's rows,
        /// without the master-detail levels XtraGrid builds from LevelTree.
        /// </summary>
        public GridLevelTree LevelTree { get; } = new GridLevelTree();
        /// <summary>
        /// Only stored: no navigator appears, unlike XtraGrid, which shows one under the rows when
        /// this is on.
        /// </summary>
        public bool UseEmbeddedNavigator { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public BaseView DefaultView { get { return MainView; } }

        public BaseView MainView
        {
            get
            {
                if (mainView == null) MainView = new GridView(this);
                return mainView;
            }
            set
            {
                mainView = value;
                GridView view = value as GridView;
                if (view != null)
                {
                    view.GridControl = this;
                    view.Attach(dataGrid);
                }
            }
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; Rebind(); }
        }

        public string DataMember
        {
            get { return dataMember; }
            set { dataMember = value; Rebind(); }
        }

        private void Rebind()
        {
            if (updateCount > 0) return;
            GridView view = MainView as GridView;
            if (view != null)
            {
                // Columns of a view that has none are made from the data.
                if (view.Columns.Count == 0 && dataSource != null) view.PopulateColumns();
                else view.Rebuild();
            }
        }

        public void RefreshDataSource()
        {
            GridView view = MainView as GridView;
            if (view != null) view.RefreshData();
        }

        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0 && --updateCount == 0) Rebind(); }
        public void BeginInit() { }
        public void EndInit() { Rebind(); }

        /// <summary>
        /// The data grid that shows the rows.
        /// </summary>
        public DataGridView DataGrid { get { return dataGrid; } }
    }
}
