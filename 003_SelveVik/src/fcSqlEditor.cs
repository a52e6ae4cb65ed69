/*
 * Hosts a database object tree, a SQL editing pad and a result viewer in one user control. The
 * tree is built once with fixed groups, create templates and built-in function notes. The groups
 * for tables, views, procedures and custom functions are filled from the system catalog on every
 * expansion and cut back on collapse. Double-clicks and the context menu copy a node's prototype,
 * body or drop statement into the editor, and member lists are built from the name parts typed
 * before the caret. Executing fills a DataSet from the selection or the whole text, while a timer
 * keeps the toolbar buttons in step with the text and the current result index. The Database
 * property must be set before any catalog lookup or query runs, since those paths use the stored
 * connection object.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.SqlClient;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.Drawing;

using DataControls;

namespace SelveVik
{
	//
	//--------=========## SelveVik.fcSqlEditor: A database object browser and result viewer ##=========--------
	//
	public class fcSqlEditor : System.Windows.Forms.UserControl
	{
		#region Variable declarations

		/// <summary>
		/// Becomes true when the document text changes or InsertText runs, and false again in the
		/// Load handler; callers read it through Edited.
		/// </summary>
		private bool		edited = false;
        internal DevExpress.XtraEditors.PanelControl pLeft;
		/// <summary>
		/// Group nodes created by InitTree. PopulateTree and the expand and collapse handlers
		/// compare a node against these by reference to decide which catalog type to load or trim.
		/// </summary>
		private  SqlTreeNode nTables;
		private  SqlTreeNode nViews;
		private  SqlTreeNode nFunctions;
		private  SqlTreeNode nProcedures;
		/// <summary>
		/// Parent of the Scalar, Table and Inline groups, and itself a child of the Functions
		/// group.
		/// </summary>
		private  SqlTreeNode nCustomFunctions;
		private  SqlTreeNode nBuiltInFunctions;
		private  SqlTreeNode nScalarFunctions;
		private  SqlTreeNode nTableFunctions;
		private  SqlTreeNode nInlineTableFunctions;
		private  SqlTreeNode nTransactSqlGrammar;
		/// <summary>
		/// Stays null until the first AddCustomTemplate call creates the "Current Selection" root.
		/// </summary>
		private  SqlTreeNode nCustom;
		/// <summary>
		/// Text of the last focused node. PopulateTree re-selects any reloaded object whose name
		/// equals it, and then each of that object's column nodes in turn, so the focus ends on the
		/// object's last listed column.
		/// </summary>
		private  string currentItem = null;
		/// <summary>
		/// Connection wrapper used for every catalog lookup and query. It is set through Database,
		/// and PopulateTree stores its argument here again.
		/// </summary>
		private  fcSql db;
		public DevExpress.XtraEditors.GroupControl gDatabase;
        /// <summary>
        /// Tree subclass whose SelectedNode and Nodes work with SqlTreeNode wrappers instead of raw
        /// TreeListNode objects.
        /// </summary>
        internal fcSqlEditor.SqlTree tvDatabase;
        internal DevExpress.XtraEditors.SplitterControl Splitter1;
		internal DevExpress.XtraEditors.PanelControl pPreview;
		internal DevExpress.XtraEditors.SplitterControl Splitter2;
		internal DevExpress.XtraEditors.PanelControl pRight;
		public DevExpress.XtraEditors.GroupControl gEdit;
		/// <summary>
		/// Editor whose selection, or whole text when nothing is selected, ExecuteQuery sends to
		/// the server.
		/// </summary>
		internal fcSyntaxEditor txtSQL;
		public ToolTip ToolTip1;
		/// <summary>
		/// Enabled at design time. Each tick recomputes the enabled state and hint of the toolbar
		/// buttons.
		/// </summary>
		internal Timer Timer1;
		internal ContextMenu cmTree;
		internal MenuItem miPrototype;
		internal MenuItem miContent;
		protected ImageList IconList;
		/// <summary>
		/// Read-only view of err shown on the Messages tab after each execution.
		/// </summary>
		private RichTextBox	txtError;
		/// <summary>
		/// Accumulates server info messages and the summary text for one execution. ExecuteQuery
		/// resets it, and Connection_InfoMessage appends to it while a fill runs.
		/// </summary>
		private string		err = "";
		/// <summary>
		/// Replaced by a fresh DataSet on every GetData call. It starts empty, so the timer sees
		/// zero tables and disables both result navigation buttons.
		/// </summary>
		private DataSet		results = new DataSet();
		private DevExpress.XtraGrid.GridControl grid;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		/// <summary>
		/// Index of the table in results that the grid shows. GetData resets it to 0 and the
		/// previous and next buttons move it; ShowResults shows an empty grid when it falls outside
		/// the table range.
		/// </summary>
		private int			curResult = 0;
		private MenuItem miRemove;
        private DevExpress.XtraTab.XtraTabControl tabs;
        private DevExpress.XtraTab.XtraTabPage tabMessages;
        private DevExpress.XtraTab.XtraTabPage tabGrid;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.Bar sqlCommandBar;
        private DevExpress.XtraBars.BarButtonItem cmdQuery;
        private DevExpress.XtraBars.BarButtonItem previousResultButton;
        private DevExpress.XtraBars.BarButtonItem nextResultsetButton;
        private DevExpress.XtraBars.BarCheckItem toggleResultsetButton;
        /// <summary>
        /// Container that owns the designer-created components such as the image list, tooltip,
        /// timer and bar controller; Dispose releases it.
        /// </summary>
        private IContainer components;

        #endregion

        #region Setup code

        /// <summary>
        /// InitializeComponent must run first because the next two calls use txtSQL and tvDatabase,
        /// which it creates.
        /// </summary>
        public fcSqlEditor()
		{
			InitializeComponent();

			// The returned flag is discarded. If no embedded resource matches, the editor still
			// works, just without the SQL language definition.
			LoadLanguageResource(txtSQL, "sql");
			InitTree();

			txtSQL.Focus();
		}

		/// <summary>
		/// Adds a named child under the "Current Selection" root and creates that root on the first
		/// call. The child is returned so the caller can fill its Tip, Prototype or Content, and
		/// duplicate names simply become separate nodes.
		/// </summary>
		public SqlTreeNode AddCustomTemplate(string name)
		{
			if (nCustom == null)
			{
                nCustom = new SqlTreeNode("Current Selection", tvDatabase);
			}

			SqlTreeNode n = new SqlTreeNode(name, nCustom);
			// Refreshes the root's icon now that it has at least one child, moving it to the
			// collapsed-with-children image.
			nCustom.CheckImages();
			return n;
		}

		/// <summary>
		/// Builds the fixed part of the tree: the catalog groups, a create template under each
		/// object group, the built-in function reference and the grammar snippets. The templates
		/// embed the time and user name of when the control was built, not of when the template is
		/// later opened.
		/// </summary>
		private void InitTree()
		{
            nTables = new SqlTreeNode("Tables", tvDatabase);
            // Placeholder that gives Tables an expand button before any catalog data is read.
            // PopulateTree removes it when Tables is expanded.
            new SqlTreeNode("loading...", nTables);

            // Views, Procedures and the function groups get no placeholder because their "(new …)"
            // template child already gives them an expand button.
            nViews = new SqlTreeNode("Views", tvDatabase);

            nFunctions = new SqlTreeNode("Functions", tvDatabase);
            nProcedures = new SqlTreeNode("Procedures", tvDatabase);

            nCustomFunctions = new SqlTreeNode("Custom", nFunctions);
            nBuiltInFunctions = new SqlTreeNode("Built-in", nFunctions);

            nScalarFunctions = new SqlTreeNode("Scalar", nCustomFunctions);
            nTableFunctions = new SqlTreeNode("Table", nCustomFunctions);
            nInlineTableFunctions = new SqlTreeNode("Inline", nCustomFunctions);

            nTransactSqlGrammar = new SqlTreeNode("SQL Grammar", tvDatabase);

            // Filler for the text slots that a node leaves unused.
            string N = "";
            SqlTreeNode n;

            // Templates carry their text in Content and have no Prototype. A double-click
            // therefore finds only miContent enabled and replaces the whole editor text with the
            // template instead of inserting it at the caret.
            n =					new SqlTreeNode(
                                      "(new view)",
                                      "Create a new custom view that can be used in reports",
                                      N,
                                      "\r\nCreate view\t[schema name here].[view name here]\r\nas -- Created on " +
                                         DateTime.Now.ToString("dd/MM/yyyy @ HH:mm") +
                                         " by " + Environment.UserName +
                                         @"
	Select			…
	from			…
		with		(TabLockX)
	where			…",
                                      nViews);

            // The rules in this template are plain comment text for the user. Nothing in this
            // control checks a procedure against them.
            n =					new SqlTreeNode(
                                      "(new procedure)",
                                      "Create a new custom procedure that can be used in reports",
                                      N,
                                      "\r\nCreate procedure [schema name here].[Procedure4Report XXX]\r\n" +
                                         @"/* Procedures that you want to call from the reporting module must adhere to the following rules:-
   1) Name must start with 'Procedure4Report'
   2) If the procedure requires input parameters, each one MUST be given a default value
   3) It must return only one result set (query)
   4) The second-last column of which must be a unique identifier for the row
   5) The last column must be a an integer column with value 0
(
	@parameter1    type = default_value
)
*/
as -- Created on " +
                                         DateTime.Now.ToString("dd/MM/yyyy @ HH:mm") +
                                         " by " + Environment.UserName +
                                         @"
	Set noCount on

	Select			…, someID as '_ID_', 0 as'_include_'
	from			…
		with		(TabLockX)
	where			…
	order by		…",
                                      nProcedures);

            // Table-function template; it sits under the Table group, so expanding that group
            // appends catalog objects after it.
            n =					new SqlTreeNode(
                                      "(new table function)",
                                      "Create a new custom function that can be used in reports",
                                      N,
                                      "\r\nCreate function [schema name here].[function name here]\r\n(" +
                                         "\r\n\t// You should avoid using parameters in reports!\r\n)\r\n" +
                                         @"returns @return table
(
	column1    type
)
as -- Created on " +
                                         DateTime.Now.ToString("dd/MM/yyyy @ HH:mm") +
                                         " by " + Environment.UserName +
                                         @"
begin
	…
	Select	…
	into	@return
	…
	Return
end",
                                      nTableFunctions);

            // Scalar-function template; the collapse handler keeps this first child when it trims
            // the Scalar group.
            n =					new SqlTreeNode(
                                      "(new scalar function)",
                                      "Create a new custom function that can be used in reports",
                                      N,
                                      "\r\nCreate function [schema name here].[function name here]\r\n(" +
                                         "\r\n/*\r\n\t@parameter1    type\r\n*/\r\n)\r\n" +
                                         "returns type\r\nas -- Created on " +
                                         DateTime.Now.ToString("dd/MM/yyyy @ HH:mm") +
                                         " by " + Environment.UserName + @"
begin
	…
	Return …
end",
                                      nScalarFunctions);

            // Inline-function template, placed under the Inline group as that group's first child.
            n =					new SqlTreeNode(
                                      "(new inline function)",
                                      "Create a new custom function which returns only a table that can " +
                                      "be used in reports",
                                      N,
                                      "\r\nCreate function [schema name here].[function name here]\r\n(" +
                                         "\r\n/* You should avoid using parameters in reports\r\n" +
                                         @"	@parameter1    type
*/
)
returns table
as -- Created on " +
                                         DateTime.Now.ToString("dd/MM/yyyy @ HH:mm") + " by " +
                                         Environment.UserName + @"
Return
(
	Select			…
	from			…
		with		(TabLockX)
	where			…
	order by		…
)",
                                      nInlineTableFunctions);

            // Aggregates:

            SqlTreeNode p;

            // Category nodes have no Prototype or Content, so a double-click on one enables
            // neither menu item and only returns focus to the editor.
            p =				new SqlTreeNode(
                                  "Aggregate",
                                  "Operate on a collection of values but return a single, summarizing value",
                                  N,
                                  N,
                                  nBuiltInFunctions);

            // Built-in function leaves keep the call syntax in Prototype and the description in
            // Tip. A double-click inserts the syntax at the caret through InsertText, and hovering
            // shows the description.
            n =					new SqlTreeNode(
                                      "Avg",
                                      "Returns the average of the values in a group. Null values are ignored.",
                                      @"avg( [ ALL | DISTINCT ] expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Binary checksum",
                                      "Returns the binary checksum value computed over a row of a table or over a list " +
                                      "of expressions. BINARY_CHECKSUM can be used to detect changes to a row of a table.",
                                      @"binary_checksum ( * | expression [ ,…n ] )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Checksum",
                                      "Returns the checksum value computed over a row of a table, or over a " +
                                      "list of expressions. CHECKSUM is intended for use in building hash indices.",
                                      @"checkSum ( * | expression [ ,…n ] )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Checksum aggregate",
                                      "Returns the checksum of the values in a group. Null values are ignored.",
                                      @"checksum_agg ( [ ALL | DISTINCT ] expression )",
                                      N,
                                      p);

            // The syntax strings are inserted as written, optional parts in brackets included, so
            // the user edits them after insertion.
            n =					new SqlTreeNode(
                                      "Count",
                                      "Returns the number of non-null values in a group.",
                                      @"count ( { [ ALL | DISTINCT ] expression ] | * } )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Count big",
                                      "Returns the number of items in a group. COUNT_BIG works like the COUNT function. " +
                                      "The only difference between them is their return values: COUNT_BIG always returns a " +
                                      "bigint data type value. COUNT always returns an int data type value.",
                                      @"count_big ( { [ ALL | DISTINCT ] expression } | * )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Grouping",
                                      "Is an aggregate function that causes an additional column to be output with a " +
                                      "value of 1 when the row is added by either the CUBE or ROLLUP operator, or 0 when " +
                                      "the row is not the result of CUBE or ROLLUP. Grouping is allowed only in the select " +
                                      "list associated with a GROUP BY clause that contains either the CUBE or ROLLUP operator.",
                                      @"grouping ( column_name )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Max",
                                      "Returns the maximum of the values in a group. Null values are ignored.",
                                      @"max ( [ ALL | DISTINCT ] expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Minimum",
                                      "Returns the minimum of the values in a group. Null values are ignored.",
                                      @"min ( [ ALL | DISTINCT ] expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Sum",
                                      "Returns the sum of the values in a group. Null values are ignored.",
                                      @"sum ( [ ALL | DISTINCT ] expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Standard deviation",
                                      "Returns the statistical standard deviation of all values in the given expression.",
                                      @"stDev ( expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "STDEVP",
                                      "Returns the statistical standard deviation for the population for all " +
                                      "values in the given expression.",
                                      @"stDevP ( expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Variance",
                                      "Returns the statistical variance of all values in the given expression.",
                                      @"var ( expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "VARP",
                                      "Returns the statistical variance for the population for all values " +
                                      "in the given expression.",
                                      @"varP ( expression )",
                                      N,
                                      p);

            // Cursor functions:

            p =				new SqlTreeNode(
                                  "Cursor",
                                  "Returns information about cursors",
                                  N,
                                  N,
                                  nBuiltInFunctions);

            // Names beginning with @@ are inserted as they are; InsertText only adds a leading
            // space when needed.
            n =					new SqlTreeNode(
                                      "@@Cursor_rows",
                                      "Returns the number of qualifying rows currently in the last cursor " +
                                      "opened on the connection",
                                      @"@@cursor_rows",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Cursor_status",
                                      "A scalar function that allows the caller of a stored procedure to " +
                                      "determine whether or not the procedure has returned a cursor and " +
                                      "result set for a given parameter.",
                                      @"cursor_status( < cursor_name > | < cursor_variable > )",
                                      N,
                                      p);

            // The status meanings are listed in the tooltip text because nothing else in the tree
            // carries them.
            n =					new SqlTreeNode(
                                      "@@Fetch_status",
                                      "Returns the status of the last cursor FETCH statement issued against " +
                                      "any cursor currently opened by the connection. " +
                                      "0 = Success, -1 = Reached End of rowset, -2 = Row deleted",
                                      @"@@fetch_status",
                                      N,
                                      p);

            // Date and Time:

            p =				new SqlTreeNode(
                                  "Date and Time",
                                  "Performs an operation on a date and time input value and returns either " +
                                  "a string, numeric, or date and time value",
                                  N,
                                  N,
                                  nBuiltInFunctions);

            // The date part alternatives are spelled out in the prototype itself, so the user
            // deletes the ones not wanted after insertion.
            n =					new SqlTreeNode(
                                      "Date add",
                                      "Returns a new datetime value based on adding an interval to the " +
                                      "specified date.",
                                      @"dateAdd( yyyy | yy | qq | q | mm | m | dy | d | dd | wk | ww | " +
                                      "hh | mi | n | ss | s | ms , number, date )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Date difference",
                                      "Returns the number of date and time boundaries crossed between two " +
                                      "specified dates.",
                                      @"dateDiff( yyyy | yy | qq | q | mm | m | dy | d | dd | wk | ww | " +
                                      "hh | mi | n | ss | s | ms , start_date, end_date )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Date name",
                                      "Returns a character string representing the specified datepart " +
                                      "of the specified date.",
                                      @"dateName( yyyy | yy | qq | q | mm | m | dy | d | dd | wk | ww | " +
                                      "hh | mi | n | ss | s | ms , date )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Date part",
                                      "Returns an integer representing the specified datepart of the " +
                                      "specified date.",
                                      @"datePart( yyyy | yy | qq | q | mm | m | dy | d | dd | wk | ww | " +
                                      "hh | mi | n | ss | s | ms , date )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Day",
                                      "Returns an integer representing the day datepart of the specified date.",
                                      @"day( date )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Get date",
                                      "Returns the current system date and time in the Microsoft® SQL Server™ " +
                                      "standard internal format for datetime values.",
                                      @"getDate()",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Get UTC date",
                                      "Returns the datetime value representing the current UTC time " +
                                      "(Universal Time Coordinate or Greenwich Mean Time). The current UTC " +
                                      "time is derived from the current local time and the time zone setting " +
                                      "in the operating system of the computer on which SQL Server is running.",
                                      @"getUtcDate()",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Month",
                                      "Returns an integer representing the month datepart of the specified date.",
                                      @"month( date )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Year",
                                      "Returns an integer representing the year datepart of the specified date.",
                                      @"year( date )",
                                      N,
                                      p);

            // Mathematical functions:

            SqlTreeNode mf;

            // The Mathematical node is kept in its own variable because p is reused for each of
            // its sub-groups, and Random is attached directly to it at the end.
            mf =					new SqlTreeNode(
										"Mathematical",
										"Performs a calculation based on input values provided as parameters" +
										" to the function, and returns a numeric value",
										N,
										N,
										nBuiltInFunctions);

            // Each sub-group such as Sign is created under mf and then filled through p until p is
            // reassigned.
            p =				new SqlTreeNode(
                                  "Sign",
                                  "Dealing with positive and negative numbers",
                                  N,
                                  N,
                                  mf);

            n =					new SqlTreeNode(
                                      "Absolute",
                                      "Returns the absolute, positive value of the given numeric expression.",
                                      @"abs( numeric_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Sign",
                                      "Returns the positive (+1), zero (0), or negative (-1) sign of the given expression.",
                                      @"sign( numeric_expression ) ",
                                      N,
                                      p);

            p =				new SqlTreeNode(
                                  "Rounding",
                                  "Dealing with fractions",
                                  N,
                                  N,
                                  mf);

            n =					new SqlTreeNode(
                                      "Ceiling",
                                      "Returns the smallest integer greater than, or equal to, the given " +
                                      "numeric expression.",
                                      @"ceiling( numeric_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Round",
                                      "Returns a numeric expression, rounded to the specified length or precision.",
                                      @"round( numeric_expression , length [ , function ] ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Floor",
                                      "Returns the largest integer less than or equal to the given numeric expression.",
                                      @"floor( numeric_expression ) ",
                                      N,
                                      p);

            p =				new SqlTreeNode(
                                  "Powers",
                                  "Dealing with scales",
                                  N,
                                  N,
                                  mf);

            n =					new SqlTreeNode(
                                      "Exponent",
                                      "Returns the exponential value of the given float expression.",
                                      @"exp( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Log base e",
                                      "Returns the natural logarithm of the given float expression.",
                                      @"log( float_expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Log base 10",
                                      "Returns the base-10 logarithm of the given float expression.",
                                      @"log10( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Power",
                                      "Returns the value of the given expression to the specified power.",
                                      @"power( numeric_expression , y ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Square",
                                      "Returns the square of the given expression.",
                                      @"square( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Square root",
                                      "Returns the square root of the given expression.",
                                      @"sqrt( float_expression ) ",
                                      N,
                                      p);

            p =				new SqlTreeNode(
                                  "Trigonometry",
                                  "Deals with angles and triangles",
                                  N,
                                  N,
                                  mf);

            n =					new SqlTreeNode(
                                      "Pi",
                                      "Returns the constant value of PI.",
                                      @"pi()",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Degrees",
                                      "Given an angle in radians, returns the corresponding angle in degrees.",
                                      @"degrees( numeric_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Radians",
                                      "Returns radians when a numeric expression, in degrees, is entered.",
                                      @"radians( numeric_expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Sine",
                                      "Returns the trigonometric sine of the given angle (in radians) in an " +
                                      "approximate numeric (float) expression.",
                                      @"sin( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Cosine",
                                      "A mathematic function that returns the trigonometric cosine of the given " +
                                      "angle (in radians) in the given expression.",
                                      @"cos( float_expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Tangent",
                                      "Returns the tangent of the input expression.",
                                      @"TAN( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Cotangent",
                                      "A mathematic function that returns the trigonometric cotangent of the " +
                                      "specified angle (in radians) in the given float expression.",
                                      @"cot( float_expression )",
                                      N,
                                      p);

            // The parent argument is evaluated before p is reassigned, so Inverse is created
            // inside Trigonometry and the four arc functions below are nested one level deeper,
            // under Inverse.
            p =					new SqlTreeNode(
										"Inverse",
										"Performs a reverse calculations",
										N,
										N,
										p);

            n =					new SqlTreeNode(
                                      "Arccosine",
                                      "Returns the angle, in radians, whose cosine is the given float expression; " +
                                      "also called arccosine.",
                                      @"aCos( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Arcsine",
                                      "Returns the angle, in radians, whose sine is the given float expression " +
                                      "(also called arcsine).",
                                      @"aSin( float_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Arctangent",
                                      "Returns the angle in radians whose tangent is the given float expression " +
                                      "(also called arctangent).",
                                      @"aTan( float_expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Arctangent 2",
                                      "Returns the angle, in radians, whose tangent is between the two given " +
                                      "float expressions (also called arctangent).",
                                      @"atn2( float_expression , float_expression ) ",
                                      N,
                                      p);

            // Random hangs directly under Mathematical, beside the Sign, Rounding, Powers and
            // Trigonometry groups, not inside any of them.
            n =					new SqlTreeNode(
                                      "Random",
                                      "Returns a random float value from 0 through 1.",
                                      @"rand( [ seed ] ) ",
                                      N,
                                      mf);

            // Rowset functions:

            p =				new SqlTreeNode(
                                  "Rowset",
                                  "Can be used like table references in an SQL statement",
                                  N,
                                  N,
                                  nBuiltInFunctions);

            // Rowset entries describe functions used in a FROM clause. Their prototypes keep
            // placeholder arguments that the user replaces.
            n =					new SqlTreeNode(
                                      "Contains table",
                                      "Returns a table showing matches to single words and phrases, the proximity " +
                                      "of words within a certain distance of one another, or weighted matches. " +
                                      "CONTAINSTABLE can be referenced in the FROM clause of a SELECT statement as " +
                                      "if it were a regular table name.",
                                      @"containsTable( table , { searchcolumn | * } , ' < contains_search_condition > ' [ , top_n_by_rank ] )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Free text table",
                                      "Returns a table of zero, one, or more rows for those columns containing " +
                                      "character-based data types for values that match the meaning, but not the " +
                                      "exact wording, of the text in the specified freetext_string. FREETEXTTABLE " +
                                      "can be referenced in the FROM clause of a SELECT statement like a regular table name.",
                                      @"freeTextTable( table , { column | * } , 'freetext_string' [ , top_n_by_rank ] )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Open data source",
                                      "Provides ad hoc connection information as part of a four-part object " +
                                      "name without using a linked server name.",
                                      @"openDataSource( provider_name, OLE DB init_string )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Open query",
                                      "Executes the specified pass-through query on the given linked server, which " +
                                      "is an OLE DB data source. The OPENQUERY function can be referenced in the " +
                                      "FROM clause of a query as though it is a table name. The OPENQUERY function " +
                                      "can also be referenced as the target table of an INSERT, UPDATE, or DELETE " +
                                      "statement, subject to the capabilities of the OLE DB provider. Although the " +
                                      "query may return multiple result sets, OPENQUERY returns only the first one.",
                                      @"openQuery( linked_server , 'query' )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Open rowset",
                                      "Includes all connection information necessary to access remote data from an " +
                                      "OLE DB data source. This method is an alternative to accessing tables in a " +
                                      "linked server and is a one-time, ad hoc method of connecting and accessing " +
                                      "remote data using OLE DB. The OPENROWSET function can be referenced in the " +
                                      "FROM clause of a query as though it is a table name. The OPENROWSET function " +
                                      "can also be referenced as the target table of an INSERT, UPDATE, or DELETE " +
                                      "statement, subject to the capabilities of the OLE DB provider. Although the " +
                                      "query may return multiple result sets, OPENROWSET returns only the first one.",
                                      @"openRowset( 'provider_name', { 'datasource' ; 'user_id' ; 'password' | 'provider_string' } , { [ catalog. ] [ schema. ] object | 'query' } )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Open XML",
                                      "OPENXML provides a rowset view over an XML document. Because OPENXML is a " +
                                      "rowset provider, OPENXML can be used in Transact-SQL statements in which rowset " +
                                      "providers such as a table, view, or the OPENROWSET function can appear.",
                                      @"OPENXML(idoc int [in],rowpattern nvarchar[in],[flags byte[in]]) [WITH (SchemaDeclaration | TableName)]",
                                      N,
                                      p);

            // String functions:

            p =				new SqlTreeNode(
                                  "String",
                                  "Performs an operation on a string (char or varchar) input value and " +
                                  "returns a string or numeric value",
                                  N,
                                  N,
                                  nBuiltInFunctions);

            n =					new SqlTreeNode(
                                      "Ascii",
                                      "Returns the ASCII code value of the leftmost character of a character expression.",
                                      @"ascii( character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Char",
                                      "A string function that converts an int ASCII code to a character.",
                                      @"char( integer_expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Char Index",
                                      "Returns the starting position of the specified expression in a character string. ",
                                      @"charIndex( expression1 , expression2 [ , start_location ] )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Difference",
                                      "Returns the difference between the SOUNDEX values of two character expressions as an integer. ",
                                      @"difference( character_expression , character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Left",
                                      "Returns the left part of a character string with the specified number of characters.",
                                      @"left( character_expression , integer_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Len",
                                      "Returns the number of characters, rather than the number of bytes, of the given string expression, " +
                                      "excluding trailing blanks.",
                                      @"len( string_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Lower",
                                      "Returns a character expression after converting uppercase character data to lowercase.",
                                      @"lower( character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Left trim",
                                      "Returns a character expression after removing leading blanks.",
                                      @"lTrim( character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "National char",
                                      "Returns the Unicode character with the given integer code, as defined by the Unicode standard.",
                                      @"nChar( integer_expression ) ",
                                      N,
                                      p);

            // The same function is listed again under Text and Image. The two are independent
            // nodes with their own text.
            n =					new SqlTreeNode(
                                      "Pat index",
                                      "Returns the starting position of the first occurrence of a pattern in a specified expression, " +
                                      "or zeros if the pattern is not found, on all valid text and character data types.",
                                      @"patIndex( '%pattern%' , expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Replace",
                                      "Replaces all occurrences of the second given string expression in the first string expression with a third expression.",
                                      @"replace( 'string_expression1' , 'string_expression2' , 'string_expression3' )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "QuoteName",
                                      "Returns a Unicode string with the delimiters added to make the input string a valid Microsoft® SQL " +
                                      "Server™ delimited identifier.",
                                      @"quoteName( 'character_string' [ , 'quote_character' ] ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Replicate",
                                      "Repeats a character expression for a specified number of times.",
                                      @"replicate( character_expression , integer_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Reverse",
                                      "Returns the reverse of a character expression.",
                                      @"reverse( character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Right",
                                      "Returns the right part of a character string with the specified number of characters.  ",
                                      @"right( character_expression , integer_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Right trim",
                                      "Returns a character string after truncating all trailing blanks.",
                                      @"rTrim( character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Soundex",
                                      "Returns a four-character (SOUNDEX) code to evaluate the similarity of two strings.",
                                      @"soundEx( character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Space",
                                      "Returns a string of repeated spaces.",
                                      @"space( integer_expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Str",
                                      "Returns character data converted from numeric data.",
                                      @"str( float_expression [ , length [ , decimal ] ] ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Stuff",
                                      "Deletes a specified length of characters and inserts another set of " +
                                      "characters at a specified starting point.",
                                      @"stuff( character_expression , start , length , character_expression ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Substring",
                                      "Returns part of a character, binary, text, or image expression. For more information about the valid " +
                                      "Microsoft® SQL Server™ data types that can be used with this function, see Data Types. ",
                                      @"subString( expression , start , length ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Unicode",
                                      "Returns the integer value, as defined by the Unicode standard, for the first character of the input expression. ",
                                      @"unicode( 'ncharacter_expression' ) ",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Upper",
                                      "Returns a character expression with lowercase character data converted to uppercase.",
                                      @"upper( character_expression )",
                                      N,
                                      p);

            // Text and image functions:

            p =				new SqlTreeNode(
                                  "Text and Image",
                                  "Performs an operation on a text or image input values or column, " +
                                  "and returns information about the value",
                                  N,
                                  N,
                                  nBuiltInFunctions);

            // Second listing of the pattern search, kept under the text and image group alongside
            // the pointer functions.
            n =					new SqlTreeNode(
                                      "Pat index",
                                      "Returns the starting position of the first occurrence of a pattern in a specified expression, or zeros if the " +
                                      "pattern is not found, on all valid text and character data types.",
                                      @"patIndex( '%pattern%' , expression )",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Text pointer",
                                      "Returns the text-pointer value that corresponds to a text, ntext, or image column in varbinary format. " +
                                      "The retrieved text pointer value can be used in READTEXT, WRITETEXT, and UPDATETEXT statements.",
                                      @"textPtr(column)",
                                      N,
                                      p);

            n =					new SqlTreeNode(
                                      "Text valid",
                                      "A text, ntext, or image function that checks whether a given text pointer is valid.",
                                      @"textValid( 'table.column' , text_ ptr )",
                                      N,
                                      p);

            // Cursor:

            n =					new SqlTreeNode(
                                      "Cursor",
                                      "A mechanism for processing rows of a query one at a time",
                                      @"
	Declare ""cursorname"" cursor
	[ local | global ]
	[ forward_only | scroll ]
	[ static | keyset | dynamic | fast_forward ]
	[ read_only | scroll_locks | optimistic ]
	for 
		Select		…
		from		…
			with	(TabLockX)
		where		…
	[ for update [ of column_name [ ,…n ] ] ]
	[ for read only ]

	Open ""cursorname""
	While 1=1 begin
		Fetch next from ""cursorname"" into @…
		If @@fetch_status <> 0 break
		…
	end

	Close ""cursorname""
	Deallocate ""cursorname""
",
                                      N,
                                      nTransactSqlGrammar);

            // Select:

            n =					new SqlTreeNode(
                                      "Select",
                                      "A mechanism for querying table(s) to return one or more rows",
                                      @"
	Select		* --< column >
				-- ,…
	from		< table | view | table-valued-function … >	as A
		with	(tabLockX)
/*	inner join	< table | view | table-valued-function … >	as B
		with	(tabLockX)
		on		A.< field > = B.< field > */
/*	where		…
		and		… = … */
--	order by	1,2,3
",
                                      N,
                                      nTransactSqlGrammar);

            // Transaction:

            n =					new SqlTreeNode(
                                      "Transaction",
                                      "Ensures all statements within a block succeed. If any one of them fails, " +
                                      "the rest are all rolled back to the starting position before the block.",
                                      @"
	Begin transaction
		…
	Commit transaction
",
                                      N,
                                      nTransactSqlGrammar);

            // Each node's CheckImages ran when that node was built, before its children existed.
            // This final pass sets every root and, recursively, every descendant to the image that
            // matches its complete contents.
            foreach (SqlTreeNode n1 in tvDatabase.Nodes)
            {
                n1.CheckImages();
            }
        }

		/// <summary>
		/// Collapses every root and recomputes icons inside BeginUpdate and EndUpdate, so the tree
		/// repaints once instead of once per node.
		/// </summary>
		private void ResetTree()
		{
			tvDatabase.BeginUpdate();

			foreach (SqlTreeNode n in tvDatabase.Nodes)
			{
				n.Expanded = false;
				n.CheckImages();
			}

			tvDatabase.EndUpdate();
		}

		/// <summary>
		/// Reads the catalog for one group node. It maps the group to a sysObjects type code, lists
		/// matching objects with their owners, and adds a node per object with a child per column.
		/// It then builds each object's prototype, drop statement and editable body before
		/// refreshing icons. It returns at the type check for any node outside the six catalog
		/// groups.
		/// </summary>
		private void PopulateTree(fcSql db, SqlTreeNode parent)
		{
			// Keeps the passed connection as the control's own. The expand handler passes this.db,
			// so this is normally the same object.
			this.db =  db;

			tvDatabase.BeginUpdate();
			// The wait cursor stays until the end of the method, when Cursor is set back to null.
			this.Cursor = Cursors.WaitCursor;

			SqlTreeNode n = null;
			SqlTreeNode tmp = null;

			int id, i;
			string name, columnName, sql, dataType,  type;
			string owner;
			string cmtext;

			// The codes are the standard sysObjects type values: FN scalar function, IF inline
			// table function, TF table function, P procedure, U user table, V view.
			if (parent == nScalarFunctions) 
			{
				type = "FN";
			} else if (parent == nInlineTableFunctions) {
				type = "IF";
			} else if (parent == nTableFunctions) {
				type = "TF";
			} else if (parent == nProcedures) {
				type = "P";
			} else if (parent == nTables) {
				type = "U";
				// Only Tables is cleared here, to drop its "loading..." placeholder. The other
				// groups keep their template and append objects after it; their stale lists are
				// removed by the collapse handler instead.
				nTables.ClearChildren();
			} else if (parent == nViews) {
				type = "V";
			} else {
				return;
			}

			// Joins each object to its owning user through uid so the owner name can qualify
			// prototypes. The type value comes only from the fixed codes above, and results are
			// ordered by object name.
			sql = "\r\nSelect		o.id,o.name,o.type,u.name \r\n" +
				"from		sysObjects o \r\n" +
				"inner join	sysUsers u \r\n" +
				"	on		u.uid = o.uid \r\n" +
				"where		type = '" + type + "'\r\n" +
				"order by	o.name";

			// Row columns by position: 0 object id, 1 object name, 2 type code, 3 owner name.
			foreach (DataRow d in db.GetTable(sql).Rows)
			{
				id = (int) d[0];
				name = (string) d[1];
				owner = (string) d[3];
				// The catalog type column is fixed-width, so a one-letter code such as P comes
				// back padded. Trimming and uppercasing lets the switch below match it.
				type = ((string) d[2]).Trim().ToUpper();

				// Objects whose names start with "sys" or "dt_", and the one named exactly
				// "dtproperties", are skipped.
				if (name.StartsWith("sys")
					|| name.StartsWith("dt_")
					|| name == "dtproperties") 
					continue;

				// One node per object, created with empty Tip, Prototype, Content and Removal,
				// which the loop below fills.
				n =					new SqlTreeNode(name, parent);
				n.Owner =			owner;
				n.Typ =				type;

				if (currentItem == name)
				{
					tvDatabase.SelectedNode = n;
				}

				// Lists the object's columns, or a routine's parameters, with type names. The left
				// join to sysForeignKeys makes constId non-null when a foreign key references the
				// column. Either join can return a column more than once, which the colOrder check
				// below absorbs.
				sql = "\r\nSelect             a.name, b.name as type, a.length, a.status, c.constId, a.colOrder \r\n" +
					"from               sysColumns a \r\n" +
					"inner join         sysTypes b ON b.xType = a.xType \r\n" +
					"left outer join    sysForeignKeys c ON c.rKeyId=a.id AND c.rKey=a.colId \r\n" +
					"where              a.id=" + id.ToString() + " \r\n" +
					"order by           colOrder";

				// Starts below any real colOrder, so the first row is always taken.
				int lastColOrder = -100;
				foreach (DataRow r in db.GetTable(sql).Rows)
				{
					columnName =	(string) r[0];
					dataType =	(string) r[1];

					int colOrder = Convert.ToInt32(r[5]);

					// Keeps only the first row for each colOrder. Rows with colOrder 1, 1, 2
					// produce two nodes, because the repeated 1 is skipped.
					if (lastColOrder != colOrder)
					{
						lastColOrder = colOrder;

						// Character and binary types get the stored length appended. That length
						// is in bytes, so an nvarchar column of 20 characters shows as
						// nvarchar(40).
						if (dataType.IndexOf("char") >= 0
							|| dataType.IndexOf("binary") >= 0) 
						{
							i = Convert.ToInt32(r[2]);
							dataType += "(" + i.ToString() + ")";
						}

						// Bit 0x80 of status adds identity; only when it is clear does bit 0x8 add
						// null. A status of 0x88 therefore shows just " identity".
						i = Convert.ToInt32(r[3]);
						if ((i & 0x80) > 0)
							dataType += " identity";
						else if ((i & 0x8) > 0)
							dataType += " null";

						// This label is appended whenever the sysForeignKeys join found a row,
						// that is, whenever some foreign key references this column.
						if (!r.IsNull(4))
							dataType += " primary key";

						// Names starting with @ are routine parameters and are folded into the
						// object's Tip and Prototype instead of becoming children. An empty name
						// is a function's return value and is shown as "(returns)".
						if (columnName.Length == 0 || ! columnName.StartsWith("@")) 
						{
							string s = "";
							if (columnName.Length == 0)
								columnName = "(returns)";
							else
								s = "." + fcSql.SafeSqlName(columnName);

							// The column's type becomes its tooltip. Its prototype is only the
							// ".name" suffix for now; the parent's prototype is put in front of it
							// further down.
							tmp =				new SqlTreeNode(columnName, dataType, s, "", n);
							if (currentItem == name)
							{
								tvDatabase.SelectedNode = tmp;
							}
						} else {
							// Each parameter is appended with a leading ", ", which is cut off
							// once the loop ends.
							n.Tip += ", " + columnName + " " + dataType;
							n.Prototype += ", " + columnName;
						}
					}
				}
				// Removes the first ", " (two characters). ", @a int, @b varchar(10)" becomes "@a
				// int, @b varchar(10)". Tip starts empty, so the check only fires when parameters
				// were added.
				if (n.Tip.StartsWith(","))
				{
					n.Tip = n.Tip.Substring(2);
				}
				if (n.Prototype.StartsWith(","))
				{
					n.Prototype = n.Prototype.Substring(2);
				}

				switch (type)
				{
					case "IF":
					case "FN":
					case "TF":
						// Function drop statements use the owner in brackets and the object name
						// as stored.
						n.Removal = String.Format(
							@"
	Drop function [{1}].{2}",
							id, owner, name);

						// For owner dbo with parameters @from and @to this gives "[dbo].X(@from,
						// @to)", where X is what SafeSqlName returns for the name.
						n.Prototype = String.Format(
							"[{0}].{1}({2})",
							owner, fcSql.SafeSqlName(name), n.Prototype);
						break;
					case "P":
						n.Removal = String.Format(
							@"
	Drop procedure [{1}].{2}",
							id, owner, name);

						// Procedures get an exec call with parameters after a space: "exec [dbo].X
						// @from, @to".
						n.Prototype = String.Format(
							"exec [{0}].{1} {2}",
							owner, fcSql.SafeSqlName(name), n.Prototype);
						break;
					case "U":
						// Tables get no drop statement, so the Remove menu item stays disabled for
						// them.
						n.Removal = null;

						n.Prototype = String.Format(
							"[{0}].{1}",
							owner, fcSql.SafeSqlName(name));
						break;
					case "V":
						// Views whose names start with "buildingblock", in any case, keep the
						// empty Prototype and Removal from Init. Both menu items stay disabled,
						// and their columns' prototypes are just ".column".
						if (!name.ToLower().StartsWith("buildingblock"))
						{
							n.Removal = String.Format(
								@"
	Drop view [{1}].{2}",
								id, owner, fcSql.SafeSqlName(name));

							n.Prototype = String.Format(
								"[{0}].{1}",
								owner, fcSql.SafeSqlName(name));
						}
						break;
				}

				// Puts the object prototype in front of each child's suffix: "[dbo].X" plus ".Y"
				// gives "[dbo].X.Y". The "(returns)" child has an empty suffix, so it receives the
				// object's call text itself.
				foreach (SqlTreeNode n1 in n.Nodes)
				{
					n1.Prototype = n.Prototype + n1.Prototype;
				}

				// Long definitions are stored in several syscomments rows; ordering by colid and
				// concatenating rebuilds the full text. A DBNull value becomes null through the as
				// cast and adds nothing.
				cmtext = "";
				sql = String.Format("select text from syscomments where id={0} order by colid", id);
				foreach (DataRow r in db.GetTable(sql).Rows)
				{
					cmtext += r[0] as string;
				}

				if (cmtext.Length > 0)
				{
					string s = cmtext.ToLower();
					// Rewrites only the first "create" found, and only when it stands as a word:
					// at the start or after whitespace or a control character, and followed by the
					// end or whitespace. "\r\nCREATE PROCEDURE p" becomes "\r\nAlter PROCEDURE p".
					// If that first match fails the test, no later occurrence is tried.
					i = s.IndexOf("create");
					if (i>=0 && (i==0 || s[i-1]<=' '))
						if (i+6 >= s.Length || s[i+6] <= ' ')
						{
							// The search ran on a lowercased copy, but the splice is built from
							// the original text, so everything except the keyword keeps its case.
							s = "";
							if (i > 0)
								s = cmtext.Substring(0, i);

							s += "Alter";
							s += cmtext.Substring(i + 6);

							cmtext = s;
						}

					n.Content = cmtext;
				} else {
					// Objects with no stored text, such as user tables, get null Content, so the
					// Edit menu item is disabled for them.
					n.Content = null;
				}
			}

			// Recomputes icons for the whole tree, because nodes gained children and prototypes
			// only after they were built.
			foreach (SqlTreeNode n1 in tvDatabase.Nodes)
			{
				n1.CheckImages();
			}

			tvDatabase.EndUpdate();
			// Clearing the cursor lets the control fall back to its default after the wait cursor.
			this.Cursor = null;
		}

		#endregion

		#region Control overrides and code

		/// <summary>
		/// Releases the designer container's components before the base control disposes its child
		/// controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout and event wiring. BeforeExpand runs the expand handler, so catalog
		/// groups are filled before they open, and BeforeCollapse runs the trimming handler. The
		/// preview panel starts hidden, the timer starts enabled, and the toolbar gets shortcuts
		/// Ctrl+E, Ctrl+B, Ctrl+F and Ctrl+T.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fcSqlEditor));
            ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
            this.pLeft = new DevExpress.XtraEditors.PanelControl();
            this.gDatabase = new DevExpress.XtraEditors.GroupControl();
            this.tvDatabase = new fcSqlEditor.SqlTree();
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.cmTree = new System.Windows.Forms.ContextMenu();
            this.miPrototype = new System.Windows.Forms.MenuItem();
            this.miContent = new System.Windows.Forms.MenuItem();
            this.miRemove = new System.Windows.Forms.MenuItem();
            this.IconList = new System.Windows.Forms.ImageList(this.components);
            this.Splitter1 = new DevExpress.XtraEditors.SplitterControl();
            this.pPreview = new DevExpress.XtraEditors.PanelControl();
            this.tabs = new DevExpress.XtraTab.XtraTabControl();
            this.tabMessages = new DevExpress.XtraTab.XtraTabPage();
            this.txtError = new System.Windows.Forms.RichTextBox();
            this.tabGrid = new DevExpress.XtraTab.XtraTabPage();
            this.grid = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Splitter2 = new DevExpress.XtraEditors.SplitterControl();
            this.pRight = new DevExpress.XtraEditors.PanelControl();
            this.gEdit = new DevExpress.XtraEditors.GroupControl();
            this.txtSQL = new fcSyntaxEditor();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.sqlCommandBar = new DevExpress.XtraBars.Bar();
            this.cmdQuery = new DevExpress.XtraBars.BarButtonItem();
            this.previousResultButton = new DevExpress.XtraBars.BarButtonItem();
            this.nextResultsetButton = new DevExpress.XtraBars.BarButtonItem();
            this.toggleResultsetButton = new DevExpress.XtraBars.BarCheckItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.pLeft)).BeginInit();
            this.pLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gDatabase)).BeginInit();
            this.gDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tvDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pPreview)).BeginInit();
            this.pPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabs)).BeginInit();
            this.tabs.SuspendLayout();
            this.tabMessages.SuspendLayout();
            this.tabGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pRight)).BeginInit();
            this.pRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gEdit)).BeginInit();
            this.gEdit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // pLeft
            // 
            this.pLeft.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pLeft.Controls.Add(this.gDatabase);
            this.pLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pLeft.Location = new System.Drawing.Point(0, 26);
            this.pLeft.Name = "pLeft";
            this.pLeft.Padding = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.pLeft.Size = new System.Drawing.Size(172, 326);
            this.pLeft.TabIndex = 16;
            // 
            // gDatabase
            // 
            this.gDatabase.Controls.Add(this.tvDatabase);
            this.gDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gDatabase.Location = new System.Drawing.Point(5, 5);
            this.gDatabase.Name = "gDatabase";
            this.gDatabase.Size = new System.Drawing.Size(167, 316);
            this.gDatabase.TabIndex = 12;
            this.gDatabase.Text = "&Database Items";
            // 
            // tvDatabase
            // 
            this.tvDatabase.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tvDatabase.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.tvDatabase.ContextMenu = this.cmTree;
            this.tvDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvDatabase.Location = new System.Drawing.Point(2, 20);
            this.tvDatabase.Name = "tvDatabase";
            this.tvDatabase.OptionsView.ShowColumns = false;
            this.tvDatabase.OptionsView.ShowHorzLines = false;
            this.tvDatabase.OptionsView.ShowIndicator = false;
            this.tvDatabase.OptionsView.ShowVertLines = false;
            this.tvDatabase.SelectedNode = null;
            this.tvDatabase.Size = new System.Drawing.Size(163, 294);
            this.tvDatabase.StateImageList = this.IconList;
            this.tvDatabase.TabIndex = 0;
            this.tvDatabase.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvDatabase_MouseDown);
            this.tvDatabase.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.tvDatabase_AfterSelect);
            this.tvDatabase.BeforeCollapse += new DevExpress.XtraTreeList.BeforeCollapseEventHandler(this.tvDatabase_AfterCollapse);
            this.tvDatabase.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.tvDatabase_AfterExpand);
            this.tvDatabase.DoubleClick += new System.EventHandler(this.tvDatabase_DoubleClick);
            this.tvDatabase.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvDatabase_MouseMove);
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "treeListColumn1";
            this.treeListColumn1.FieldName = "treeListColumn1";
            this.treeListColumn1.MinWidth = 27;
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.OptionsColumn.AllowEdit = false;
            this.treeListColumn1.OptionsColumn.AllowMove = false;
            this.treeListColumn1.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // cmTree
            // 
            this.cmTree.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miPrototype,
            this.miContent,
            this.miRemove});
            this.cmTree.Popup += new System.EventHandler(this.cmTree_Popup);
            // 
            // miPrototype
            // 
            this.miPrototype.Index = 0;
            this.miPrototype.Shortcut = System.Windows.Forms.Shortcut.CtrlIns;
            this.miPrototype.Text = "&Insert Item…";
            this.miPrototype.Click += new System.EventHandler(this.miPrototype_Click);
            // 
            // miContent
            // 
            this.miContent.Index = 1;
            this.miContent.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.miContent.Text = "&Edit Item…";
            this.miContent.Click += new System.EventHandler(this.miContent_Click);
            // 
            // miRemove
            // 
            this.miRemove.Enabled = false;
            this.miRemove.Index = 2;
            this.miRemove.Text = "&Remove Item...";
            this.miRemove.Click += new System.EventHandler(this.miRemove_Click);
            // 
            // IconList
            // 
            this.IconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("IconList.ImageStream")));
            this.IconList.TransparentColor = System.Drawing.Color.Transparent;
            this.IconList.Images.SetKeyName(0, "");
            this.IconList.Images.SetKeyName(1, "");
            this.IconList.Images.SetKeyName(2, "");
            this.IconList.Images.SetKeyName(3, "");
            this.IconList.Images.SetKeyName(4, "");
            // 
            // Splitter1
            // 
            this.Splitter1.Location = new System.Drawing.Point(172, 26);
            this.Splitter1.Name = "Splitter1";
            this.Splitter1.Size = new System.Drawing.Size(6, 326);
            this.Splitter1.TabIndex = 18;
            this.Splitter1.TabStop = false;
            // 
            // pPreview
            // 
            this.pPreview.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pPreview.Controls.Add(this.tabs);
            this.pPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pPreview.Location = new System.Drawing.Point(0, 358);
            this.pPreview.Name = "pPreview";
            this.pPreview.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.pPreview.Size = new System.Drawing.Size(616, 200);
            this.pPreview.TabIndex = 19;
            this.pPreview.Visible = false;
            // 
            // tabs
            // 
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.HeaderAutoFill = DevExpress.Utils.DefaultBoolean.True;
            this.tabs.Location = new System.Drawing.Point(0, 4);
            this.tabs.Name = "tabs";
            this.tabs.SelectedTabPage = this.tabMessages;
            this.tabs.Size = new System.Drawing.Size(616, 196);
            this.tabs.TabIndex = 6;
            this.tabs.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabMessages,
            this.tabGrid});
            // 
            // tabMessages
            // 
            this.tabMessages.Controls.Add(this.txtError);
            this.tabMessages.Name = "tabMessages";
            this.tabMessages.Size = new System.Drawing.Size(607, 165);
            this.tabMessages.Text = "Messages";
            // 
            // txtError
            // 
            this.txtError.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtError.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtError.ForeColor = System.Drawing.Color.Maroon;
            this.txtError.Location = new System.Drawing.Point(0, 0);
            this.txtError.Name = "txtError";
            this.txtError.Size = new System.Drawing.Size(607, 165);
            this.txtError.TabIndex = 1;
            this.txtError.Text = "";
            this.txtError.WordWrap = false;
            // 
            // tabGrid
            // 
            this.tabGrid.Controls.Add(this.grid);
            this.tabGrid.Name = "tabGrid";
            this.tabGrid.Size = new System.Drawing.Size(607, 165);
            this.tabGrid.Text = "Data";
            // 
            // grid
            // 
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MainView = this.gridView1;
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(607, 165);
            this.grid.TabIndex = 0;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.BestFitMaxRowCount = 10;
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView1.GridControl = this.grid;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsView.ColumnAutoWidth = false;
            // 
            // Splitter2
            // 
            this.Splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Splitter2.Location = new System.Drawing.Point(0, 352);
            this.Splitter2.Name = "Splitter2";
            this.Splitter2.Size = new System.Drawing.Size(616, 6);
            this.Splitter2.TabIndex = 20;
            this.Splitter2.TabStop = false;
            // 
            // pRight
            // 
            this.pRight.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pRight.Controls.Add(this.gEdit);
            this.pRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pRight.Location = new System.Drawing.Point(178, 26);
            this.pRight.Name = "pRight";
            this.pRight.Padding = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.pRight.Size = new System.Drawing.Size(438, 326);
            this.pRight.TabIndex = 21;
            // 
            // gEdit
            // 
            this.gEdit.Controls.Add(this.txtSQL);
            this.gEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gEdit.Location = new System.Drawing.Point(0, 5);
            this.gEdit.Name = "gEdit";
            this.gEdit.Size = new System.Drawing.Size(433, 316);
            this.gEdit.TabIndex = 1;
            this.gEdit.Text = "S&QL Workpad (Press Ctrl+E to execute selection)";
            // 
            // txtSQL
            // 
            this.txtSQL.Border = new ActiproSoftware.Drawing.SimpleBorder(ActiproSoftware.Drawing.SimpleBorderStyle.Solid, System.Drawing.SystemColors.ControlDark);
            this.txtSQL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSQL.Document = document1;
            this.txtSQL.IndicatorMarginBackgroundFill = new ActiproSoftware.Drawing.TwoColorLinearGradient(System.Drawing.Color.FromArgb(234, 228, 213), System.Drawing.Color.White, 0F, ActiproSoftware.Drawing.TwoColorLinearGradientStyle.Horizontal, ActiproSoftware.Drawing.BackgroundFillRotationType.NoRotation);
            this.txtSQL.IndicatorMarginBorderColor = System.Drawing.Color.FromArgb(234, 228, 213);
            this.txtSQL.IndicatorMarginBorderDashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            this.txtSQL.LineNumberMarginVisible = true;
            this.txtSQL.Location = new System.Drawing.Point(2, 20);
            this.txtSQL.Name = "txtSQL";
            this.txtSQL.Size = new System.Drawing.Size(429, 294);
            this.txtSQL.TabIndex = 2;
            this.txtSQL.TextAreaBackgroundFill = new ActiproSoftware.Drawing.TwoColorLinearGradient(System.Drawing.Color.White, System.Drawing.Color.LightYellow, 0F, ActiproSoftware.Drawing.TwoColorLinearGradientStyle.Horizontal, 1F, 1F, ActiproSoftware.Drawing.BackgroundFillRotationType.NoRotation);
            this.txtSQL.DocumentTextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(this.txtSQL_DocumentTextChanged);
            this.txtSQL.TokenMouseHover += new ActiproSoftware.SyntaxEditor.TokenMouseEventHandler(this.txtSQL_TokenMouseHover);
            this.txtSQL.Trigger += new ActiproSoftware.SyntaxEditor.TriggerEventHandler(this.txtSQL_Trigger);
            // 
            // Timer1
            // 
            this.Timer1.Enabled = true;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.sqlCommandBar});
            this.barManager1.Controller = this.barAndDockingController1;
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.cmdQuery,
            this.previousResultButton,
            this.nextResultsetButton,
            this.toggleResultsetButton});
            this.barManager1.MaxItemId = 4;
            // 
            // sqlCommandBar
            // 
            this.sqlCommandBar.BarName = "SQL Commands";
            this.sqlCommandBar.DockCol = 0;
            this.sqlCommandBar.DockRow = 0;
            this.sqlCommandBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.sqlCommandBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.cmdQuery),
            new DevExpress.XtraBars.LinkPersistInfo(this.previousResultButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.nextResultsetButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.toggleResultsetButton)});
            this.sqlCommandBar.OptionsBar.UseWholeRow = true;
            this.sqlCommandBar.Text = "SQL Commands";
            // 
            // cmdQuery
            // 
            this.cmdQuery.Caption = "Execute Selection";
            this.cmdQuery.Glyph = ((System.Drawing.Image)(resources.GetObject("cmdQuery.Glyph")));
            this.cmdQuery.Hint = "Ctrl+E Execute the selected text (or everything if nothing is selected)";
            this.cmdQuery.Id = 0;
            this.cmdQuery.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Control));
            this.cmdQuery.Name = "cmdQuery";
            this.cmdQuery.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cmdQuery_ItemClick);
            // 
            // previousResultButton
            // 
            this.previousResultButton.Caption = "barButtonItem2";
            this.previousResultButton.Glyph = ((System.Drawing.Image)(resources.GetObject("previousResultButton.Glyph")));
            this.previousResultButton.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("previousResultButton.GlyphDisabled")));
            this.previousResultButton.Hint = "Ctrl+B Back to previous result set";
            this.previousResultButton.Id = 1;
            this.previousResultButton.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.B | System.Windows.Forms.Keys.Control));
            this.previousResultButton.Name = "previousResultButton";
            this.previousResultButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.previousResultButton_ItemClick);
            // 
            // nextResultsetButton
            // 
            this.nextResultsetButton.Caption = "barButtonItem3";
            this.nextResultsetButton.Glyph = ((System.Drawing.Image)(resources.GetObject("nextResultsetButton.Glyph")));
            this.nextResultsetButton.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("nextResultsetButton.GlyphDisabled")));
            this.nextResultsetButton.Hint = "Ctrl+F Forward to next result set";
            this.nextResultsetButton.Id = 2;
            this.nextResultsetButton.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control));
            this.nextResultsetButton.Name = "nextResultsetButton";
            this.nextResultsetButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.nextResultsetButton_ItemClick);
            // 
            // toggleResultsetButton
            // 
            this.toggleResultsetButton.Caption = "barCheckItem1";
            this.toggleResultsetButton.Glyph = ((System.Drawing.Image)(resources.GetObject("toggleResultsetButton.Glyph")));
            this.toggleResultsetButton.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("toggleResultsetButton.GlyphDisabled")));
            this.toggleResultsetButton.Hint = "Ctrl+T Toggle result set display on/off";
            this.toggleResultsetButton.Id = 3;
            this.toggleResultsetButton.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.T | System.Windows.Forms.Keys.Control));
            this.toggleResultsetButton.Name = "toggleResultsetButton";
            this.toggleResultsetButton.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.toggleResultsetButton_CheckedChanged);
            // 
            // fcSqlEditor
            // 
            this.BackColor = System.Drawing.Color.FromArgb(234, 228, 213);
            this.Controls.Add(this.pRight);
            this.Controls.Add(this.Splitter1);
            this.Controls.Add(this.pLeft);
            this.Controls.Add(this.Splitter2);
            this.Controls.Add(this.pPreview);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "fcSqlEditor";
            this.Size = new System.Drawing.Size(616, 558);
            this.Load += new System.EventHandler(this.fcSqlEditor_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fcSqlEditor_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pLeft)).EndInit();
            this.pLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gDatabase)).EndInit();
            this.gDatabase.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tvDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pPreview)).EndInit();
            this.pPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabs)).EndInit();
            this.tabs.ResumeLayout(false);
            this.tabMessages.ResumeLayout(false);
            this.tabGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pRight)).EndInit();
            this.pRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gEdit)).EndInit();
            this.gEdit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region Control properties and code

		/// <summary>
		/// Must be set before a catalog group is expanded, a query is run or a member list is
		/// requested, because those paths use the stored object directly.
		/// </summary>
		public fcSql Database
		{
			get
			{
				return db;
			}
			set
			{
				db = value;
			}
		}

		/// <summary>
		/// Remembers the focused node's text so PopulateTree can restore the selection after a
		/// reload. When focus moves to nothing, the previous value is kept.
		/// </summary>
		private void tvDatabase_AfterSelect(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			if (tvDatabase.SelectedNode != null)
			{
				currentItem = tvDatabase.SelectedNode.Text;
			}
		}


		/// <summary>
		/// Ctrl+R and Ctrl+E both run the query. Ctrl+Space inserts the connection's owner name and
		/// then shows the member list as txtSQL_Trigger last filled it.
		/// </summary>
		private void fcSqlEditor_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.Control)
			{
				switch ((Keys)e.KeyValue)
				{
					case Keys.R:
					case Keys.E:
						ExecuteQuery();
						break;
					case Keys.Space:
						InsertText(fcSql.SafeSqlName(db.DBOwner));

						txtSQL.IntelliPrompt.MemberList.Show();

						break;
				}
			}
		}

		/// <summary>
		/// Replaces the whole document through the view's select, delete and insert steps. This
		/// raises DocumentTextChanged and so marks the control as edited.
		/// </summary>
		public void SetText(string text)
		{
			txtSQL.SelectedView.Selection.SelectAll();
			txtSQL.SelectedView.Delete();
			txtSQL.SelectedView.InsertText(text);
			txtSQL.Focus();
		}

		public bool Edited
		{
			get
			{
				return edited;
			}
		}

		private bool CheckSave()
		{
			return false;
		}

		/// <summary>
		/// Polls instead of reacting to events. With three result tables and curResult 2, next is
		/// disabled because 3 &lt; 3 is false, and previous is enabled.
		/// </summary>
		private void Timer1_Tick(object sender, System.EventArgs e)
		{
            cmdQuery.Enabled = txtSQL.Text.Length > 0;
            // Only the hint text changes between "Selection" and "All"; the button caption stays
            // as designed.
            string s = "&Execute " + (txtSQL.SelectedView.Selection.Length>0?"Selection":"All");
            cmdQuery.Hint = s;

            nextResultsetButton.Enabled = results.Tables.Count > 1 && curResult + 1 < results.Tables.Count;
            previousResultButton.Enabled = curResult > 0;
		}

		private void txtSQL_DocumentTextChanged(object sender, ActiproSoftware.SyntaxEditor.DocumentModificationEventArgs e)
		{
			edited = true;
		}

		/// <summary>
		/// The keys match token names from the loaded language definition. Any other token kind
		/// leaves the tooltip text unchanged.
		/// </summary>
		private void txtSQL_TokenMouseHover(object sender, ActiproSoftware.SyntaxEditor.TokenMouseEventArgs e)
		{
			switch (e.Token.Key)
			{
				case "ReservedWordToken":
					e.ToolTipText = "SQL Reserved Word";
					break;
				case "FunctionToken":
					e.ToolTipText = "Built-in SQL Function";
					break;
				case "OperatorToken":
					e.ToolTipText = "SQL Operator";
					break;
				case "DataTypeToken":
					e.ToolTipText = "Built-in SQL Data Type";
					break;
				case "SystemVariableToken":
					e.ToolTipText = "Built-in SQL System Variable";
					break;
				case "CommentDefaultToken":
				case "MultiLineCommentDefaultToken":
					e.ToolTipText = "User Comment";
					break;
			}
		}

		/// <summary>
		/// Builds a member list from the dotted name typed before the caret. The name parts are
		/// read as database, owner and object, each is resolved against the catalog, and the list
		/// shows columns, owned objects or login users depending on how far the name resolved.
		/// </summary>
		private void txtSQL_Trigger(object sender, ActiproSoftware.SyntaxEditor.TriggerEventArgs e)
		{
			ArrayList	names = new ArrayList();
			// Cleared first so a later Show, including the one from Ctrl+Space, only lists items
			// from this lookup.
			txtSQL.IntelliPrompt.MemberList.Clear();
            string key = e.Trigger.Key;

            if (key != null && key == "MemberListTrigger")
            {
                ActiproSoftware.SyntaxEditor.TokenStream stream;
                ActiproSoftware.SyntaxEditor.Token token;
                string s;
                // Starts the token stream at the token holding the character just before the
                // selection end.
                stream= txtSQL.Document.GetTokenStream(txtSQL.Document.Tokens.IndexOf(txtSQL.SelectedView.Selection.EndOffset -1));

                // Walks backwards, skipping bracket delimiters and gathering identifier and
                // bracketed-name tokens. The first token of any other kind sets Position to 0,
                // which ends the loop.
                while (stream.Position > 0)
                {
                    token = stream.ReadReverse();
                    s = txtSQL.Document.GetTokenText(token);

                    switch (token.Key)
                    {
                        case "SquareStringStartToken":
                        case "SquareStringEndToken":
                            break;
                        case "IdentifierToken":
                        case "SquareStringDefaultToken":
                            // Inserting at the front keeps the parts in reading order: for
                            // "Sales.dbo", Sales ends up first.
                            names.Insert(0, s);
                            break;
                        default:
                            stream.Position = 0;
                            break;
                    }
                }
			}

			if (names.Count == 0)
				return;

			string	database;
			int		uid = 0;
            // The default database name comes from the connection string, with "]" doubled so it
            // can sit inside square brackets in the queries below. A missing name becomes an empty
            // string.
            database = (((fcSqlConnectionString)db).Database ?? "").Replace("]", "]]");

            // Starts from the current user's uid in the default database, so a bare object name is
            // looked up under the caller's own owner.
            uid = Convert.ToInt32(db.GetFirstRow(
				String.Format("\r\nselect\t\tuid \r\nfrom\t\t[{0}]..sysUsers \r\nwhere\t\tname=Current_user",
					database))[0]);

            int		oid = 0;
			DataTable table = null;
			
			// Resolves each part in turn. With ["Sales", "dbo"], Sales matches sysDatabases and
			// becomes the database, and dbo matches a login user there, giving its uid and a list
			// of dbo's objects. A single part that names a database clears uid, so that database's
			// users are listed.
			for (int i = 0; i < names.Count; i++)
			{
				string s = (string) names[i];

				if (i == 0)
				{
					table = db.GetTable(
						String.Format(@"
select		name 
from		master.dbo.sysDatabases 
where		name='{0}'",
							s.Replace("'", "''")));

					if (table != null && table.Rows.Count > 0)
					{
						database = ((string) table.Rows[0][0]).Replace("]", "]]");
					
						if (names.Count != 1)
							continue;

						uid = 0;
						continue;
					}
				}

				// Only the first two parts can be owner names; later parts are only tried as
				// objects.
				if (i <= 1)
				{
					table = db.GetTable(
						String.Format(@"
select		uid 
from		[{0}]..sysUsers 
where		isLogin=1 
	and		name='{1}'",
						database,
						s.Replace("'", "''")));

					if (table != null && table.Rows.Count > 0)
					{
						uid = Convert.ToInt32(table.Rows[0][0]);
						continue;
					}
				}

				// Looks for an object with this name under the current uid. A miss clears uid but
				// leaves any earlier oid. For ["dbo", "Orders", "x"], x is not found, yet the
				// columns of Orders are still listed.
				table = db.GetTable(
					String.Format(@"
select		id 
from		[{0}]..sysObjects 
where		uid='{1}' 
	and		name='{2}'",
					database,
					uid,
					s.Replace("'", "''")));

				if (table != null && table.Rows.Count > 0)
				{
					oid = Convert.ToInt32(table.Rows[0][0]);	// found object!
				} else {
					uid = 0;
				}
			}

			table = null;

			// Chooses the most specific list available: columns of a resolved object, then objects
			// of a resolved owner limited to the six browsable types, then the database's login
			// users.
			if (oid > 0)
				table = db.GetTable(String.Format(@"
select		name
from		[{0}]..sysColumns 
where		id={1}
order by	colOrder",
				database, oid));
			else if (uid > 0)
                table = db.GetTable(String.Format(@"
select		name, xtype
from		[{0}]..sysObjects
where		uid={1} 
	and		xtype in ('IF','FN','TF','P','U','V') 
order by	name",
				database, uid));
			else
                table = db.GetTable(String.Format(@"
select		name
from		[{0}]..sysUsers 
where		isLogin=1 
order by	name",
				database));
			
			// Nothing to list means no popup; the list was cleared earlier, so Ctrl+Space would
			// then show it empty.
			if (table == null || table.Rows.Count == 0)
				return;

			// Every item uses image index 0 from the editor library's reflection image list.
			txtSQL.IntelliPrompt.MemberList.ImageList = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList;

			foreach (DataRow r in table.Rows)
			{
				string name = fcSql.SafeSqlName((string) r[0]);
				// Only the owner query returns a second column. Function types get "()" appended,
				// so an inline function X is offered as "X()".
				string s = table.Columns.Count > 1 ? (string) r[1] : null;
				if (s != null)
					switch (s.ToUpper())
					{
						case "IF":
						case "FN":
						case "TF":
							name += "()";
							break;
					}

				txtSQL.IntelliPrompt.MemberList.Add(
					new ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem(name, (int) 0));
			}

			txtSQL.IntelliPrompt.MemberList.Show();
		}
		#endregion

		/// <summary>
		/// Replaces the current selection with text as one undoable edit. A space is put in front
		/// when the character before the selection is not whitespace, so a prototype inserted right
		/// after "from" becomes " [dbo].X". At offset 0 the blank fallback means no space is added.
		/// </summary>
		private void InsertText(string text)
		{
			ActiproSoftware.SyntaxEditor.Document document = txtSQL.Document;
			ActiproSoftware.SyntaxEditor.Selection sel = txtSQL.SelectedView.Selection;

			string chBefore = sel.FirstOffset > 0 ? document.GetSubstring(sel.FirstOffset - 1, 1) : " ";

			if (chBefore.Length > 1 || chBefore.Length == 1 && chBefore[0] > ' ')
			{
				text = " " + text;
			}

			document.UndoableInsert(ActiproSoftware.SyntaxEditor.DocumentModificationType.None,
				(int) sel.FirstOffset, (int) sel.Length, text);

			edited = true;
		}

		/// <summary>
		/// Inserts the focused node's prototype at the caret, for instance a qualified table name
		/// or a function call with its parameter names.
		/// </summary>
		private void miPrototype_Click(object sender, System.EventArgs e)
		{
			SqlTreeNode n = tvDatabase.SelectedNode;

			if (n != null  && n.Prototype.Length > 0)
			{
				InsertText(n.Prototype);
			}
		}

		/// <summary>
		/// Replaces the entire editor text with the node's body, a template or an object definition
		/// turned into Alter.
		/// </summary>
		private void miContent_Click(object sender, System.EventArgs e)
		{
            SqlTreeNode n = tvDatabase.SelectedNode;

			if (n != null  && n.Content.Length > 0)
			{
				string text = "";
				text += n.Content;

				SetText(text);
			}
		}

        /// <summary>
        /// Uses the node under the mouse, not the focused one, so tooltips follow the pointer.
        /// Empty space clears the tooltip.
        /// </summary>
        private void tvDatabase_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            DevExpress.XtraTreeList.TreeListHitInfo info = tvDatabase.CalcHitInfo(new Point(e.X, e.Y));
            SqlTreeNode node = info.Node == null ? null : (SqlTreeNode)info.Node.Tag;

			if (node == null)
			{
				ToolTip1.SetToolTip(tvDatabase, null);
				return;
			}
			
			ToolTip1.SetToolTip(tvDatabase,	node.Tip);
		}

		/// <summary>
		/// Recomputes the menu state, then acts on it: only a prototype inserts it, only content
		/// replaces the text, and both open the menu. Show takes a point in the tree's own
		/// coordinates, so passing its Location opens the menu near the tree's top-left corner. A
		/// drop statement is never applied by a double-click.
		/// </summary>
		private void tvDatabase_DoubleClick(object sender, System.EventArgs e)
		{
			cmTree_Popup(sender, e);

			if (miPrototype.Enabled && ! miContent.Enabled)
			{
				miPrototype_Click(sender, e);
				return;
			}
			if (miContent.Enabled && ! miPrototype.Enabled)
			{
				miContent_Click(sender, e);
				return;
			}
			if (miPrototype.Enabled && miContent.Enabled)
			{
				cmTree.Show(tvDatabase, tvDatabase.Location);
				return;
			}

			txtSQL.Focus();
		}

		/// <summary>
		/// Enables each item only when its string on the focused node is non-empty. The right-click
		/// handler focuses the node under the mouse first, so the menu reflects that node.
		/// </summary>
		private void cmTree_Popup(object sender, System.EventArgs e)
		{
			// update menu contents and visibles
            SqlTreeNode n = tvDatabase.SelectedNode;

			miPrototype.Enabled = n.Prototype != null && n.Prototype.Length > 0;
			miContent.Enabled = n.Content != null && n.Content.Length > 0;
			miRemove.Enabled = n.Removal != null && n.Removal.Length > 0;
		}

		/// <summary>
		/// Right-clicking moves focus to the node under the mouse before the context menu opens, so
		/// the menu acts on that node.
		/// </summary>
		private void tvDatabase_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
                SqlTreeNode n;
                DevExpress.XtraTreeList.TreeListHitInfo info = tvDatabase.CalcHitInfo(new Point(e.X, e.Y));
                if (info.Node != null && (n = (SqlTreeNode) info.Node.Tag) != null)
					tvDatabase.SelectedNode = n;
			}
		}

		/// <summary>
		/// Clears the edit flag so the control starts out unedited when first shown.
		/// </summary>
		private void fcSqlEditor_Load(object sender, System.EventArgs e)
		{
			edited = false;
		}

		/// <summary>
		/// Wired to BeforeExpand. The six catalog groups are reloaded from the server on every
		/// expansion; all other groups are static and left alone.
		/// </summary>
		private void tvDatabase_AfterExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
		{
            SqlTreeNode n = (SqlTreeNode)e.Node.Tag;

			if (n == nScalarFunctions 
				|| n == nInlineTableFunctions
				|| n == nTableFunctions
				|| n == nProcedures
				|| n == nTables
				|| n == nViews)
			{
				PopulateTree(db, n);
			}
		}

		/// <summary>
		/// Wired to BeforeCollapse. Function, procedure and view groups are cut back to a copy of
		/// their first child, the "(new …)" template, so a list of 12 views collapses to the one
		/// template node. The copy keeps Text, Tip, Prototype and Content, while Removal, Owner and
		/// Typ start again from Init. Tables is emptied and given a new "loading..." placeholder.
		/// </summary>
		private void tvDatabase_AfterCollapse(object sender, DevExpress.XtraTreeList.BeforeCollapseEventArgs e)
        {
            SqlTreeNode n = (SqlTreeNode)e.Node.Tag;
            SqlTreeNode tmp = null;

			if (n == nScalarFunctions 
				|| n == nInlineTableFunctions
				|| n == nTableFunctions
				|| n == nProcedures
				|| n == nViews)
			{
				foreach (SqlTreeNode c in n.Nodes)
				{
					tmp = c;
					break;
				}
				
				// The first child's text is read before ClearChildren, and its other properties
				// are copied from the still-referenced wrapper afterwards.
				string s = tmp == null ? null : tmp.Text;

                n.ClearChildren();

                try
                {
                    if (tmp != null)
                        new SqlTreeNode(s, tmp.Tip, tmp.Prototype, tmp.Content, n);
                }
                catch (Exception ex)
                {
                    // Failures while rebuilding the kept child are handed to fcTracing.LogError
                    // instead of reaching the tree's event.
                    fcTracing.LogError(ex);
                }
            }
            else if (n == nTables)
			{
                nTables.ClearChildren();

                // Provide placeholder so it always expands...
                try
                {
                    new SqlTreeNode("loading...", nTables);
                }
                catch (Exception ex)
                {
                    fcTracing.LogError(ex);
                }
            }
		}

		/// <summary>
		/// Inserts the drop statement at the caret without running it; the user still has to
		/// execute it.
		/// </summary>
		private void miRemove_Click(object sender, System.EventArgs e)
		{
            SqlTreeNode n = tvDatabase.SelectedNode;

			if (n != null && n.Removal.Length > 0)
			{
				InsertText(n.Removal);
			}
		}

		/// <summary>
		/// Collects informational messages the server sends during a fill, each framed by line
		/// breaks, into the text shown on the Messages tab.
		/// </summary>
		private void Connection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
		{
			err += "\r\n" + e.Message + "\r\n";
		}

		/// <summary>
		/// Runs the selection, or the whole text when nothing is selected, and times the fetch and
		/// display together. It writes either the error, a "no results" note or one row-count line
		/// per table, and picks the Messages tab for the first two cases and the Data tab
		/// otherwise. The preview panel is shown at the end in every case.
		/// </summary>
		private void ExecuteQuery()
		{
			try
			{
                string query = txtSQL.SelectedView.Selection.Length > 0 ?
                    txtSQL.SelectedView.SelectedText : txtSQL.Text;

				// True sends the user to the Messages tab; it is set for errors and for batches
				// that return no tables.
				bool s = false;
				err = "";

				// Cleared first so an error left over from an earlier command is not reported for
				// this run.
				db.LastError = null;
				DateTime start = DateTime.Now;
				GetData(query);
				ShowResults();
				TimeSpan time = DateTime.Now.Subtract(start);

				if (db.LastError != null)
				{
					s = true;

					if (db.LastError is SqlException)
					{
						string match = db.LastError.Message;
						if (db.LastError is SqlException)
						{
							SqlException e = (SqlException)db.LastError;
							int line = e.LineNumber;

							if (line > 0)
							{
								// A selection that ran starts at its own line; otherwise the whole text ran.
								if (txtSQL.SelectedView.Selection.StartOffset < txtSQL.SelectedView.Selection.EndOffset)
								{
									line += txtSQL.SelectedView.Selection.StartPosition.Line;
								}

								match += "\r\nLine: " + line.ToString();
							}
						}
						err += "\r\n" + match + "\r\n";
					} else 
						err += "\r\n" + db.LastError.Message + "\r\n";
				} else if (results.Tables.Count == 0) 
				{
					s = true;
					err += string.Format("\r\nCompleted in {0:0.000} seconds. No results to display.\r\n", time.TotalSeconds);
				} else {
					// Each table gets its own row count, but all show the same total elapsed time.
					// Two tables with 1500 and 3 rows in 0.25 s give "(1,500 rows in 0.250 seconds
					// total)" and "(3 rows in 0.250 seconds total)".
					foreach (DataTable t in results.Tables)
						err += string.Format("\r\n({0:#,##0} rows in {1:0.000} seconds total)\r\n", t.Rows.Count, time.TotalSeconds);
				}

				tabs.SelectedTabPage = s ? tabMessages : tabGrid;
				txtError.Text = err;

				txtSQL.Focus();
			}
			catch (Exception e)
			{
				txtError.Text = e.Message;
				tabs.SelectedTabPage = tabMessages;
			}

			// Moves the caret to the end of the messages.
			txtError.SelectionStart = txtError.Text.Length;

			// Checking the toggle keeps its state in step with the panel, which the next line
			// makes visible.
			toggleResultsetButton.Checked = true;
			pPreview.Visible = true;
		}

		/// <summary>
		/// Fills a new DataSet with one table per result set, which the data adapter names Table,
		/// Table1 and so on. The info-message handler is attached only for this fill so server
		/// messages land in err, and a CommandTimeout of 0 means the command is never timed out.
		/// </summary>
		private void GetData(String query)
		{
			curResult = 0;
			results = new DataSet();

			this.Cursor = Cursors.WaitCursor;

            SqlInfoMessageEventHandler infoMessageHandler = new SqlInfoMessageEventHandler(Connection_InfoMessage);

			db.Connection.InfoMessage += infoMessageHandler;
            SqlDataAdapter da = new SqlDataAdapter(query, db.Connection);

			try
			{
				da.SelectCommand.CommandTimeout = 0;
				da.Fill(results);
			}
			catch (Exception e)
			{
				// Fill errors are kept as the connection's last error (ConnectionError sets what
				// LastError reads) instead of being thrown, so the caller reports them and still
				// shows any partial results.
				db.ConnectionError = e;
			}

			// Detaching the handler after the fill stops later commands on the same connection
			// from appending to err.
			da.Dispose();
			db.Connection.InfoMessage -= infoMessageHandler;

			this.Cursor = null;
		}

		/// <summary>
		/// Binds the table at curResult, or nothing when the index is outside the table range.
		/// PopulateColumns rebuilds the columns for the new schema and BestFitColumns sizes them
		/// from the first 10 rows, the limit set in the designer. The second table of a fill is
		/// titled "Results - Table1".
		/// </summary>
		private void ShowResults()
		{
			DataTable table = curResult >= 0 && curResult < results.Tables.Count ? results.Tables[curResult] : null;

			grid.DataSource = table;
			gridView1.PopulateColumns();
			grid.RefreshDataSource();
			gridView1.RefreshData();
			gridView1.BestFitColumns();

			if (table == null || table.TableName == null || table.TableName.Length == 0)
				tabGrid.Text = "Results";
			else
				tabGrid.Text = "Results - " + table.TableName;
		}

		/// <summary>
		/// Loads the first embedded resource whose lowercased name contains "actiprosoftware." plus
		/// the language into the editor's document. For "sql", any resource name containing
		/// "actiprosoftware.sql" matches. It returns false when nothing matches or when loading
		/// throws.
		/// </summary>
		public static bool LoadLanguageResource(ActiproSoftware.SyntaxEditor.SyntaxEditor editor, string language)
		{
			try
			{
				language = language.ToLower();

				System.Reflection.Assembly asm = typeof(fcSqlEditor).Assembly;
				string[] names = asm.GetManifestResourceNames();
				foreach (string s in names)
				{
					if (s.ToLower().IndexOf("actiprosoftware."+language) >= 0)
					{
						System.IO.Stream stream = asm.GetManifestResourceStream(s);
						editor.Document.LoadLanguageFromXml(stream, 0);
						stream = null;
						return true;
					}
				}
			}
			catch (Exception)
			{
			}

			return false;
		}

        /// <summary>
        /// No bounds check here. The timer disables the button at index 0, and ShowResults shows an
        /// empty grid for an index outside the range.
        /// </summary>
        private void previousResultButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            curResult--;
            this.ShowResults();
        }

        /// <summary>
        /// Moves to the next result table; the timer disables this button once the last table is
        /// shown.
        /// </summary>
        private void nextResultsetButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            curResult++;
            this.ShowResults();
        }

        /// <summary>
        /// Shows or hides the results panel to match the toggle's checked state.
        /// </summary>
        private void toggleResultsetButton_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            pPreview.Visible = toggleResultsetButton.Checked;
        }

        private void cmdQuery_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ExecuteQuery();
        }

        #region Utility classes

        /// <summary>
        /// TreeList whose nodes each carry their SqlTreeNode wrapper in Tag. These members
        /// translate between the two so the rest of the control deals only in wrappers.
        /// </summary>
        public class SqlTree : DevExpress.XtraTreeList.TreeList
        {
            public SqlTreeNode SelectedNode
            {
                get
                {
                    // Returns null both when nothing is focused and when the focused node's Tag is
                    // not a wrapper.
                    return FocusedNode == null ? null : FocusedNode.Tag as SqlTreeNode;
                }
                set
                {
                    FocusedNode = value == null ? null : value.Node;
                }
            }

            /// <summary>
            /// Yields wrappers for root nodes only. Callers that need deeper levels go through each
            /// wrapper's own Nodes, as CheckImages does.
            /// </summary>
            public IEnumerable Nodes
            {
                get
                {
                    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode n in base.Nodes)
                        yield return n.Tag as SqlTreeNode;
                }
            }
        }

        //
        //--------=========## SelveVik.fcSqlEditor.SqlTreeNode: A wrapper around the TreeListNode class ##=========--------
        //
        public class SqlTreeNode
        {
            #region Variable declarations

            /// <summary>
            /// The wrapped tree node. Its Tag points back to this wrapper, which is how the tree
            /// finds the wrapper again.
            /// </summary>
            private DevExpress.XtraTreeList.Nodes.TreeListNode node;

            #endregion

            #region Setup code

            /// <summary>
            /// Root-level constructor: AppendNode with a null parent adds the node at the top of
            /// the tree. Init runs first so every text slot has a default before the node is
            /// displayed.
            /// </summary>
            internal SqlTreeNode(string text, DevExpress.XtraTreeList.TreeList owner)
            {
                Init();
                Text = text;
                node = owner.AppendNode(new string[] { text }, null);
                node.Tag = this;
                CheckImages();
            }

            /// <summary>
            /// Child constructor: appends under the owner's tree node in the same tree list.
            /// </summary>
            internal SqlTreeNode(string text, SqlTreeNode owner)
            {
                Init();
                Text = text;
                node = owner.node.TreeList.AppendNode(new string[] { text }, owner.node);
                node.Tag = this;
                CheckImages();
            }

            /// <summary>
            /// Tip, Prototype and Content replace Init's defaults with whatever is passed, null
            /// included, before the node is appended and its icon chosen.
            /// </summary>
            internal SqlTreeNode(string text, string tip, string prototype, string content, SqlTreeNode owner)
            {
                Init();
                Text = text;
                Tip = tip;
                Prototype = prototype;
                Content = content;

                node = owner.node.TreeList.AppendNode(new string[] { text }, owner.node);
                node.Tag = this;
                CheckImages();
            }

            #endregion

            #region Control properties and code

            /// <summary>
            /// Sets the four text slots to empty. Typ and Owner are not touched and stay null
            /// unless PopulateTree sets them.
            /// </summary>
            public void Init()
            {
                Tip = "";
                Prototype = "";
                Content = "";
                Removal = "";
            }

            /// <summary>
            /// Picks one image by precedence: expanded 1, has children 2, has a prototype 3, has
            /// content 4. If none applies, the current image is left as it is. It then recurses
            /// into every child, so calling it on a root refreshes the whole branch. A collapsed
            /// table shows 2, one of its columns 3, and a "(new view)" template 4.
            /// </summary>
            public void CheckImages()
            {
                if (node.Expanded)
                    node.StateImageIndex = 1;
                else if (NodeCount > 0)
                    node.StateImageIndex = 2;
                else if (Prototype != null && Prototype.Length > 0)
                    node.StateImageIndex = 3;
                else if (Content.Length > 0)
                    node.StateImageIndex = 4;

                foreach (SqlTreeNode n in Nodes)
                    n.CheckImages();
            }

            /// <summary>
            /// Display text, copied into the node's cell only when the node is built; changing it
            /// later does not update what the tree shows.
            /// </summary>
            public string Text { get; set; }
            /// <summary>
            /// Shown as a tooltip when the mouse is over the node.
            /// </summary>
            public string Tip { get; set; }
            /// <summary>
            /// Text inserted at the caret by the Insert menu item or a double-click.
            /// </summary>
            public string Prototype { get; set; }
            /// <summary>
            /// Text that replaces the whole editor through the Edit menu item.
            /// </summary>
            public string Content { get; set; }
            /// <summary>
            /// Drop statement inserted by the Remove menu item; null or empty keeps that item
            /// disabled.
            /// </summary>
            public string Removal { get; set; }
            /// <summary>
            /// Catalog type code set by PopulateTree, such as P or V.
            /// </summary>
            public string Typ { get; set; }
            /// <summary>
            /// Owner name of the catalog object, set by PopulateTree.
            /// </summary>
            public string Owner { get; set; }


            /// <summary>
            /// Yields the wrappers of the direct children, read from each child's Tag.
            /// </summary>
            public IEnumerable Nodes
            {
                get
                {
                    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode n in node.Nodes)
                        yield return n.Tag as SqlTreeNode;
                }
            }

            /// <summary>
            /// Removes all child tree nodes. Wrappers still referenced elsewhere remain as objects
            /// but are no longer in the tree.
            /// </summary>
            public void ClearChildren()
            {
                node.Nodes.Clear();
            }

            /// <summary>
            /// Exposes the wrapped node, which SqlTree uses to set focus.
            /// </summary>
            public DevExpress.XtraTreeList.Nodes.TreeListNode Node
            {
                get
                {
                    return node;
                }
            }

            /// <summary>
            /// Number of direct children, used by CheckImages to choose the folder image.
            /// </summary>
            public int NodeCount
            {
                get
                {
                    return node.Nodes.Count;
                }
            }

            /// <summary>
            /// Reads and writes the wrapped node's expanded state; ResetTree uses it to collapse
            /// the roots.
            /// </summary>
            public bool Expanded
            {
                get
                {
                    return node.Expanded;
                }
                set
                {
                    node.Expanded = value;
                }
            }

            /// <summary>
            /// Returns the display text, so a wrapper prints as its label.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }

            #endregion
        }

        #endregion
    }
}
