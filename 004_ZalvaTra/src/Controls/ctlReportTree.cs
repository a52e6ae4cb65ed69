/*
 * Shows SQL Server databases and the reports stored in them as a tree, and lets the user create,
 * rename, delete, move and copy reports there. When the control becomes visible,
 * EnumerateDatabases runs on the thread pool and queues ProcessDatabases for each database, which
 * in turn queues EnumReports. These workers do not add to the tree themselves; they put node and
 * target-collection pairs into processQueue under lock(this). timer1_Tick runs on the UI thread
 * every 500 ms, takes the pending pairs, adds the nodes and then refreshes the hover tooltip.
 * Writes such as SaveReportNode and Delete first call SwitchDatabase, which points the shared db
 * connection at the database above a node, and they clear db.Safe only around the database call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using SelveVik;
using DataControls;

namespace ZalvaTra.Controls
{
	/// <summary>
	/// Contains all reports, their folders, files and databases
	/// </summary>
	public class ctlReportTree : System.Windows.Forms.UserControl
	{
		#region Events

		/// <summary>
		/// Raised from tvFolders_AfterSelect with this control as sender, so listeners can read
		/// SelectedReport or SelectedDatabase.
		/// </summary>
		public event System.EventHandler SelectionChanged;

		/// <summary>
		/// Raised from tvFolders_DoubleClick with this control as sender rather than the inner tree
		/// view.
		/// </summary>
		public event System.EventHandler DoubleClick;
		
		#endregion


        /// <summary>
        /// Initialises new treeview
        /// </summary>
        public ctlReportTree(fcSql _db)
		{
			// This call is required by the Windows.Forms Designer.
            db = _db;
			// db is assigned before the designer code runs, so it is already set when any handler
			// that InitializeComponent wires up is raised.
			InitializeComponent();
            
            // Any images fcReportNode puts in the list come first; the three icons below are added
            // after them, and their returned positions are kept.
            fcReportNode.PrepareImageList(imageList1);

            // Store the index of the folder symbols in static variables.
            Hashtable htImages = fcResourceManager.GetResourceImages(typeof(frmMain));
            // The indices are static, so every tree constructed overwrites them and all
            // DatabaseNode instances read the latest values.
            serverIndex = imageList1.Images.Add(htImages["server.bmp"] as Image, Color.White);
            databaseIndex = imageList1.Images.Add(htImages["db_ok.png"] as Image, Color.White);
            fileIndex = imageList1.Images.Add(htImages["document.bmp"] as Image, Color.White);

            // Removes the designer's sample nodes (Node0, Node1, Node2) so that only nodes from
            // enumeration appear.
            tvFolders.Nodes.Clear();
            (this.tvFolders as Control).ContextMenu = this.contextMenu1;
        }

        /// <summary>
        /// Adds a blank report under destParent, stores it at once in the database above it, and
        /// then opens its label for editing. When the user confirms a name,
        /// tvFolders_AfterLabelEdit calls Rename, which saves the report a second time with that
        /// name.
        /// </summary>
        private void CreateFileOnSQLServer(TreeNode destParent)
        { 
            fcReportNode newNode = new fcReportNode();
            newNode.LoadAll();
            newNode.Text = "New Report";
            // An empty ID marks the report as not yet stored, before Save is called.
            newNode.ID = Guid.Empty;
            newNode.Report = frmMain.CreateNewReport(null);
            // The node must be in the tree before SwitchDatabase runs, because SwitchDatabase
            // finds the database by walking up through Parent.
            destParent.Nodes.Add(newNode);
            
            SwitchDatabase(destParent);
            db.Safe = false;
            // The true argument matches the createReportsTableIfMissing parameter of
            // SaveReportNode, so a database without a Reports table gets one here.
            newNode.Save(db, true);
            db.Safe = true;    // restore Safe mode

            newNode.EnsureVisible();
            this.tvFolders.SelectedNode = newNode;
            newNode.BeginEdit();
            // Each report created through this path is kept in newFiles.
            newFiles.Add(newNode);
        }


        /// <summary>
        /// Holds the nodes made by CreateFileOnSQLServer; in this file entries are only ever added.
        /// </summary>
        ArrayList newFiles = new ArrayList();
        [NonSerialized()]
        private TreeNode currentNode;
        /// <summary>
        /// Holds the connection failure text from EnumerateDatabases; it is reset to null when the
        /// server connection succeeds.
        /// </summary>
        public string lastError;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Timer timer1;
        [NonSerialized()]
        private TreeNode hoverNode;

        public string reportName = null;
        [NonSerialized()]
        public fcSql db;
        private ContextMenu contextMenu1;
        private MenuItem mnuDelete;
        private MenuItem mnuCreateFolder;
        private MenuItem mnuRename;
        private MenuItem menuItem1;
        private MenuItem mnuCreateReport;
        private System.ComponentModel.IContainer components;
        private TreeViewDragDrop tvFolders;
        private System.Windows.Forms.ImageList imageList1;

        /// <summary>
        /// We store the position of each type of image
        /// </summary>
        private static int serverIndex;
        private static int databaseIndex;
        private static int fileIndex;

        /// <summary>
        /// The two overloads both lead to CreateFileOnSQLServer; the overload is chosen by the
        /// static type of the selected node in the menu handlers.
        /// </summary>
        private void CreateFile(DatabaseNode destParent)
        {
            CreateFileOnSQLServer(destParent);
        }

        private void CreateFile(fcReportNode destParent)
        {
            CreateFileOnSQLServer(destParent);
        }

        /// <summary>
        /// Goes through the same path as CreateFile, adding a saved report node under destParent
        /// and opening its label for editing.
        /// </summary>
        private void CreateFolder(DatabaseNode destParent)
        {
            CreateFile(destParent);
        }

        private void CreateFolder(fcReportNode destParent)
        {
            CreateFile(destParent);
        }

        /// <summary>
        /// Runs just before the menu opens, so the enabled states follow whatever node is selected
        /// at that moment. Because DatabaseNode derives from fcReportNode, the Create Report item
        /// is enabled for database nodes as well as for reports.
        /// </summary>
        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            TreeNode sel = this.tvFolders.SelectedNode;
            this.mnuCreateFolder.Enabled = true;
            this.mnuCreateReport.Enabled = ((sel is fcReportNode) || ((sel is DatabaseNode) && (sel.Tag == null)));
            // SelectedReport is null for database nodes, so database nodes cannot be renamed or
            // deleted from this menu.
            this.mnuRename.Enabled = (SelectedReport != null);
            this.mnuDelete.Enabled = (SelectedReport != null);
            if (sel is fcReportNode)
            {
                // The texts change here only when a report node is selected; they are not set back
                // for other selections.
                this.mnuDelete.Text = "&Delete report...";
                this.mnuRename.Text = "&Rename report...";
            }
        }

        /// <summary>
        /// Every exception from creating and saving the node is shown in a message box, so a failed
        /// database write does not escape the menu handler.
        /// </summary>
        private void mnuCreateFolder_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode sel = this.tvFolders.SelectedNode;
                if (sel is fcReportNode)
                {
                    CreateFolder(sel as fcReportNode);
                }
                else
                    if (sel is DatabaseNode)
                    {
                        CreateFolder(sel as DatabaseNode);
                    }
            }
            catch (Exception x)
            {
                MessageBox.Show(this, x.Message);
            }
        }

        private void mnuCreateReport_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode sel = this.tvFolders.SelectedNode;
                if (sel is fcReportNode)
                {
                    CreateFile(sel as fcReportNode);
                }
                else
                    if (sel is DatabaseNode)
                    {
                        CreateFile(sel as DatabaseNode);
                    }
            }
            catch (Exception x)
            {
                MessageBox.Show(this, x.Message);
            }
        }

        private void mnuDelete_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode sel = this.tvFolders.SelectedNode;
                // The is-check lets database nodes through too, since DatabaseNode derives from
                // fcReportNode.
                if (sel is fcReportNode)
                {
                    Delete(sel as fcReportNode);
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(this, x.Message);
            }
        }

        private void mnuRename_Click(object sender, EventArgs e)
        {
            // The rename is finished in tvFolders_AfterLabelEdit, which saves the new name.
            this.tvFolders.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// Counts every descendant and not only direct children. For example, a folder with two
        /// reports, one of which holds three more, gives 2 + 3 = 5.
        /// </summary>
        private int CountChildren(TreeNode node)
        {
            int count = node.Nodes.Count;
            foreach (TreeNode child in node.Nodes)
            {
                count += CountChildren(child);
            }
            return count;
        }

        /// <summary>
        /// Children are deleted before their parent, so the deepest reports leave the database
        /// first and the parent row goes last.
        /// </summary>
        private void DeleteRecursive(fcReportNode node)
        {
            // The foreach cast requires every child to be an fcReportNode; any other kind of child
            // node would throw InvalidCastException here.
            foreach (fcReportNode child in node.Nodes)
            {
                DeleteRecursive(child);
            }
            node.DeleteReport(db);
        }

        /// <summary>
        /// The confirmation text depends on the descendant count: zero gives "... delete Name
        /// report?", and 1234 descendants gives "... Name folder and all 1,234 items it contains"
        /// because of the "#,##0" format.
        /// </summary>
        private void Delete(fcReportNode node)
        {
            int count = CountChildren(node);
            string mess = "Please confirm that you really want to delete " + node.Text;
            if (count > 0)
                mess += " folder and all " + count.ToString("#,##0") + " items it contains";
            else
                mess += " report?";
            mess += "\r\nNB. There is NO undo function, so this deletion is permanent!";

            if (MessageBox.Show(this, mess, "CAUTION",
                      MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // The database is chosen from the node's current position, before node.Remove()
                // cuts it off from its DatabaseNode ancestor.
                SwitchDatabase(node);
                db.Safe = false;
                DeleteRecursive(node);
                db.Safe = true;    // restore Safe mode
                // The node leaves the tree only after the database rows are gone; if a delete
                // throws, the node stays where it is.
                node.Remove();
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node1");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node0", new System.Windows.Forms.TreeNode[] {
                                                                                                                                          treeNode1});
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node2");
            this.tvFolders = new DataControls.TreeViewDragDrop();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnuCreateFolder = new System.Windows.Forms.MenuItem();
            this.mnuCreateReport = new System.Windows.Forms.MenuItem();
            this.mnuDelete = new System.Windows.Forms.MenuItem();
            this.mnuRename = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // tvFolders
            // 
            this.tvFolders.AllowDrop = true;
            this.tvFolders.Cursor = System.Windows.Forms.Cursors.Default;
            this.tvFolders.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFolders.DragCursor = null;
            this.tvFolders.DragCursorType = DataControls.DragCursorType.Preset;
            this.tvFolders.DragImageIndex = 0;
            this.tvFolders.DragMode = System.Windows.Forms.DragDropEffects.Move;
            this.tvFolders.DragNodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tvFolders.DragNodeOpacity = 0.3;
            this.tvFolders.DragOverNodeBackColor = System.Drawing.SystemColors.Highlight;
            this.tvFolders.DragOverNodeForeColor = System.Drawing.SystemColors.HighlightText;
            this.tvFolders.HideSelection = false;
            this.tvFolders.LabelEdit = true;
            this.tvFolders.Location = new System.Drawing.Point(0, 0);
            this.tvFolders.Name = "tvFolders";
            treeNode1.Name = "";
            treeNode1.Text = "Node1";
            treeNode2.Name = "";
            treeNode2.Text = "Node0";
            treeNode3.Name = "";
            treeNode3.Text = "Node2";
            this.tvFolders.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
                                                                                  treeNode2,
                                                                                  treeNode3});
            this.tvFolders.Size = new System.Drawing.Size(448, 320);
            this.tvFolders.Sorted = true;
            this.tvFolders.TabIndex = 10;
            this.tvFolders.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvFolders_AfterCollapse);
            this.tvFolders.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvFolders_AfterLabelEdit);
            this.tvFolders.DoubleClick += new System.EventHandler(this.tvFolders_DoubleClick);
            this.tvFolders.DragStart += new DataControls.DragItemEventHandler(this.tvFolders_DragStart);
            this.tvFolders.DragComplete += new DataControls.DragCompleteEventHandler(this.tvFolders_DragComplete);
            this.tvFolders.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvFolders_MouseMove);
            this.tvFolders.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvFolders_MouseDown);
            this.tvFolders.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvFolders_AfterExpand);
            this.tvFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFolders_AfterSelect);
            this.tvFolders.MouseHover += new System.EventHandler(this.tvFolders_MouseHover);
            this.tvFolders.DragOver += new DataControls.DragItemEventHandler(this.tvFolders_DragOver);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.mnuCreateFolder,
                                                                                         this.mnuCreateReport,
                                                                                         this.mnuDelete,
                                                                                         this.mnuRename,
                                                                                         this.menuItem1});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // mnuCreateFolder
            // 
            this.mnuCreateFolder.Index = 0;
            this.mnuCreateFolder.Text = "Create &Folder here...";
            this.mnuCreateFolder.Click += new System.EventHandler(this.mnuCreateFolder_Click);
            // 
            // mnuCreateReport
            // 
            this.mnuCreateReport.Index = 1;
            this.mnuCreateReport.Shortcut = System.Windows.Forms.Shortcut.Ins;
            this.mnuCreateReport.Text = "Create &Report here...";
            this.mnuCreateReport.Click += new System.EventHandler(this.mnuCreateReport_Click);
            // 
            // mnuDelete
            // 
            this.mnuDelete.Index = 2;
            this.mnuDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.mnuDelete.Text = "&Delete report";
            this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
            // 
            // mnuRename
            // 
            this.mnuRename.Index = 3;
            this.mnuRename.Text = "&Rename folder...";
            this.mnuRename.Click += new System.EventHandler(this.mnuRename_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 4;
            this.menuItem1.Text = "-";
            // 
            // ctlReportTree
            // 
            this.Controls.Add(this.tvFolders);
            this.Name = "ctlReportTree";
            this.Size = new System.Drawing.Size(448, 320);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Enumerates Report databases
        /// </summary>
        private void EnumerateDatabases(object state)
        {
            // Runs on a thread-pool thread, started by OnVisibleChanged. The queue is created on
            // first use, and clearing it drops nodes from an earlier run that the timer has not
            // yet added.
            if (processQueue == null)
                processQueue = new Dictionary<TreeNode, TreeNodeCollection>();

            lock (this)
                processQueue.Clear();
            // The database db is currently pointed at; its node is remembered below as
            // currentNode.
            string dbname = db.Database.ToLower();
            // The server-level connection comes from MakeConnectionString(null), and it is used
            // only to list the databases.
            fcSql lb = new fcSql(MakeConnectionString(null));
            lb.Connected = false;
            // Setting Connected to false and then true makes it open a fresh connection; success
            // is checked afterwards through the same property.
            lb.Connected = true;
            
            fcTracing.Suspended = true; // Stop spamming the trace log
            
            if (!lb.Connected)
            {
                lastError = "Can't connect to " + lb.ConnectionString;
                // The error text goes into the tree as a plain top-level node, through the same
                // queue the timer reads.
                lock (this)
                    processQueue.Add(
                        new TreeNode(lastError),
                        tvFolders.Nodes
                        );
                // Clearing enumerating on this path too lets a later visibility change or root
                // collapse start another enumeration.
                enumerating = false;
                fcTracing.Suspended = false;
                return;
            }
            
            lastError = null;

            foreach (string name in lb.EnumDatabases(true))
            {
                DatabaseNode NewChild;
                NewChild = new DatabaseNode(name);
                // Each database node gets its own connection string with Database set to its name,
                // so its reports can be read without changing the shared db.
                NewChild.DataConnector = new fcSql(MakeConnectionString(name));
                if (name.ToLower() == dbname) currentNode = NewChild;
                // Each database is handed to its own work item, so the databases are processed in
                // parallel and in no fixed order.
                lock (this)
                    ThreadPool.QueueUserWorkItem(
                        new WaitCallback(ProcessDatabases),
                        NewChild
                        );
            }
            fcTracing.Suspended = false; // end of spamming
            enumerating = false;
        }

        // This runs in another thread
        private void ProcessDatabases(object state)
        {
            // Runs on a thread-pool thread. The node is coloured green before it is queued;
            // tvFolders_AfterExpand and the tooltip in timer1_Tick read these colours later.
            DatabaseNode NewChild = state as DatabaseNode;// the child node of tvFolders (a Database)
            NewChild.ForeColor = Color.Green; // assume we will succede
            // Report enumeration for this database is queued before the database node itself is
            // queued. Its report nodes are placed in NewChild.Nodes, which exists whether or not
            // NewChild is in the tree yet.
            ThreadPool.QueueUserWorkItem(
                new WaitCallback(EnumReports),
                NewChild
                );
            lock (this)
                processQueue.Add(NewChild,
                    tvFolders.Nodes
                    );
        }

        // This runs in another thread
        private void EnumReports(object state)
        {
            // Runs on a thread pool thread from ProcessDatabases, and is also called directly on
            // the UI thread by tvFolders_AfterExpand. A DatabaseNode works here because it is an
            // fcReportNode.
            fcReportNode parent = state as fcReportNode;
            if (processQueue == null)
                processQueue = new Dictionary<TreeNode, TreeNodeCollection>();

            TreeNodeCollection reports = parent.EnumerateSubReports(typeof(BusinessRules.ReportItem));
            foreach (fcReportNode rn in reports)
            {
                // Precompiled reports are shown greyed; the tooltip for them says they cannot be
                // edited.
                if (rn.IsPrecompiled)
                    rn.ForeColor = Color.Gray;
                // The target collection is the parent's child list, so the timer attaches each
                // report beneath the node it was listed from.
                lock (this)
                    processQueue.Add(rn, parent.Nodes);
            }
        }

        /// <summary>
        /// Retrieves the dbname databases subreports
        /// </summary>
        /// <param name="node">node representing dbname</param>
        private void Expand(DatabaseNode node)
        {
            // Runs on the UI thread. It loads the reports of one database straight into node and
            // shows a wait cursor while it does.
            this.Cursor = Cursors.WaitCursor;
            SwitchDatabase(node);
            db.Safe = false;

            // First test the database, don't do anything if we can't connect!!
            fcSql lb = new fcSql(db.ConnectionString);
            lb.Connected = true;
            if (!lb.Connected)
            {
                node.ForeColor = Color.Red;
                this.Cursor = null;
                return;
            }
            lb.Connected = false;

            // Use presence of Reports table to determine if we should include this database
            TreeNodeCollection reports;

            // This call receives db and runs while Safe is cleared.
            reports = fcReportNode.EnumerateReports(db, typeof(BusinessRules.ReportItem));
            db.Safe = true;

            // An empty result counts as an error only if db also reports a ConnectionError; then
            // the node turns orange and keeps the message in LastError.
            if (reports.Count == 0)
            {
                if (db.ConnectionError != null)
                {
                    node.BackColor = Color.Orange;
                    node.LastError = db.ConnectionError;
                }
            }
            else
            {
                foreach (fcReportNode rn in reports)
                {
                    node.Nodes.Add(rn);
                    // Reports that come back without a connection string get db's current one,
                    // which SwitchDatabase pointed at this node's database.
                    if (rn.SqlConnection == null)
                        rn.SqlConnection = db.ConnectionString;
                }
            }
            this.Cursor = null;
        }

        /// <summary>
        /// Makes a connection string directed to a specific Database
        /// (Overrides any existing setting for Database)
        /// </summary>
        /// <param name="database">The database to connect to</param>
        /// <returns>The connection string</returns>
        public string MakeConnectionString(string database)
        {
            // Parses db's connection string and replaces only Database, so the server and other
            // settings stay the same. For example, if the string names the Sales database and
            // database is "HR", the result names HR.
            fcSqlConnectionString cs = new fcSqlConnectionString(db.ConnectionString);
            cs.Database = database;
            return cs.ConnectionString;
        }

        /// <summary>
        /// Moves node from its existing path into destParent folder
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destParent"></param>
        private bool MoveNode(fcReportNode source, fcReportNode destParent)
        {
            // Drops a report into another report on the tree. Remove is skipped when the parent
            // already matches, since re-adding would be pointless.
            if (source.Parent != destParent) { source.Remove(); destParent.Nodes.Add(source); }
            // SaveReportNode calls SwitchDatabase after the move, so the report is saved into the
            // database of its new position.
            SaveReportNode(source, true);       // update containing database
            return true;
        }

        /// <summary>
        /// Drops a report onto a database node. dragDatabase, recorded in tvFolders_DragStart,
        /// names the database the report came from.
        /// </summary>
        private bool MoveNode(fcReportNode source, DatabaseNode destParent)
        {
            // The report, and when it moves to another database those under it too, are read from
            // their database before any is saved.
            fcSql from = new fcSql(MakeConnectionString(dragDatabase));
            // The names are compared ignoring case, so "Sales" and "SALES" count as the same
            // database and nothing is deleted.
            bool otherDatabase = !string.Equals(from.Database, destParent.DatabaseName, StringComparison.OrdinalIgnoreCase);
            // The shared connection is pointed back at the source database before LoadAll, since
            // the node's tree position may no longer lead there.
            db.Database = from.Database;
            source.LoadAll();
            // For a move to another database, every descendant is loaded now. The saves below call
            // SwitchDatabase, which moves db to the destination.
            if (otherDatabase) ForEachReport(source.Nodes, node => node.LoadAll());
            if (source.Parent != destParent) { source.Remove(); destParent.Nodes.Add(source); }
            SaveReportNode(source, true);      // update the new database
            // Moved from another database, the report and the reports under it leave that one.
            if (otherDatabase)
            {
                // Example: a report with two children dragged from Sales to HR is saved to HR, its
                // two children are saved to HR as well, and then source.DeleteReport(from) is
                // called on the Sales connection.
                ForEachReport(source.Nodes, node => SaveReportNode(node, true));
                source.DeleteReport(from);
            }
            return true;
        }

        /// <summary>
        /// Visits the reports depth first, parents before children. The foreach cast requires every
        /// node to be an fcReportNode.
        /// </summary>
        private static void ForEachReport(TreeNodeCollection nodes, Action<fcReportNode> action)
        {
            foreach (fcReportNode node in nodes)
            {
                action(node);
                ForEachReport(node.Nodes, action);
            }
        }

        /// <summary>
        /// dest is the node that receives the copy; the drag handler passes the dragged node. The
        /// source is loaded first so that its layout and other content are present when copied.
        /// </summary>
        private bool CopyNode(fcReportNode source, fcReportNode dest)
        {
            source.LoadAll();
            dest.ReportLayout = source.ReportLayout;
            dest.CopyFrom(source);
            dest.Text = source.Text;
            // The copy is saved into whatever database dest sits under, and the Reports table is
            // created there if missing.
            SaveReportNode(dest, true);
            return true;
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // The enumerating flag stops a second enumeration from being queued while one is
                // still running; EnumerateDatabases clears it on both of its exit paths.
                if (!enumerating)
                {
                    enumerating = true;
                    ThreadPool.QueueUserWorkItem(
                           new WaitCallback(EnumerateDatabases)
                        );
                }
            }
        }

        /// <summary>
        /// Loads the whole report before changing its text, so the save that follows writes the
        /// full record and not just the name.
        /// </summary>
        private void Rename(fcReportNode node, string newname)
        {
            node.LoadAll();
            node.Text = newname;
            SaveReportNode(node, true);
        }

        /// <summary>
        /// Every save goes through here: the database comes from the node's position in the tree,
        /// and Safe is cleared only while the Save call runs.
        /// </summary>
        private void SaveReportNode(fcReportNode ri, bool createReportsTableIfMissing)
        {
            SwitchDatabase(ri);
            ri.LoadAll();
            db.Safe = false;
            ri.Save(db, createReportsTableIfMissing);
            db.Safe = true;
        }

        /// <summary>
        /// Walks up from the selection to the nearest DatabaseNode; returns null if nothing is
        /// selected or no database lies above.
        /// </summary>
        public DatabaseNode SelectedDatabase
        {
            get
            {
                TreeNode t = this.tvFolders.SelectedNode;
                while (t != null)
                {
                    if (t is DatabaseNode) break;
                    t = t.Parent;
                }
                if ((t != null) && (t is DatabaseNode))
                    return t as DatabaseNode;
                return null;
            }
        }

        /// <summary>
        /// Adds a new report named name under the selected report or database node, saves it with
        /// ri.Save(null, force) and selects it. It returns null if the selection is not a report or
        /// database node, or if Save returns false; in that case the unsaved node stays in the
        /// tree.
        /// </summary>
        public fcReportNode CreateReport(string name, bool force)
        {
            if (!(this.tvFolders.SelectedNode is fcReportNode)) return null;
            SwitchDatabase(this.tvFolders.SelectedNode);
            fcReportNode ri = new fcReportNode();
            // DatabaseNode is tested first because it is also an fcReportNode; a report directly
            // under a database gets no ParentID.
            if (this.tvFolders.SelectedNode is DatabaseNode)
            {
                this.tvFolders.SelectedNode.Nodes.Add(ri);
                ri.SqlConnection = MakeConnectionString((this.tvFolders.SelectedNode as DatabaseNode).DatabaseName);
            }
            else if (this.tvFolders.SelectedNode is fcReportNode)
            {
                this.tvFolders.SelectedNode.Nodes.Add(ri);
                ri.SqlConnection = (this.tvFolders.SelectedNode as fcReportNode).SqlConnection;
                // A report placed under another report records that report's ID as its parent.
                ri.ParentID = new fcRowGuid((this.tvFolders.SelectedNode as fcReportNode).ID);
            }
            else
                return null;

            ri.Text = name;
            if (!ri.Save(null, force)) return null;

            this.tvFolders.SelectedNode = ri;
            return ri;
        }

        /// <summary>
        /// Returns only report nodes that are not databases, so callers can treat a non-null result
        /// as a report record.
        /// </summary>
        public fcReportNode SelectedReport
        {
            get
            {
                // The DatabaseNode test is needed because a DatabaseNode would otherwise pass as
                // an fcReportNode.
                if (!(this.tvFolders.SelectedNode is DatabaseNode) && (this.tvFolders.SelectedNode is fcReportNode))
                    return this.tvFolders.SelectedNode as fcReportNode;

                return null;
            }
        }

        /// <summary>
        /// Returns the database node in path of this node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private DatabaseNode SwitchDatabase(TreeNode node)
        {
            TreeNode t = node;
            while (!(t is DatabaseNode))
            {
                t = t.Parent;
            }
            DatabaseNode dn = t as DatabaseNode;
            db.Database = dn.DatabaseName;
            return dn;
        }

        /// <summary>
        /// Set by OnVisibleChanged and cleared by EnumerateDatabases; it is read and written
        /// without a lock.
        /// </summary>
        private bool enumerating = false;
        /// <summary>
        /// A top-level tree node that stands for one database. It derives from fcReportNode so that
        /// the handlers that accept a report also accept a database, and it carries its own
        /// DataConnector and LastError.
        /// </summary>
        public class DatabaseNode : fcReportNode
        {
            public string DatabaseName;

            /// <summary>
            /// Examples: "SDSSequelHR" is shown as "sdssequelHR database", and "Sales" as "Sales
            /// database". The icon comes from the static databaseIndex, so the tree's constructor
            /// must run before any DatabaseNode is created.
            /// </summary>
            public DatabaseNode(string databaseName)
            {
                this.DatabaseName = databaseName;
                // Names that start with "sdssequel" in any case get those first 9 characters
                // lowercased. For example, "DRABETROSequelHR" becomes "sdssequelHR database".
                if (databaseName.ToLower().StartsWith("sdssequel"))
                    this.Text = databaseName.Substring(0, 9).ToLower() + databaseName.Substring(9) + " database";
                else
                    this.Text = databaseName + " database";
                this.SelectedImageIndex = databaseIndex;
                this.ImageIndex = databaseIndex;
            }

            /// <summary>
            /// Builds the second line from Parent.Text, so it needs a parent node; the tooltip code
            /// in timer1_Tick catches any exception thrown while building this text.
            /// </summary>
            public override string ToString()
            {
                string s = this.Text;
                s += "\r\nThis is a database on the server " + this.Parent.Text;
                return s;
            }
        }//class

        // The following functions are used to allow the rest of the app to connect
        // to events in the tvFolders - NB they involve delegates.

		private void tvFolders_AfterCollapse(object sender, TreeViewEventArgs e)
		{
            // Collapsing a top-level node runs enumeration again through OnVisibleChanged, if the
            // control is visible and none is already running.
            if (e.Node.Parent == null)
                this.OnVisibleChanged(new EventArgs());
            else
                foreach (TreeNode n in e.Node.Nodes) // Remove previous grandchildren (will be re-added)
                {
                    // Children are collapsed and emptied so that tvFolders_AfterExpand lists their
                    // reports again on the next expand, rather than showing a stale list.
                    n.Collapse();
                    n.Nodes.Clear();
                }
		}

        /// <summary>
        /// Maps each pending node to the collection it must be added to. Worker threads add to it
        /// under lock(this); timer1_Tick swaps it for a new dictionary under the same lock.
        /// </summary>
        private Dictionary<TreeNode, TreeNodeCollection> processQueue;


        private void timer1_Tick(object sender, EventArgs e)
        {
            // Taking the whole dictionary under the lock and replacing it keeps the lock short;
            // the tree is then updated outside the lock, on the UI thread.
            Dictionary<TreeNode, TreeNodeCollection> pq = null;
            if (processQueue != null)
                lock (this)
                    if (processQueue.Count > 0)
                    {
                        pq = processQueue;
                        processQueue = new Dictionary<TreeNode, TreeNodeCollection>();
                    }
            if (pq != null)
            {
                tvFolders.BeginUpdate();
                foreach (TreeNode tn in pq.Keys)
                {
                    TreeNodeCollection tnc = pq[tn];
                    if (tnc != null)
                    {
                        // check if already added:
                        bool good = true;
                        // A pending node is skipped if any top-level node already has the same
                        // text. Only tvFolders.Nodes is searched, not the target collection.
                        foreach (TreeNode cn in tvFolders.Nodes)
                        {
                            if (cn.Text == tn.Text)
                            {
                                good = false;
                                break;
                            }
                        }
                        // BeginUpdate and EndUpdate around the additions repaint the tree once per
                        // tick, not once per node.
                        if (good)
                            tnc.Add(tn);
                    }
                }
                
                pq.Clear();
                tvFolders.EndUpdate();
            }
            TreeNode hn = hoverNode;
            // With the mouse off every node, the tooltip is cleared and the tick ends.
            if (hn == null) { toolTip1.SetToolTip(tvFolders, null); return; }
            // we are in a node:
            string tt = this.Text;
            try
            {
            if (hn is DatabaseNode)
            {
                // Red is set by Expand when the connection fails, and green by ProcessDatabases; a
                // database node of any other colour keeps the fallback text.
                if (hn.ForeColor == Color.Red)
                    tt = "Database without Reports table.\r\nIf you save a report in here,\r\nthe Reports table will be created for you.";
                else
                if (hn.ForeColor == Color.Green)
                    tt = "Database with Reports table";
            } else
                    if (hn is fcReportNode)
                    {
                        if ((hn as fcReportNode).IsPrecompiled)
                            tt = string.Format("'{0}' is a precompiled report\r\nand cannot be edited with this program", hn.Text);
                        else
                            tt = string.Format("'{0}' is a user-designed report", hn.Text);
                    } else
                        tt = hn.ToString();
            } catch { }
            // The tooltip is set only when its text changes, so the same text is not set again on
            // every 500 ms tick.
            if (toolTip1.GetToolTip(tvFolders) != tt)
                toolTip1.SetToolTip(tvFolders, tt);
        }

		private void tvFolders_AfterExpand(object sender, TreeViewEventArgs e)
		{
			// Only report nodes with a parent are handled here; top-level database nodes return
			// early.
			if (!(e.Node is fcReportNode)) return;
            if ((e.Node as fcReportNode).Parent == null) return; // it is a database
            
            // Gathers currentNode and all its ancestors, so that a child on the path to the
            // startup database can be selected as it appears.
            TreeNode findNode = currentNode;
            List<TreeNode> mustExpand = new List<TreeNode>();
            while (findNode != null)
            {
                mustExpand.Add(findNode);
                findNode = findNode.Parent;
            }
            // Called directly on the UI thread; the reports it finds are queued and added by the
            // next timer tick, not added at once.
            EnumReports(e.Node as fcReportNode);
            
            // This loop sees only the children already in e.Node.Nodes when it runs.
            foreach (TreeNode n in e.Node.Nodes)
            {
                if (mustExpand.Contains(n))
                    tvFolders.SelectedNode = n;
                if (n is fcReportNode && (n as fcReportNode).IsPrecompiled)
                    n.ForeColor = Color.Gray;
                
            }
		}

		private void tvFolders_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// A null label means the edit was cancelled or left unchanged, so nothing is saved.
			if (e.Label == null) return;
			try
			{
				TreeNode node = e.Node;
				// A database node is not a report record, so its label is not saved.
				if (node is fcReportNode && !(node is DatabaseNode))
				{
						Rename(node as fcReportNode,e.Label);
				}
			}
			catch (Exception x)
			{
				// Cancelling the edit puts back the old label, so the tree matches what is stored
				// when the save fails.
				MessageBox.Show(this,x.Message);
				e.CancelEdit = true;
			}
		}

        private void tvFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Forwards the tree's event with this control as sender; nothing happens if no
            // listener is attached.
            if (SelectionChanged != null)
                this.SelectionChanged(this, e);
        }

        /// <summary>
        /// Fires the doubleclick event
        /// </summary>
        private void tvFolders_DoubleClick(Object sender, EventArgs e)
        {
            if (DoubleClick != null) DoubleClick(this, e);
        }

        private void tvFolders_DragOver(object sender, DataControls.DragItemEventArgs e)
        {
            // Can only accept reports.
            if (e.Node is fcReportNode)
            {
                // A report may be dropped only onto another report or a database node; other
                // targets, such as the connection error node, are refused.
                e.Allow = (e.OverNode is fcReportNode) || (e.OverNode is DatabaseNode);
                return;
            }
            e.Allow = false; // not a valid report
        }

        private void tvFolders_DragStart(object sender, DataControls.DragItemEventArgs e)
        {
            // Drops are allowed only while a report is dragged, so dragging any other node cannot
            // complete a drop.
            tvFolders.AllowDrop = e.Node is fcReportNode;
            // The database a report is dragged from, which a move to another database leaves.
            if (e.Node is fcReportNode)
                dragDatabase = SwitchDatabase(e.Node).DatabaseName;
        }

        /// <summary>
        /// Set in tvFolders_DragStart and read by MoveNode(fcReportNode, DatabaseNode) to open the
        /// source database.
        /// </summary>
        private string dragDatabase;

        /// <summary>
        /// Decides whether the drop stands: e.Cancel is set to the opposite of the copy or move
        /// result, and it is set to true for invalid targets and for exceptions.
        /// </summary>
        private void tvFolders_DragComplete(object sender, DataControls.DragCompleteEventArgs e)
        {
            TreeNode dragNode = e.DragNode;
            TreeNode overNode = e.TargetNode;
            try
            {
                // Report targets are tested first while excluding databases, because a
                // DatabaseNode is also an fcReportNode.
                if (overNode is fcReportNode && !(overNode is DatabaseNode))
                {
                    if (dragNode is fcReportNode)
                    {
                        (dragNode as fcReportNode).LoadAll(); // ensure the layout is loaded!
                        if (e.Copying)
                            e.Cancel = !CopyNode((e.SourceNode as fcReportNode), (dragNode as fcReportNode));
                        else
                            e.Cancel = !MoveNode((dragNode as fcReportNode), (overNode as fcReportNode));
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                    if (overNode is DatabaseNode)
                    {
                        if (dragNode is fcReportNode)
                        {
                            // For a copy, the content of e.SourceNode is written into the dragged
                            // node; for a move, the dragged node itself is saved into the target
                            // database.
                            if (e.Copying)
                                e.Cancel = !CopyNode((e.SourceNode as fcReportNode), (dragNode as fcReportNode));
                            else
                                e.Cancel = !MoveNode((dragNode as fcReportNode), (overNode as DatabaseNode));
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
            }
            catch (Exception x)
            {
                // Any failure is shown to the user and the drop is cancelled.
                MessageBox.Show(this, x.Message);
                e.Cancel = true;
            }
        }

		private void tvFolders_MouseDown(object sender, MouseEventArgs e)
		{
			// A right-click selects the node under the pointer first, so the context menu's Popup
			// and item handlers act on the node that was clicked.
			if (e.Button == MouseButtons.Right)
			{
				TreeNode clickedNode = tvFolders.GetNodeAt(e.X,e.Y);
				if (clickedNode!=null)
				{
					tvFolders.SelectedNode = clickedNode;
                    // Precompiled reports are greyed again here, as in EnumReports and
                    // tvFolders_AfterExpand.
                    if (clickedNode is fcReportNode && (clickedNode as fcReportNode).IsPrecompiled)
                        clickedNode.ForeColor = Color.Gray;
				}
			}
		}

		private void tvFolders_MouseHover(object sender, EventArgs e)
		{
			
		}

		private void tvFolders_MouseMove(object sender, MouseEventArgs e)
		{
			// Only remembers the node under the pointer; the tooltip text itself is set in
			// timer1_Tick.
			hoverNode = tvFolders.GetNodeAt(e.X,e.Y);
		}

	}
}
