/*
 * Lets a user pick a report's base table from database metadata, tick columns in a tree that grows
 * along foreign-key relations, and edit filter and sort criteria kept in an fcReportNode.
 * DataSource or ReportNode loads metaData and fills the base-table combo; choosing a table
 * rebuilds the tree and queues a MetaAnalysis of join routes on the thread pool. Ticking a node
 * turns its join path into a column label added to the node, and each change ends in Changed plus
 * BeginRefreshData, which queries on a worker thread. timer1_Tick, on the UI thread, collects
 * worker and quick-find results, while preserve_node marks checkbox changes made by code.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using DataControls;
using SelveVik.Net2;
using System.Data.SqlClient;
using System.Data.Common;
using System.Linq;

namespace SelveVik
{

    /// <summary>
    /// fcSqlReportFilter is a UserControl for choosing a report's base table, its columns
    ///  and their filter and sort criteria, with a preview of the resulting data.
    /// </summary>
    [DefaultEvent("CriteriaChanged"), DefaultProperty("DataSpec")]
    public partial class fcSqlReportFilter : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Four distinct codes, 0 to 3, each naming one combination of whether a filter is on and
        /// whether an override applies.
        /// </summary>
        public const byte FilterOffNoOverride    = 0;
        public const byte FilterOnOverrideOff    = 1;
        public const byte FilterOffOverrideOn    = 2;
        public const byte FilterOnNoOverride     = 3;

        // SQL Server xtype of uniqueidentifier parameters, which get a drop-down of key values
        private const int XTYPE_COMBO = 36;

        /// <summary>
        /// BuildReportDataMain asks the node for maxPreviewRows + 1 rows, 501 with this value, when
        /// the control is in design mode, and passes -1 otherwise.
        /// </summary>
        internal static int maxPreviewRows         = 500;
        /// <summary>
        /// Shared by every instance: the first constructor call loads the images and later
        /// instances reuse the same table.
        /// </summary>
        static Hashtable resImages;
        /// <summary>
        /// Raised through OnChanged after columns, criteria, join types or parameters change,
        /// always before the matching data refresh starts.
        /// </summary>
        public    event EventHandler Changed;
        /// <summary>
        /// Raised by DisplayData only when a query produced a table; a failed or empty refresh that
        /// leaves filteredData null does not raise it.
        /// </summary>
        public    event EventHandler OnDataLoaded;
        /// <summary>
        /// Cleared when a refresh is prepared and set again by DisplayData once filteredData holds
        /// a table.
        /// </summary>
        public    bool DataLoaded;
        /// <summary>
        /// Connection string used by Connect and by the node's queries; DataSource sets it, and the
        /// ReportNode setter takes it from the node.
        /// </summary>
        string    sqlConnection;
        /// <summary>
        /// timer1_Tick expands the first tree node automatically only while this table holds at
        /// least one entry.
        /// </summary>
        internal  Hashtable fkeys= new Hashtable();
        internal  ArrayList allRelations = new ArrayList();
        /// <summary>
        /// Tables carry ExtendedProperties such as xtype, paramCount, colids and name, which the
        /// combo, the parameter grid and route texts read; Relations drive tree expansion and
        /// MetaAnalysis.
        /// </summary>
        private   DataSet _metaData;
        private   DataSet metaData { get { return _metaData; } set { _metaData = value; } }
        /// <summary>
        /// Default schema; the combo and SetBaseTableTask likewise treat dbo as the schema that
        /// need not be shown or matched.
        /// </summary>
        internal  string dbOwner= "dbo";
        /// <summary>
        /// Built on a thread-pool thread by GenerateMetaAnalysis and null until then; ReadMetadata
        /// resets it, timer1_Tick hides the quick-find panel while it is null, and typing in quick
        /// find does nothing meanwhile.
        /// </summary>
        private   MetaAnalysis metaAnalysis;
        /// <summary>
        /// Counter, not a flag, so nested guarded sections stay guarded: while above zero, checkbox
        /// handlers store the value without adding or removing columns, and BaseTableChanged leaves
        /// the node's DataSpec and BaseTable alone.
        /// </summary>
        private   int preserve_node= 0;
        /// <summary>
        /// Set by the worker thread when its query ends and cleared by timer1_Tick, which then
        /// finishes the display on the UI thread.
        /// </summary>
        private   bool refresh_completed = false;
        /// <summary>
        /// Keyed by base table name; each value is a list of the criteria columns present when the
        /// combo was entered.
        /// </summary>
        private	  Hashtable undoColumns;
        /// <summary>
        /// Tree node of the current base table; LookupNode starts every search among its children,
        /// so names never include the base table itself.
        /// </summary>
        private	  aTreeNode root;
        /// <summary>
        /// Defaults to "ReportData" the first time data is prepared or prefixes are computed while
        /// it is still null.
        /// </summary>
        public    string filteredDataName;
        internal  DataTable basetable;
        internal  DataTable filteredData;
        internal  fcReportNode node;
        /// <summary>
        /// Maps a column data type to a horizontal alignment: numbers right, text, dates and Guids
        /// left, bool centred.
        /// </summary>
        internal  Hashtable typeAlign;
        /// <summary>
        /// Maps a column data type to a sample text as wide as a typical value of that type.
        /// </summary>
        internal  Hashtable widthMeasure;
        /// <summary>
        /// Set by BeginRefreshData and recomputed on each timer tick from whether the preview tab
        /// caption still reads the loading text.
        /// </summary>
        public    bool LoadingData;

        public fcSqlReportFilter()
        {
            InitializeComponent();
            if( resImages == null )
                resImages = DataControls.fcResourceManager.GetResourceImages(typeof(fcSqlReportFilter));
            // The order fixes the state-image indices: 0 blank, 1 Guid, 2 string, 3 currency, 4
            // date, 5 number, 6 bit, 7 binary, 8 variant, 9 table. PopulateFields picks 1 to 8 by
            // data type, table nodes get 9, and LookupNode recognises table nodes by index 9, so
            // inserting an image here shifts all of them.
            imageList1.Images.Add(resImages["blank.bmp"] as Image);
            imageList1.Images.Add(resImages["type_guid.bmp"] as Image);
            imageList1.Images.Add(resImages["type_string.bmp"] as Image);
            imageList1.Images.Add(resImages["type_currency.bmp"] as Image);
            imageList1.Images.Add(resImages["type_date.bmp"] as Image);
            imageList1.Images.Add(resImages["type_number.bmp"] as Image);
            imageList1.Images.Add(resImages["type_bit.bmp"] as Image);
            imageList1.Images.Add(resImages["type_binary.bmp"] as Image);
            imageList1.Images.Add(resImages["type_variant.bmp"] as Image);
            imageList1.Images.Add(resImages["table.bmp"] as Image);

            // Integer entries are the extreme values formatted with group separators, e.g.
            // Int32.MinValue with "#,##0" gives "-2,147,483,648" under a comma-grouping culture;
            // the Guid entry reuses the formatted int.MinValue text.
            widthMeasure = new Hashtable();
            widthMeasure[typeof(bool)] = "Yes";
            widthMeasure[typeof(DateTime)] = "0000/00/00 00:00";
            widthMeasure[typeof(double)] = "0,000,000.00";
            widthMeasure[typeof(float)] = "0,000,000.00";
            widthMeasure[typeof(string)] = "ABCDEF 123456789 ABCDEF 123456789";
            widthMeasure[typeof(Int64)] = Int64.MinValue.ToString("#,##0");
            widthMeasure[typeof(UInt64)] = UInt64.MaxValue.ToString("#,##0");
            widthMeasure[typeof(Int32)] = Int32.MinValue.ToString("#,##0");
            widthMeasure[typeof(int)] = int.MaxValue.ToString("#,##0");
            widthMeasure[typeof(Byte)] = Byte.MaxValue.ToString();
            widthMeasure[typeof(SByte)] = SByte.MinValue.ToString();
            widthMeasure[typeof(Int16)] = Int16.MinValue.ToString("#,##0");
            widthMeasure[typeof(short)] = Int16.MaxValue.ToString("#,##0");
            widthMeasure[typeof(Guid)] = int.MinValue.ToString("#,##0");

            // Keys are Type objects, so int and Int32, short and Int16, are the same key written
            // twice.
            typeAlign = new Hashtable();
            typeAlign[typeof(bool)] = HorizontalAlignment.Center;
            typeAlign[typeof(DateTime)] = HorizontalAlignment.Left;
            typeAlign[typeof(double)] = HorizontalAlignment.Right;
            typeAlign[typeof(float)] = HorizontalAlignment.Right;
            typeAlign[typeof(string)] = HorizontalAlignment.Left;
            typeAlign[typeof(Int64)] = HorizontalAlignment.Right;
            typeAlign[typeof(UInt64)] = HorizontalAlignment.Right;
            typeAlign[typeof(Int32)] = HorizontalAlignment.Right;
            typeAlign[typeof(int)] = HorizontalAlignment.Right;
            typeAlign[typeof(Byte)] = HorizontalAlignment.Right;
            typeAlign[typeof(SByte)] = HorizontalAlignment.Right;
            typeAlign[typeof(Int16)] = HorizontalAlignment.Right;
            typeAlign[typeof(short)] = HorizontalAlignment.Right;
            typeAlign[typeof(Guid)] = HorizontalAlignment.Left;
        }

        /// <summary>
        /// aTable wraps a DataTable so that a list displays its table name.
        /// </summary>
        protected class aTable
        {
            private DataTable tbl;
            internal aTable( DataTable t ) { tbl= t; }
            internal DataTable Table { get { return tbl; } }
            public override string ToString()
            {
                if( tbl != null )
                    return tbl.TableName;
                return null;
            }
        }

        /// <summary>
        /// One step in a tree of joins built by GetRelation: parent is the step it hangs from,
        /// table the table reached, foreign_key the column used to reach it, and children caches
        /// further steps keyed by tree node text.
        /// </summary>
        protected class Relation
        {
            internal Relation		parent;
            internal DataColumn		foreign_key;
            internal DataTable		table;
            internal Hashtable		children = new Hashtable();
            internal Hashtable		fields   = new Hashtable();
            internal Relation( Relation parent ) { this.parent = parent; }
        }

        /// <summary>
        /// Pairs a source column with a destination column under one Relation; both start null.
        /// </summary>
        protected class Field
        {
            internal Relation	parent;
            internal DataColumn source,
                                dest;
            internal Field( Relation parent )
            {
                this.parent= parent;
                dest= source= null;
            }
        }

        /// <summary>
        /// Wraps a tree-list node so its column 0 holds the display text and column 1 the checkbox;
        /// node.Tag points back to the wrapper, which is how handlers get from a tree-list node to
        /// its SourceColumn, SourceTable and SourceRelation. Child constructors register themselves
        /// in the parent's list, so Nodes lists only nodes made through this class.
        /// </summary>
        public class aTreeNode
        {
            private DevExpress.XtraTreeList.Nodes.TreeListNode	node;
            private aTreeNode	parent= null;
            public	DataColumn	SourceColumn = null;
            public	DataTable	SourceTable = null;
            public	aRelation	SourceRelation = null;
            private List<aTreeNode> nodes = new List<aTreeNode>();
            
            /// <summary>
            /// Root node for a column: no parent is recorded, so Parent stays null.
            /// </summary>
            public aTreeNode( DevExpress.XtraTreeList.TreeList parent, DataColumn source, int imgIndex )
            {
                node= parent.AppendNode(new object[] {source.ColumnName, false}, null);
                node.Tag= this;
                node.StateImageIndex= imgIndex;
                SourceColumn= source;
            }
            public aTreeNode( aTreeNode parent, DataColumn source, int imgIndex )
            {
                this.parent= parent;
                node= parent.node.TreeList.AppendNode(new object[] {source.ColumnName, false}, parent.node);
                node.Tag= this;
                parent.nodes.Add(this);
                node.StateImageIndex= imgIndex;
                SourceColumn= source;
            }
            public aTreeNode( aTreeNode parent, DataTable source, int imgIndex )
            {
                this.parent= parent;
                string schema, tbl;
                // Child table nodes show only the object name without schema, while the root table
                // constructor shows the full TableName; LookupNode and FindNode compare against
                // this displayed text.
                fcSql.UnsafeSqlName(source.TableName, out schema, out tbl);
                node= parent.node.TreeList.AppendNode(new object[] {tbl, false}, parent.node);
                node.Tag= this;
                parent.nodes.Add(this);
                node.StateImageIndex= imgIndex;
                SourceTable= source;
            }
            public aTreeNode( DevExpress.XtraTreeList.TreeList parent, DataTable source, int imgIndex )
            {
                node= parent.AppendNode(new object[] {source.TableName, false}, null);
                node.Tag= this;
                node.StateImageIndex= imgIndex;
                SourceTable= source;
            }
            /// <summary>
            /// A cell that was never set reads back null, and the cast then fails, so any
            /// unreadable value counts as unchecked.
            /// </summary>
            public bool Checked { 
                get { try { return (bool) (node[1]); }catch { return false; }}
                set { node[1]= value; }
            }
            public string Text { 
                get { return (string)(node[0]);}
                set { node[0]= value; }
            }
            public int ImageIndex { 
                get { return node.StateImageIndex;}
            }
            public ICollection Nodes	{ 
                get { return nodes; }
            }
            public aTreeNode Parent	{ get {return parent;} }
            /// <summary>
            /// If this node is checked, put a check mark after the node name. If the node is not
            ///  checked, put an X after the node name.
            /// </summary>
            public override string ToString()
            {
                return string.Format( "{0}{1}", Text, Checked? "✓" : "✗" );
            }
            /// <summary>
            /// Lets a wrapper be assigned straight to properties such as FocusedNode; a null
            /// wrapper becomes a null tree-list node.
            /// </summary>
            public static implicit operator DevExpress.XtraTreeList.Nodes.TreeListNode( aTreeNode a )
            {
                if( a == null ) return null;
                return a.node;
            }
        }

        /// <summary>
        /// A somewhat unusual use of a DataRelation to describe the join relationship between SQL tables
        /// </summary>
        public class aRelation : IDisposable
        {
            /// <summary>
            /// Starts as default(JoinTypes) unless set; GetRelations and FindRelatedTables set
            /// InnerJoin, and the join menus change it per tree node.
            /// </summary>
            public	JoinTypes JoinType;
            public	DataRelation Relation;

            /// <summary>
            /// Only the first column of each side is used, so a multi-column relation is treated as
            /// a join on its first column pair.
            /// </summary>
            public DataTable PrimaryTable { get { return Relation.ParentTable; } }
            public DataTable ForeignTable { get { return Relation.ChildTable; } }
            public DataColumn PrimaryKey { get { return Relation.ParentColumns[0]; } }
            public DataColumn ForeignKey { get { return Relation.ChildColumns[0]; } }
            /// <summary>
            /// Both names are compared ignoring case, so "dbo.Orders"/"ID" matches a relation on
            /// "DBO.ORDERS"/"id".
            /// </summary>
            public bool HasPrimaryKey( string tableName, string columnName )
            {
                return string.Compare( tableName, this.PrimaryTable.TableName, true ) == 0
                    && string.Compare( columnName, this.PrimaryKey.ColumnName, true ) == 0;
            }
            public bool HasForeignKey( string tableName, string columnName )
            {
                return string.Compare( tableName, this.ForeignTable.TableName, true ) == 0
                    && string.Compare( columnName, this.ForeignKey.ColumnName, true ) == 0;
            }

            /// <summary>
            /// Drops only the reference to the DataRelation; the relation itself stays in the
            /// metadata DataSet.
            /// </summary>
            public void Dispose()
            {
                this.Relation = null;
            }

            /// <summary>
            /// Despite their names, pColumn and fColumn receive the table part of each name,
            /// without schema; a relation from Customers.Id to Orders.CustomerId prints
            /// "Customers.Id=&gt;Orders.CustomerId".
            /// </summary>
            public override string ToString()
            {
                string pColumn, pTbl;
                string fColumn, fTbl;
                fcSql.UnsafeSqlName( this.PrimaryTable.TableName, out pTbl, out pColumn );
                fcSql.UnsafeSqlName( this.ForeignTable.TableName, out fTbl, out fColumn );
                return string.Format("{0}.{1}=>{2}.{3}", pColumn, this.PrimaryKey.ColumnName, fColumn, this.ForeignKey.ColumnName);
            }

            /// <summary>
            /// Returns the name, without schema, of the table across the relation from related: the
            /// primary table when related is the foreign table, otherwise the foreign table.
            /// </summary>
            public string ToString(DataTable related)
            {
                string pColumn, pTbl;
                string fColumn, fTbl;
                fcSql.UnsafeSqlName( this.PrimaryTable.TableName, out pTbl, out pColumn );
                fcSql.UnsafeSqlName( this.ForeignTable.TableName, out fTbl, out fColumn );
                return( this.ForeignTable != related )? fColumn : pColumn;
            }
        }

        /// <summary>
        /// Fills the base-table combo with every metadata object except stored procedures that take
        /// parameters. Image 1 marks user tables (xtype "u"), 2 views ("v"), 0 anything else;
        /// objects outside dbo show their schema in parentheses, e.g. "Orders (sales)".
        /// </summary>
        public class PopulateBaseTablesTask : fcUItask
        {
            public fcImageCombo cbBaseTable;
            public DataSet metaData;
            public void UpdateUI()
            {
                // BeginSetOptions and EndSetOptions bracket the additions so the combo receives
                // the whole list at once.
                cbBaseTable.BeginSetOptions();
                foreach( DataTable dt in metaData.Tables )
                {
                    string schema, object_name;
                    fcSql.UnsafeSqlName(dt.TableName, out schema, out object_name);
                    if( schema != null )
                        if( string.Compare(schema, "dbo", true) != 0 )
                            object_name = string.Format("{0} ({1})", object_name, schema);
                    string xtype = dt.ExtendedProperties["xtype"].ToString();
                    int imageIndex= 0;
                    switch( xtype.ToLower() )
                    {
                        case "u":
                            imageIndex= 1;
                            break;
                        case "v":
                            imageIndex= 2;
                            break;
                    }
                    // Only xtype "p" consults paramCount, so a function with parameters is still
                    // listed and its parameters go to the property grid.
                    if( ! ( xtype.ToLower() == "p" && (int)dt.ExtendedProperties["paramCount"] != 0 ) )
                    cbBaseTable.AddOption(dt, object_name, imageIndex);
                }
                cbBaseTable.EndSetOptions();
            }
        }

        /// <summary>
        /// Selects the combo entry for baseTable, or clears the selection when baseTable is null.
        /// </summary>
        public class SetBaseTableTask : fcUItask
        {
            public fcImageCombo cbBaseTable;
            public string baseTable;
            public DataTableCollection tables;
            public void UpdateUI()
            {
                if( baseTable != null )
                {
                    // Cleared first so that a name with no match leaves nothing selected instead
                    // of the previous table.
                    cbBaseTable.SelectedItem= null;
                    string schema, tbl;
                    fcSql.UnsafeSqlName(baseTable, out schema, out tbl);
                    // An empty or dbo schema is treated as unspecified and then matches a table in
                    // any schema.
                    if( schema != null )
                        if( schema.Length == 0 || string.Compare( schema, "dbo", true ) == 0 )
                            schema= null;
                    string dt_schema, dt_tbl;
                    // The loop does not stop at a match, so when several tables fit, the last one
                    // in the collection ends up selected.
                    foreach( DataTable dt in this.tables )
                    {
                        fcSql.UnsafeSqlName(dt.TableName, out dt_schema, out dt_tbl);
                        if( schema == null || dt_schema == null || string.Compare( dt_schema, schema, true ) == 0 )
                            if( string.Compare( dt_tbl, tbl, true ) == 0)
                                cbBaseTable.SelectedItem= dt;
                    }
                }
                else
                    if( cbBaseTable.SelectedIndex >= 0 )
                        cbBaseTable.SelectedIndex= -1;
            }
        }

        // Join types; each value is also the separator character written into a column's join path
        public enum JoinTypes
        {
            /// <summary>
            /// CheckFieldNode and FixJoinType cast these values to char, so each join kind is
            /// stored as its own single character inside a column's join path.
            /// </summary>
            InnerJoin       = (byte)'·',
            LeftOuterJoin   = (byte)'°',
            RightOuterJoin  = (byte)'¹',
            CrossJoin       = (byte)'³',
        }

        /// <summary>
        /// Returns the criteria column named name after ticking its tree node, or null when no node
        /// or no column of that name exists. The replacement is harmless for lookup because
        /// LookupNode splits on both '.' and '·', so "orders.total" and "orders·total" reach the
        /// same node.
        /// </summary>
        public fcReportColumn AddColumn(string name)
        {
            // Do not allow embedded periods in the name
            name= name.Replace('.', '·').ToLower();
            aTreeNode node= this.LookupNode( name );
            if( node == null )
                return null;
            node.Checked= true;
            // Compared in lower case because name was lower-cased above while the stored names may
            // not be.
            foreach( fcReportColumn dm in lvCriteria.Columns )
                if( dm.Name.ToLower() == name )
                {
                    dm.SourceNode= node;
                    return dm;
                }
            return null;
        }
        
        /// <summary>
        /// The setter does nothing when the name already matches; otherwise SetBaseTableTask
        /// reselects the combo inside BeginUpdate/EndUpdate of the criteria columns, so any
        /// list-change handling happens once. metaData must already be loaded.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string BaseTable {
            get
            {
                if( basetable != null )
                    return basetable.TableName;
                return null;
            }
            set
            {
                if( BaseTable == value || (basetable != null && basetable.TableName == value) )
                    return;
                SetBaseTableTask task= new SetBaseTableTask();
                task.cbBaseTable= this.cbBaseTable;
                task.tables= this.metaData.Tables;
                task.baseTable= value;
                lvCriteria.Columns.BeginUpdate();
                task.UpdateUI();
                lvCriteria.Columns.EndUpdate();
            }
        }
        
        /// <summary>
        /// Rebuilds the column tree and the criteria when another base table is chosen.
        /// </summary>
        protected void BaseTableChanged(object sender, EventArgs e)
        {
            // No selection means the query has no base table: the tree and criteria are emptied,
            // and the node's DataSpec is blanked unless the change comes from code guarded by
            // preserve_node.
            if( cbBaseTable.SelectedIndex < 0 )
            {
                tvFields.Nodes.Clear();
                if( preserve_node == 0 && node != null )
                {
                    node.DataSpec= "";
                }
                lvCriteria.Columns.Clear(); // query has no base table at this time, therefore has no fields
                return;
            }

            DataTable dt = cbBaseTable.SelectedItem as DataTable;
            if( dt == null )
                return;

            lvCriteria.Columns.Clear();
            // The node is only rewritten for user-driven changes; while preserve_node is raised
            // the node already holds the table being restored.
            if( preserve_node == 0 && node != null )
            {
                node.DataSpec= "";
                node.BaseTable = dt.TableName;
            }
            // Must be assigned before the analysis is queued, because GenerateMetaAnalysis reads
            // basetable on the pool thread.
            basetable= dt;
            System.Threading.ThreadPool.QueueUserWorkItem(GenerateMetaAnalysis);

            // BaseTable now returns the name of the table just assigned, so this reads the same
            // metadata table with its xtype and paramCount.
            DataTable t= metaData.Tables[BaseTable];
            if( t != null && this.ReportNode != null )
            {
                this.ReportNode.BaseTableXType = (string)t.ExtendedProperties["xtype"];
                this.paramPropertyGridVisible= t != null && (int)t.ExtendedProperties["paramCount"] > 0;
            }

            // Functions ("FN") and procedures ("P") are configured only through parameters: the
            // column tree and criteria are disabled and the parameter grid fills the panel. Every
            // other type rebuilds the column tree, expands its root and starts a data refresh.
            if( this.ReportNode != null )
            switch( this.ReportNode.BaseTableXType )
            {
                default:
                    this.pgFuncParams.Dock= DockStyle.Top;
                    this.lvCriteria.Enabled = true;
                    this.pFields.Visible= true;
                    this.splitterControl1.Visible= true;
                    this.tvFields.BeginUpdate();
                    this.tvFields.Nodes.Clear();
                    this.PopulateFields(this.tvFields, basetable, false);
                    if( tvFields.Nodes.Count > 0 )
                        tvFields.Nodes[0].Expanded= true;
                    this.tvFields.EndUpdate();
                    OnChanged();
                    BeginRefreshData();
                    tvFields.FocusedNode = tvFields.Nodes.FirstNode;
                    break;
                case "FN":
                case "P":
                    this.lvCriteria.Enabled = false;
                    this.pFields.Visible= false;
                    this.splitterControl1.Visible= false;
                    this.pgFuncParams.Dock= DockStyle.Fill;
                    break;
            }
        }

        public static string formatParameterName(string name)
        {
            if( name == null )
                return null;
            if( name.StartsWith("@") )
                name= name.Substring(1,name.Length-1);
            name= name.Substring(0,1).ToUpper()+name.Substring(1,name.Length-1);
            name= System.Text.RegularExpressions.Regex.Replace(name,"(\\B[A-Z]+?(?=[A-Z][^A-Z])|\\B[A-Z]+?(?=[^A-Z]))"," $1");
            return name;
        }

        /// <summary>
        /// Showing the grid also shows its splitter and loads the table's "colids" parameter
        /// columns into the report node, then binds a pgTableObject over them; hiding clears the
        /// node's parameters. ReportNode must not be null when this is set.
        /// </summary>
        private bool paramPropertyGridVisible
        {
            get { return this.pgFuncParams.Visible; }
            set
            {
                this.pgFuncParams.Visible= value;
                this.splitterControl1.Visible= value;
                if( value )
                {
                    this.ReportNode.SetFuncParams(this.metaData.Tables[this.BaseTable].ExtendedProperties["colids"] as Dictionary<int,DataColumn>);
                    pgTableObject pgparams= new pgTableObject( this.ReportNode.FuncParams, this.metaData, this.sqlConnection );
                    this.pgFuncParams.SelectedObject = pgparams;
                }
                else
                {
                    this.ReportNode.SetFuncParams(null);
                }
            }
        }

        /// <summary>
        /// Regenerates the report data and displays it.
        /// </summary>
        public void RefreshReportData()
        {
            // Synchronous counterpart of BeginRefreshData: prepares, queries and displays on the
            // calling thread; without a report node nothing happens.
            if( BuilReportDataPrepare() )
            {
                BuildReportDataMain();
                BuildReportDataFinish();
            }
        }

        /// <summary>
        /// Returns false without a report node. The loading captions are shown and DoEvents lets
        /// them repaint before the query blocks; timer1_Tick compares the tab caption with exactly
        /// " ...loading..." to derive LoadingData, so the two texts must stay in step.
        /// </summary>
        private bool BuilReportDataPrepare()
        {
            if( filteredDataName == null )
                filteredDataName= "ReportData";
            if( node == null )
                return false;
            DataLoaded = false;
            tabMine.Text = " ...loading...";
            lblData.Text = "   ...loading...";
            System.Windows.Forms.Application.DoEvents();
            UpdateNode();
            return true;
        }

        /// <summary>
        /// Runs on the UI thread from RefreshReportData and on the worker thread from Worker; it
        /// only assigns filteredData, leaving all control updates to BuildReportDataFinish.
        /// </summary>
        private void BuildReportDataMain()
        {
            node.SqlConnection = DataSource;
            filteredData= node.GenerateData( DesignMode? maxPreviewRows+1 : -1 );
        }

        /// <summary>
        /// Restoring the tab caption here is what makes the next timer tick report LoadingData as
        /// false.
        /// </summary>
        private void BuildReportDataFinish()
        {
            DisplayData();
            tabMine.Text = "  Data Preview";
        }
        /// <summary>
        /// Builds a column label that encodes how the ticked column is reached from the base table,
        /// adds it to the report node and links the new column back to the tree node.
        /// </summary>
        private void CheckFieldNode(aTreeNode eNode)
        {
			aTreeNode node= eNode;
			DataColumn source = node.SourceColumn;
			string label= fcReportColumn.MakeSafe(node.Text, fcReportColumn.safeName),
                    tbl;
			// Each pass climbs two levels, from a related table node to the key column it hangs
			// under, until the remaining node's parent is the root. A column directly under the
			// base table skips the loop and keeps its plain name.
			while( node.Parent.Parent != null )
			{
				node = node.Parent;
				tbl = node.SourceTable != null
					? node.SourceTable.TableName
					: node.SourceColumn != null
					?	node.SourceColumn.Table.TableName
					: node.Text;
				// The table node carries the relation that joined it; the key column above it is
				// where the next pass continues.
				aRelation rel= node.SourceRelation;
				node= node.Parent;
                char joinType= '\0';
                switch( rel.JoinType )
                {
                    case JoinTypes.CrossJoin:
                        joinType= (char)JoinTypes.CrossJoin;
                        break;                
                    case JoinTypes.LeftOuterJoin:
                        joinType= (char)JoinTypes.LeftOuterJoin;
                        break;                
                    case JoinTypes.RightOuterJoin:
                        joinType= (char)JoinTypes.RightOuterJoin;
                        break;                
                    default:
                        joinType= (char)JoinTypes.InnerJoin;
                        break;                
                }
                // Each step is prepended as "(key·table·key)", so outer joins end up leftmost.
                // Reaching Orders through Customers.Id with an inner join turns "Total" into
                // "(Id·Orders·CustomerId)Total", when Orders is the table name; entering from the
                // foreign side writes the foreign key and primary table instead.
                if( rel.ForeignTable.TableName.ToLower() == tbl.ToLower() )
                    label= string.Format("({1}{0}{2}{0}{3}){4}", joinType, rel.PrimaryKey, rel.ForeignTable.TableName, rel.ForeignKey, label);
                else
                    label= string.Format("({1}{0}{2}{0}{3}){4}", joinType, rel.ForeignKey, rel.PrimaryTable.TableName, rel.PrimaryKey, label);
			}
            // A null result means the node refused the label, so the checkbox is cleared again to
            // keep tree and column list in agreement.
            fcReportColumn rc= this.node.AddColumn( label );
            if( rc == null )
            {
				eNode.Checked= false;
            }
            else
            {
                rc.SourceNode= eNode;
                // Rebinding the grid to the node's collection makes it show the new column, which
                // is then selected; IsMissing flags a column whose source column could not be
                // resolved.
                lvCriteria.Columns= this.node.Columns;
                lvCriteria.SelectedCriterion= rc;
                rc.IsMissing = rc.SourceColumn == null;
            }
        }

        /// <summary>
        /// Reinitializes the filter. All columns and all criteria are lost.
        /// </summary>
        public void Clear()
        {
            cbBaseTable.SelectedIndex = -1;
            tvFields.Nodes.Clear();
            lvCriteria.Columns.Clear(); // query has no base table at this time, therefore has no fields
        }

        /// <summary>
        /// Stores a copy of the current criteria columns under the current base table name each
        /// time the combo gains focus; with no base table nothing is stored.
        /// </summary>
        private void cbBaseTable_Enter(object sender, EventArgs e)
        {
            if( undoColumns == null )
                undoColumns = new Hashtable();
            ArrayList columns= new ArrayList();
            foreach( fcReportColumn dm in lvCriteria.Columns )
                columns.Add( dm );
            if( BaseTable != null )
                undoColumns[ BaseTable ]= columns;
        }

        private void cbBaseTable_Leave(object sender, EventArgs e)
        {}

        /// <summary>
        /// Listens to the report node's column list. Added columns are matched to tree nodes and
        /// ticked, deleted ones untick their node, and both then continue into Reset, which raises
        /// Changed and refreshes; any other kind of list change throws.
        /// </summary>
        private void Columns_Changed(object sender, System.ComponentModel.ListChangedEventArgs e )
        {
            aTreeNode eNode = null;
            fcReportColumn rc= null;
            fcFilterCriteria fc= sender as fcFilterCriteria;

            switch( e.ListChangedType )
            {
                case ListChangedType.ItemAdded:
                    rc= fc[e.NewIndex];
					eNode= this.LookupNode( rc.AutoName );
                    rc.IsMissing = eNode == null;
                    if( eNode != null )
                    {
                        rc.SourceNode = eNode;
                        // The tick is made under preserve_node so the checkbox handler only stores
                        // the value and does not add the same column a second time.
                        preserve_node++;
                        if( ! eNode.Checked )
                            eNode.Checked = true;
                        preserve_node--;
                        goto case ListChangedType.Reset;
                    }
                    rc.SourceNode = null;
                    goto case ListChangedType.Reset;

                case ListChangedType.ItemDeleted:
                    // The deleted-item arguments carry the removed column itself, since its former
                    // index no longer points to it.
                    rc= (e as fcFilterCriteria.ItemDeletedEventArgs).Item;
                    eNode= rc.SourceNode;
                    if( eNode == null ) goto case ListChangedType.Reset;
					preserve_node++;
                    if( eNode.Checked )
                        eNode.Checked= false;
					preserve_node--;
                    goto case ListChangedType.Reset;

                default:
                    throw new Exception("Unexpected type of change to the criteria collection");

                case ListChangedType.Reset:
                    this.OnChanged();
                    this.BeginRefreshData();
                    break;
            }
        }

        /// <summary>
        /// After setting the DataSource, the available tables and views are read from the data.
        /// </summary>
        public string DataSource {
            // Setting a different, non-null connection string rereads metadata and the table list;
            // setting null keeps the previous metadata.
            get { return sqlConnection; }
            set {
                if( sqlConnection == value )
                    return;
                sqlConnection = value;
				if( value != null )
				{
					RefreshMetadata();
				}
            }
        }

        /// <summary>
        /// Passes straight through to the report node; without a node the getter returns null and
        /// the setter does nothing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DataSpec
        {
            get
            {
                if( node != null )
                    return node.DataSpec;
                return null;
            }
            set
            {
                if( node != null )
                    node.DataSpec = value;
            }
        }

        /// <summary>
        /// Replaces each byte[] cell by text in place. Data beginning with the bzip2 signature
        /// "BZh" and longer than nine bytes is decompressed then decoded as UTF-8, falling back to
        /// decoding the raw bytes if decompression fails; other byte arrays are decoded as UTF-8
        /// directly, and database nulls are left alone.
        /// </summary>
        public void DecompressStrings(DataTable dt)
        {
            ArrayList blobCols= new ArrayList();
            // Binary column positions are gathered once so a table without any stops before
            // touching its rows.
            for( int i= 0; i < dt.Columns.Count; i++ )
            {
                DataColumn col= dt.Columns[i];
                if( col.DataType == typeof(Byte[]) )
                    blobCols.Add( i );
            }
            if( blobCols.Count == 0 )
                return;
            foreach( DataRow row in dt.Rows )
            {
                object[] items= row.ItemArray;
                foreach( int col in blobCols )
                {
                    Byte[] b= items[col] as Byte[];
                    // A database null stays as it is.
                    if( b == null )
                        continue;
                    if( b.Length > 9 && b[0]=='B' && b[1]=='Z' && b[2]=='h' )
                    {
                        try
                        {
                            MemoryStream ms = new MemoryStream(b);
                            DataControls.BZip2InputStream bs = new DataControls.BZip2InputStream(ms);
                            MemoryStream outputs = new MemoryStream();
                            Byte[] buf = new Byte[8192];
                            int i;
                            // Reads in 8 KB blocks until Read returns 0, the end of the
                            // decompressed stream.
                            while( (i= bs.Read(buf, 0, 8192)) != 0 )
                                outputs.Write(buf, 0, i);
                            string s= System.Text.Encoding.UTF8.GetString(outputs.ToArray());
                            items[col]= s;
                            continue;
                        }
                        catch {
                            items[col]= System.Text.Encoding.UTF8.GetString(b);
                            continue;
                        }
                    }
                    items[col]= System.Text.Encoding.UTF8.GetString((Byte[])items[col]);
                }
                row.ItemArray= items;
                // Accepting changes keeps each rewritten row in the Unchanged state, so the
                // rewrite does not read as a user edit.
                row.AcceptChanges();
            }
        }

        /// <summary>
        /// Fills the preview grid only while the preview tab is showing; the status label,
        /// node.DataView, tooltips and OnDataLoaded are updated whichever tab is selected.
        /// </summary>
        protected void DisplayData()
        {
            if( tabs.SelectedTabPage == tabMine && gridMine != null )
            {
                gridMine.BeginUpdate();
                // Detaching and refreshing first drops the old columns, so PopulateColumns below
                // builds a fresh set for a result whose columns may have changed.
                gridMine.DataSource = null;
                gridMine.RefreshDataSource();
                // A failed refresh leaves no data; asking FilteredData again would refresh anew.
                gridMine.DataSource = filteredData == null ? null : FilteredData();
                gridMine.RefreshDataSource();
                gridView1.PopulateColumns();
                // Double columns show whole numbers with grouping, so 1234.56 appears as "1,235";
                // every other column type is made groupable.
                foreach( DevExpress.XtraGrid.Columns.GridColumn dmc in gridView1.Columns )
                    switch( dmc.ColumnType.Name )
                    {
                        case "Double":
                            dmc.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                            dmc.DisplayFormat.FormatString = "#,##0";
                            break;
                        default:
                            dmc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
                            break;
                    }
                gridMine.EndUpdate();
            }
            if( filteredData != null )
            {
                DataLoaded = true;
                node.DataView = this.filteredData.DefaultView;
                this.lblData.Text= string.Format("   Rows of data that will go into the report: {0}", this.filteredData.Rows.Count);
                if( this.OnDataLoaded != null )
                    this.OnDataLoaded(this, new EventArgs());
            }
            else
                this.lblData.Text= "   No results to show.";

            // The preview tab's tooltip shows the last query the node ran and the criteria tab's
            // shows the last error message, if any.
            this.tabMine.Tooltip= node == null ? "No report node" : node.LastQuery;
            this.tabCriteria.Tooltip= node == null ? "" : this.node.LastError != null ? "Error log\r\n-----\r\n"+this.node.LastError.Message : "";
        }

		/// <summary>
		/// Returns null while no connection string is set; otherwise a new fcSql each call, which
		/// the caller owns.
		/// </summary>
		protected DataControls.fcSql Connect()
		{
			if( sqlConnection == null )
				return null;
			DataControls.fcSql sql = new DataControls.fcSql(sqlConnection);
			return sql;
		}

        /// <summary>
        /// Runs stored_procedure and closes the connection afterwards; without a connection string
        /// it returns null.
        /// </summary>
        protected DataTable Exec(string stored_procedure)
        {
            DataControls.fcSql sql= this.Connect();
            if( sql == null )
                return null;
            DataTable table= sql.GetTable( stored_procedure );
            sql.Connected = false;
            return table;
        }

        /// <summary>
        /// Adds related-table subtrees beneath the direct children of node, lazily, when they are
        /// about to be needed. Only children with no children yet are expanded, so calling this
        /// again does not add duplicates.
        /// </summary>
        protected void ExpandFields( aTreeNode node )
        {
            // Holds the control's lock while the tree is extended, so callers that take the same
            // lock cannot interleave with the expansion.
            lock(this)
            {
                foreach( aTreeNode n in node.Nodes )
                    if( n.Nodes.Count <= 0 )
                    {
                        DataColumn source = n.SourceColumn;
                        if( source != null )
                        {
                            string tablename = source.Table.TableName.ToLower(),
                                   colname= source.ColumnName.ToLower();
                            foreach (aRelation rc in this.GetRelations(tablename, colname))
                            {
                                // A column that is the primary key gets a child node of the
                                // referencing table. The ancestor check stops the tree from going
                                // back into a table already on the path: under Customers.Id →
                                // Orders, expanding Orders.CustomerId does not add Customers
                                // again.
                                if (rc.HasPrimaryKey(tablename, colname))
                                {
                                    // expand foreign keys
                                    bool foreignkeyroot= false;
                                    for( aTreeNode a= n.Parent; a!= null; a=a.Parent)
                                    {
                                        DataColumn nsc= a.SourceColumn;
                                        if( nsc != null
                                          && nsc.Table.TableName.ToLower() == rc.ForeignTable.TableName.ToLower()
                                        )
                                        {
                                            foreignkeyroot= true;
                                            break;
                                        }
                                    }
                                    if( foreignkeyroot == false )
                                    {
                                        // The new table node stores the relation so CheckFieldNode
                                        // can write the join and the join-type menu can change it.
                                        aTreeNode foreignTable= PopulateFields(n, rc.ForeignTable, rc.ForeignTable);
                                        foreignTable.SourceRelation= rc;
                                    }
                                }
                                else if (rc.HasForeignKey(tablename, colname))
                                {
                                    // expand the primary key table root
                                    bool primarykeyroot= false;
                                    for( aTreeNode a= n.Parent; a!= null; a=a.Parent)
                                    {
                                        DataColumn nsc= a.SourceColumn;
                                        if( nsc != null
                                          && nsc.Table.TableName.ToLower() == rc.PrimaryTable.TableName.ToLower()
                                          )
                                        {
                                            primarykeyroot= true;
                                            break;
                                        }
                                    }
                                    if( primarykeyroot == false )
                                    {
                                        aTreeNode primaryTable= PopulateFields(n, rc.PrimaryTable, rc.PrimaryTable);
                                        primaryTable.SourceRelation= rc;
                                    }
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// The getter joins all criteria column names with commas. The setter clears the node's
        /// columns, ticks the tree node for each listed name and renames the column linked to it to
        /// the name as written with periods turned into underscores, e.g. "Orders.Total" becomes
        /// "Orders_Total"; null is ignored.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FieldList
        {
            get
            {
                string s = "";
                foreach( fcReportColumn dm in lvCriteria.Columns )
                    s += ',' + dm.Name;
                if( s.Length > 0 )
                    return s.Substring(1);
                return s;
            }
            set
            {
                if( value == null )
                    return;
                this.node.Columns.Clear();
                this.tvFields.BeginUpdate();
                foreach( string i in value.Split(',') )
                {
                    string item= i.ToLower();
                    aTreeNode node = this.LookupNode( item );
                    if( node != null ) 
                    {
                        node.Checked = true;
                        // Searched from the end, so of several columns linked to the same node the
                        // most recently added one gets the name.
                        for (int j = this.node.Columns.Count - 1; j >= 0; j--)
                        {
                            fcReportColumn jc = this.node.Columns[j];
                            if (jc.SourceNode == node)
                            {
                                jc.Name = i.Replace('.', '_');
                                break;
                            }
                        }
                    }
                }
                this.tvFields.EndUpdate();
            }
        }

        public string FieldNameOf(int fieldNo)
        {
            fcReportColumn dm= lvCriteria.Columns[fieldNo] as fcReportColumn;
            return dm.Name;
        }

        /// <summary>
        /// Number of criteria columns currently in the grid.
        /// </summary>
        public int Fields { get { return this.lvCriteria.Columns.Count; } }

        public SqlDataAdapter FilteredAdapterData()
        {
            if( this.filteredData == null )
            {
                RefreshReportData();
                if( this.filteredData == null )
                    return null;
            }
            SqlDataAdapter a= null;
            a.Fill(this.filteredData.DataSet);
            return a;
        }

        /// <summary>
        /// Runs a synchronous refresh when no data is held yet; returns null if that still yields
        /// nothing, otherwise the table's default view.
        /// </summary>
        private DataView FilteredData()
        {
            if( this.filteredData == null )
            {
                RefreshReportData();
                if( this.filteredData == null )
                    return null;
            }
            DataTable table= filteredData;
            if( table == null )
                return null;

            DataView view= table.DefaultView;
            view.Sort= view.Sort;
            view.RowFilter= view.RowFilter;
            return view;
        }

        /// <summary>
        /// Stored inverted: FilterOnlyMode true means bDesignMode false, which hides the
        /// column-selection panel and its splitter and takes the criteria grid out of design mode.
        /// </summary>
        private bool bDesignMode;
        public bool FilterOnlyMode { set {
            this.bDesignMode= ! value;
            this.lvCriteria.DesignMode= ! value;
            pLeftmost.Visible= bDesignMode;
            splitterVertical.Visible= bDesignMode;
        } get { return ! bDesignMode; } }

        /// <summary>
        /// Compares tree nodes by reference, so only a column linked to this exact wrapper is
        /// found; null when none is.
        /// </summary>
        protected fcReportColumn FindCriteria( aTreeNode column )
        {
            foreach( fcReportColumn dmc in lvCriteria.Columns )
            {
                aTreeNode src= dmc.SourceNode;
                if( src == column )
                    return dmc as fcReportColumn;
            }
            return null;
        }

        /// <summary>
        /// Turns user-entered text into a SQL literal for type t, or null when the text cannot be
        /// parsed. Numbers are parsed with the current culture and written invariantly, e.g. double
        /// "1.5" gives "1.5000000"; dates go through convert with style 111 (yyyy/mm/dd).
        /// </summary>
        public static string  FormatFilterValue(string value, Type t)
        {
            try
            {
                if( t == typeof( DateTime ) )
                    return string.Format("convert(dateTime,'{0:yyyy/MM/dd}',111)",DateTime.Parse( value ));
                if( t == typeof( int ) )
                {   int i= int.Parse( value );
                    return i.ToString();
                }        
                if( t == typeof( double ) )
                    return double.Parse( value ).ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture);
                if( t == typeof( Int32 ) )
                    return Int32.Parse( value ).ToString();
                if( t == typeof( Byte ) )
                    return Byte.Parse( value ).ToString();
                if( t == typeof( SByte ) )
                    return SByte.Parse( value ).ToString();
                if( t == typeof( Int16 ) )
                {   Int16 i= Int16.Parse( value );
                    return i.ToString();
                }        
                if( t == typeof( Int16 ) )
                    return Int16.Parse( value ).ToString();
                if( t == typeof( Int64 ) )
                    return Int64.Parse( value ).ToString();
                if( t == typeof( UInt64 ) )
                    return UInt64.Parse( value ).ToString();
                if( t == typeof( Guid ) )
                    return "'"+new Guid( value ).ToString()+"'";
                // Any text starting with t or y, or containing a '1', counts as true: "Yes" and
                // "10" give "1", "no" gives "0".
                if( t == typeof( bool ) )
                {   value = value.Trim().ToLower();
                    return value.StartsWith("t")||value.StartsWith("y")||value.IndexOf('1')>=0 ? "1" : "0";
                }
                // A single quote character is written doubled inside quotes; an empty value fails
                // on value[0] and ends in null through the catch.
                if( t == typeof( char ) )
                    if( value[0] == '\'' )
                        return "''''";
                    else
                        return "'"+ value[0] + "'";
                if( t == typeof( float ) )
                    return float.Parse( value ).ToString("0.00000", System.Globalization.CultureInfo.InvariantCulture);
                if( t == typeof( decimal ) )
                    return decimal.Parse( value ).ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Every other type becomes a quoted string with inner quotes doubled, so "it's"
                // becomes 'it''s'.
                return "'"+value.Trim().Replace("'", "''")+"'";
            }
            catch{
                return null;
            }
        }

        /// <summary>
        /// Resolves the Relation for tree node n by first resolving its parent recursively from
        /// root. A step already created is returned from the parent's children cache; otherwise a
        /// foreign-key constraint of the parent's table whose first column is the parent node's
        /// column creates and caches it. Returns null when no constraint matches.
        /// </summary>
        protected Relation GetRelation( Relation root, aTreeNode n )
        {
            if( n.Parent == null )
                return root;
            Relation rel= GetRelation( root, n.Parent );
            if( rel == null ) return null;
            if( rel.children.ContainsKey(n.Parent.Text) )
                return rel.children[n.Parent.Text] as Relation;
            DataColumn src = n.Parent.SourceColumn;
            foreach( Constraint c in rel.table.Constraints )
            {
                if( c is ForeignKeyConstraint )
                {
                    ForeignKeyConstraint fk= c as ForeignKeyConstraint;
                    if( fk.Columns[0] == src )
                    {
						Relation newRel= new Relation( rel );
                        newRel.table= fk.RelatedTable;
                        newRel.foreign_key= src;
                        rel.children.Add( n.Parent.Text, newRel );
                        return newRel;
                    }
                }
            }
			return null;
        }

        /// <summary>
        /// Lazily yields a new aRelation, set to inner join, for every metadata relation in which
        /// the column is the foreign or the primary key. Objects are fresh on every call, so a join
        /// type chosen on one tree node is not shared with another.
        /// </summary>
        private IEnumerable<aRelation> GetRelations(string tablename, string colname)
		{
			foreach( DataRelation datarelation in this.metaData.Relations )
			{
				aRelation r = new aRelation();
                r.Relation = datarelation;
                r.JoinType = JoinTypes.InnerJoin;
				if (r.HasForeignKey(tablename, colname) || r.HasPrimaryKey(tablename, colname))
				{
					yield return r;
				}
			}
		}

        /// <summary>
        /// A missing schema on either side matches any schema; table names compare ignoring case
        /// and the first fitting table is returned, or null.
        /// </summary>
        protected DataTable GetTable(string tablename)
        {
            string want_schema, want_tbl;
            fcSql.UnsafeSqlName(tablename, out want_schema, out want_tbl);

            string schema, tbl;
            foreach( DataTable dt in metaData.Tables )
            {
                fcSql.UnsafeSqlName(dt.TableName, out schema, out tbl);
                if (want_schema == null || schema == null || string.Compare(want_schema, schema, true) == 0)
                    if (string.Compare(tbl, want_tbl, true) == 0)
                        return dt;
            }
            return null;
        }

        /// <summary>
        /// Gives each criteria column an alias prefix "t0", "t1", …, where t0 is the base table and
        /// other tables are numbered in the order they are first met along each column's path from
        /// the root.
        /// </summary>
        public void GetTablePrefixes()
        {
            if( filteredDataName == null )
                filteredDataName= "ReportData";
            this.UpdateNode();
            DataTable table= cbBaseTable.SelectedItem as DataTable;
            if( table == null ) return;
            ArrayList joins= new ArrayList();
            joins.Add(basetable);
            foreach( fcReportColumn dm in lvCriteria.Columns )
            {
                aTreeNode source = dm.Tag as aTreeNode;
                DataColumn col = source.SourceColumn;
                if( ! joins.Contains(col.Table) )
                {
                    // starting at col's parent, add tables that are in source's lineage
                    ArrayList lineage= new ArrayList();
                    aTreeNode parent= source.Parent;
                    // The list runs from the column up to the key column directly under the root,
                    // which belongs to the base table already in joins; starting at Count-2 skips
                    // it and adds the remaining tables outermost first. For Orders.Total under
                    // Customers.Id the list is [Total, Id], Orders is added, and the column gets
                    // "t1".
                    lineage.Add(col);
					for(;parent != null;parent = parent.Parent)
                    {
						DataColumn parentCol = parent.SourceColumn;
						if (parentCol != null)
							lineage.Add(parentCol);
                    }
                    for(int j= lineage.Count-2;j >= 0; j--)
                    {
                        DataColumn prntCol= lineage[j] as DataColumn;
                        DataTable prntTable = prntCol.Table;
					    bool preExists = joins.Contains(prntTable);
					    if (!preExists)
					    {
						    joins.Add( prntTable );
					    }
                    }
                }
                dm.Prefix= "t"+joins.IndexOf(col.Table).ToString();
            }
        }

        /// <summary>
        /// A report counts as a pivot as soon as one criteria column is not static.
        /// </summary>
        protected bool IsPivot()
        {
            foreach( fcReportColumn dc in this.lvCriteria.Columns )
                if( ! dc.IsStatic() )
                    return true;
            return false;
        }

        /// <summary>
        /// Resolves a name of '.'- or '·'-separated parts to a tree node, starting among the base
        /// table's columns and expanding relations along the way. "id.orders.total" goes root → Id
        /// → the Orders table node under it → Total. Returns null when a part is not found, or when
        /// a node has no children while parts remain.
        /// </summary>
        protected aTreeNode LookupNode( string safename )
        {
            if( root == null )
                return null;
            ICollection nodes = (ICollection) root.Nodes;
            aTreeNode node = root;
            string[] s = safename.ToLower().Split(new char[]{'.','·'});
            for (int i = 0; i < s.Length; i++)
            {
                string ss = s[i];
                bool found = false;
                // Expansion must happen before the search, since related tables only exist as
                // children once ExpandFields has added them.
                ExpandFields(node);
                foreach (aTreeNode n in nodes)
                {
                    if (n.Text != null && n.Text.ToLower() == ss)
                    {
                        node = n;
                        found = true;
                        break;
                    }
                    else if (n.ImageIndex == 9)
                    {
                        foreach (aTreeNode childNode in n.Nodes)
                        {
                            if (childNode.Text.ToLower() == ss)
                            {
                                ExpandFields(n);
                                node = childNode;
                                // On the last part the matching column is the result. Otherwise
                                // the search continues from the table node when the next part is
                                // one of its columns, or from the key column of that table under
                                // which the next part is found one table further down.
                                if (i + 1 == s.Length)
                                {
                                    found = true;
                                    break;
                                }
                                else
                                {
                                    string nextKeyLevel = s[i + 1];
                                    foreach (aTreeNode fieldNode in n.Nodes)
                                    {
                                        if (fieldNode.Text.ToLower() == nextKeyLevel)
                                        {
                                            node = n;
                                            found = true;
                                            break;
                                        }
                                    }
                                    if ( found )
                                        break;
                                    foreach (aTreeNode fkeyNode in n.Nodes)
                                    {
                                        ExpandFields(fkeyNode);
                                        foreach (aTreeNode field in fkeyNode.Nodes)
                                        {
                                            foreach (aTreeNode fkey in field.Nodes)
                                                if (fkey.Text.ToLower() == nextKeyLevel)
                                                {
                                                    node = fkeyNode;
                                                    found = true;
                                                    break;
                                                }
                                            if (found)
                                                break;
                                        }
                                        if (found)
                                            break;
                                    }
                                    break;
                                }
                            }
                        }
                        if( found )
                            break;
                    }
                }
                if (found == false)
                {
                    // second level search
                    if (node != null && node.Parent != null)
                    {
                        foreach (aTreeNode n in node.Parent.Nodes)
                        {
                            if (n.Text.ToLower() == ss)
                            {
                                node = n;
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found == false)
                        return null;
                }
                nodes = node.Nodes;
                if (nodes.Count == 0 && i + 1 < s.Length )
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// Stores the edited parameter in the report node, then runs the criteria-changed path with
        /// a Reset so Changed is raised and the preview is refreshed.
        /// </summary>
        private void propertyGridValueChanged( object pg, System.Windows.Forms.PropertyValueChangedEventArgs e )
        {
            ReportNode.SetFuncParam( 
                (e.ChangedItem.PropertyDescriptor as FuncParamPropertyDescriptor).Prop.Param 
            );
            lvCriteria_Changed( pg, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, -1) );
        }

        #region control event handlers
        /// <summary>
        /// Moves the tree focus to the node stored in the selected criterion's Tag.
        /// </summary>
        protected void lvCriteria_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            aTreeNode node= lvCriteria.SelectedCriterion.Tag as aTreeNode;
            this.tvFields.FocusedNode= node;
        }

        /// <summary>
        /// Schemas are compared only when both names carry one: "Orders" matches "dbo.Orders",
        /// while "sales.Orders" does not. Table names compare ignoring case.
        /// </summary>
        private bool IsSameBaseTable(string testBaseTable)
        {
            string test_schema, test_table;
            fcSql.UnsafeSqlName(testBaseTable, out test_schema, out test_table);
            string this_schema, this_table;
            fcSql.UnsafeSqlName(this.basetable.TableName, out this_schema, out this_table);
            if( test_schema != null && test_schema.Length > 0
             && this_schema != null && this_schema.Length > 0
             && string.Compare( test_schema, this_schema, true ) != 0
            )
                return false;
            return string.Compare( test_table, this_table, true ) == 0;     
        }

        private void CheckForDuplicateFieldNames()
        {
        }


        /// <summary>
        /// Runs when the criteria grid changes. If the node refers to a different base table, the
        /// table is switched and every node column relinked to its tree node under preserve_node.
        /// Otherwise a column added in the grid is added to the node by name, keeping any custom
        /// SQL expression, and a removed one is dropped from the node when the selected criterion
        /// is null or unnamed. Changed and a refresh follow in every case past the first check.
        /// </summary>
        private void lvCriteria_Changed(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if( this.node == null || this.basetable == null )
                return;
            if( ! this.IsSameBaseTable( this.node.BaseTable ) ) 
            {
                preserve_node++;
                this.BaseTable = this.node.BaseTable;
                foreach (fcReportColumn col in this.node.Columns)
                {
                    aTreeNode src = LookupNode(col.AutoName);
                    col.IsMissing = src == null;
                    if ( ! col.IsMissing)
                    {
                        col.SourceNode = src;
                        src.Checked = true;
                    }
                    else
                    {
                        col.SourceNode = null;
                    }
                }
                preserve_node--;
            }
            else if( lvCriteria.Columns.Count > this.node.Columns.Count )
            {
                fcReportColumn col= lvCriteria.Columns[lvCriteria.Columns.Count-1];
                fcReportColumn rc= node.AddColumn(col.Name);
                if (col.CustomSqlExpression != null && col.CustomSqlExpression != "")
                    rc.CustomSqlExpression = col.CustomSqlExpression;
            }
            else if( lvCriteria.Columns.Count < this.node.Columns.Count )
            {
                fcReportColumn col= this.lvCriteria.SelectedCriterion;
                if (col == null || col.Name.Length == 0)
                {
                    node.Columns.Remove( col );
                }
            }
            this.OnChanged();
            this.BeginRefreshData();
        }

        /// <summary>
        /// Resolves the selected column's tree node on first use by its AutoName, records whether
        /// it is missing, and focuses that node in the tree.
        /// </summary>
        private void lvCriteria_SelectedItemChanged(object sender, System.EventArgs e)
        {
            fcReportColumn dc= this.lvCriteria.SelectedCriterion;
            if( dc != null )
            {
                if( dc.SourceNode == null )
                    dc.SourceNode = this.LookupNode( dc.AutoName );
                dc.IsMissing = dc.SourceNode == null;
                this.tvFields.FocusedNode= dc.SourceNode;
            }
        }

        /// <summary>
        /// Grid column 0 carries no criteria column, hence e.Column-1. The clicked column moves to
        /// the front of the sort order and becomes ascending; clicking the first column again while
        /// it is ascending turns it descending.
        /// </summary>
        protected void lvData_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            if( e.Column > 0 )
            {
                fcReportColumn dc= lvCriteria.Columns[e.Column-1];
                lvCriteria.Columns.Remove(dc);
                if( dc.Order == fcReportColumn.SortOrder.Ascending && e.Column == 1 )
                    dc.Order= fcReportColumn.SortOrder.Descending;
                else
                    dc.Order= fcReportColumn.SortOrder.Ascending;
                lvCriteria.Columns.Insert(0, dc);
                OnChanged();
                BeginRefreshData();
            }
        }

        /// <summary>
        /// Applies only to nodes that carry a relation, i.e. related table nodes; plain columns and
        /// the root are ignored. The new join type is then written into the paths of the affected
        /// columns and the data reloaded.
        /// </summary>
        private void mnuCrossJoin_Click(object sender, System.EventArgs e)
        {
            aTreeNode node = tvFields.FocusedNode.Tag as aTreeNode;
            if( node == null ) return;
            if( node.SourceRelation == null ) return;
            node.SourceRelation.JoinType= JoinTypes.CrossJoin;
            this.FixJoinType(node);
        }

        /// <summary>
        /// Same as the other join items, setting an inner join.
        /// </summary>
        private void mnuInnerJoin_Click(object sender, System.EventArgs e)
        {
            aTreeNode node = tvFields.FocusedNode.Tag as aTreeNode;
            if( node == null ) return;
            if( node.SourceRelation == null ) return;
            node.SourceRelation.JoinType= JoinTypes.InnerJoin;
            this.FixJoinType(node);
        }

        private void mnuAddToResults_Click(object sender, EventArgs e)
        {
			this.checkOrUncheckFields(true);
        }

		private void mnuRemoveFromResults_Click(object sender, EventArgs e)
		{
			this.checkOrUncheckFields(false);
		}

		/// <summary>
		/// Selects in the criteria grid the column linked to the focused tree node, if there is
		/// one.
		/// </summary>
		private void mnuLocateInFilterGrid_Click(object sender, EventArgs e)
		{
            if (this.tvFields.FocusedNode == null)
                return;
			fcReportColumn dc = this.FindCriteria(this.tvFields.FocusedNode.Tag as aTreeNode);
			if( dc != null )
				lvCriteria.SelectedCriterion = dc;
		}

		/// <summary>
		/// Ticks or unticks the focused node through the context menu; nothing happens while code
		/// holds preserve_node. A column node is added or removed directly, while a table node
		/// applies the change to each child column except Guid and binary ones.
		/// </summary>
		private void checkOrUncheckFields( bool check)
		{
			aTreeNode snode = tvFields.FocusedNode.Tag as aTreeNode;
			if( preserve_node > 0 )
				return;
			tvFields.BeginUpdate();
			snode.Checked = check;
			if(snode.SourceColumn != null)
			{
				if( check ) CheckFieldNode( snode );
				else UncheckFieldNode( snode );
			}
			else
			{
				foreach (aTreeNode node in snode.Nodes)
				{
					System.Type t= node.SourceColumn.DataType;
					// Guid and binary columns are skipped when a whole table is ticked.
					if (node != null && t != typeof( System.Guid ) && t != typeof(Byte[]) )
					{
						node.Checked= check;
						if( check ) CheckFieldNode( node );
						else UncheckFieldNode( node );
					}
				}
			}

			this.OnChanged();
			this.BeginRefreshData();
			tvFields.EndUpdate();
		}


        /// <summary>
        /// Every join item starts unchecked and disabled; only a node that carries a relation
        /// enables them and checks the item for its current join type.
        /// </summary>
        private void mnuJoinType_Popup(object sender, EventArgs e)
        {
            foreach( MenuItem mi in this.mnuJoinType.MenuItems )
            {
                mi.Checked= false;
                mi.Enabled= false;
            }
            {
                aTreeNode node = tvFields.FocusedNode.Tag as aTreeNode;
                if( node == null ) return;
                if( node.SourceRelation == null ) return;
                foreach( MenuItem mi in this.mnuJoinType.MenuItems )
                {
                    mi.Enabled= true;
                }
                switch( node.SourceRelation.JoinType )
                {
                    case JoinTypes.InnerJoin:
                        this.mnuInnerJoin.Checked= true;
                        break;
                    case JoinTypes.LeftOuterJoin:
                        this.mnuLeftJoin.Checked= true;
                        break;
                    case JoinTypes.RightOuterJoin:
                        this.mnuRightJoin.Checked= true;
                        break;
                    case JoinTypes.CrossJoin:
                        this.mnuCrossJoin.Checked= true;
                        break;
                }
            }
        }

        /// <summary>
        /// Same as the other join items, setting a left outer join.
        /// </summary>
        private void mnuLeftJoin_Click(object sender, System.EventArgs e)
        {
            aTreeNode node = tvFields.FocusedNode.Tag as aTreeNode;
            if( node == null ) return;
            if( node.SourceRelation == null ) return;
            node.SourceRelation.JoinType= JoinTypes.LeftOuterJoin;
            this.FixJoinType(node);
        }

        /// <summary>
        /// Same as the other join items, setting a right outer join.
        /// </summary>
        private void mnuRightJoin_Click(object sender, System.EventArgs e)
        {
            aTreeNode node = tvFields.FocusedNode.Tag as aTreeNode;
            if( node == null ) return;
            if( node.SourceRelation == null ) return;
            node.SourceRelation.JoinType= JoinTypes.RightOuterJoin;
            this.FixJoinType(node);
        }

        /// <summary>
        /// For each report column whose tree node lies inside tn's subtree, walks the column's link
        /// chain and sets the join character on every link that joins tn's two tables, in either
        /// direction. A null leftTableName stands for the base table. The data is reloaded
        /// synchronously afterwards.
        /// </summary>
        private void FixJoinType(aTreeNode tn)
        {
            foreach( fcReportColumn col in node.Columns )
            {
                aTreeNode n= col.SourceNode;
                // Climbing parents until tn or null decides whether the column's node lies beneath
                // tn.
                while( n != null && n != tn )
                    n= n.Parent;
                if( n != null )
                {
                    for( fcReportColumn.Linkage link= col.Links;link != null; link= link.parent)
                    {
                        if( link.leftTableName == null && tn.SourceRelation.PrimaryTable.TableName == this.basetable.TableName 
                            && link.rightTableName == tn.SourceRelation.ForeignTable.TableName
                            )
                            link.joinType= (char) tn.SourceRelation.JoinType;
                        else
                        if( link.leftTableName == null && tn.SourceRelation.ForeignTable.TableName == this.basetable.TableName 
                            && link.rightTableName == tn.SourceRelation.PrimaryTable.TableName
                            )
                            link.joinType= (char) tn.SourceRelation.JoinType;
                        else 
                        if ( link.leftTableName == tn.SourceRelation.PrimaryTable.TableName 
                            && link.rightTableName == tn.SourceRelation.ForeignTable.TableName
                            )
                            link.joinType= (char) tn.SourceRelation.JoinType;
                        else
                        if ( link.rightTableName == tn.SourceRelation.PrimaryTable.TableName 
                            && link.leftTableName == tn.SourceRelation.ForeignTable.TableName
                            )
                            link.joinType= (char) tn.SourceRelation.JoinType;
                    }
                }
            }
            this.RefreshReportData();
        }

        /// <summary>
        /// Keeps the combo in step when the report node's base table changes elsewhere; nothing
        /// happens if the displayed table already has that name.
        /// </summary>
        private void node_BaseTableChanged(object sender, EventArgs e)
        {
            if( this.BaseTable == node.BaseTable
             || (basetable != null && basetable.TableName == node.BaseTable) 
             )
                return;
            SetBaseTableTask task= new SetBaseTableTask();
            task.baseTable= node.BaseTable;
            task.cbBaseTable= this.cbBaseTable;
            task.tables= this.metaData.Tables;
            task.UpdateUI();
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                EventArgs e = new EventArgs();
                Changed(this, e);
            }
        }

        /// <summary>
        /// Adds one child per column of src with an image chosen by data type; integer types up to
        /// 32 bits get 5, while types not listed, such as Int64, get 0, the blank image.
        /// </summary>
        protected void PopulateFields( aTreeNode parent, DataTable src )
        {
            if( src == null )
                return;
            foreach (DataColumn col in src.Columns)
            {
                int imgIndex = 0;
                if (col.DataType == typeof(Guid))
                    imgIndex = 1;
                else if (col.DataType == typeof(string) )
                    imgIndex = 2;
                else if (col.DataType == typeof(double)
                      || col.DataType == typeof(decimal)
                      || col.DataType == typeof(float)
                )
                    imgIndex = 3;
                else if (col.DataType == typeof(DateTime))
                    imgIndex = 4;
                else if (col.DataType == typeof(Byte)
                      || col.DataType == typeof(SByte)
                      || col.DataType == typeof(Int16)
                      || col.DataType == typeof(Int32)
                      || col.DataType == typeof(int)
                      || col.DataType == typeof(short)
                )
                    imgIndex = 5;
                else if (col.DataType == typeof(bool))
                    imgIndex = 6;
                else if (col.DataType == typeof(Byte[]))
                    imgIndex = 7;
                else if (col.DataType == typeof(object) )
                    imgIndex = 8;
                new aTreeNode( parent, col, imgIndex );
            }
        }

        /// <summary>
        /// Creates a table node (image 9) under parent with all of child's columns and returns the
        /// table node so the caller can attach its relation.
        /// </summary>
        protected aTreeNode PopulateFields( aTreeNode parent, DataTable child, DataTable reserved )
        {
            aTreeNode node= new aTreeNode( parent, child, 9 );
            PopulateFields( node, child );
			return node;
        }

        /// <summary>
        /// Replaces root with a new top-level node for src, which is where LookupNode and quick
        /// find start.
        /// </summary>
        protected aTreeNode PopulateFields( DevExpress.XtraTreeList.TreeList parent, DataTable src, bool reserved )
        {
            root = new aTreeNode( parent, src, 9);
            PopulateFields( root, src );
			return root;
        }

        /// <summary>
        /// The getter concatenates each column's SQLColumnName and drops the first character of the
        /// result. The setter reads entries of the form func(name): "sum(total), groupby(region)"
        /// sets ComputeSum on total and GroupBy on region. Names and functions ignore case; unknown
        /// ones and entries without any parentheses are skipped.
        /// </summary>
        public string PivotClause
        {
            get
            {
                string s = "";
                foreach( fcReportColumn dm in lvCriteria.Columns )
                    s += dm.SQLColumnName();
                if( s.Length > 0 )
                    return s.Substring(1);
                return s;
            }
            set
            {
                if( value == null )
                    return;
                Hashtable safe= new Hashtable();
                foreach( fcReportColumn dm in lvCriteria.Columns )
                    safe[ dm.Name.ToLower() ]= dm;
                foreach( string s in value.Split(',') )
                {
                    string t= s.Trim();
                    int pos= t.IndexOf('(');
                    int end= t.IndexOf(')');
                    if( pos < end )
                    {
                        string func= t.Substring(0, pos).ToLower();
                        t= t.Substring(pos+1,end-pos-1).ToLower();
                        fcReportColumn dm= safe[ t ] as fcReportColumn;
                        if( dm != null )
                        switch( func )
                        {
                            case "groupby":
                                dm.GroupBy= true;
                                break;
                            case "avg":
                                dm.ComputeAverage= true;
                                break;
                            case "count":
                                dm.ComputeCount= true;
                                break;
                            case "max":
                                dm.ComputeMax= true;
                                break;
                            case "min":
                                dm.ComputeMin= true;
                                break;
                            case "sum":
                                dm.ComputeSum= true;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// re-reads the data source and the list of its tables
        /// </summary>
        private void ReadMetadata()
        {
            // Reloads metadata through a new fcSql, resets the analysis, queues a new one for the
            // current base table and refills the combo; if no metadata is returned, the old combo
            // contents stay.
            DataControls.fcSql data = this.Connect();
            data.RefreshMetaData();
            this.metaData = data.MetaData;
            this.metaAnalysis= null;
            if( this.metaData == null )
                return;
            System.Threading.ThreadPool.QueueUserWorkItem(GenerateMetaAnalysis);
            PopulateBaseTablesTask task= new PopulateBaseTablesTask();
            task.metaData= this.metaData;
            task.cbBaseTable= this.cbBaseTable;
            task.UpdateUI();
        }

        /// <summary>
        /// Rereads metadata and reapplies the previous DataSpec. A spec of ":" picks a default
        /// table: the first whose name contains ".projects", else the table that is parent in the
        /// most relations, else the first table, each written as "Name:".
        /// </summary>
        public void RefreshMetadata()
        {
            string oldTable = this.DataSpec;
            this.ReadMetadata();

            if( oldTable == ":" )
            {
                oldTable= null;
                foreach( DataTable dt in this.metaData.Tables )
                {
                    if( dt.TableName.ToLower().IndexOf(".projects") >= 0 )
                    {
                        oldTable= String.Format("{0}:", dt.TableName);
                        break;
                    }
                }
                // otherwise take the table that is referenced most often
                if( oldTable == null )
                {
            		DataTable maxT= null;
		        	int max= 0;
			        Dictionary<DataTable, int> tC= new Dictionary<DataTable, int>();
			        foreach( DataRelation rel in this.metaData.Relations )
			        {
                        // A table's first relation only records a count of 1 without updating max,
                        // so it takes a second relation to become a candidate: parents A, B, A
                        // make A the choice with 2, while relations with all-different parents
                        // leave none.
                        if( ! tC.ContainsKey( rel.ParentTable ) )
						    tC.Add( rel.ParentTable, 1 );
                        else
						    if( (tC[rel.ParentTable]= tC[rel.ParentTable]+1) > max )
						    {
							    max= tC[rel.ParentTable];
							    maxT= rel.ParentTable;
						    }
					}
                    if( maxT != null ) 
                        oldTable= String.Format("{0}:", maxT.TableName);
                }

                if( oldTable == null )
                {
		        	foreach( DataTable t in this.metaData.Tables )
					{
						oldTable = String.Format("{0}:", t.TableName);
						break;
					}
                }          
            }
            this.DataSpec= oldTable;
        }

        /// <summary>
        /// Returns the named attribute's value, else the value of a child element of that name,
        /// else null; any exception while reading is treated as not found.
        /// </summary>
        private static string GetValue( XmlNode parent, string name )
        {
            string v = null;
            try {
                XmlAttribute attr= parent.Attributes[name];
                if( attr != null )
                    v = attr.Value;
            }catch{}
            if( v == null )
            {

                try {
                    XmlElement elem= parent[name];
                    if( elem != null )
                        v = elem.Value;
                }catch{}
            }
            return v;
        }

        /// <summary>
        /// Detaches the handlers from the previous node, loads the new one and rereads metadata
        /// when its connection differs or no tables are loaded. Tree and criteria are then rebuilt
        /// under preserve_node, and the handlers are attached only at the end, so relinking columns
        /// here does not fire Columns_Changed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public fcReportNode ReportNode {
            get { return node; }
            set {
                if( this.node != null )
                {
                    node.BaseTableChanged -= this.node_BaseTableChanged;
                    node.Columns.ListChanged -= this.Columns_Changed;
                }
                this.node= value;
                if( node == null )
                    return;
                node.LoadAll();
                Encoding encoding= System.Text.Encoding.UTF8;
                string xml= encoding.GetString( node.ReportLayout );

                if( sqlConnection != node.SqlConnection || this.metaData.Tables.Count == 0 )
                {
                    sqlConnection= node.SqlConnection;
                    if( sqlConnection != null )
                        this.ReadMetadata();
                }

                this.tvFields.BeginUpdate();
                this.preserve_node++;
                this.tvFields.ClearAllCheckboxes();
                if( basetable == null || node.BaseTable != basetable.TableName )
                {
                    this.BaseTable = node.BaseTable;
                }
                lvCriteria.Columns= node.Columns;
                // Each column is matched to a tree node by its AutoName; unmatched columns are
                // marked missing instead of being dropped.
                foreach (fcReportColumn col in node.Columns)
                {
                    aTreeNode src= LookupNode( col.AutoName );
                    col.IsMissing = src == null;
                    if ( ! col.IsMissing ) 
                    {
                        col.SourceNode = src;
                        src.Checked = true;
                    }
                    else 
                        col.SourceNode = null;
                }
                this.preserve_node--;
                this.tvFields.EndUpdate();
                node.Columns.ListChanged += new ListChangedEventHandler(Columns_Changed);
                node.BaseTableChanged += new EventHandler(node_BaseTableChanged);
            }
        }

        /// <summary>
        /// Starts a background reload. The timer is stopped while setup runs so a tick cannot
        /// finish a stale refresh, and a running previous worker is aborted so only the latest
        /// request completes; the timer is restarted to poll for the result.
        /// </summary>
        public void BeginRefreshData()
        {
            timer1.Stop();
            LoadingData = true;
            (this.refresh_completed)= false;
            if( worker != null ) worker.Abort();
            if( this.BuilReportDataPrepare() )
            {
                UpdateNode();
                worker= new Thread( new ThreadStart(Worker) );
                worker.Start();
            }
            timer1.Start();
        }

        /// <summary>
        /// Clears all columns and selects a default base table: "Appraisals" if found, else the
        /// first table, as "Name:". If the spec would not change, the root and its direct children
        /// are only unticked; with no tables at all the tree is emptied.
        /// </summary>
        public void Reset()
        {
            node.Columns.Clear();
            lvCriteria.Columns.Clear();
            string newTable = null;
            int iBases= this.FindBaseTable("Appraisals");
            if (iBases >= 0)
            {
                newTable = this.metaData.Tables[iBases].TableName + ":";
            }
            else if (this.metaData.Tables.Count > 0)
            {
                newTable = this.metaData.Tables[0].TableName + ":";
            }
            else
            {
                this.tvFields.Nodes.Clear();
                newTable = null;
            }
            if( newTable != this.DataSpec )
                this.DataSpec= newTable;
            else
            {
                this.tvFields.BeginUpdate();
                DevExpress.XtraTreeList.Nodes.TreeListNode n= this.tvFields.Nodes[0];
                n[1] = false;
                foreach (DevExpress.XtraTreeList.Nodes.TreeListNode cn in n.Nodes)
                {
                    cn[1] = false;
                }
                this.tvFields.EndUpdate();
            }
        }

        /// <summary>
        /// Runs on its own thread. The 2.5 s wait means a quick series of edits, each aborting the
        /// previous worker, leaves only the last query to run. Failures are logged and
        /// refresh_completed is still set, so the timer finishes the display with whatever
        /// filteredData holds.
        /// </summary>
        private void Worker()
        {
            if( worker.ThreadState != System.Threading.ThreadState.Aborted )
            {
                refresh_completed = false;
                System.Threading.Thread.Sleep(2500); // wait in case the filter is still being changed
                try {
                    BuildReportDataMain();
                } catch( Exception x ) {
                    fcTracing.LogError( x );
                }
                refresh_completed = true;
                worker= null;
            }
        }

        /// <summary>
        /// Wraps a name in brackets when it contains anything other than ASCII letters, digits, '_'
        /// and '.': "Order Date" becomes "[Order Date]", while "dbo.Orders" and an already
        /// bracketed name are returned unchanged.
        /// </summary>
        private static string SafeSQLname(string item)
		{
			if( item.StartsWith("[") && item.EndsWith("]") )
				return item;
			foreach( char ch in item )
			{
				if( ch >= 'a' && ch <= 'z' ) continue;
				if( ch >= 'A' && ch <= 'Z' ) continue;
				if( ch == '_' ) continue;
				if( ch == '.' ) continue;
				if( ch >= '0' && ch <= '9' ) continue;
				return "["+item+"]";
			}
			return item;
		}

        /// <summary>
        /// The getter lists the sort clause of every ascending or descending column. The setter
        /// first sets every column to no sort, accepts each column by name or SQL column name, and
        /// reads a trailing " DESC": "total desc, name" makes total descending and name ascending;
        /// unknown names are ignored.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SortClause
        {
            get
            {
                string s = "";
                foreach( fcReportColumn dm in this.lvCriteria.Columns )
                    switch( dm.Order )
                    {
                        case fcReportColumn.SortOrder.Ascending:
                        case fcReportColumn.SortOrder.Descending:
                            s += ',' + dm.SortClause();
                            break;
                    }
                if( s.Length > 0 )
                    return s.Substring(1);
                return s;
            }
            set
            {
                if( value == null )
                    return;
                Hashtable safeSortcol= new Hashtable();
                foreach( fcReportColumn dm in lvCriteria.Columns )
                {
                    dm.Order = fcReportColumn.SortOrder.None;
                    safeSortcol[ dm.Name.ToLower() ]= dm;
                    safeSortcol[ dm.SQLColumnName().ToLower() ]= dm;
                    safeSortcol[ dm.Name.ToLower() ]= dm;
                }
                foreach( string i in value.Split(',') )
                {
                    string item= i.Trim();
                    bool desc = false;
                    if( item.ToUpper().EndsWith(" DESC") )
                    {
                        desc = true;
                        item= item.Substring( 0, item.Length-5 ).Trim();
                    }
                    fcReportColumn dm = safeSortcol[ item.ToLower() ] as fcReportColumn;
                    if( dm != null )
                        dm.Order= desc ? fcReportColumn.SortOrder.Descending : fcReportColumn.SortOrder.Ascending;
                }
            }
        }

        /// <summary>
        /// Leaving the preview tab detaches the grid's data; DisplayData then refills the grid only
        /// when the preview tab is selected.
        /// </summary>
        private void tabs_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            if( this.tabs.SelectedTabPage != tabMine )
                gridMine.DataSource= null;
            this.DisplayData();
        }

        public System.Collections.IEnumerable Tables
        {
            get
            {
                return metaData.Tables;
            }
        }

        /// <summary>
        /// Returns null for an index outside the criteria columns instead of throwing.
        /// </summary>
        protected fcReportColumn this[int fieldNo]
        {
            get {
                if( fieldNo >= 0 && fieldNo < lvCriteria.Columns.Count )
                    return lvCriteria.Columns[fieldNo] as fcReportColumn;
                return null;
            }
        }

        /// <summary>
        /// Runs on the UI thread and takes over work started elsewhere: shows quick find once the
        /// analysis exists, expands the root once fkeys has entries, finishes a completed
        /// background refresh, and swaps in a finished quick-find result table, hiding the tree.
        /// </summary>
        protected void timer1_Tick(object sender, System.EventArgs e)
        {
            if( this.metaAnalysis == null )
            {
                if( this.quickFindPanel.Visible )
                    this.quickFindPanel.Visible= false;
            }
            else
            {
                if( ! this.quickFindPanel.Visible )
                    this.quickFindPanel.Visible= true;
            }
            if(this.tvFields.Nodes.Count > 0 
                && ! tvFields.Nodes[0].Expanded
                && tvFields.Nodes[0].Nodes.Count > 0
                && this.fkeys.Count > 0 )
                tvFields.Nodes[0].Expanded= true;
            // The flag is cleared before the display is built, so each completed refresh is
            // displayed once.
            if( refresh_completed )
            {
                (this.refresh_completed)= false;;
                BuildReportDataFinish();
            }
            this.LoadingData= this.tabMine.Text == " ...loading...";
            // The field is cleared after binding, so each search result is bound once.
            if( filteredColumnTable != null )
            {
                this.lvFilteredFields.DataSource= this.filteredColumnTable;
                filteredColumnTable= null;
                this.lvFilteredFields.Visible = true;
                this.tvFields.Visible = false;
            }
        }

        /// <summary>
        /// find a base table in the combo-box
        /// </summary>
        private int FindBaseTable( string find )
        {
            // Returns the metadata index of the table with both schema and name matching; without
            // such a match, the last table with the same name; -1 when none. A search without
            // schema, such as "Appraisals", always takes the name-only path.
            string schema, dt_schema, dt_table, table;
            fcSql.UnsafeSqlName(find, out schema, out table);
            DataTable fallback= null;
            foreach( DataTable dt in this.metaData.Tables )
            {
                fcSql.UnsafeSqlName(dt.TableName, out dt_schema, out dt_table);
                bool tableMatches= string.Compare(table, dt_table, true) == 0;
                if(tableMatches)
                    fallback= dt;
                bool schemaMatches= schema != null && dt_schema != null
                               && string.Compare(schema, dt_schema, true) == 0;
                if( tableMatches && schemaMatches)
                    return this.metaData.Tables.IndexOf(dt);
            }
            if( fallback != null )
                return this.metaData.Tables.IndexOf(fallback);
            return -1;
        }

        /// <summary>
        /// Adds the related-table levels below the node just before it opens; errors are logged so
        /// a problem with one relation does not stop the tree from opening.
        /// </summary>
        private void tvFields_BeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
        {
            try {
                ExpandFields( e.Node.Tag as aTreeNode );
            }catch(Exception x)
            {
                fcTracing.LogError( x );
            }
        }

        /// <summary>
        /// Only the checkbox column (index 1) matters. The new value is stored first, and when code
        /// holds preserve_node the handler stops there. A column node is added or removed; a table
        /// node propagates: unticking removes every ticked child, ticking adds every unticked
        /// column child except Guid and binary ones.
        /// </summary>
        private void tvFields_CellValueChanged(object sender,  DevExpress.XtraTreeList.CellValueChangedEventArgs e)
        {
            if( e.Column.AbsoluteIndex != 1 )
                return;
            aTreeNode snode = e.Node.Tag as aTreeNode;

            snode.Checked= (bool)e.Value;
            if( this.preserve_node > 0 )
                return;
            this.tvFields.BeginUpdate();
            if( snode.SourceColumn != null )
            {
                if( snode.Checked ) CheckFieldNode( snode );
                else UncheckFieldNode( snode );
            }
            else
            {
                foreach (aTreeNode node in snode.Nodes)
                {
                    if( ! snode.Checked && node.Checked )
                    {
                        node.Checked= false;
                        if( node.SourceColumn != null )
                            UncheckFieldNode( node );
                    }
                    else if( snode.Checked && ! node.Checked && node.SourceColumn != null )
                    {
                        System.Type t= node.SourceColumn.DataType;
                        if( t != typeof( System.Guid ) && t != typeof(Byte[]) )
                        {
                            node.Checked= true;
                            CheckFieldNode( node );
                        }
                    }
                }
            }

            this.OnChanged();
            this.BeginRefreshData();
            this.tvFields.EndUpdate();
        }

        /// <summary>
        /// Reacts while the edit is still pending, using e.Value as the new state, so a click takes
        /// effect at once.
        /// </summary>
        private void tvFields_CellValueChanging( object sender, DevExpress.XtraTreeList.CellValueChangedEventArgs e )
        {
            this.tvFields_CellValueChanged( sender,  e ); 
        }

        private void tvFields_ColumnWidthChanged(object sender, DevExpress.XtraTreeList.ColumnChangedEventArgs e)
        {
        }

        private void tvFields_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Removes every report column linked to eNode, iterating backwards so a removal does not
        /// shift columns still to be visited.
        /// </summary>
        private void UncheckFieldNode(aTreeNode eNode)
        {
            for (int i = node.Columns.Count - 1; i >= 0; i--)
            {
                fcReportColumn dc = node.Columns[i];
                if (eNode == dc.SourceNode)
                {
                    node.RemoveColumn( dc );
                }
            }
        }
        #endregion


        /// <summary>
        /// Refreshes the criteria grid's data when a report node is present, and does nothing
        /// otherwise.
        /// </summary>
        protected void UpdateNode()
        {
            if( node != null )
            {
                this.lvCriteria.RefreshData();
            }
        }

        /// <summary>
        /// One function parameter as shown in the property grid, with the metadata and connection
        /// needed to list key values. AssociatedTable and AssociatedField are filled on first use
        /// by the converter or the editor; the attribute supplies the drop-down converter.
        /// </summary>
        [TypeConverter( typeof( FuncParamStringConverter ) )]
        public class pgTableFuncParamProperty : StringConverter
        {
            public fcReportNode.FuncParam Param;
            public DataSet MetaData;
            public DataTable AssociatedTable;
            public string AssociatedField;
            public string SqlConnection;

            public pgTableFuncParamProperty( fcReportNode.FuncParam param, DataSet metaData, string sqlConnection )
            {
                this.Param = param;
                this.MetaData= metaData;
                this.SqlConnection= sqlConnection;
            }
        }

        /// <summary>
        /// Presents the function parameters as properties of one object for the PropertyGrid. Each
        /// parameter becomes a property named by formatParameterName; two parameters whose names
        /// format alike would collide as Hashtable keys, and Add throws on that.
        /// </summary>
        private class pgTableObject : ICustomTypeDescriptor
        {
            public IDictionary Dictionary { get { return _dictionary; } }
            private IDictionary _dictionary;

            public pgTableObject( Dictionary<int, fcReportNode.FuncParam> dict, DataSet metaData, string sqlConnection )
            {
                this._dictionary = new Hashtable();
                foreach( KeyValuePair<int, fcReportNode.FuncParam> entry in dict )
                    this._dictionary.Add( formatParameterName(entry.Value.Name), new pgTableFuncParamProperty( entry.Value, metaData, sqlConnection ) );
            }
            public String GetComponentName()
            {
                return TypeDescriptor.GetComponentName(this, true);
            }

            public EventDescriptor GetDefaultEvent()
            {
                return TypeDescriptor.GetDefaultEvent(this, true);
            }

            public String GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }

            public EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return TypeDescriptor.GetEvents(this, attributes, true);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return TypeDescriptor.GetEvents(this, true);
            }

            public TypeConverter GetConverter()
            {
                return TypeDescriptor.GetConverter(this, true);
            }

            /// <summary>
            /// The dictionary is handed out as the owner of every property, and the descriptors
            /// read from the same dictionary.
            /// </summary>
            public object GetPropertyOwner(PropertyDescriptor pd)
            {
                return _dictionary;
            }

            public AttributeCollection GetAttributes()
            {
                return TypeDescriptor.GetAttributes(this, true);
            }

            public object GetEditor(Type editorBaseType)
            {
                return TypeDescriptor.GetEditor(this, editorBaseType, true);
            }

            /// <summary>
            /// No default property, so the grid gives no parameter initial focus.
            /// </summary>
            public PropertyDescriptor GetDefaultProperty()
            {
                return null;
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
            }

            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                //Create a collection object to hold property descriptors
                ArrayList properties = new ArrayList();

                // one property descriptor per function parameter
                foreach (DictionaryEntry entry in _dictionary)
                    properties.Add(new FuncParamPropertyDescriptor( _dictionary, entry.Key ));
                // The descriptors are created in the Hashtable's enumeration order, which is the
                // order the grid receives them.
                PropertyDescriptor[] props = (PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor));
                return new PropertyDescriptorCollection(props);
            }
        }

        /// <summary>
        /// Describes one parameter property. Ordinary parameters are typed string; uniqueidentifier
        /// parameters (XTYPE_COMBO) are typed pgTableFuncParamProperty so the grid uses that type's
        /// converter with its drop-down of key values. Values are stored in Param.Value as strings,
        /// and the property can be neither reset nor serialized.
        /// </summary>
        public class FuncParamPropertyDescriptor : PropertyDescriptor
        {
            private IDictionary _dictionary;
            private object _key;

            public pgTableFuncParamProperty Prop;

            internal FuncParamPropertyDescriptor( IDictionary d, object key )
                : base(key.ToString(), null)
            {
                this._dictionary = d;
                this._key = key;
                this.Prop= d[key] as pgTableFuncParamProperty;
            }

            public override Type PropertyType
            {
                get { 
                    pgTableFuncParamProperty prop = _dictionary[_key] as pgTableFuncParamProperty;
                    if( prop.Param.XType != XTYPE_COMBO )
                        return typeof(string);
                    return typeof( pgTableFuncParamProperty );
                }
            }

            public override void SetValue(object component, object value)
            {
                pgTableFuncParamProperty prop= (_dictionary[_key] as pgTableFuncParamProperty);
                // value is still a string
                if( prop.Param.XType == XTYPE_COMBO )
                    prop.Param.Value= value as string;
                else
                    prop.Param.Value= value as string;
            }

            public override object GetValue(object component)
            {
                pgTableFuncParamProperty prop= (_dictionary[_key] as pgTableFuncParamProperty);
                // always expecting a string
                return prop.Param.Value;
            }

            public override bool IsReadOnly { get { return false; } }

            public override Type ComponentType { get { return null; } }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        /// <summary>
        /// Supplies the drop-down values for key parameters, and since GetStandardValuesExclusive
        /// returns false, typed values outside the list are also accepted.
        /// </summary>
        internal class FuncParamStringConverter : StringConverter
        {
            DataColumn DataColumn;

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            string[] items = new string[0];

            //Enables the stringconverter to support a standard list of values
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The parameter's table is found once: first a table whose primary key column has
                // exactly the parameter's name, the last one if several.
                FuncParamPropertyDescriptor prop = context.PropertyDescriptor as FuncParamPropertyDescriptor;
                pgTableFuncParamProperty param = prop.Prop;
                string[] items = new string[0];

                if( param.AssociatedTable == null )
                {
                    foreach( DataTable t in param.MetaData.Tables )
                    {
                        if( t.PrimaryKey.Length > 0 && t.PrimaryKey[0].ColumnName == param.Param.Name )
                        {
                            param.AssociatedTable = t;
                        }
                    }
                    if( param.AssociatedTable == null )
                    {
                        // Otherwise the name is split into camel-case words and built into growing
                        // prefixes: "@customerTypeId" gives "customer", "customertype",
                        // "customertypeid".
                        System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(param.Param.Name,"[A-Z]?[a-z]+");
                        string[] words= new string[matches.Count];
                        for(int i = 0; i < matches.Count; i++)
                            if( i == 0 )
                                words[i]= matches[i].Value.ToLower();
                            else
                                words[i]= words[i-1]+matches[i].Value.ToLower();
                        int best= 0, tBest= 0;
                        for( int t = 0; t < param.MetaData.Tables.Count; t++ )
                        {
                            DataTable tab= param.MetaData.Tables[t];
                            int found= 0;
                            string tname= tab.TableName.Split('.')[1].ToLower();
                            // The longest prefix is tried first; an exact plural scores 2i+2, a
                            // name starting with the prefix 2i+1. Against that example,
                            // CustomerTypes scores 4 and Customers 2, so CustomerTypes wins; a tie
                            // keeps the earlier table and a score of 0 chooses none.
                            for(int i = words.Length-1;i >= 0; i--)
                            {
                                if( tname == words[i] + "s" )
                                {
                                    found= i*2+2;
                                    break;
                                }
                                else if( tname.StartsWith(words[i]) )
                                {
                                    found= i*2+1;
                                    break;
                                }
                            }
                            if( found > best )
                            {
                                best= found;
                                tBest= t;
                            }
                            else if( found == -1 )
                            {
                                tBest= t;
                                break;
                            }
                        }
                        if( best>0 )
                            param.AssociatedTable = param.MetaData.Tables[tBest];
                    }
                }
                if( param.AssociatedTable != null )
                {
                    string label= null;
                    for( int i= 0; i < param.AssociatedTable.Columns.Count; i++ )
                        if( param.AssociatedTable.Columns[i].DataType == typeof(string) )
                        {
                            label = param.AssociatedTable.Columns[i].ColumnName;
                            break;
                        }
                    string idfield= "";
                    if( param.AssociatedTable.PrimaryKey == null || param.AssociatedTable.PrimaryKey.Length == 0 )
                    {
                        foreach( DataColumn dc in param.AssociatedTable.Columns )
                        {
                            if( dc.DataType == typeof(Guid) )
                            {
                                idfield= dc.ColumnName;
                                break;
                            }
                        }
                    }
                    else
                        idfield= param.AssociatedTable.PrimaryKey[0].ColumnName;
                    // The first string column, or the key when there is none, serves as the label,
                    // and the primary key, or else the first Guid column, as the key. Afterwards
                    // AssociatedTable holds the fetched two-column table, and later calls build
                    // their query from its columns.
                    if( idfield != "" )
                    {
                        if( label == null )
                            label= idfield;
                        string tableName= param.AssociatedTable.TableName;
                        fcSql sqlData = new fcSql( param.SqlConnection );
                        // The second column of the result is cast to Guid, so the key column must
                        // hold uniqueidentifier values.
                        param.AssociatedTable = sqlData.GetTable( "select " + label +","+ idfield +" from " + tableName );
                        param.AssociatedTable.TableName = tableName;
                        param.AssociatedField = idfield;
                        ArrayList a = new ArrayList();
                        foreach( DataRow dr in param.AssociatedTable.Rows )
                        {
                            a.Add( ((Guid)dr[1]).ToString() );
                        }
                        items = a.ToArray(typeof(string)) as string[];

                        // store this array of guids
                        DataColumn = param.AssociatedTable.Columns[param.AssociatedField];
                        this.items= items;
                        return new StandardValuesCollection(a);
                    }
                }
                // Without a table or key column the drop-down is empty.
                return new StandardValuesCollection(items);
            }

            //Enables the stringconverter to support a standard list of values
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                // Always reports a list of standard values, so the grid offers a drop-down even
                // when that list is empty.
                return true;
            }

        }


        // Drop-down editor for SQL stored procedure/function parameters that take key values
        public class FuncParamComboEditor : System.Drawing.Design.UITypeEditor
        {

            /// <summary>
            /// Editor service from the last EditValue call, used to open the list under the grid
            /// cell.
            /// </summary>
            private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;

            // Indicate that this editor has a drop-down UI
            public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // Opens as a drop-down below the property's value cell.
                return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            }

            /// <summary>
            /// Resolves the parameter's table the same way as FuncParamStringConverter, lists each
            /// row's label text, and returns the key of the chosen row as a string. Without the
            /// editor service, for other parameter types, or when nothing is picked, value is
            /// returned unchanged.
            /// </summary>
            public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Get a reference to the editor service
                edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(
                    typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

                FuncParamPropertyDescriptor prop = context.PropertyDescriptor as FuncParamPropertyDescriptor;
                pgTableFuncParamProperty param = prop.Prop;

                if (edSvc != null && param.Param.XType == XTYPE_COMBO )
                {
                    pgTableListBox lb = new pgTableListBox();
                    lb.SelectionMode = SelectionMode.One;
                    if( param.AssociatedTable == null )
                    {
                        foreach( DataTable t in param.MetaData.Tables )
                        {
                            if( t.PrimaryKey.Length > 0 && t.PrimaryKey[0].ColumnName == param.Param.Name )
                            {
                                param.AssociatedTable = t;
                            }
                        }
                        if( param.AssociatedTable == null )
                        {
                            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(param.Param.Name,"[A-Z]?[a-z]+");
                            string[] words= new string[matches.Count];
                            for(int i = 0; i < matches.Count; i++)
                                if( i == 0 )
                                    words[i]= matches[i].Value.ToLower();
                                else
                                    words[i]= words[i-1]+matches[i].Value.ToLower();
                            int best= 0, tBest= 0;
                            for( int t = 0; t < param.MetaData.Tables.Count; t++ )
                            {
                                DataTable tab= param.MetaData.Tables[t];
                                int found= 0;
                                string tname= tab.TableName.Split('.')[1].ToLower();
                                for(int i = words.Length-1;i >= 0; i--)
                                {
                                    if( tname == words[i] + "s" )
                                    {
                                        found= i*2+2;
                                        break;
                                    }
                                    else if( tname.StartsWith(words[i]) )
                                    {
                                        found= i*2+1;
                                        break;
                                    }
                                }
                                if( found > best )
                                {
                                    best= found;
                                    tBest= t;
                                }
                                else if( found == -1 )
                                {
                                    tBest= t;
                                    break;
                                }
                            }
                            if( best>0 )
                                param.AssociatedTable = param.MetaData.Tables[tBest];
                        }
                    }
                    if( param.AssociatedTable != null )
                    {
                        string label= null;
                        for( int i= 0; i < param.AssociatedTable.Columns.Count; i++ )
                            if( param.AssociatedTable.Columns[i].DataType == typeof(string) )
                            {
                                label = param.AssociatedTable.Columns[i].ColumnName;
                                break;
                            }
                        string idfield= "";
                        // Once AssociatedTable has been replaced by a fetched two-column table, a
                        // missing primary key makes the first Guid column the key.
                        if( param.AssociatedTable.PrimaryKey == null || param.AssociatedTable.PrimaryKey.Length == 0 )
                        {
                            foreach( DataColumn dc in param.AssociatedTable.Columns )
                            {
                                if( dc.DataType == typeof(Guid) )
                                {
                                    idfield= dc.ColumnName;
                                    break;
                                }
                            }
                        }
                        else
                            idfield= param.AssociatedTable.PrimaryKey[0].ColumnName;
                        if( idfield != "" )
                        {
                            if( label == null )
                                label= idfield;
                            string tableName= param.AssociatedTable.TableName;
                            fcSql sqlData = new fcSql( param.SqlConnection );
                            param.AssociatedTable = sqlData.GetTable( "select " + label +","+ idfield +" from " + tableName );
                            param.AssociatedTable.TableName = tableName;
                            param.AssociatedField = idfield;
                            foreach( DataRow dr in param.AssociatedTable.Rows )
                            {
                                // Concatenating with "" turns a database null into an empty label;
                                // items are added in row order, which the list box relies on.
                                lb.Items.Add( "" + dr[label] );
                            }
                            lb.DataColumn = param.AssociatedTable.Columns[ param.AssociatedField ];

                            // Drop down the list box
                            edSvc.DropDownControl(lb);
                        }
                    }

                    // Display selection, if one was made
                    if (lb.SelectedItem != null)
                        return "" + lb.SelectedItem;
                }

                return value;
            }
        }

        /// <summary>
        /// Its public field hides ListBox.SelectedItem and holds the key value of the chosen row
        /// instead of the label text.
        /// </summary>
        private class pgTableListBox : System.Windows.Forms.ListBox
        {
            public System.Object SelectedItem = null;

            public DataColumn DataColumn;

            // When the SelectedIndex is changed, remember the key value of the selected row
            protected override void OnSelectedIndexChanged(System.EventArgs e)
            {
                //Call the base class 
                base.OnSelectedIndexChanged(e);

                // Item positions equal row positions in DataColumn's table, so SelectedIndex picks
                // the row whose key is stored.
                if( this.DataColumn != null )
                {
                    SelectedItem= DataColumn.Table.Rows[this.SelectedIndex][DataColumn];
                }
            }
        }

        /// <summary>
        /// List usable as a hash key: equal when counts match and items are pairwise Equals; the
        /// hash comes from the first item only, and an empty key hashes to 0. ToString puts a NUL
        /// before each item, so [1, "a"] gives "\01\0a".
        /// </summary>
        private class CompoundKey : ArrayList
        {
            public override string ToString()
            {
                string s = "";
                foreach( object item in this )
                    s += "\0" + item;
                return s;
            }

            public override bool Equals(object obj)
            {
                CompoundKey other = obj as CompoundKey;
                if( other == null )
                    return false;
                if( this.Count != other.Count )
                    return false;
                for( int i = 0; i < this.Count; i++ )
                    if( ! this[i].Equals( other[i] ) )
                        return false;
                return true;
            }

            public override int GetHashCode()
            {
                int hash = this.Count;
                if( hash > 0 )
                {
                    object first = this[0];
                    if( first is int )
                        hash = (int)first;
                    else if( first is byte || first is sbyte || first is short )
                        hash = Convert.ToInt32( first );
                    else
                        hash = first.GetHashCode();
                }
                return hash;
            }
        }

        #region metaAnalysis

        /// <summary>
        /// Enumerates join routes from the base table, breadth-first, and indexes them by the table
        /// each route reaches, so quick find can offer columns of related tables with how to get
        /// there.
        /// </summary>
        private class MetaAnalysis
        {
            #region intellecense
            /// <summary>
            /// Maps each reachable table to every route ending there, shorter routes first because
            /// the search proceeds level by level.
            /// </summary>
            private Dictionary<DataTable, List<Route>> _routes= new Dictionary<DataTable,List<Route>>();
            public DataSet MetaData { get; private set; }
            public DataTable BaseTable { get; private set; }
            /// <summary>
            /// Per foreign key column, the number of relations using it beyond the first: a column
            /// in three relations holds 2, a column in one holds 0.
            /// </summary>
            private Dictionary<DataColumn, int> _promiscuity= new Dictionary<DataColumn,int>();

            /// <summary>
            /// Discourage FKeys that end up in all tables.
            /// </summary>
            private bool IsPromiscuous( DataColumn col )
            {
                // A column is promiscuous only when it is the single child column of at least two
                // relations.
                if( ! _promiscuity.ContainsKey( col ) )
                    return false;
                if( _promiscuity[col] > 0 )
                    return true;
                return false;
            }

            /// <summary>
            /// Promiscuity must be counted before the routes are built, because FindRelatedTables
            /// consults it.
            /// </summary>
            public MetaAnalysis( DataSet metaData, DataTable basetable )
            {
                this.MetaData= metaData;
                this.BaseTable= basetable;
                this.FindPromiscuousForeignKeys();
                this.FindAllRoutes();
            }
            /// <summary>
            /// Counts how often each single foreign key column is referenced by a relation.
            /// </summary>
            private void FindPromiscuousForeignKeys()
            {
                // Only single-column foreign keys are counted; the first sighting stores 0, each
                // further one adds 1.
                foreach( DataRelation r in this.MetaData.Relations )
                {
                    if( r.ChildColumns.Length == 1 )
                    {
                        if( this._promiscuity.ContainsKey( r.ChildColumns[0] ) )
                            this._promiscuity[ r.ChildColumns[0] ] += 1;
                        else
                            this._promiscuity.Add( r.ChildColumns[0], 0 );
                    }
                }
            }

            /// <summary>
            /// Starts from the routes leaving the base table and extends each route from the table
            /// at its far end, one level per pass.
            /// </summary>
            private void FindAllRoutes()
            {
                List<Route> path= new List<Route>( FindRelatedTables( this.BaseTable, null ) );
                int max_stubbed_toes= 10;
                // The post-decrement allows ten further passes, so routes reach at most eleven
                // joins from the base table.
                while( path.Count > 0 && max_stubbed_toes-- > 0 )
                {
                    List<Route> next_level= new List<Route>();
                    foreach( Route r in path )
                        if( r.Prev == null )
                        {
                            // A first-step route continues from whichever end is not the base
                            // table; later routes continue from the end not shared with the
                            // previous step.
                            if( r.Rel.PrimaryTable == this.BaseTable )
                                next_level.AddRange( this.FindRelatedTables( r.Rel.ForeignTable, r ) );
                            else
                                next_level.AddRange( this.FindRelatedTables( r.Rel.PrimaryTable, r ) );
                        }
                        else if( r.Prev.InvolvesTable( r.Rel.ForeignTable ) )
                            next_level.AddRange( this.FindRelatedTables( r.Rel.PrimaryTable, r ) );
                        else
                            next_level.AddRange( this.FindRelatedTables( r.Rel.ForeignTable, r ) );
                    path.Clear();
                    path= next_level;
                }
            }
            /// <summary>
            /// Only user tables (xtype "U", compared with case) are expanded, so views and other
            /// objects end routes, and a base table that is not "U" yields none. Promiscuous keys
            /// are skipped only when walking from the referencing table, and a table already on the
            /// route is never entered again.
            /// </summary>
            private IEnumerable<Route> FindRelatedTables( DataTable from, Route history )
            {
                if( from != null && from.ExtendedProperties["xtype"] as string == "U" )
                    foreach (DataRelation datarelation in this.MetaData.Relations)
                    {
                        // do not allow loopbacks
                        aRelation r = new aRelation();
                        r.Relation = datarelation;
                        r.JoinType = JoinTypes.InnerJoin;
                        if (r.ForeignTable == from && ! IsPromiscuous(r.ForeignKey) )
                        {
                            if( history != null && history.HasUsedTable( r.PrimaryTable ) )
                                continue;
                            Route outPath= new Route { Prev= history, Rel= r };
                            RecordRoute( outPath, r.PrimaryTable );
                            // Recording happens as the lazy sequence is enumerated, which
                            // FindAllRoutes does immediately through AddRange.
                            yield return outPath;
                        }
                        else
                        if( r.PrimaryTable == from )
                        {
                            if( history != null && history.HasUsedTable( r.ForeignTable ) )
                                continue;
                            Route outPath= new Route { Prev= history, Rel= r };
                            RecordRoute( outPath, r.ForeignTable );
                            yield return outPath;
                        }
                        else
                            r.Dispose();
                    }
            }
            /// <summary>
            /// Creates the target's list on first use, then appends the route.
            /// </summary>
            private void RecordRoute( Route route, DataTable target)
            {
                if( ! this._routes.ContainsKey( target ) )
                    this._routes.Add( target, new List<Route>() );
                this._routes[ target ].Add( route );
            }

            /// <summary>
            /// Returns null for a table no route reaches, which quick find takes to mean the table
            /// is out of reach.
            /// </summary>
            public IEnumerable<Route> FindRoutes( DataTable toTarget )
            {
                if( ! this._routes.ContainsKey( toTarget ) )
                    return null;
                return this._routes[ toTarget ];
            }
            #endregion
        }
        /// <summary>
        /// Linked list of joins: Rel is the latest step and Prev points back toward the base table,
        /// so Length counts the joins.
        /// </summary>
        private class Route : IDisposable
        {
            public Route Prev { get; set; }
            public fcSqlReportFilter.aRelation Rel { get; set; }

            public bool InvolvesTable( DataTable tbl )
            {
                return this.Rel.ForeignTable == tbl 
                    || this.Rel.PrimaryTable == tbl;
            }
            public bool HasUsedTable( DataTable tbl )
            {
                if( this.InvolvesTable( tbl ) )
                    return true;
                return this.Prev != null
                    && this.Prev.HasUsedTable( tbl );
            }
            /// <summary>
            /// Removes all referencing objects
            /// </summary>
            public void Dispose()
            {                
                // Breaks the chain's references and releases the relation wrapper.
                this.Prev= null;
                if( this.Rel != null )
                    this.Rel.Dispose();
                this.Rel= null;
            }
            /// <summary>
            /// Describes the whole route starting at its far table, with each step written by the
            /// relations' text.
            /// </summary>
            public override string ToString()
            {
                if( this.Prev == null )
                    return this.Rel.ToString();
                if( this.Prev.InvolvesTable( this.Rel.PrimaryTable ) )
                    return string.Format("{0}=>{1}=>{2}", this.Rel.ForeignTable.ExtendedProperties["name"], this.Rel.ToString(this.Rel.ForeignTable), this.Prev.ToString(this.Rel.ForeignTable));
                return string.Format("{0}=>{1}=>{2}", this.Rel.PrimaryTable.ExtendedProperties["name"], this.Rel.ToString(this.Rel.PrimaryTable), this.Prev.ToString(this.Rel.PrimaryTable));
            }
            /// <summary>
            /// Walks back toward the base table naming each table on the way: for Customers →
            /// Orders → OrderLines, called with OrderLines, it yields "Orders&lt;=Customers", the
            /// last name coming from the relation's table name rather than the "name" property.
            /// </summary>
            public string ToString(DataTable related)
            {
                if( this.Prev == null )
                    return this.Rel.ToString(related);
                if( this.Rel.PrimaryTable == related )
                    return string.Format("{0}<={1}", this.Rel.ForeignTable.ExtendedProperties["name"], this.Prev.ToString(this.Rel.ForeignTable));
                return string.Format("{0}<={1}", this.Rel.PrimaryTable.ExtendedProperties["name"], this.Prev.ToString(this.Rel.PrimaryTable));
            }
            /// <summary>
            /// One for this step plus the steps before it; quick find uses it as the distance of a
            /// column.
            /// </summary>
            public int Length
            {
                get
                {
                    if( this.Prev != null )
                        return 1+ this.Prev.Length;
                    return 1;
                }
            }
        }

        /// <summary>
        /// Fewer than three characters returns to the tree. Longer text starts a background search
        /// once the analysis exists; its results appear through the timer, and before that typing
        /// has no effect.
        /// </summary>
        private void txtQuickFind_TextChanged(object sender, EventArgs e)
        {
            if( this.txtQuickFind.Text.Length < 3 )
            {
                this.lvFilteredFields.Visible = false;
                this.tvFields.Visible = true;
                return;
            }
            if( this.metaAnalysis != null )
            {
                System.Threading.ThreadPool.QueueUserWorkItem(PopulateFilteredFieldList, this.txtQuickFind.Text);
            }
        }

        /// <summary>
        /// Runs on a pool thread and builds a table of columns whose names match the text as a
        /// case-insensitive regular expression. Base table columns get distance 0; columns of other
        /// tables get one row per route, at most ten, with the route's length as distance. Sel
        /// shows whether a column is already chosen.
        /// </summary>
        private void PopulateFilteredFieldList(object state)
        {
            System.Text.RegularExpressions.Regex regex;
            // Text that is not yet a whole expression, such as an open parenthesis, filters nothing.
            try { regex= new System.Text.RegularExpressions.Regex(
                state as string, System.Text.RegularExpressions.RegexOptions.IgnoreCase
            ); }
            catch( ArgumentException ) { return; }

            // Columns
            DataTable data= new DataTable("FilteredColumns");
            // Col, Tbl and Sel are bound to the grid's columns; Link keeps the route for selecting
            // the column later, and Distance drives the sort.
            data.Columns.Add("Col", typeof(string));
            data.Columns.Add("Tbl", typeof(string));
            data.Columns.Add("Sel", typeof(bool));
            data.Columns.Add("Link", typeof(Route));
            data.Columns.Add("Distance", typeof(int));

            foreach( DataTable t in this.metaData.Tables )
            {
                try {
                IEnumerable<Route> routes= null;
                foreach( DataColumn c in t.Columns )
                {
                    if( regex.IsMatch( c.ColumnName ) )
                    {
                        if( t == this.basetable )
                        {
                            DataRow r = data.NewRow();
                            r[0]= c.ColumnName;
                            r[1]= t.ExtendedProperties["name"];
                            r[2]= false;
                            foreach( fcReportColumn dmc in lvCriteria.Columns )
                                if( dmc.SourceColumn == c )
                                {
                                    r[2]= true;
                                    break;
                                }
                            r[4]= 0;
                            data.Rows.Add(r);
                        }
                        else
                        {
                            if( routes == null )
                            {
                                routes= this.metaAnalysis.FindRoutes( t );
                                // routes is looked up once per table, on its first matching
                                // column.
                                if( routes == null ) // not reachable from the base table
                                    break;
                            }
                            int max = 10;
                            foreach( Route link in routes )
                            {
                                DataRow r = data.NewRow();
                                r[0]= c.ColumnName;
                                r[1]= string.Format("{0}<={1}", c.Table.ExtendedProperties["name"], link.ToString(c.Table) );
                                r[2]= false;
                                foreach( fcReportColumn dmc in lvCriteria.Columns )
                                    if( dmc.SourceColumn == c )
                                    {
                                        r[2]= true;
                                        break;
                                    }
                                r[3]= link;
                                r[4]= link.Length;
                                data.Rows.Add(r);
                                if(--max < 1)
                                    break;
                            }
                        }
                    }
                }
                // Checked after each table, so the final table can exceed 1000 rows.
                if( data.Rows.Count > 1000 )
                    break;
            }catch(Exception x)
                {
                    System.Diagnostics.Trace.Write( x );
                }
            }
            // Nearest columns come first, then by column name and source.
            data.DefaultView.Sort= "Distance,Col,Tbl";
            // Assigned only when complete, since the timer binds whatever it finds in this field.
            this.filteredColumnTable= data;
        }

        /// <summary>
        /// Runs on a pool thread with the metadata and base table current at that moment; the timer
        /// shows quick find once the result is assigned.
        /// </summary>
        private void GenerateMetaAnalysis(object state)
        {
            this.metaAnalysis = new MetaAnalysis( this.metaData, this.basetable );
        }
        #endregion

        /// <summary>
        /// Clearing the text makes the TextChanged handler switch back to the tree.
        /// </summary>
        private void txtQuickFind_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            this.txtQuickFind.Text = string.Empty;
        }

        /// <summary>
        /// Fits the Column column to its content and gives Source the rest of the width, after both
        /// borders, the Selected column, two pixels and, when RowCount is below DataRowCount, a
        /// vertical scrollbar. E.g. a width of 192 with 2-pixel borders, 80 and 20 wide columns
        /// gives 86, less a scrollbar of 17 gives 69.
        /// </summary>
        void lvFilteredFields_Resize(object sender, EventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView v= this.lvFilteredFields.DefaultView as DevExpress.XtraGrid.Views.Grid.GridView;
            v.Columns[0].BestFit();
            int size= this.lvFilteredFields.Width - SystemInformation.Border3DSize.Width*2 
                      - v.Columns[0].Width
                      - v.Columns[2].Width
                      - 2;
            if( v.RowCount < v.DataRowCount )
                size-= SystemInformation.VerticalScrollBarWidth;
            v.Columns[1].Width= size;

        }

        private void gridView2_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {

        }

		/// <summary>
		/// Toggles a quick-find row's Selected value from its stored state and applies it to the
		/// tree node found along the row's route, going through the same add and remove paths as
		/// ticking in the tree. Nothing more happens if the node already has that state.
		/// </summary>
		private void ChangeColumnSelectionFromQuickFind(int rowHandle)
		{
			System.Data.DataRowView r = this.gridView2.GetRow(rowHandle) as System.Data.DataRowView;
			Route link = r["Link"] as Route;
			string colName = r["Col"] as string;
			aTreeNode node = this.FindNode(colName, link);
			if (node == null)
				return;
			bool val= ! ((bool)r["Sel"]);
			r["Sel"] = val;
			if( node.Checked == val )
				return;

			if (val)
			{
				node.Checked = true;
				if (node.SourceColumn != null)
					CheckFieldNode(node);
			}
			else
			{
				node.Checked = false;
				if (node.SourceColumn != null)
					UncheckFieldNode(node);
			}
			OnChanged();
			BeginRefreshData();
		}

        /// <summary>
        /// finds the child tree-node of parent that displays the given column
        /// </summary>
        private aTreeNode FindNode(DataColumn col, aTreeNode parent)
        {
            // Only direct children are examined; a null parent gives null.
            if( parent != null )
                foreach( aTreeNode node in parent.Nodes )
                    if (node.SourceColumn == col)
                        return node;
            return null;
        }

        /// <summary>
        /// Matches by the two key columns rather than by object, since tree nodes and routes each
        /// hold their own aRelation instances.
        /// </summary>
        private aTreeNode FindNode(aRelation rel, aTreeNode parent)
        {
            foreach (aTreeNode node in parent.Nodes)
            {
				if (node.SourceRelation.ForeignKey == rel.ForeignKey 
					&& node.SourceRelation.PrimaryKey == rel.PrimaryKey)
					return node;
            }
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the displayed text.
        /// </summary>
        private aTreeNode FindNode(string text, aTreeNode parent)
        {
            foreach (aTreeNode node in parent.Nodes)
            {
                if (node.Text == text)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// this recursive function finds a tree-node that displays a field given
        /// a sequence of links traversed to get there
        /// </summary>
        private aTreeNode FindNode(string col, Route route)
        {
            // Without a route the column is searched among the base table's columns. Otherwise the
            // node for the earlier steps is resolved first, then the key column under it (primary
            // key tried before foreign key), then the related table node below that key. Returns
            // the column under that table, or the table node itself when the column is not found
            // there.
            if( route == null )
                return this.FindNode(col, this.tvFields.Nodes[0].Tag as aTreeNode );
            aTreeNode parent= route.Prev == null 
                              ? this.tvFields.Nodes[0].Tag as aTreeNode
                              : this.FindNode(col, route.Prev);
            aTreeNode node= this.FindNode(route.Rel.PrimaryKey, parent);
            if( node == null )
                node= this.FindNode(route.Rel.ForeignKey, parent);
            if( node == null )
                return null;
            // Both levels are expanded so the related table node and its columns exist before they
            // are searched.
            this.ExpandFields(parent);
            this.ExpandFields(node);
            parent = this.FindNode(route.Rel, node);
            if (parent == null)
                return null;
            aTreeNode node2 = this.FindNode(col, parent);
            if (node2 != null)
                return node2;
            return parent;
        }

        /// <summary>
        /// Only the Selected column (index 2) toggles a column choice.
        /// </summary>
        private void gridView2_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.AbsoluteIndex != 2)
                return;
            this.ChangeColumnSelectionFromQuickFind(e.RowHandle);
        }

        /// <summary>
        /// Focuses the node under the mouse before the menu opens. Locate and Remove are enabled
        /// only for ticked nodes, and the join type submenu is taken out and added back at the end
        /// only for table nodes, which have no SourceColumn.
        /// </summary>
        private void mnuTreeContext_Popup(object sender, EventArgs e)
        {
			System.Drawing.Point loc= this.tvFields.PointToClient(System.Windows.Forms.Control.MousePosition);
            DevExpress.XtraTreeList.TreeListHitInfo hit= this.tvFields.CalcHitInfo(loc);
            this.tvFields.FocusedNode= hit.Node;
            // Off any node there is nothing to locate, remove or join.
            aTreeNode node = hit.Node == null ? null : this.tvFields.FocusedNode.Tag as aTreeNode;
            this.mnuLocateInFilterGrid.Enabled = false;
            this.mnuRemoveFromResults.Enabled = false;
            if( node != null && node.Checked )
            {
                this.mnuLocateInFilterGrid.Enabled = true;
                this.mnuRemoveFromResults.Enabled = true;
            }
            this.mnuTreeContext.MenuItems.Remove(this.mnuJoinType);
            if( node == null || node.SourceColumn != null )
                return;
            this.mnuTreeContext.MenuItems.Add( this.mnuJoinType );
        }

        private void tvFields_DoubleClick(object sender, EventArgs e)
        {
			System.Drawing.Point loc= this.tvFields.PointToClient(System.Windows.Forms.Control.MousePosition);
			DevExpress.XtraTreeList.TreeListHitInfo hit= this.tvFields.CalcHitInfo(loc);
			this.tvFields.FocusedNode= hit.Node;
			// Off any node there is nothing to tick.
			if( hit.Node == null )
				return;
            this.checkOrUncheckFields(true);
        }

        /// <summary>
        /// Moves the focus to the base-table combo.
        /// </summary>
        private void pLeft_Click(object sender, EventArgs e)
        {
            this.cbBaseTable.Focus();
        }

        /// <summary>
        /// Copies the selected cells as tab-separated text, with a header of column field names
        /// taken from the first row that has selected cells. With A and B selected in a row holding
        /// 1 and 2, the header "A\tB\t" goes in front of the leading "\r\n", the row becomes
        /// "1\t2\r\n" after its last tab is removed, and the header's last tab is removed at the
        /// end, giving "A\tB\r\n1\t2\r\n".
        /// </summary>
        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StringBuilder outStr = new StringBuilder();
            outStr.Append("\r\n");
            int len = 0;
            DataView v= this.gridMine.DataSource as DataView;
            DataTable t= v.Table;
            bool headerPending = true;
            object cell;
            for (int i = 0; i < v.Count; i++)
            {
                // Maps the grid's visible row to its position in the data source, so sorting and
                // filtering in the grid do not mismatch rows.
                DataRow dr= v[this.gridView1.GetDataSourceRowIndex(i)].Row;

                bool fieldsWritten = false;
                foreach( DevExpress.XtraGrid.Columns.GridColumn col in this.gridView1.Columns )
                {
                    if( gridView1.IsCellSelected( i, col ) )
                    {
                        if( headerPending )
                        {
                            string name = col.FieldName;
                            outStr.Insert( len, '\t' );
                            outStr.Insert( len, name );
                            len += name.Length + 1;
                        }
                        cell= dr[col.FieldName];
                        string text= this.gridView1.GetDisplayTextByColumnValue(col, cell);
                        outStr.Append( text );
                        outStr.Append( (char) '\t' );
                        fieldsWritten = true;
                    }
                }
                if (fieldsWritten)
                {
                    outStr.Length--;
                    headerPending = false;
                    outStr.Append( "\r\n" );
                }
            }
            if( len > 0 )
                outStr.Remove( len-1, 1 );
            string s= outStr.ToString();
			Clipboard.SetData( System.Windows.Forms.DataFormats.Text, s);
        }

        /// <summary>
        /// Selects every cell of the preview grid, ready for copying.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.gridView1.SelectAll();
        }

        /// <summary>
        /// Flips the Selected state of the first top-level tree node each time it runs.
        /// </summary>
        private void txtQuickFind_EditValueChanged(object sender, EventArgs e)
        {
            this.tvFields.Nodes[0].Selected = ! this.tvFields.Nodes[0].Selected;
        }

        /// <summary>
        /// Empties the quick-find text, which brings the tree back.
        /// </summary>
        private void txtQuickFind_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            this.txtQuickFind.Text = string.Empty;
        }

        /// <summary>
        /// The splitter below the combo is shown only while its drop-down list is open.
        /// </summary>
        private void cbBaseTable_DropDownStateChanged(object sender, EventArgs e)
        {
            this.splitterControl1.Visible = this.cbBaseTable.IsDropDownListVisible;
        }
    }

}
