/*
 * Lets the user pick a report in a tree of database folders and then load it, attach it as a
 * subreport, or save the current report into the database. The ShowOpenForm, ShowOpenSubForm and
 * ShowSaveForm methods set the mode flags and point the clicked delegate at LoadFromDatabase or
 * SaveToDatabase. btnOK_Click runs that delegate, fills OpenSaveEventArgs for the mode, and raises
 * Close through OnClose, which first hides the control. A timer polls the name box and the tree
 * selection to enable the OK button and set its caption. Load and save failures are logged and
 * kept in LastException rather than thrown, so callers check it after Close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using DataControls;
using SelveVik;
using System.IO;
using DevExpress.XtraReports.UI;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;

namespace ZalvaTra
{
    public class ctlOpenOrSave : XtraUserControl
    {
        /// <summary>
        /// Static, so every instance shares one flag; it is set to the inverse of Visible on each
        /// visibility change.
        /// </summary>
        private static volatile bool closing = false;
        public fcSql db;
        public string ReportFileName;
        private delegate void Clicked();

        /// <summary>
        /// Mode flags set by the Show methods; btnOK_Click tests saving before asSubReport, so
        /// saving takes priority.
        /// </summary>
        private bool saving = false;
        private bool asSubReport = false;

        // The report that has been selected in the tree
        public fcReportNode SelectedReport;
        private ZalvaTra.Controls.ctlReportTree tvSqlFolders;
        Clicked clicked;
        /// <summary>
        /// Used only in subreport mode: sri and ri come from ShowOpenSubForm(ri, sri), and
        /// XRSubreportControl must be set before OK is pressed there.
        /// </summary>
        public fcSubReportNode sri;
        public fcReportNode ri;
        public XRSubreport XRSubreportControl;

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList1;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraEditors.GroupControl fileNameGroup;
        private DevExpress.XtraEditors.TextEdit fileNameEditBox;
        private DevExpress.XtraEditors.PanelControl pBottom;
        private DevExpress.XtraEditors.PanelControl panelControl1;

        /// <summary>
        /// At most one flag is set; all false means the user closed without acting.
        /// </summary>
        public class OpenSaveEventArgs : EventArgs
        {
            public bool ReportOpened = false;
            public bool SubReportOpened = false;
            public bool ReportSaved = false;
        };
        public delegate void ClosedEventHandler(object sender, OpenSaveEventArgs e);
        public event ClosedEventHandler Close;

        //
        // Constructor
        //
        public ctlOpenOrSave()
        {
            closing = false;
            InitializeComponent();
            db = new fcSql();
            // The tree is given this same db instance, so a connection string set through
            // SqlConnectionString also reaches the tree.
            tvSqlFolders = new ZalvaTra.Controls.ctlReportTree(db);
            tvSqlFolders.Dock = System.Windows.Forms.DockStyle.Fill;
            tvSqlFolders.DoubleClick += new EventHandler(tvSqlFolders_DoubleClick);
            tvSqlFolders.SelectionChanged += new EventHandler(nodeSelected);
            this.panelControl1.Controls.Add(this.tvSqlFolders);
            // Docking follows z-order, so bringing the fill-docked tree to the front makes it fill
            // only the space left after pBottom docks at the bottom.
            this.tvSqlFolders.BringToFront();
        }

        /// <summary>
        /// Changes only the OK text colour, greying it for precompiled reports and non-report
        /// nodes; enabling is left to timer1_Tick.
        /// </summary>
        private void nodeSelected(object sender, EventArgs e)
        {
            TreeViewEventArgs tvea = e as TreeViewEventArgs;
            fcReportNode rn = tvea.Node as SelveVik.fcReportNode;
            if (rn != null)
            {
                if (!rn.IsPrecompiled)
                {
                    this.btnOK.ForeColor = System.Drawing.Color.Black;
                }
                else
                {
                    this.btnOK.ForeColor = System.Drawing.Color.Gray;
                }
            }
            else
            {
                this.btnOK.ForeColor = System.Drawing.Color.Gray;
            }
        }

        /// <summary>
        /// Null after a successful load or save, otherwise the exception that was caught.
        /// </summary>
        public Exception LastException { get; set; }

        // Cancel, just close event
        private void btnClose_Click(object sender, EventArgs e)
        {
            OnClose(new OpenSaveEventArgs());
        }

        // OK to save or open details
        private void btnOK_Click(object sender, EventArgs e)
        {
            // nothing needed - already handled.
            if (tvSqlFolders.SelectedReport != null && tvSqlFolders.SelectedReport.IsPrecompiled) { return; }

            // Runs the save or load first; both catch their own exceptions, so Close is still
            // raised after a failure.
            if (clicked != null) clicked(); // To save the report if saving
            OpenSaveEventArgs args = new OpenSaveEventArgs();
            if (saving)
            {
                args.ReportSaved = true;
            }
            else if (asSubReport)
            {
                args.SubReportOpened = true;
                // Copies the chosen report into sri, then shows the link dialog; the bindings are
                // replaced only on OK, so cancelling keeps the existing ones.
                SelectedReport.CopyTo(sri);
                XtraReport _sri = sri.Report as XtraReport;
                _sri.Name = ReportFileName;

                fcSubReportLink connections = new fcSubReportLink();
                connections.MainReport = ri;
                connections.SubReport = sri;
                if (connections.ShowDialog(this) == DialogResult.OK)
                    sri.ParentChildBindings = connections.AllLinks;

                XRSubreportControl.ReportSource = sri.Report as XtraReport;
                XRSubreportControl.ReportSource.Tag = null;
            }
            else
            {
                args.ReportOpened = true;
                // LoadFromDatabase has just set ReportFileName to null, so this clears the
                // subreport's file name.
                if (sri != null && sri.Report != null)
                    sri.ReportFileName = ReportFileName;
            }
            OnClose(args);
        }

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
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.fileNameGroup = new DevExpress.XtraEditors.GroupControl();
            this.fileNameEditBox = new DevExpress.XtraEditors.TextEdit();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            this.pBottom = new DevExpress.XtraEditors.PanelControl();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.fileNameGroup)).BeginInit();
            this.fileNameGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileNameEditBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBottom)).BeginInit();
            this.pBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // fileNameGroup
            // 
            this.fileNameGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.fileNameGroup.Controls.Add(this.fileNameEditBox);
            this.fileNameGroup.Location = new System.Drawing.Point(80, 6);
            this.fileNameGroup.Name = "fileNameGroup";
            this.fileNameGroup.Size = new System.Drawing.Size(324, 49);
            this.fileNameGroup.TabIndex = 0;
            this.fileNameGroup.Text = "&New file name:";
            // 
            // fileNameEditBox
            // 
            this.fileNameEditBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileNameEditBox.Location = new System.Drawing.Point(8, 24);
            this.fileNameEditBox.Name = "fileNameEditBox";
            this.fileNameEditBox.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.fileNameEditBox.Properties.Appearance.Options.UseBackColor = true;
            this.fileNameEditBox.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Yellow;
            this.fileNameEditBox.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.fileNameEditBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.fileNameEditBox.Size = new System.Drawing.Size(308, 20);
            this.fileNameEditBox.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnOK.Location = new System.Drawing.Point(414, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 51);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&Save";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnClose.Location = new System.Drawing.Point(0, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(72, 51);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // pBottom
            // 
            this.pBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pBottom.Controls.Add(this.fileNameGroup);
            this.pBottom.Controls.Add(this.btnClose);
            this.pBottom.Controls.Add(this.btnOK);
            this.pBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pBottom.Location = new System.Drawing.Point(5, 307);
            this.pBottom.Name = "pBottom";
            this.pBottom.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.pBottom.Size = new System.Drawing.Size(486, 56);
            this.pBottom.TabIndex = 1;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.pBottom);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Padding = new System.Windows.Forms.Padding(5);
            this.panelControl1.Size = new System.Drawing.Size(496, 368);
            this.panelControl1.TabIndex = 0;
            // 
            // ctlOpenOrSave
            // 
            this.Controls.Add(this.panelControl1);
            this.Name = "ctlOpenOrSave";
            this.Size = new System.Drawing.Size(496, 368);
            ((System.ComponentModel.ISupportInitialize)(this.fileNameGroup)).EndInit();
            this.fileNameGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fileNameEditBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBottom)).EndInit();
            this.pBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// A typed name creates a new report in the selected folder, so "Sales" makes a node named
        /// exactly "Sales" (the ".repx" added in timer1_Tick goes only to a local copy). An empty
        /// box overwrites the selected report instead. Either target gets SelectedReport's contents
        /// and layout, then is saved.
        /// </summary>
        private void SaveToDatabase()
        {
            fcReportNode report = null;
            try
            {
                if (this.fileNameEditBox.Text != null && this.fileNameEditBox.Text.Length > 0)
                {
                    report = tvSqlFolders.CreateReport(this.fileNameEditBox.Text, true);
                }
                else
                {
                    report = tvSqlFolders.SelectedReport;
                }
                report.CopyFrom(SelectedReport);

                // A newly created node may have no report object yet, so one is made before the
                // layout string is copied.
                if (report.Report == null)
                {
                    report.Report = new XtraReport();
                }
                report.ReportLayoutStringRepx = SelectedReport.ReportLayoutStringRepx;
                // No account taken of subreports, this info has to be stored in the containing report.
                // Nor is the table and database defined in the subreport - that is defined from the parent report. So don't save these.
                SaveReportNode(report);

                SelectedReport = report;
                LastException = null;
            }
            catch (Exception ex)
            {
                
                // report is still null if CreateReport failed, hence the null check in the log.
                DataControls.fcTracing.LogInformation("Saving report '{0}' to database '{1}'",
                    this.fileNameEditBox.Text, report == null ? "null" : report.SqlConnection);
                DataControls.fcTracing.LogError(ex);
                this.LastException = ex;
            }
        }

        /// <summary>
        /// Takes the tree selection and loads it fully; on success LastException is cleared.
        /// </summary>
        private void LoadFromDatabase()
        {
            try
            {
                SelectedReport = tvSqlFolders.SelectedReport;
                ReportFileName = null; // Prevent corruption of saved files
                SelectedReport.LoadAll();
                LastException = null;
            }
            catch (Exception ex)
            {
                DataControls.fcTracing.LogInformation("Loading report '{0}' from database '{1}'",
                    SelectedReport.Text, SelectedReport.SqlConnection);
                DataControls.fcTracing.LogError(ex);
                this.LastException = ex;
            }
        }

        /// <summary>
        /// Hides first, so handlers see the control already invisible.
        /// </summary>
        protected virtual void OnClose(OpenSaveEventArgs e)
        {
            this.Visible = false;

            if (Close != null)
                Close(this, e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            closing = !Visible;
        }

        /// <summary>
        /// db.Safe is turned off only for this save and restored in finally whether Save succeeds,
        /// returns false or throws. Both the false result and a SecurityException show a message
        /// and then throw, and SaveToDatabase catches either one into LastException. The parameter
        /// ri shadows the field of the same name.
        /// </summary>
        private void SaveReportNode(fcReportNode ri)
        {
            ri.LoadAll(); // Needed to insert subreport data type into new layout definition, I hope.
            db.Safe = false;

            try
            {
                if (!ri.Save(db, true))
                {
                    MessageBox.Show("This report could not be saved. Please check that the database you tried to save into has the necessary tables to contain reports.\r\n" +
                        db.LastError.Message);
                    throw new InvalidOperationException("This report could not be saved. " + db.LastError.Message);
                }
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You do not have sufficient database access permissions to be able to save this report. Please save it into a file, then ask someone with more permissions to save it into the database for you.");
                throw;
            }
            finally
            {
                db.Safe = true;
            }
        }

        //
        // Call this function to display the form in "open from" mode
        //
        public void ShowOpenForm()
        {
            this.Text = "Open report";
            saving = false;
            asSubReport = false;
            btnOK.Text = "L&oad";
            Visible = true;
            fileNameEditBox.Enabled = false;
            fileNameEditBox.Text = "";
            this.BringToFront();
            SetOkayButtonHandler();
            tvSqlFolders.reportName = SelectedReport.Text;
            fileNameGroup.Visible = false;
        }

        //
        // Call this function to display the form in "open from" mode
        //
        public void ShowOpenSubForm()
        {
            this.Text = "Open report";
            saving = false;
            asSubReport = true;
            btnOK.Text = "L&oad";
            Visible = true;
            BringToFront();
            SetOkayButtonHandler();
        }

        /// <summary>
        /// Shows the form first, then stores the parent report and the subreport target that
        /// btnOK_Click uses.
        /// </summary>
        public void ShowOpenSubForm(fcReportNode ri, fcSubReportNode sri)
        {
            ShowOpenSubForm();
            this.ri = ri;
            this.sri = sri;
        }
        //
        // Call this function to display the form in "save to" mode
        //
        public void ShowSaveForm()
        {
            this.Text = "Save report";
            saving = true;
            asSubReport = false;
            btnOK.Text = "&Overwrite";
            Visible = true;
            fileNameEditBox.Enabled = true;
            fileNameGroup.Visible = true;
            BringToFront();
            SetOkayButtonHandler();
            tvSqlFolders.reportName = SelectedReport.Text; 
        }

        public string SqlConnectionString
        {
            get
            {
                return db.ConnectionString;
            }
            set
            {
                db.ConnectionString = value;
            }
        }
        
        /// <summary>
        /// Must be called after the saving flag is set, since it reads it.
        /// </summary>
        private void SetOkayButtonHandler()
        {
            if (saving)
            {
                clicked = SaveToDatabase;
            }
            else
            {
                clicked = LoadFromDatabase;
            }
        }

        /// <summary>
        /// Double-click counts as OK only when the timer has enabled the button.
        /// </summary>
        private void tvSqlFolders_DoubleClick(object sender, EventArgs e)
        {
            if (btnOK.Enabled)
            {
                btnOK_Click(null, null);
            }
        }

        /// <summary>
        /// Polls on the UI thread (default 100 ms interval), so it can update controls directly.
        /// Names with invalid path characters disable OK and return before the caption logic. In
        /// save mode: no folder gives a disabled "Select Folder"; no report gives "Create new" only
        /// when a name is typed; a selected report gives "Create" with a name, else "Overwrite". In
        /// open mode OK is enabled only when a report is selected.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)    // Can't modify controls from other threads
        {
            string filename = this.fileNameEditBox.Text.Trim();
            if (filename.Length > 0)
            {
                // Check for invalid characters
                char[] pathChars = Path.GetInvalidPathChars();
                int validName = filename.IndexOfAny(pathChars);
                if (validName >= 0)
                {
                    this.fileNameEditBox.ToolTip = "Don't use " + new string(pathChars) + " in a file name" ;
                    btnOK.Enabled = false;
                    return;
                }

                // make sure it has a file extension
                if (filename.IndexOf('.') < 0)
                    filename += ".repx";
            }
            this.fileNameEditBox.ToolTip = ""; 

            bool enable = true;
            string okcaption = saving ? "&Save" : "&Open";

            // Update the tooltip here
            if (this.toolTip1.GetToolTip(this) != tvSqlFolders.lastError)
                this.toolTip1.SetToolTip(this, tvSqlFolders.lastError);

            if (saving)
            {
                bool filenameConflict = this.fileNameEditBox.Text != null && this.fileNameEditBox.Text.Length > 0;

                if (tvSqlFolders.SelectedDatabase == null)
                {
                    enable = false;
                    okcaption = "Select Folder";
                }
                else if (tvSqlFolders.SelectedReport == null)
                {
                    enable = filenameConflict;
                    okcaption = enable ? "C&reate new" : "Save";
                }
                else
                {
                    if (filenameConflict)
                    {
                        enable = true;
                        okcaption = "C&reate";
                    }
                    else
                    {
                        enable = true;
                        okcaption = "&Overwrite";
                    }
                }
            }
            else
            {
                enable = tvSqlFolders.SelectedReport != null;
                okcaption = "&Open";
            }

            // The values are compared before assigning, so unchanged state is not rewritten on
            // every tick.
            if (btnOK.Enabled != enable)
                btnOK.Enabled = enable;

            if (btnOK.Text != okcaption)
                btnOK.Text = okcaption;
        }
    }
}
