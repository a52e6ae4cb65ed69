/*
 * Runs integration tests of the data, report, schema and form classes against a local SQL Server
 * process that the fixture starts once for the whole test class. The fixture finds a free loopback
 * port, finds the server build by walking up from the test output folder, and starts the server
 * with a fresh temporary data folder. It waits for the server's first line of output, and Dispose
 * kills the process. Each test makes its own databases through master with the Database helper,
 * then drives the code under test, often by naming private handlers and fields to the
 * ControlsTests helpers. Results are checked by querying the server back; because the fixture is
 * shared, databases made by one test stay on the server for the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DataControls;
using SelveVik;
using Xunit;

namespace ZalvaTra.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free loopback port with an empty data folder.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        /// <summary>
        /// Handle of the launched server process, kept so Dispose can stop it.
        /// </summary>
        private readonly Process server;
        /// <summary>
        /// Loopback port the server listens on, fixed once in the constructor and reused by
        /// ConnectionString and by the port assertion in the report-opening test.
        /// </summary>
        public readonly int Port;

        public SqlServerFixture()
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped at once so the server process can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Starts at the test output folder and climbs one parent at a time until a folder
            // holding stubs/SqlServer is found, so the tests run from any build output depth.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "SqlServer"))) root = Path.GetDirectoryName(root);
            // A new GUID in the folder name gives every fixture its own empty data folder, so a
            // run never sees databases left by an earlier run.
            string data = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
            // Runs the server assembly through dotnet with the port and data folder as its two
            // arguments, both paths quoted against spaces; standard output is redirected so the
            // next line can read it.
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll"), Port, data)) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server writes its first line, so no test connects before the
            // process has printed its start message.
            server.StandardOutput.ReadLine();
        }

        public string ConnectionString(string database)
        {
            return string.Format("Server=127.0.0.1,{0};Database={1};User ID=reporter;Password=secret;Connect Timeout=10", Port, database);
        }

        public void Dispose()
        {
            // Only kills a process that is still running; the temporary data folder is left in
            // place.
            if (!server.HasExited) server.Kill();
        }
    }

    public class SqlServerTests : IClassFixture<SqlServerFixture>
    {
        /// <summary>
        /// One fixture instance, handed in by xUnit through IClassFixture and shared by every test
        /// in the class.
        /// </summary>
        private readonly SqlServerFixture server;

        public SqlServerTests(SqlServerFixture server) { this.server = server; }

        private fcSql Database(string name)
        {
            // Creates the database through master, then returns a connector bound to it; the name
            // is spliced into the statement unquoted, so callers pass plain identifiers only.
            new fcSql(server.ConnectionString("master")).Execute("create database " + name);
            return new fcSql(server.ConnectionString(name));
        }

        [Fact]
        public void ConnectingListsTheDatabases()
        {
            // The created name is "Listing", so the lowercase comparison below matches whatever
            // case the server returns the name in.
            Database("Listing");
            // The list is checked with both values of the EnumDatabases flag, and each must
            // include the new database.
            Assert.Contains("listing", new fcSql(server.ConnectionString("master")).EnumDatabases(true).Select(n => n.ToLower()));
            Assert.Contains("listing", new fcSql(server.ConnectionString("master")).EnumDatabases(false).Select(n => n.ToLower()));
        }

        [Fact]
        public void MetaDataHoldsTablesColumnsAndRelations()
        {
            fcSql db = Database("Shop");
            db.Execute("create table Customers(Id int primary key, Name nvarchar(40))");
            // Orders references Customers so a relation shows in the metadata, and mixes int,
            // tinyint and timestamp columns so the type mapping can be checked.
            db.Execute("create table Orders(Id int primary key, CustomerId int references Customers(Id), Total int, Qty tinyint, Version timestamp)");
            fcSql shop = new fcSql(server.ConnectionString("Shop"));
            // MetaData is read before any other command on this connector, so the next two asserts
            // also show that the connector still works after it.
            DataSet meta = shop.MetaData;
            // A reader left early is closed, so the connection takes the next command.
            Assert.False(shop.Process("select 1", false, r => { throw new InvalidOperationException(); }));
            // Qty 200 fits a tinyint (0 to 255), so the insert succeeds and Execute returns true.
            Assert.True(shop.Execute("insert Orders(Id, Qty) values (1, 200)"));
            // Tables are found by the "name" extended property rather than TableName, because
            // TableName can carry a schema prefix such as "archive.Old".
            DataTable orders = meta.Tables.Cast<DataTable>().Single(t => (string)t.ExtendedProperties["name"] == "Orders");
            Assert.Equal(new[] { "Id", "CustomerId", "Total", "Qty", "Version" }, orders.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(typeof(int), orders.Columns["Total"].DataType);
            Assert.Equal(typeof(byte), orders.Columns["Qty"].DataType);
            // A timestamp column comes back as a byte array, not a date.
            Assert.Equal(typeof(byte[]), orders.Columns["Version"].DataType);
            // The relation must run from Customers to the CustomerId column made by the references
            // clause.
            Assert.Contains(meta.Relations.Cast<DataRelation>(), r => r.ParentTable.ExtendedProperties["name"].Equals("Customers") && r.ChildColumns[0].ColumnName == "CustomerId");
        }

        [Fact]
        public void TablesLandInTheLoginsDefaultSchema()
        {
            Database("Owners");
            // Swaps the reporter login for the "drabetro query" login while keeping database and
            // password.
            string query = server.ConnectionString("Owners").Replace("User ID=reporter", "User ID=drabetro query");
            fcSql reader = new fcSql(query);
            Assert.NotNull(reader.MetaData);
            // Reading the metadata leaves the query login in place.
            Assert.Equal(true, reader.Safe);
            // A new connector with the same login can create a table, which the metadata check
            // below expects under that login's default schema.
            Assert.True(new fcSql(query).Execute("create table Orders(Id int primary key)"));
            // A first Execute without a password connects with the login's default one.
            fcSql bare = new fcSql(query.Replace("Password=secret;", ""));
            Assert.True(bare.Execute("select 1"));
            Assert.NotEmpty(bare.Password);
            // Two statements joined by CRLF run as one batch: the table is made in the archive
            // schema and gets a single row with Id 7.
            Assert.True(new fcSql(server.ConnectionString("Owners")).Execute("create table [archive].[Old](Id int)\r\ninsert [archive].[Old](Id) values (7)"));
            DataSet meta = new fcSql(server.ConnectionString("Owners")).MetaData;
            // Names are sorted ordinally, so "[drabetro sequel].Orders" (starting with '[', 0x5B)
            // comes before "archive.Old" (starting with 'a', 0x61); the schema holding a space is
            // bracketed, the plain one is not.
            Assert.Equal(new[] { "[drabetro sequel].Orders", "archive.Old" }, meta.Tables.Cast<DataTable>().Select(t => t.TableName).OrderBy(n => n, StringComparer.Ordinal));
            // GetFirstRow returns the first row's values, and index 0 is the boxed int 7 inserted
            // above.
            Assert.Equal(7, new fcSql(server.ConnectionString("Owners")).GetFirstRow("select Id from [archive].[Old]")[0]);
        }

        [Fact]
        public void ReportsAreSavedListedLoadedRenamedAndDeleted()
        {
            // The database name contains "Sequel", so the report below is stored the other way
            // from the one in the Shop database further down.
            Database("ReportSequel");
            string cs = server.ConnectionString("ReportSequel");
            fcReportNode node = new fcReportNode { SqlConnection = cs, Text = "Sales" };
            // The spec names the base table Orders before the colon and its columns after it; the
            // parenthesised part reaches Name through CustomerId and Customers.Id, as the join
            // result in the report query test shows.
            node.DataSpec = "Orders:Total,(CustomerId·Customers·Id)Name";
            node.LoadAll();
            // Saves the report as a new row; Save returns true on success.
            Assert.True(node.Save(new fcSql(cs), true));

            // EnumerateReports builds nodes of the type passed in, so the first entry can be cast
            // to ReportItem; it is the only report saved here.
            var item = (BusinessRules.ReportItem)fcReportNode.EnumerateReports(new fcSql(cs), typeof(BusinessRules.ReportItem))[0];
            item.SqlConnection = cs;
            // The listed item needs its connection string set before LoadAll can rebuild the
            // report from the saved row.
            item.LoadAll();
            Assert.Equal("Sales", item.Text);
            // The same SELECT statement after reload shows the data spec came back unchanged.
            Assert.Equal(node.SelectStatement(), item.SelectStatement());

            // Outside "sequel" databases the layout is kept as text, and comes back too.
            string shop = server.ConnectionString("Shop");
            Database("Shop");
            fcReportNode stock = new fcReportNode { SqlConnection = shop, Text = "Stock", DataSpec = node.DataSpec };
            stock.LoadAll();
            // Adds a detail band holding one label to the report layout, so the reload below can
            // show the layout itself survived, not only the data spec.
            var detail = new DevExpress.XtraReports.UI.DetailBand();
            detail.Controls.Add(new DevExpress.XtraReports.UI.XRLabel { Text = "On hand" });
            ((DevExpress.XtraReports.UI.XtraReport)stock.Report).Bands.Add(detail);
            Assert.True(stock.Save(new fcSql(shop), true));
            var stocked = (BusinessRules.ReportItem)fcReportNode.EnumerateReports(new fcSql(shop), typeof(BusinessRules.ReportItem))[0];
            stocked.SqlConnection = shop;
            stocked.LoadAll();
            Assert.Equal(node.SelectStatement(), stocked.SelectStatement());
            // The first band of the reloaded layout must be the detail band with its "On hand"
            // label.
            Assert.Equal("On hand", ((DevExpress.XtraReports.UI.XtraReport)stocked.Report).Bands[0].Controls[0].Text);

            item.Text = "Renamed";
            // Saving an already saved item updates it under its new name instead of adding a row,
            // as the single listed entry below shows.
            Assert.True(item.Save(new fcSql(cs), true));
            var listed = (fcReportNode)fcReportNode.EnumerateReports(new fcSql(cs), typeof(BusinessRules.ReportItem))[0];
            Assert.Equal("Renamed", listed.Text);
            // Deleting the listed node removes its row, leaving no reports to enumerate.
            Assert.True(listed.DeleteReport(new fcSql(cs)));
            Assert.Equal(0, fcReportNode.EnumerateReports(new fcSql(cs), typeof(BusinessRules.ReportItem)).Count);
        }

        [Fact]
        public void ReportTreeKeepsAReportDraggedUnderAnother()
        {
            Database("TreeSequel");
            string cs = server.ConnectionString("TreeSequel");
            // The tree is given a connector on the database it stores reports in.
            Controls.ctlReportTree tree = new Controls.ctlReportTree(new fcSql(cs));
            Controls.ctlReportTree.DatabaseNode database = new Controls.ctlReportTree.DatabaseNode("TreeSequel");
            ((System.Windows.Forms.TreeView)ControlsTests.Field(tree, "tvFolders")).Nodes.Add(database);
            // Two unsaved reports sit side by side under the database node before the move.
            fcReportNode parent = new fcReportNode { SqlConnection = cs, Text = "Parent" }, child = new fcReportNode { SqlConnection = cs, Text = "Child" };
            database.Nodes.Add(parent);
            database.Nodes.Add(child);
            // Both reports are saved through the tree's own handler, the second argument passed as
            // true.
            ControlsTests.Raise(tree, "SaveReportNode", parent, true);
            ControlsTests.Raise(tree, "SaveReportNode", child, true);
            // MoveNode puts child under parent and must store that nesting.
            ControlsTests.Raise(tree, "MoveNode", child, parent);
            // Only top-level reports are listed, so after the move a single entry, Parent,
            // remains.
            Assert.Equal("Parent", Assert.Single(fcReportNode.EnumerateReports(new fcSql(cs), typeof(fcReportNode)).Cast<fcReportNode>()).Text);
        }

        [Fact]
        public void ReportTreeCopiesMovesBetweenDatabasesAndOffersReportItemsOnReportsOnly()
        {
            Database("CopySequel");
            Database("OtherSequel");
            string cs = server.ConnectionString("CopySequel"), other = server.ConnectionString("OtherSequel");
            Controls.ctlReportTree tree = new Controls.ctlReportTree(new fcSql(cs));
            var folders = (System.Windows.Forms.TreeView)ControlsTests.Field(tree, "tvFolders");
            var database = new Controls.ctlReportTree.DatabaseNode("CopySequel");
            var otherDatabase = new Controls.ctlReportTree.DatabaseNode("OtherSequel");
            folders.Nodes.Add(database);
            folders.Nodes.Add(otherDatabase);
            // Both reports get a connection string and a connector on CopySequel before LoadAll
            // builds them.
            fcReportNode alpha = new BusinessRules.ReportItem { SqlConnection = cs, DataConnector = new fcSql(cs) }, beta = new BusinessRules.ReportItem { SqlConnection = cs, DataConnector = new fcSql(cs) };
            alpha.LoadAll();
            alpha.Text = "Alpha";
            beta.LoadAll();
            beta.Text = "Beta";
            database.Nodes.Add(alpha);
            database.Nodes.Add(beta);
            ControlsTests.Raise(tree, "SaveReportNode", alpha, true);
            ControlsTests.Raise(tree, "SaveReportNode", beta, true);

            // A copy is a second row with a new ID.
            var copy = (fcReportNode)beta.Clone();
            alpha.Nodes.Add(copy);
            ControlsTests.Raise(tree, "tvFolders_DragComplete", folders, new DragCompleteEventArgs { SourceNode = beta, DragNode = copy, TargetNode = alpha, Copying = true });
            // Flattens each top-level report with its direct children, keeps the nodes named Beta
            // and takes their IDs; the original plus the copy under Alpha give two IDs.
            var ids = fcReportNode.EnumerateReports(new fcSql(cs), typeof(fcReportNode)).Cast<fcReportNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<fcReportNode>())).Where(n => n.Text == "Beta").Select(n => n.ID).ToArray();
            // Two distinct IDs show the copy was stored as its own row rather than overwriting
            // Beta.
            Assert.Equal(2, ids.Distinct().Count());

            // A move to another database leaves the report there only.
            ControlsTests.Raise(tree, "tvFolders_DragStart", folders, new DragItemEventArgs { Node = beta });
            beta.Remove();
            otherDatabase.Nodes.Add(beta);
            // Completing the drag without Copying is a move, so Beta is written to OtherSequel and
            // removed from CopySequel.
            ControlsTests.Raise(tree, "tvFolders_DragComplete", folders, new DragCompleteEventArgs { SourceNode = beta, DragNode = beta, TargetNode = otherDatabase });
            Assert.Equal("Beta", Assert.Single(fcReportNode.EnumerateReports(new fcSql(other), typeof(fcReportNode)).Cast<fcReportNode>()).Text);
            // Only Alpha is left at the top level of CopySequel; the copy of Beta is nested under
            // Alpha and not listed here.
            Assert.Equal(new[] { "Alpha" }, fcReportNode.EnumerateReports(new fcSql(cs), typeof(fcReportNode)).Cast<fcReportNode>().Select(n => n.Text));

            // A database node offers neither rename nor delete.
            folders.SelectedNode = database;
            // The popup handler sets the menu items for the selected node, here a database node.
            ControlsTests.Raise(tree, "contextMenu1_Popup", null, EventArgs.Empty);
            Assert.False(((System.Windows.Forms.MenuItem)ControlsTests.Field(tree, "mnuRename")).Enabled);
            Assert.False(((System.Windows.Forms.MenuItem)ControlsTests.Field(tree, "mnuDelete")).Enabled);

            // A database's new label is saved as no report, and with nothing selected no report is made.
            ControlsTests.Raise(tree, "tvFolders_AfterLabelEdit", folders, new System.Windows.Forms.NodeLabelEditEventArgs(database, "Renamed"));
            folders.SelectedNode = null;
            // With no selected node CreateReport returns null and stores nothing, so the list
            // below is unchanged.
            Assert.Null(tree.CreateReport("Gamma", true));
            Assert.Equal(new[] { "Alpha" }, fcReportNode.EnumerateReports(new fcSql(cs), typeof(fcReportNode)).Cast<fcReportNode>().Select(n => n.Text));
        }

        [Fact]
        public void ExecCmdRunsAProcedureWithTheParametersItAsksFor()
        {
            fcSql db = Database("Procedures");
            db.Execute("create table Touched(Id int, Name nvarchar(20))");
            db.Execute("create procedure Touch @id int, @name nvarchar(20) as insert Touched values (@id, @name)");
            // DataAccess takes the connection string directly rather than a connector.
            var access = new BusinessRules.DataAccess { SqlConnection = server.ConnectionString("Procedures") };
            // Values go in the order of the procedure's parameters: 5 for @id and "five" for
            // @name.
            var args = new Microsoft.VisualBasic.Collection { 5, "five" };
            // ExecCmd returns 0 here for a procedure that ran and inserted its row.
            Assert.Equal(0, access.ExecCmd("Touch", ref args));
            Assert.Equal("five", db.GetTable("select Name from Touched where Id = 5").Rows[0][0]);
            // A null argument reaches the procedure as a database null.
            var nulls = new Microsoft.VisualBasic.Collection { 6, null };
            // Both calls pass Id 6 with a null name, so each adds one row whose Name is null.
            access.ExecCmd("Touch", ref nulls);
            access.ExecCmdGuid("Touch", ref nulls);
            // One row from ExecCmd plus one from ExecCmdGuid gives the count of 2.
            Assert.Equal(2, db.GetTable("select Id from Touched where Name is null").Rows.Count);
        }

        [Fact]
        public void SchemaScriptsATableWithItsKeys()
        {
            fcSql db = Database("Script");
            db.Execute("create table Customers(Id int primary key, Name nvarchar(40) not null)");
            // Orders references Customers, which yields the FK_Orders_Customers constraint checked
            // below.
            db.Execute("create table Orders(Id int primary key, CustomerId int references Customers(Id), Total money)");
            // The table name holds a space, so the script must bracket it.
            db.Execute("create table [Order Lines](Id int)");
            // fcSchema takes an open SqlClient connection rather than a connector.
            using (var connection = new System.Data.SqlClient.SqlConnection(server.ConnectionString("Script")))
            {
                connection.Open();
                fcSchema schema = new fcSchema(connection);
                string script = schema.tables["Customers"].ToString();
                Assert.Contains("Create Table [Customers]", script);
                Assert.Contains("Name nvarchar(40)", script);
                // The double space after the constraint name is part of the expected script text.
                Assert.Contains("Constraint PK_Customers  Primary key clustered", script);
                // A foreign key stands whole in its own statement, not bare in the table body.
                Assert.DoesNotContain("FK_Orders_Customers", schema.tables["Orders"].ToString());
                // The foreign key's own CreateStatement holds the whole constraint, its parts on
                // separate tab-indented lines joined by CRLF.
                Assert.Contains("Constraint FK_Orders_Customers\r\n\t\tForeign key (CustomerId)\r\n\t\tReferences Customers (Id)", schema.tables["Orders"].constraints["FK_Orders_Customers"].CreateStatement);
                Assert.Contains("Create Table [Order Lines]\r\n", schema.tables["Order Lines"].ToString());

                // A default bound with sp_bindefault is an object without a sysconstraints row.
                DataSet manifest = new DataSet();
                // Copies each system catalog table into a DataSet, so fcSchema can be built from
                // data alone and rows can be added that the server never made.
                foreach (string name in new[] { "systypes", "sysconstraints", "sysobjects", "syscolumns", "syscomments", "sysindexes", "sysindexkeys", "sysforeignkeys" })
                {
                    DataTable table = fcSchema.GetData("select * from " + name, connection);
                    // Each copy is named after its catalog table, since the DataSet is indexed by
                    // these names below and by fcSchema.
                    table.TableName = name;
                    manifest.Tables.Add(table);
                }
                // Fills the first three columns of the copied sysobjects table, giving an object
                // with id 999 and no matching sysconstraints row; building the schema must not
                // fail on it.
                manifest.Tables["sysobjects"].Rows.Add(999, "DF_Zero", "D ");
                // Statistics are listed in sysindexes too, but are no index.
                object customers = manifest.Tables["sysobjects"].Select("name = 'Customers'")[0]["id"];
                // Adds an index entry for Customers with index id 2, filling the columns in their
                // order.
                manifest.Tables["sysindexes"].Rows.Add(customers, 2, "_WA_Sys_Name", 64);
                // Links a key to that same index id 2, so the entry looks like a full index with a
                // column.
                manifest.Tables["sysindexkeys"].Rows.Add(customers, 2, 2, 1);
                // The schema built from the edited copy must leave the added entry out of the
                // Customers script.
                Assert.DoesNotContain("_WA_Sys_Name", new fcSchema(manifest).tables["Customers"].ToString());
            }
        }

        [Fact]
        public void SqlEditorShowsPrintAndTheFailingLineAndListsASchemasObjects()
        {
            // The editor is given a connector on a fresh database through its Database property.
            fcSqlEditor editor = new fcSqlEditor { Database = Database("Editor") };
            editor.Database.Execute("create table Orders(Id int)");
            // A user table named dtproperties exists so the object tree check at the end can show
            // it is left out.
            editor.Database.Execute("create table dtproperties(Id int)");
            var txtSQL = (ActiproSoftware.SyntaxEditor.SyntaxEditor)ControlsTests.Field(editor, "txtSQL");
            txtSQL.Text = "print 'hello'\r\nselect 1 as one\r\nselect * from missing";
            // Moves the selection start to the end of the text before the query is run.
            txtSQL.SelectedView.Selection.StartOffset = txtSQL.Text.Length;
            ControlsTests.Raise(editor, "ExecuteQuery");
            string messages = ((System.Windows.Forms.RichTextBox)ControlsTests.Field(editor, "txtError")).Text;
            Assert.Contains("hello", messages);
            Assert.Contains("no such table: missing", messages);
            // "Line: 3" points at the third line of the batch, where the missing table is read.
            Assert.Contains("Line: 3", messages);

            // Statements on their own lines run one after the other; decimals stay decimal.
            editor.Database.Execute("create table Prices(Id int, Price decimal(10,2))");
            // An insert and a select on separate lines, the insert running first, so the select
            // can see the new row.
            txtSQL.Text = "insert into Prices values (9, 75.50)\r\nselect * from Prices";
            ControlsTests.Raise(editor, "ExecuteQuery");
            // No text containing "error" may appear after this run.
            Assert.DoesNotContain("error", ((System.Windows.Forms.RichTextBox)ControlsTests.Field(editor, "txtError")).Text);
            DataTable prices = editor.Database.GetTable("select Price from Prices");
            Assert.Equal(typeof(decimal), prices.Columns[0].DataType);
            // 75.50 must return as the decimal 75.50, not as a double.
            Assert.Equal(75.50m, prices.Rows[0][0]);

            // Typing "dbo." lists the objects of the schema.
            txtSQL.Text = "select * from dbo.";
            // The caret sits right after "dbo." when the member list trigger fires.
            txtSQL.SelectedView.Selection.StartOffset = txtSQL.Text.Length;
            // Raises the editor's trigger handler with a member-list trigger on ".", as typing the
            // dot would.
            ControlsTests.Raise(editor, "txtSQL_Trigger", txtSQL, new ActiproSoftware.SyntaxEditor.TriggerEventArgs(new ActiproSoftware.SyntaxEditor.Trigger("MemberListTrigger", ".")));
            Assert.Contains("Orders", txtSQL.IntelliPrompt.MemberList.Cast<ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem>().Select(i => i.Text));

            // The object tree lists the tables, but not the system's dtproperties.
            var tables = (fcSqlEditor.SqlTreeNode)ControlsTests.Field(editor, "nTables");
            // Fills the Tables node of the object tree from the editor's database.
            ControlsTests.Raise(editor, "PopulateTree", editor.Database, tables);
            Assert.Contains("Orders", tables.Nodes.Cast<fcSqlEditor.SqlTreeNode>().Select(n => n.Text));
            Assert.DoesNotContain("dtproperties", tables.Nodes.Cast<fcSqlEditor.SqlTreeNode>().Select(n => n.Text));
        }

        [Fact]
        public void ReportQueryReturnsJoinedFilteredRows()
        {
            fcSql db = Database("Sales");
            db.Execute("create table Customers(Id int primary key, Name nvarchar(40))");
            db.Execute("create table Orders(Id int primary key, CustomerId int, Total int)");
            db.Execute("insert Customers(Id, Name) values (1, 'Ann')\r\ninsert Customers(Id, Name) values (2, 'Bob')");
            // Ann (Id 1) has orders of 50 and 250, Bob (Id 2) one of 150.
            db.Execute("insert Orders(Id, CustomerId, Total) values (1, 1, 50)\r\ninsert Orders(Id, CustomerId, Total) values (2, 2, 150)\r\ninsert Orders(Id, CustomerId, Total) values (3, 1, 250)");
            fcReportNode node = new fcReportNode { SqlConnection = server.ConnectionString("Sales") };
            node.DataSpec = "Orders:Total,(CustomerId·Customers·Id)Name";
            // A minimum of "100" on Total drops the order of 50, leaving 250 and 150.
            node.Columns[0].Min = "100";
            // Descending order puts 250 (Ann) before 150 (Bob), matching the expected array.
            node.Columns[0].Order = fcReportColumn.SortOrder.Descending;
            // GenerateData is called with 10 and returns the filtered, joined rows as a table.
            DataTable rows = node.GenerateData(10);
            Assert.Equal(new object[] { 250, "Ann", 150, "Bob" }, rows.Rows.Cast<DataRow>().SelectMany(r => new[] { r[0], r[1] }).ToArray());

            // A preview of a report without rows fetches them for the report.
            node.LoadAll();
            // The node has no data until the preview; ShowPreview returns true once it has fetched
            // the report's rows.
            Assert.True(node.ShowPreview());
            // The two rows are the same 250 and 150 orders selected above.
            Assert.Equal(2, node.DataView.Count);
        }

        [Fact]
        public void ReportOnAFunctionPassesItsArguments()
        {
            fcSql db = Database("Functions");
            db.Execute("create table Orders(Id int primary key, Total int)");
            db.Execute("insert Orders(Id, Total) values (1, 50)\r\ninsert Orders(Id, Total) values (2, 150)\r\ninsert Orders(Id, Total) values (3, 250)");
            // A table function returning every order whose Total is at least @min.
            db.Execute("create function BigOrders(@min int) returns @result table (Id int, Total int) as begin insert @result select Id, Total from Orders where Total >= @min return end");
            string cs = server.ConnectionString("Functions");
            // The function shows up in the metadata as a table whose extended properties give its
            // object type and parameters.
            DataTable function = new fcSql(cs).MetaData.Tables.Cast<DataTable>().Single(t => (string)t.ExtendedProperties["name"] == "BigOrders");
            fcReportNode node = new fcReportNode { SqlConnection = cs, DataSpec = "BigOrders:Total" };
            // The node must know the base object is a function, taken from the metadata "xtype"
            // property, before its parameters are set.
            node.BaseTableXType = (string)function.ExtendedProperties["xtype"];
            // The "colids" dictionary from the metadata holds the function's parameters, keyed by
            // int, as DataColumns.
            node.SetFuncParams((Dictionary<int, DataColumn>)function.ExtendedProperties["colids"]);
            // With @min = 100, the orders of 150 and 250 pass and the one of 50 does not.
            node.SetFuncParam(new fcReportNode.FuncParam("@min", "100"));
            Assert.Equal(new object[] { 150, 250 }, node.GenerateData(10).Rows.Cast<DataRow>().Select(r => r[0]).ToArray());

            // A scalar function, reported on with the empty column list "Twice:".
            db.Execute("create function Twice(@value int) returns int as begin return @value * 2 end");
            DataTable scalar = new fcSql(cs).MetaData.Tables.Cast<DataTable>().Single(t => (string)t.ExtendedProperties["name"] == "Twice");
            fcReportNode twice = new fcReportNode { SqlConnection = cs, DataSpec = "Twice:" };
            twice.BaseTableXType = (string)scalar.ExtendedProperties["xtype"];
            twice.SetFuncParams((Dictionary<int, DataColumn>)scalar.ExtendedProperties["colids"]);
            twice.SetFuncParam(new fcReportNode.FuncParam("@value", "21"));
            // With @value = 21 the single returned value is 21 * 2 = 42.
            Assert.Equal(42, twice.GenerateData(10).Rows[0][0]);

            // A key table without a text column lists its keys for a key parameter.
            db.Execute("create table Tags(Id uniqueidentifier primary key, Weight int)");
            db.Execute("insert Tags(Id, Weight) values ('11111111-1111-1111-1111-111111111111', 3)");
            // ByTag takes a uniqueidentifier parameter named @TagId and ignores it in its body.
            db.Execute("create function ByTag(@TagId uniqueidentifier) returns @result table (Id int) as begin insert @result select Id from Orders return end");
            // Setting ReportNode on the filter fills its parameter grid with the function's
            // parameters.
            fcSqlReportFilter filter = new fcSqlReportFilter { DataSource = cs };
            filter.ReportNode = new fcReportNode { SqlConnection = cs, DataSpec = "ByTag:Id" };
            System.Windows.Forms.GridItem item = ((System.Windows.Forms.PropertyGrid)ControlsTests.Field(filter, "pgFuncParams")).SelectedGridItem;
            // The selected grid item's converter must offer the one key stored in Tags as its
            // standard values.
            Assert.Equal(new[] { "11111111-1111-1111-1111-111111111111" }, item.PropertyDescriptor.Converter.GetStandardValues((System.ComponentModel.ITypeDescriptorContext)item).Cast<string>());
        }

        [Fact]
        public void DataPreviewOfAFailingQueryShowsNoResults()
        {
            // No database named Broken is created, so every query through this filter fails.
            fcSqlReportFilter filter = new fcSqlReportFilter { DataSource = server.ConnectionString("Broken") };
            var tabs = (DevExpress.XtraTab.XtraTabControl)ControlsTests.Field(filter, "tabs");
            // Selects the data tab page before the refresh, so the data label is the one updated.
            tabs.SelectedTabPage = (DevExpress.XtraTab.XtraTabPage)ControlsTests.Field(filter, "tabMine");
            filter.ReportNode = new fcReportNode { SqlConnection = server.ConnectionString("Broken"), DataSpec = "Missing:Total" };
            filter.RefreshReportData();
            // The message text starts with three spaces.
            Assert.Equal("   No results to show.", ((System.Windows.Forms.Control)ControlsTests.Field(filter, "lblData")).Text);
        }

        [Fact]
        public void TickingATableAddsItsColumnsButNotItsGuids()
        {
            // Code is a uniqueidentifier column, the kind the tick must skip.
            Database("Ticks").Execute("create table People(Id int primary key, Name varchar(20), Code uniqueidentifier)");
            string cs = server.ConnectionString("Ticks");
            fcSqlReportFilter filter = new fcSqlReportFilter { DataSource = cs };
            filter.ReportNode = new fcReportNode { SqlConnection = cs, DataSpec = "People:Id" };
            var fields = (DevExpress.XtraTreeList.TreeList)ControlsTests.Field(filter, "tvFields");
            // Focuses the first node of the field tree, the People table, before checking it.
            fields.FocusedNode = fields.Nodes[0];
            // Checking the table adds its columns to the report, apart from the GUID column.
            ControlsTests.Raise(filter, "checkOrUncheckFields", true);
            Assert.Contains("Name", filter.ReportNode.Columns.Select(c => c.Name));
            Assert.DoesNotContain("Code", filter.ReportNode.Columns.Select(c => c.Name));

            // Quick-find text that is no whole expression yet, a right or double click off the nodes and a null blob are passed over.
            ControlsTests.Raise(filter, "PopulateFilteredFieldList", "Na(");
            ControlsTests.Raise(filter, "mnuTreeContext_Popup", null, EventArgs.Empty);
            ControlsTests.Raise(filter, "tvFields_DoubleClick", null, EventArgs.Empty);
            DataTable blobs = new DataTable();
            blobs.Columns.Add("Layout", typeof(byte[]));
            blobs.Rows.Add(DBNull.Value);
            // A DBNull in the byte-array column is left alone rather than unpacked.
            filter.DecompressStrings(blobs);

            // A report shown before no longer drives the tree.
            fcReportNode first = filter.ReportNode;
            filter.ReportNode = new fcReportNode { SqlConnection = cs, DataSpec = "People:Id" };
            // A column added to the earlier report is no longer tied to a tree node, so its
            // SourceNode is null.
            Assert.Null(first.AddColumn("Name").SourceNode);
        }

        [Fact]
        public void AutoRecoveryBringsTheReportBackIntoTheDataSelection()
        {
            Database("Recover").Execute("create table Orders(Id int primary key, Total int)");
            string cs = server.ConnectionString("Recover");
            // An empty argument array opens the main form with no file; using disposes it at the
            // end.
            using (frmMain form = new frmMain(new string[0]))
            {
                fcReportNode saved = new fcReportNode { SqlConnection = cs, DataSpec = "Orders:Total" };
                saved.LoadAll();
                // Makes the saved report the form's current report, so AutoSave writes it out.
                ControlsTests.Field(form, "ri", saved);
                ControlsTests.Raise(form, "AutoSave");
                // Replaces the current report with an empty one, its DataConnector given as the
                // connection string, so only recovery can bring Orders:Total back.
                ControlsTests.Field(form, "ri", new fcReportNode { DataConnector = cs });
                // The form needs an active connection to the same database for recovery to rebuild
                // the data selection.
                ControlsTests.Field(form, "activeConnection", new System.Data.SqlClient.SqlConnection(cs));
                ControlsTests.Raise(form, "AutoRecover");
                fcSqlReportFilter filter = (fcSqlReportFilter)ControlsTests.Field(form, "dataFilter");
                // After recovery the filter points at the same database and shows the saved
                // column.
                Assert.Equal(cs, filter.DataSource);
                Assert.Equal(new[] { "Total" }, filter.ReportNode.Columns.Select(c => c.Name));
            }
        }

        [Fact]
        public void OpeningAReportFromTheDatabaseKeepsTheServersPort()
        {
            Database("PortSequel").Execute("create table Orders(Id int primary key, Total int)");
            string cs = server.ConnectionString("PortSequel");
            using (frmMain form = new frmMain(new string[0]))
            {
                // Builds the open/save control, passing false.
                ControlsTests.Raise(form, "CreateOpenSaveControl", false);
                var open = (ctlOpenOrSave)ControlsTests.Field(form, "openSaveControl");
                open.db = new fcSql(cs);
                // With no file name set, the selected report is treated as one opened from the
                // database.
                open.ReportFileName = null;
                open.SelectedReport = new fcReportNode { SqlConnection = cs, DataSpec = "Orders:Total" };
                open.SelectedReport.LoadAll();
                // An empty list of databases to check is set before the close handler runs.
                ControlsTests.Field(form, "_checkDatabases", new System.Collections.ArrayList());
                ControlsTests.Raise(form, "openSave_Close", open, new ctlOpenOrSave.OpenSaveEventArgs { ReportOpened = true });
                Assert.Equal("127.0.0.1," + server.Port, form.serverTextBox.Text);
                // Saving after opening takes a new name.
                open.ShowOpenForm();
                // Showing the save form after the open form must let the user type a file name.
                open.ShowSaveForm();
                Assert.True(((System.Windows.Forms.Control)ControlsTests.Field(open, "fileNameEditBox")).Enabled);
            }
        }

        [Fact]
        public void NewReportDropsThePreviousReportsIdentity()
        {
            Database("Fresh").Execute("create table Orders(Id int primary key, Total int)");
            string cs = server.ConnectionString("Fresh");
            using (frmMain form = new frmMain(new string[0]))
            {
                fcReportNode old = new fcReportNode { SqlConnection = cs, DataConnector = cs, Text = "Old", DataSpec = "Orders:Total" };
                // A fresh ID makes the old report look already saved, so the blank one must drop
                // it.
                old.ID = fcRowGuid.NewGuid();
                old.LoadAll();
                ControlsTests.Field(form, "ri", old);
                ControlsTests.Field(form, "activeConnection", new System.Data.SqlClient.SqlConnection(cs));
                // Copies the old report into the form's data filter, so the blank report starts
                // from a filled selection.
                old.CopyTo((fcSqlReportFilter)ControlsTests.Field(form, "dataFilter"));
                // Opening a blank report replaces the form's current report.
                ControlsTests.Raise(form, "openBlankReport", null, null);
                fcReportNode blank = (fcReportNode)ControlsTests.Field(form, "ri");
                // The new report has the empty GUID as its ID and the default title.
                Assert.Equal(Guid.Empty, blank.ID);
                Assert.Equal("New Report", blank.Text);
            }
        }

        [Fact]
        public void DesignTabMapsColumnsOffersShadedControlsAndKeepsTheParentOfADroppedSubreport()
        {
            Database("Design").Execute("create table Orders(Id int primary key, Total int)");
            string cs = server.ConnectionString("Design");
            using (frmMain form = new frmMain(new string[0]))
            {
                // Two columns in the spec, Total then Id.
                fcReportNode report = new fcReportNode { SqlConnection = cs, DataSpec = "Orders:Total,Id" };
                report.LoadAll();
                ControlsTests.Field(form, "ri", report);
                // Opening the design tab builds the column map from the current report.
                ControlsTests.Raise(form, "SelectDesignTab");
                System.Collections.Hashtable columns = (System.Collections.Hashtable)ControlsTests.Field(form, "columns");
                // Columns are numbered from 1 in the order of the spec: Total is 1 and Id is 2.
                Assert.Equal(new object[] { 1, 2 }, new[] { columns["Total"], columns["Id"] });
                // Reaches the designer host inside the form's design control to read its toolbox.
                var host = (System.ComponentModel.Design.IDesignerHost)ControlsTests.Field(ControlsTests.Field(form, "designControl"), "host");
                var toolbox = (System.Drawing.Design.IToolboxService)host.GetService(typeof(System.Drawing.Design.IToolboxService));
                Assert.Contains("Shaded Shape", toolbox.GetToolboxItems().Cast<System.Drawing.Design.ToolboxItem>().Select(t => t.DisplayName));
                // Marks the design tab as current, as the handler below depends on the form being
                // on that tab.
                ControlsTests.Field(form, "currentTab", ControlsTests.Field(form, "designTab"));
                // Adds a new subreport to the designer, as a drop from the toolbox would.
                ControlsTests.Raise(form, "designer_ComponentAdded", null, new System.ComponentModel.Design.ComponentEventArgs(new DevExpress.XtraReports.UI.XRSubreport()));
                // The open/save control must still hold a report after the subreport is added.
                Assert.NotNull(((ctlOpenOrSave)ControlsTests.Field(form, "openSaveControl")).ri);
            }
        }

        [Fact]
        public void ManifestSyncExportsLocalTablesAndRows()
        {
            fcSql db = Database("Stock");
            // The first sync starts without a local sync table.
            DataSet local = new DataSet("Stock");
            DataTable items = local.Tables.Add("Items");
            // Each local table carries _ID (GUID) and _TS (timestamp) columns ahead of its data
            // columns.
            items.Columns.Add("_ID", typeof(Guid));
            items.Columns.Add("_TS", typeof(DateTime));
            items.Columns.Add("Name", typeof(string));
            items.Columns.Add("Weight", typeof(double));
            // One row with a fractional weight, so the round trip shows the decimals survive.
            items.Rows.Add(Guid.NewGuid(), DateTime.Now, "Bolt", 2.71828);
            string file = Path.Combine(Path.GetTempPath(), "manifest-" + Guid.NewGuid().ToString("N") + ".xml");
            // The schema is written with the data, so column types are kept when the file is read
            // back.
            local.WriteXml(file, XmlWriteMode.WriteSchema);

            fcManifest manifest = new fcManifest();
            manifest.XMLFilename = file;
            manifest.SQLConnection = server.ConnectionString("Stock");
            // The first sync creates Items and the _synch table on the server and copies the local
            // row.
            manifest.SyncWithServer();
            Assert.Equal("Bolt", db.GetFirstRow("select Name from Items")[0]);
            Assert.Equal(2.71828, Convert.ToDouble(db.GetFirstRow("select Weight from Items")[0]));
            // The first sync leaves one row in _synch.
            Assert.Equal(1, db.GetRows("select * from _synch").Count);
            // A second sync goes through the sync table the first one made.
            manifest.SyncWithServer();
            // A second sync of the same row leaves one row in Items, not two.
            Assert.Equal(1, db.GetRows("select * from Items").Count);
            // The sync table still holds one row after the second run.
            Assert.Equal(1, db.GetRows("select * from _synch").Count);
        }
    }
}
