/*
 * A SQL report designer window built on DevExpress controls. The connection bar feeds server,
 * database, login and password into background connection checks. The Connect button or Enter only
 * raises a flag, which a 500 ms UI timer turns into a thread-pool check, and the timer also picks
 * up the result. Ribbon buttons swap panels inside tabHostPanel: data filter, layout designer,
 * preview, SQL editor and script source. Each panel has select and deselect hooks that copy state
 * to and from the static report node ri. That node is also auto-saved to isolated storage,
 * recovered after a crash, and opened or saved through files or an embedded open/save panel.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Text;
using System.Threading;
using DataControls;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting.Preview;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using DevExpress.XtraTreeList.Nodes;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data.SqlTypes;
using System.Collections.Generic;
using SelveVik;
using SelveVik.Dialogs;

namespace ZalvaTra
{
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        #region Program body

        /// <summary>
        /// Maximizes the window after first setting its bounds to the primary working area, capped
        /// at 1280x1000. For a 1920x1040 working area the bounds become 1280x1000 at the area's
        /// top-left corner, and that rectangle serves as the restore size once the window is
        /// maximized.
        /// </summary>
        public frmMain(string[] param)
        {
            Application.EnableVisualStyles();
            Main = this;
            SetStyle(ControlStyles.DoubleBuffer, false);

            InitializeComponent();

            Rectangle b = Screen.PrimaryScreen.WorkingArea;
            int newWidth = b.Width;
            int newHeight = b.Height;
            if (newWidth > 1280) { newWidth = 1280; }
            if (newHeight > 1000) { newHeight = 1000; }
            Bounds = new Rectangle(b.Left, b.Top, newWidth, newHeight);
            dataFilterTab.BringToFront();
            dataFilterTab.Focus();

            if (WindowState != FormWindowState.Maximized) { 
                WindowState = FormWindowState.Maximized; 

            }

            // Must follow InitializeComponent because it writes into the connection fields. Their
            // EditValueChanged handlers copy the values into the _check fields, but no check
            // starts until Connect is clicked or Enter is pressed in a field.
            ProcessParameters(param);
        }

        /// <summary>
        /// Starts from the connection string saved by the last valid connection, lets the
        /// command-line arguments override parts of it, then spreads address, database, user and
        /// password into the four connection-bar fields.
        /// </summary>
        private void ProcessParameters(string[] param)
        {
            fcSqlConnectionString cs = new fcSqlConnectionString(Settings.Default.ConnectionString);
            cs.ProcessParameters(param);
            serverTextBox.Text = cs.Address;
            databaseComboBox.Text = cs.Database;
            loginNameComboBox.Text = cs.UserName;
            passwordTextBox.Text = cs.Password;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the timers, tooltip controller, image collection and popup
            // container created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. All tab panels are docked Fill inside tabHostPanel and shown by
        /// BringToFront. dataSelectionBtn starts pressed, sqlConnectionCheckTimer runs from the
        /// start at 500 ms, and infoTimer ticks every 5 s once OnVisibleChanged enables it.
        /// Connection-bar fields and labels, the ribbon buttons and the error-log popup buttons are
        /// wired to the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.dataFilterTab = new DevExpress.XtraEditors.PanelControl();
            this.dataFilter = new SelveVik.fcSqlReportFilter();
            this.dataSourceBar = new DevExpress.XtraEditors.PanelControl();
            this.databaseNameGroup = new DevExpress.XtraEditors.GroupControl();
            this.databaseComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.databaseNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.loginNameGroup = new DevExpress.XtraEditors.GroupControl();
            this.loginNameComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.userNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.databaseBarSplitter = new DevExpress.XtraEditors.SplitterControl();
            this.serverAddressGroup = new DevExpress.XtraEditors.GroupControl();
            this.serverTextBox = new DevExpress.XtraEditors.TextEdit();
            this.serverAddressLabel = new DevExpress.XtraEditors.LabelControl();
            this.spacer1 = new DevExpress.XtraEditors.LabelControl();
            this.passwordGroup = new DevExpress.XtraEditors.GroupControl();
            this.passwordTextBox = new DevExpress.XtraEditors.TextEdit();
            this.passwordLabel = new DevExpress.XtraEditors.LabelControl();
            this.connecButton = new DevExpress.XtraEditors.SimpleButton();
            this.tabHostPanel = new DevExpress.XtraEditors.PanelControl();
            this.sqlTab = new DevExpress.XtraEditors.PanelControl();
            this.xslTab = new DevExpress.XtraEditors.PanelControl();
            this.designTab = new DevExpress.XtraEditors.PanelControl();
            this.sourceTab = new DevExpress.XtraEditors.PanelControl();
            this.sourceEditor = new ZalvaTra.ctlEditor();
            this.previewTab = new DevExpress.XtraEditors.PanelControl();
            this.popupControlContainer = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.editor = new DevExpress.XtraEditors.MemoEdit();
            this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.newReportBtn = new DevExpress.XtraBars.BarButtonItem();
            this.dataSelectionBtn = new DevExpress.XtraBars.BarButtonItem();
            this.designLayoutBtn = new DevExpress.XtraBars.BarButtonItem();
            this.sourceCodeBtn = new DevExpress.XtraBars.BarButtonItem();
            this.previewBtn = new DevExpress.XtraBars.BarButtonItem();
            this.sqlEditorBtn = new DevExpress.XtraBars.BarButtonItem();
            this.programInfoLabel = new DevExpress.XtraBars.BarStaticItem();
            this.programInfoLabel2 = new DevExpress.XtraBars.BarStaticItem();
            this.barErrorLogButton = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.openReportMenu = new DevExpress.XtraBars.BarSubItem();
            this.openFromDatabaseButton = new DevExpress.XtraBars.BarButtonItem();
            this.openFromFileButton = new DevExpress.XtraBars.BarButtonItem();
            this.saveReportMenu = new DevExpress.XtraBars.BarSubItem();
            this.saveToDatabaseButton = new DevExpress.XtraBars.BarButtonItem();
            this.saveToFileButton = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.reportFileGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.editorSelectionGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.versionGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.closeErrorLogButton = new DevExpress.XtraEditors.SimpleButton();
            this.clearLogButton = new DevExpress.XtraEditors.SimpleButton();
            this.sqlConnectionCheckTimer = new System.Windows.Forms.Timer(this.components);
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.infoTimer = new System.Windows.Forms.Timer(this.components);
            this.images = new DevExpress.Utils.ImageCollection(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataFilterTab)).BeginInit();
            this.dataFilterTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSourceBar)).BeginInit();
            this.dataSourceBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.databaseNameGroup)).BeginInit();
            this.databaseNameGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.databaseComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loginNameGroup)).BeginInit();
            this.loginNameGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loginNameComboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverAddressGroup)).BeginInit();
            this.serverAddressGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.serverTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordGroup)).BeginInit();
            this.passwordGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabHostPanel)).BeginInit();
            this.tabHostPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sqlTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xslTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.designTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTab)).BeginInit();
            this.sourceTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer)).BeginInit();
            this.popupControlContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.images)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(200, 100);
            this.panelControl1.TabIndex = 0;
            // 
            // dataFilterTab
            // 
            this.dataFilterTab.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.dataFilterTab.Controls.Add(this.dataFilter);
            this.dataFilterTab.Controls.Add(this.dataSourceBar);
            this.dataFilterTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataFilterTab.Location = new System.Drawing.Point(0, 4);
            this.dataFilterTab.Name = "dataFilterTab";
            this.dataFilterTab.Size = new System.Drawing.Size(700, 366);
            this.dataFilterTab.TabIndex = 1;
            // 
            // dataFilter
            // 
            this.dataFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataFilter.DataSource = null;
            this.dataFilter.FilterOnlyMode = false;
            this.dataFilter.Location = new System.Drawing.Point(0, 24);
            this.dataFilter.Name = "dataFilter";
            this.dataFilter.PivotClause = "";
            this.dataFilter.Size = new System.Drawing.Size(700, 347);
            this.dataFilter.TabIndex = 0;
            // 
            // dataSourceBar
            // 
            this.dataSourceBar.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.dataSourceBar.Controls.Add(this.databaseNameGroup);
            this.dataSourceBar.Controls.Add(this.labelControl1);
            this.dataSourceBar.Controls.Add(this.loginNameGroup);
            this.dataSourceBar.Controls.Add(this.databaseBarSplitter);
            this.dataSourceBar.Controls.Add(this.serverAddressGroup);
            this.dataSourceBar.Controls.Add(this.spacer1);
            this.dataSourceBar.Controls.Add(this.passwordGroup);
            this.dataSourceBar.Controls.Add(this.connecButton);
            this.dataSourceBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataSourceBar.Location = new System.Drawing.Point(0, 0);
            this.dataSourceBar.Name = "dataSourceBar";
            this.dataSourceBar.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.dataSourceBar.Size = new System.Drawing.Size(700, 24);
            this.dataSourceBar.TabIndex = 0;
            // 
            // databaseNameGroup
            // 
            this.databaseNameGroup.Controls.Add(this.databaseComboBox);
            this.databaseNameGroup.Controls.Add(this.databaseNameLabel);
            this.databaseNameGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.databaseNameGroup.Location = new System.Drawing.Point(206, 0);
            this.databaseNameGroup.Name = "databaseNameGroup";
            this.databaseNameGroup.ShowCaption = false;
            this.databaseNameGroup.Size = new System.Drawing.Size(140, 22);
            this.databaseNameGroup.TabIndex = 1;
            this.databaseNameGroup.Text = "groupControl7";
            // 
            // databaseComboBox
            // 
            this.databaseComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.databaseComboBox.EditValue = "";
            this.databaseComboBox.Location = new System.Drawing.Point(54, 2);
            this.databaseComboBox.Name = "databaseComboBox";
            this.databaseComboBox.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.databaseComboBox.Properties.Appearance.Options.UseBackColor = true;
            this.databaseComboBox.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Yellow;
            this.databaseComboBox.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.databaseComboBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.databaseComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.databaseComboBox.Properties.Items.AddRange(new object[] {
            "sdssequelWorking"});
            this.databaseComboBox.Size = new System.Drawing.Size(84, 20);
            this.databaseComboBox.TabIndex = 1;
            this.databaseComboBox.EditValueChanged += new System.EventHandler(this.databaseComboBox_EditValueChanged);
            this.databaseComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.databaseComboBox_KeyDown);
            // 
            // databaseNameLabel
            // 
            this.databaseNameLabel.Appearance.Options.UseTextOptions = true;
            this.databaseNameLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.databaseNameLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.databaseNameLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.databaseNameLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.databaseNameLabel.Location = new System.Drawing.Point(2, 2);
            this.databaseNameLabel.Name = "databaseNameLabel";
            this.databaseNameLabel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.databaseNameLabel.Size = new System.Drawing.Size(52, 18);
            this.databaseNameLabel.TabIndex = 0;
            this.databaseNameLabel.Text = "Database:";
            this.databaseNameLabel.Click += new System.EventHandler(this.databaseNameLabel_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControl1.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelControl1.Location = new System.Drawing.Point(346, 0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(0, 13);
            this.labelControl1.TabIndex = 6;
            // 
            // loginNameGroup
            // 
            this.loginNameGroup.Controls.Add(this.loginNameComboBox);
            this.loginNameGroup.Controls.Add(this.userNameLabel);
            this.loginNameGroup.Dock = System.Windows.Forms.DockStyle.Right;
            this.loginNameGroup.Location = new System.Drawing.Point(346, 0);
            this.loginNameGroup.Name = "loginNameGroup";
            this.loginNameGroup.ShowCaption = false;
            this.loginNameGroup.Size = new System.Drawing.Size(160, 22);
            this.loginNameGroup.TabIndex = 2;
            this.loginNameGroup.Text = "groupControl6";
            // 
            // loginNameComboBox
            // 
            this.loginNameComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loginNameComboBox.EditValue = "";
            this.loginNameComboBox.Location = new System.Drawing.Point(63, 2);
            this.loginNameComboBox.Name = "loginNameComboBox";
            this.loginNameComboBox.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.loginNameComboBox.Properties.Appearance.Options.UseBackColor = true;
            this.loginNameComboBox.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Yellow;
            this.loginNameComboBox.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.loginNameComboBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.loginNameComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.loginNameComboBox.Properties.Items.AddRange(new object[] {
            "drabetro query",
            "sa",
            "<Windows>"});
            this.loginNameComboBox.Size = new System.Drawing.Size(95, 20);
            this.loginNameComboBox.TabIndex = 1;
            this.loginNameComboBox.EditValueChanged += new System.EventHandler(this.loginNameComboBox_EditValueChanged);
            this.loginNameComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.loginNameComboBox_KeyDown);
            // 
            // userNameLabel
            // 
            this.userNameLabel.Appearance.Options.UseTextOptions = true;
            this.userNameLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.userNameLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.userNameLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.userNameLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.userNameLabel.Location = new System.Drawing.Point(2, 2);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.userNameLabel.Size = new System.Drawing.Size(61, 18);
            this.userNameLabel.TabIndex = 0;
            this.userNameLabel.Text = "Login Name:";
            this.userNameLabel.Click += new System.EventHandler(this.userNameLabel_Click);
            // 
            // databaseBarSplitter
            // 
            this.databaseBarSplitter.Location = new System.Drawing.Point(200, 0);
            this.databaseBarSplitter.Name = "databaseBarSplitter";
            this.databaseBarSplitter.Size = new System.Drawing.Size(6, 22);
            this.databaseBarSplitter.TabIndex = 1;
            this.databaseBarSplitter.TabStop = false;
            // 
            // serverAddressGroup
            // 
            this.serverAddressGroup.Controls.Add(this.serverTextBox);
            this.serverAddressGroup.Controls.Add(this.serverAddressLabel);
            this.serverAddressGroup.Dock = System.Windows.Forms.DockStyle.Left;
            this.serverAddressGroup.Location = new System.Drawing.Point(0, 0);
            this.serverAddressGroup.Name = "serverAddressGroup";
            this.serverAddressGroup.ShowCaption = false;
            this.serverAddressGroup.Size = new System.Drawing.Size(200, 22);
            this.serverAddressGroup.TabIndex = 0;
            this.serverAddressGroup.Text = "groupControl4";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.serverTextBox.Location = new System.Drawing.Point(62, 2);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.serverTextBox.Properties.Appearance.Options.UseBackColor = true;
            this.serverTextBox.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Yellow;
            this.serverTextBox.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.serverTextBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.serverTextBox.Size = new System.Drawing.Size(136, 20);
            this.serverTextBox.TabIndex = 1;
            this.serverTextBox.EditValueChanged += new System.EventHandler(this.serverTextBox_EditValueChanged);
            this.serverTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.serverTextBox_KeyDown);
            // 
            // serverAddressLabel
            // 
            this.serverAddressLabel.Appearance.Options.UseTextOptions = true;
            this.serverAddressLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.serverAddressLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.serverAddressLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.serverAddressLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.serverAddressLabel.Location = new System.Drawing.Point(2, 2);
            this.serverAddressLabel.Name = "serverAddressLabel";
            this.serverAddressLabel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.serverAddressLabel.Size = new System.Drawing.Size(60, 18);
            this.serverAddressLabel.TabIndex = 0;
            this.serverAddressLabel.Text = "SQL Server:";
            this.serverAddressLabel.Click += new System.EventHandler(this.serverAddressLabel_Click);
            // 
            // spacer1
            // 
            this.spacer1.Appearance.Options.UseTextOptions = true;
            this.spacer1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.spacer1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.spacer1.Dock = System.Windows.Forms.DockStyle.Right;
            this.spacer1.Location = new System.Drawing.Point(506, 0);
            this.spacer1.Name = "spacer1";
            this.spacer1.Size = new System.Drawing.Size(0, 13);
            this.spacer1.TabIndex = 5;
            // 
            // passwordGroup
            // 
            this.passwordGroup.Controls.Add(this.passwordTextBox);
            this.passwordGroup.Controls.Add(this.passwordLabel);
            this.passwordGroup.Dock = System.Windows.Forms.DockStyle.Right;
            this.passwordGroup.Location = new System.Drawing.Point(506, 0);
            this.passwordGroup.Name = "passwordGroup";
            this.passwordGroup.ShowCaption = false;
            this.passwordGroup.Size = new System.Drawing.Size(140, 22);
            this.passwordGroup.TabIndex = 3;
            this.passwordGroup.Text = "groupControl5";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.passwordTextBox.EditValue = "";
            this.passwordTextBox.Location = new System.Drawing.Point(54, 2);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.passwordTextBox.Properties.Appearance.Options.UseBackColor = true;
            this.passwordTextBox.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Yellow;
            this.passwordTextBox.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.passwordTextBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.passwordTextBox.Properties.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(84, 20);
            this.passwordTextBox.TabIndex = 1;
            this.passwordTextBox.EditValueChanged += new System.EventHandler(this.passwordTextBox_EditValueChanged);
            this.passwordTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.passwordTextBox_KeyDown);
            // 
            // passwordLabel
            // 
            this.passwordLabel.Appearance.Options.UseTextOptions = true;
            this.passwordLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.passwordLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.passwordLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.passwordLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.passwordLabel.Location = new System.Drawing.Point(2, 2);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.passwordLabel.Size = new System.Drawing.Size(52, 18);
            this.passwordLabel.TabIndex = 0;
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.Click += new System.EventHandler(this.passwordLabel_Click);
            // 
            // connecButton
            // 
            this.connecButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.connecButton.Location = new System.Drawing.Point(646, 0);
            this.connecButton.Name = "connecButton";
            this.connecButton.Size = new System.Drawing.Size(54, 22);
            this.connecButton.TabIndex = 8;
            this.connecButton.Text = "&Connect";
            this.connecButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // tabHostPanel
            // 
            this.tabHostPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tabHostPanel.Controls.Add(this.dataFilterTab);
            this.tabHostPanel.Controls.Add(this.sqlTab);
            this.tabHostPanel.Controls.Add(this.xslTab);
            this.tabHostPanel.Controls.Add(this.designTab);
            this.tabHostPanel.Controls.Add(this.sourceTab);
            this.tabHostPanel.Controls.Add(this.previewTab);
            this.tabHostPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabHostPanel.Location = new System.Drawing.Point(2, 97);
            this.tabHostPanel.Name = "tabHostPanel";
            this.tabHostPanel.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.tabHostPanel.Size = new System.Drawing.Size(700, 370);
            this.tabHostPanel.TabIndex = 2;
            // 
            // sqlTab
            // 
            this.sqlTab.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.sqlTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sqlTab.Location = new System.Drawing.Point(0, 4);
            this.sqlTab.Name = "sqlTab";
            this.sqlTab.Size = new System.Drawing.Size(700, 366);
            this.sqlTab.TabIndex = 5;
            // 
            // xslTab
            // 
            this.xslTab.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.xslTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xslTab.Location = new System.Drawing.Point(0, 4);
            this.xslTab.Name = "xslTab";
            this.xslTab.Size = new System.Drawing.Size(700, 366);
            this.xslTab.TabIndex = 7;
            // 
            // designTab
            // 
            this.designTab.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.designTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designTab.Location = new System.Drawing.Point(0, 4);
            this.designTab.Name = "designTab";
            this.designTab.Size = new System.Drawing.Size(700, 366);
            this.designTab.TabIndex = 2;
            // 
            // sourceTab
            // 
            this.sourceTab.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.sourceTab.Controls.Add(this.sourceEditor);
            this.sourceTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceTab.Location = new System.Drawing.Point(0, 4);
            this.sourceTab.Name = "sourceTab";
            this.sourceTab.Size = new System.Drawing.Size(700, 366);
            this.sourceTab.TabIndex = 6;
            // 
            // sourceEditor
            // 
            this.sourceEditor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156)))));
            this.sourceEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceEditor.EventBarVisible = true;
            this.sourceEditor.Location = new System.Drawing.Point(0, 0);
            this.sourceEditor.Name = "sourceEditor";
            this.sourceEditor.Size = new System.Drawing.Size(700, 366);
            this.sourceEditor.TabIndex = 0;
            this.sourceEditor.EventBarObjectChanged += new System.EventHandler(this.sourceEditor_EventBarObjectChanged);
            this.sourceEditor.EventBarEventChanged += new System.EventHandler(this.sourceEditor_EventBarEventChanged);
            // 
            // previewTab
            // 
            this.previewTab.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.previewTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewTab.Location = new System.Drawing.Point(0, 4);
            this.previewTab.Name = "previewTab";
            this.previewTab.Size = new System.Drawing.Size(700, 366);
            this.previewTab.TabIndex = 4;
            // 
            // popupControlContainer
            // 
            this.popupControlContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlContainer.Controls.Add(this.editor);
            this.popupControlContainer.Controls.Add(this.panelControl2);
            this.popupControlContainer.Location = new System.Drawing.Point(351, 221);
            this.popupControlContainer.Name = "popupControlContainer";
            this.popupControlContainer.Ribbon = this.ribbonControl;
            this.popupControlContainer.Size = new System.Drawing.Size(266, 119);
            this.popupControlContainer.TabIndex = 4;
            this.popupControlContainer.Visible = false;
            // 
            // editor
            // 
            this.editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editor.Location = new System.Drawing.Point(0, 0);
            this.editor.MenuManager = this.ribbonControl;
            this.editor.Name = "editor";
            this.editor.Properties.ReadOnly = true;
            this.editor.Size = new System.Drawing.Size(266, 75);
            this.editor.TabIndex = 1;
            // 
            // ribbonControl
            // 
            this.ribbonControl.ApplicationIcon = null;
            this.ribbonControl.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
            new DevExpress.XtraBars.BarManagerCategory("Editors", new System.Guid("87d91bb3-2b55-4f9a-abb8-d1b7ce6315f8")),
            new DevExpress.XtraBars.BarManagerCategory("Report Management", new System.Guid("46301832-c7af-43a4-b50e-6624902d98b0"))});
            this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.newReportBtn,
            this.dataSelectionBtn,
            this.designLayoutBtn,
            this.sourceCodeBtn,
            this.previewBtn,
            this.sqlEditorBtn,
            this.programInfoLabel,
            this.programInfoLabel2,
            this.barErrorLogButton,
            this.barButtonItem1,
            this.barButtonItem2,
            this.barButtonItem3,
            this.barButtonItem4,
            this.openReportMenu,
            this.openFromDatabaseButton,
            this.openFromFileButton,
            this.saveReportMenu,
            this.saveToDatabaseButton,
            this.saveToFileButton});
            this.ribbonControl.Location = new System.Drawing.Point(2, 2);
            this.ribbonControl.MaxItemId = 24;
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            this.ribbonControl.SelectedPage = this.ribbonPage1;
            this.ribbonControl.ShowPageHeadersMode = DevExpress.XtraBars.Ribbon.ShowPageHeadersMode.Hide;
            this.ribbonControl.Size = new System.Drawing.Size(700, 95);
            this.ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Below;
            // 
            // newReportBtn
            // 
            this.newReportBtn.Caption = "&New";
            this.newReportBtn.CategoryGuid = new System.Guid("46301832-c7af-43a4-b50e-6624902d98b0");
            this.newReportBtn.Glyph = ((System.Drawing.Image)(resources.GetObject("newReportBtn.Glyph")));
            this.newReportBtn.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("newReportBtn.GlyphDisabled")));
            this.newReportBtn.Id = 0;
            this.newReportBtn.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N);
            this.newReportBtn.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("newReportBtn.LargeGlyph")));
            this.newReportBtn.LargeGlyphDisabled = ((System.Drawing.Image)(resources.GetObject("newReportBtn.LargeGlyphDisabled")));
            this.newReportBtn.Name = "newReportBtn";
            this.newReportBtn.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            this.newReportBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.newReportBtn_ItemClick);
            // 
            // dataSelectionBtn
            // 
            this.dataSelectionBtn.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.dataSelectionBtn.Caption = "&Data Selection";
            this.dataSelectionBtn.CategoryGuid = new System.Guid("87d91bb3-2b55-4f9a-abb8-d1b7ce6315f8");
            this.dataSelectionBtn.Down = true;
            this.dataSelectionBtn.Glyph = ((System.Drawing.Image)(resources.GetObject("dataSelectionBtn.Glyph")));
            this.dataSelectionBtn.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("dataSelectionBtn.GlyphDisabled")));
            this.dataSelectionBtn.Id = 5;
            this.dataSelectionBtn.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F5);
            this.dataSelectionBtn.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("dataSelectionBtn.LargeGlyph")));
            this.dataSelectionBtn.LargeGlyphDisabled = ((System.Drawing.Image)(resources.GetObject("dataSelectionBtn.LargeGlyphDisabled")));
            this.dataSelectionBtn.Name = "dataSelectionBtn";
            this.dataSelectionBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            this.dataSelectionBtn.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            this.dataSelectionBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.dataSelectionButton_Click);
            // 
            // designLayoutBtn
            // 
            this.designLayoutBtn.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.designLayoutBtn.Caption = "Design &Layout";
            this.designLayoutBtn.CategoryGuid = new System.Guid("87d91bb3-2b55-4f9a-abb8-d1b7ce6315f8");
            this.designLayoutBtn.Glyph = ((System.Drawing.Image)(resources.GetObject("designLayoutBtn.Glyph")));
            this.designLayoutBtn.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("designLayoutBtn.GlyphDisabled")));
            this.designLayoutBtn.Id = 6;
            this.designLayoutBtn.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F6);
            this.designLayoutBtn.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("designLayoutBtn.LargeGlyph")));
            this.designLayoutBtn.LargeGlyphDisabled = ((System.Drawing.Image)(resources.GetObject("designLayoutBtn.LargeGlyphDisabled")));
            this.designLayoutBtn.Name = "designLayoutBtn";
            this.designLayoutBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            this.designLayoutBtn.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            this.designLayoutBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.designLayoutBtn_ItemClick);
            // 
            // sourceCodeBtn
            // 
            this.sourceCodeBtn.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.sourceCodeBtn.Caption = "Source &Code";
            this.sourceCodeBtn.CategoryGuid = new System.Guid("87d91bb3-2b55-4f9a-abb8-d1b7ce6315f8");
            this.sourceCodeBtn.Glyph = ((System.Drawing.Image)(resources.GetObject("sourceCodeBtn.Glyph")));
            this.sourceCodeBtn.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("sourceCodeBtn.GlyphDisabled")));
            this.sourceCodeBtn.Id = 7;
            this.sourceCodeBtn.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F7);
            this.sourceCodeBtn.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("sourceCodeBtn.LargeGlyph")));
            this.sourceCodeBtn.LargeGlyphDisabled = ((System.Drawing.Image)(resources.GetObject("sourceCodeBtn.LargeGlyphDisabled")));
            this.sourceCodeBtn.Name = "sourceCodeBtn";
            this.sourceCodeBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            this.sourceCodeBtn.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            this.sourceCodeBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.sourceCodeBtn_ItemClick);
            // 
            // previewBtn
            // 
            this.previewBtn.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.previewBtn.Caption = "&Preview Output";
            this.previewBtn.CategoryGuid = new System.Guid("87d91bb3-2b55-4f9a-abb8-d1b7ce6315f8");
            this.previewBtn.Glyph = ((System.Drawing.Image)(resources.GetObject("previewBtn.Glyph")));
            this.previewBtn.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("previewBtn.GlyphDisabled")));
            this.previewBtn.Id = 8;
            this.previewBtn.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F8);
            this.previewBtn.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("previewBtn.LargeGlyph")));
            this.previewBtn.LargeGlyphDisabled = ((System.Drawing.Image)(resources.GetObject("previewBtn.LargeGlyphDisabled")));
            this.previewBtn.Name = "previewBtn";
            this.previewBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            this.previewBtn.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            this.previewBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.previewBtn_ItemClick);
            // 
            // sqlEditorBtn
            // 
            this.sqlEditorBtn.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.sqlEditorBtn.Caption = "SQL &Editor";
            this.sqlEditorBtn.CategoryGuid = new System.Guid("87d91bb3-2b55-4f9a-abb8-d1b7ce6315f8");
            this.sqlEditorBtn.Glyph = ((System.Drawing.Image)(resources.GetObject("sqlEditorBtn.Glyph")));
            this.sqlEditorBtn.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("sqlEditorBtn.GlyphDisabled")));
            this.sqlEditorBtn.Id = 9;
            this.sqlEditorBtn.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F9);
            this.sqlEditorBtn.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("sqlEditorBtn.LargeGlyph")));
            this.sqlEditorBtn.LargeGlyphDisabled = ((System.Drawing.Image)(resources.GetObject("sqlEditorBtn.LargeGlyphDisabled")));
            this.sqlEditorBtn.Name = "sqlEditorBtn";
            this.sqlEditorBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            this.sqlEditorBtn.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            this.sqlEditorBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.sqlEditorBtn_ItemClick);
            // 
            // programInfoLabel
            // 
            this.programInfoLabel.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.programInfoLabel.Id = 10;
            this.programInfoLabel.Name = "programInfoLabel";
            this.programInfoLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // programInfoLabel2
            // 
            this.programInfoLabel2.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.programInfoLabel2.Id = 11;
            this.programInfoLabel2.Name = "programInfoLabel2";
            this.programInfoLabel2.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
            this.programInfoLabel2.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // barErrorLogButton
            // 
            this.barErrorLogButton.Caption = "Error log";
            this.barErrorLogButton.Glyph = ((System.Drawing.Image)(resources.GetObject("barErrorLogButton.Glyph")));
            this.barErrorLogButton.Id = 11;
            this.barErrorLogButton.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barErrorLogButton.LargeGlyph")));
            this.barErrorLogButton.Name = "barErrorLogButton";
            this.barErrorLogButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barErrorLogButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barErrorLogButton_ItemClick);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "Save to a &file...";
            this.barButtonItem1.Glyph = global::ZalvaTra.Properties.Resources.Hard_Disk_Drive_16_n_p;
            this.barButtonItem1.Id = 12;
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.saveToFile);
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Save to &database...";
            this.barButtonItem2.Glyph = global::ZalvaTra.Properties.Resources.Import_to_Database_16_n_p;
            this.barButtonItem2.Id = 13;
            this.barButtonItem2.Name = "barButtonItem2";
            this.barButtonItem2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveToDatabase);
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "Open a &file...";
            this.barButtonItem3.Glyph = global::ZalvaTra.Properties.Resources.Hard_Disk_Drive_16_n_p;
            this.barButtonItem3.Id = 14;
            this.barButtonItem3.Name = "barButtonItem3";
            this.barButtonItem3.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenFromFile);
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "Open from a &database...";
            this.barButtonItem4.Glyph = global::ZalvaTra.Properties.Resources.export_from_Database_16_n_p;
            this.barButtonItem4.Id = 15;
            this.barButtonItem4.Name = "barButtonItem4";
            this.barButtonItem4.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenFromDatabase);
            // 
            // openReportMenu
            // 
            this.openReportMenu.Caption = "Open";
            this.openReportMenu.Description = "Load an existing report from a database or a file";
            this.openReportMenu.Id = 16;
            this.openReportMenu.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O);
            this.openReportMenu.LargeGlyph = global::ZalvaTra.Properties.Resources.Open_File_or_Folder_32_n_p;
            this.openReportMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.openFromDatabaseButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.openFromFileButton)});
            this.openReportMenu.Name = "openReportMenu";
            // 
            // openFromDatabaseButton
            // 
            this.openFromDatabaseButton.Caption = "from &Database...";
            this.openFromDatabaseButton.Glyph = global::ZalvaTra.Properties.Resources.export_from_Database_16_n_p;
            this.openFromDatabaseButton.Id = 17;
            this.openFromDatabaseButton.Name = "openFromDatabaseButton";
            this.openFromDatabaseButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenFromDatabase);
            // 
            // openFromFileButton
            // 
            this.openFromFileButton.Caption = "from &File...";
            this.openFromFileButton.Glyph = global::ZalvaTra.Properties.Resources.Open_File_or_Folder_16_n_p;
            this.openFromFileButton.Id = 18;
            this.openFromFileButton.Name = "openFromFileButton";
            this.openFromFileButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenFromFile);
            // 
            // saveReportMenu
            // 
            this.saveReportMenu.Caption = "Save";
            this.saveReportMenu.Id = 19;
            this.saveReportMenu.LargeGlyph = global::ZalvaTra.Properties.Resources.Save_Blue_32_n_p;
            this.saveReportMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.saveToDatabaseButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.saveToFileButton)});
            this.saveReportMenu.Name = "saveReportMenu";
            // 
            // saveToDatabaseButton
            // 
            this.saveToDatabaseButton.Caption = "to &Database...";
            this.saveToDatabaseButton.Glyph = global::ZalvaTra.Properties.Resources.Import_to_Database_16_n_p;
            this.saveToDatabaseButton.Id = 20;
            this.saveToDatabaseButton.Name = "saveToDatabaseButton";
            this.saveToDatabaseButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveToDatabase);
            // 
            // saveToFileButton
            // 
            this.saveToFileButton.Caption = "to &File...";
            this.saveToFileButton.Glyph = global::ZalvaTra.Properties.Resources.Save_Green_16_n_p;
            this.saveToFileButton.Id = 21;
            this.saveToFileButton.Name = "saveToFileButton";
            this.saveToFileButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.saveToFile);
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.reportFileGroup,
            this.editorSelectionGroup,
            this.versionGroup});
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "Report File";
            // 
            // reportFileGroup
            // 
            this.reportFileGroup.Glyph = ((System.Drawing.Image)(resources.GetObject("reportFileGroup.Glyph")));
            this.reportFileGroup.ItemLinks.Add(this.newReportBtn);
            this.reportFileGroup.ItemLinks.Add(this.openReportMenu);
            this.reportFileGroup.ItemLinks.Add(this.saveReportMenu);
            this.reportFileGroup.Name = "reportFileGroup";
            this.reportFileGroup.ShowCaptionButton = false;
            this.reportFileGroup.Text = "File Management";
            // 
            // editorSelectionGroup
            // 
            this.editorSelectionGroup.Glyph = ((System.Drawing.Image)(resources.GetObject("editorSelectionGroup.Glyph")));
            this.editorSelectionGroup.ItemLinks.Add(this.dataSelectionBtn, true);
            this.editorSelectionGroup.ItemLinks.Add(this.designLayoutBtn);
            this.editorSelectionGroup.ItemLinks.Add(this.previewBtn);
            this.editorSelectionGroup.ItemLinks.Add(this.sqlEditorBtn);
            this.editorSelectionGroup.ItemLinks.Add(this.sourceCodeBtn);
            this.editorSelectionGroup.Name = "editorSelectionGroup";
            this.editorSelectionGroup.ShowCaptionButton = false;
            this.editorSelectionGroup.Text = "Report Management";
            // 
            // versionGroup
            // 
            this.versionGroup.Glyph = ((System.Drawing.Image)(resources.GetObject("versionGroup.Glyph")));
            this.versionGroup.ItemLinks.Add(this.programInfoLabel);
            this.versionGroup.ItemLinks.Add(this.programInfoLabel2);
            this.versionGroup.ItemLinks.Add(this.barErrorLogButton);
            this.versionGroup.Name = "versionGroup";
            this.versionGroup.ShowCaptionButton = false;
            this.versionGroup.Text = "Application Info";
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.closeErrorLogButton);
            this.panelControl2.Controls.Add(this.clearLogButton);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(0, 75);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(266, 44);
            this.panelControl2.TabIndex = 0;
            // 
            // closeErrorLogButton
            // 
            this.closeErrorLogButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.closeErrorLogButton.Image = ((System.Drawing.Image)(resources.GetObject("closeErrorLogButton.Image")));
            this.closeErrorLogButton.Location = new System.Drawing.Point(161, 7);
            this.closeErrorLogButton.Name = "closeErrorLogButton";
            this.closeErrorLogButton.Size = new System.Drawing.Size(100, 30);
            this.closeErrorLogButton.TabIndex = 0;
            this.closeErrorLogButton.Text = "Cl&ose";
            this.closeErrorLogButton.Click += new System.EventHandler(this.closeErrorLogButton_Click);
            // 
            // clearLogButton
            // 
            this.clearLogButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.clearLogButton.Image = ((System.Drawing.Image)(resources.GetObject("clearLogButton.Image")));
            this.clearLogButton.Location = new System.Drawing.Point(5, 7);
            this.clearLogButton.Name = "clearLogButton";
            this.clearLogButton.Size = new System.Drawing.Size(100, 30);
            this.clearLogButton.TabIndex = 0;
            this.clearLogButton.Text = "&Clear log";
            this.clearLogButton.Click += new System.EventHandler(this.clearLogButton_Click);
            // 
            // sqlConnectionCheckTimer
            // 
            this.sqlConnectionCheckTimer.Enabled = true;
            this.sqlConnectionCheckTimer.Interval = 500;
            this.sqlConnectionCheckTimer.Tick += new System.EventHandler(this.sqlConnectionCheckTimer_Tick);
            // 
            // toolTipController
            // 
            this.toolTipController.Rounded = true;
            // 
            // infoTimer
            // 
            this.infoTimer.Interval = 5000;
            this.infoTimer.Tick += new System.EventHandler(this.infoTimer_Tick);
            // 
            // images
            // 
            this.images.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("images.ImageStream")));
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "DRABETRO Report Files (*.drabetroReport)|*.drabetroReport|DRABETRO Report Files (*.repx)|*.repx|All F" +
                "iles (*.*)|*.*";
            this.saveFileDialog1.Title = "Save report layout to a file";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "DRABETRO Report Files (*.drabetroReport)|*.drabetroReport|DRABETRO Report Files (*.repx)|*.repx|All F" +
                "iles (*.*)|*.*";
            this.openFileDialog1.Title = "Open a report layout from a file";
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(704, 469);
            this.Controls.Add(this.popupControlContainer);
            this.Controls.Add(this.tabHostPanel);
            this.Controls.Add(this.ribbonControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DRABETRO SQL Report Designer";
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataFilterTab)).EndInit();
            this.dataFilterTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSourceBar)).EndInit();
            this.dataSourceBar.ResumeLayout(false);
            this.dataSourceBar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.databaseNameGroup)).EndInit();
            this.databaseNameGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.databaseComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loginNameGroup)).EndInit();
            this.loginNameGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.loginNameComboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverAddressGroup)).EndInit();
            this.serverAddressGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.serverTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordGroup)).EndInit();
            this.passwordGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabHostPanel)).EndInit();
            this.tabHostPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sqlTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xslTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.designTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sourceTab)).EndInit();
            this.sourceTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.previewTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer)).EndInit();
            this.popupControlContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.editor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.images)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Ties infoTimer to visibility, so auto-save and the status captions only update while the
        /// form is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                infoTimer.Enabled = true;
                return;
            }
            infoTimer.Enabled = false;
        }
        #endregion

        #region event handling
        /// <summary>
        /// Static so the static designer handlers can call it too. It returns an fcDefaultReport
        /// named "aReport" bound to whatever data source the caller passes: a data connector, a
        /// DataView or null.
        /// </summary>
        public static DevExpress.XtraReports.UI.XtraReport CreateNewReport(object datasource)
        {
            fcDefaultReport rep = new fcDefaultReport();
            rep.Name = "aReport";
            rep.DataSource = datasource;
            return rep;
        }

        /// <summary>
        /// Resets ri to an unsaved new report on the active connection. It clears the source-editor
        /// selection so SaveText has nothing stale to write, gives the node an empty ID, builds
        /// sample data through GenerateData(500) and a fresh default report on it, then hooks the
        /// report events. Needs ri and activeConnection to be set, which OnValidConnection
        /// guarantees before calling it.
        /// </summary>
        private void OnNewReport(object sender, System.EventArgs e)
        {
            currentControl = null;
            currentProperty = null;
            ri.ID = Guid.Empty;
            ri.SqlConnection = activeConnection.ConnectionString;
            ri.DataConnector = ri.GenerateData(500);
            ri.Report = CreateNewReport(ri.DataConnector);
            ri.Text = "New Report";
            Text = "DRABETRO Report Designer - " + ri.Text;
            HookupReportEvents(ri);
            // The click handler ignores its arguments, so calling it with nulls simply switches to
            // the data filter tab.
            dataSelectionButton_Click(null, null);
        }
        #endregion

        #region other methods

        private static string GetAssemblyName()
        {
            Type thisType = typeof(frmMain);
            Assembly assembly = thisType.Assembly;
            object[] assemblyAttributes = assembly.GetCustomAttributes(true);
            foreach (Attribute assemblyAttribute in assemblyAttributes)
            {
                if (assemblyAttribute is System.Reflection.AssemblyTitleAttribute)
                {
                    return (assemblyAttribute as System.Reflection.AssemblyTitleAttribute).Title;
                }
            }
            return assembly.FullName.Split(',', '=')[0];
        }

        private static string GetAssemblyVersion()
        {
            Type thisType = typeof(frmMain);
            Assembly assembly = thisType.Assembly;
            object[] assemblyAttributes = assembly.GetCustomAttributes(true);
            foreach (Attribute assemblyAttribute in assemblyAttributes)
            {
                if (assemblyAttribute is System.Reflection.AssemblyVersionAttribute)
                {
                    return (assemblyAttribute as System.Reflection.AssemblyVersionAttribute).Version;
                }
            }
            return assembly.FullName.Split(',', '=')[2];
        }
        #endregion

        #region instance variables
        /// <summary>
        /// The report currently being edited, shared by instance code and the static handlers
        /// (open, new report, AutoSave). It stays null until the first valid connection, and is
        /// replaced on open, recover and save-to-database.
        /// </summary>
        private static fcReportNode ri;
        /// <summary>
        /// Time of the last auto-save. It keeps its default DateTime.MinValue, which infoTimer_Tick
        /// treats as "do not auto-save", until OnValidConnection first creates ri.
        /// </summary>
        private static DateTime riSaved;
        private static frmMain Main;
        /// <summary>
        /// The event script and control selected in the source editor's event bar. Null
        /// currentControl means SaveText has nothing to write.
        /// </summary>
        frmMain.PropertyWrapper currentProperty;
        frmMain.ControlWrapper currentControl;
        /// <summary>
        /// Connection produced by the last successful check or by a report opened from a database.
        /// It is stored closed, and the code mostly uses its ConnectionString to build its own
        /// connections.
        /// </summary>
        SqlConnection activeConnection;
        /// <summary>
        /// Entry in the source editor's object list. A null control stands for the whole report
        /// layout, which is why the first entry is an empty wrapper.
        /// </summary>
        private class ControlWrapper
        {
            public XRControl control;
            public override string ToString()
            {
                if (control == null) { return "(All Source Code)"; }
                return control.Name + "  (" + control.GetType().Name + ")";
            }
        }

        /// <summary>
        /// Entry in the event list: a string script property of XRControlScripts plus the default
        /// script text shown when the property is empty.
        /// </summary>
        private class PropertyWrapper
        {
            public PropertyInfo property;
            public string prototype;
            public override string ToString()
            {
                return property.Name;
            }
        }

        DevExpress.XtraEditors.PanelControl panelControl1;
        DevExpress.XtraEditors.PanelControl dataSourceBar;
        DevExpress.XtraEditors.GroupControl serverAddressGroup;
        public DevExpress.XtraEditors.TextEdit serverTextBox;
        public DevExpress.XtraEditors.ComboBoxEdit databaseComboBox;
        private DevExpress.XtraEditors.LabelControl serverAddressLabel;
        private DevExpress.XtraEditors.LabelControl databaseNameLabel;
        private DevExpress.XtraEditors.LabelControl userNameLabel;
        private DevExpress.XtraEditors.LabelControl passwordLabel;
        public DevExpress.XtraEditors.TextEdit passwordTextBox;
        public DevExpress.XtraEditors.ComboBoxEdit loginNameComboBox;
        private DevExpress.XtraEditors.GroupControl databaseNameGroup;
        private DevExpress.XtraEditors.GroupControl loginNameGroup;
        private DevExpress.XtraEditors.GroupControl passwordGroup;

        /// <summary>
        /// Latched to true the first time reading process memory throws, so GetUsedMemory and the
        /// status caption stop trying.
        /// </summary>
        private static bool bDontGetUsedMemory;
        /// <summary>
        /// Static initializers, computed once from assembly attributes before the form exists. Only
        /// the version is shown, in the Application Info group.
        /// </summary>
        private static string assemblyVersion = GetAssemblyVersion();
        private static string assemblyName = GetAssemblyName();

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SplitterControl databaseBarSplitter;
        private SelveVik.fcSqlReportFilter dataFilter;
        private DevExpress.XtraEditors.PanelControl dataFilterTab;
        private DevExpress.XtraEditors.PanelControl tabHostPanel;
        private DevExpress.XtraEditors.LabelControl spacer1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        #endregion

        #region sql connection check thread for background validation

        private System.Windows.Forms.Timer sqlConnectionCheckTimer;
        private System.Windows.Forms.Timer infoTimer;
        private DevExpress.Utils.ToolTipController toolTipController;
        /// <summary>
        /// Written by the connection-bar EditValueChanged handlers on the UI thread and read by
        /// SqlConnectionChecker on a pool thread when it builds the connection strings.
        /// </summary>
        private string _checkServerName;
        private string _checkDatabaseName;
        private string _checkUserName;
        private string _checkPassword;
        // FIELD INCREMENTED WHENEVER THE CHECK THREAD SHOULD TERMINATE
        private volatile int _checkRequest = 0;
        // FIELD SET wHENEVER THE CHECK IS COMPLETED
        private volatile bool _checkCompleted;
        // FIELD SET WHENEVER THE USER ISSUE A REQUEST FROM THE UI THREAD
        private volatile bool _checkRequested;
        // FIELD SET TO NON-NULL IF THE CHECK DETECTED AN ERROR
        private string _checkError;
        // FIELD SET TO NON-EMPTY IF THE CHECK IS SUCCESSFUL
        private string _checkConnection;
        // FIELD SET TO ARRAYLIST OF DATABASES FOUND
        private ArrayList _checkDatabases;

        /// <summary>
        /// Runs on the UI thread from the timer tick. It is skipped while the form is hidden. It
        /// resets the result fields, bumps the request number and queues a worker carrying that
        /// number. Taking the lock means a worker finishing an older request cannot set
        /// _checkCompleted between this reset and the increment. An older worker then sees the
        /// number no longer matches its own and drops its result.
        /// </summary>
        private void BeginSqlConnectionCheck()
        {
            if (!Visible)
            {
                return;
            }
            if (dataFilter.Enabled)
            {
                // DISABLE THE WORKBENCH WHILE BACKGROUND CHECK
                AllowInteraction(false);
            }
            lock (this)
            {
                _checkCompleted = false;
                _checkError = null;
                // A fresh list for each request. SqlConnectionEnumDatabases locks and fills the
                // list held in the field, and OnValidConnection reads it.
                _checkDatabases = new ArrayList();
                // ADD ONE TO THE REQUEST CODE
                // THE CHECK THREAD STORES THIS VALUE IN A FIELD
                // ON CHECK COMPLETION
                _checkRequest++;
                ThreadPool.QueueUserWorkItem(new WaitCallback(SqlConnectionChecker), _checkRequest);
            }
        }

        /// <summary>
        /// Runs sp_databases and replaces the shared list with its database_name column. It is
        /// called on the worker with an open connection, and on the UI thread from openSave_Close
        /// with a closed one. SqlDataAdapter.Fill opens a closed connection for the call and closes
        /// it again.
        /// </summary>
        private void SqlConnectionEnumDatabases(SqlConnection conn)
        {
            SqlDataAdapter list = new SqlDataAdapter("sp_databases", conn);
            DataTable dt = new DataTable();
            list.Fill(dt);
            // STORE AVAILABLE DATABASES IN ARRAY LIST
            // PROTECT LIST WITH THREAD MUTEX
            lock (_checkDatabases)
            {
                _checkDatabases.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    _checkDatabases.Add(row["database_name"].ToString());
                }
            }
            dt = null;
            list = null;
        }

        /// <summary>
        /// The pool-thread check, in two phases. First it connects without a database so the list
        /// of databases can be read even when the chosen database is wrong. Then it connects with
        /// the chosen database. The "&lt;Windows&gt;" login becomes a null user, which
        /// MakeConnectionString turns into a trusted connection. The state argument is the request
        /// number, compared against _checkRequest after each Open and before completion is
        /// reported.
        /// </summary>
        private void SqlConnectionChecker(object state)
        {
            SqlConnection conn = null;
            try
            {
                // _checkConnection is assigned before Open so the SqlException handler can still
                // parse the server out of it.
                _checkConnection = MakeConnectionString(_checkServerName, null, _checkUserName == "<Windows>" ? null : _checkUserName, _checkPassword);
                conn = new SqlConnection(_checkConnection);
                // ATTEMPT TO OPEN CONNECTION WITHOUT DATABASE
                // TIMEOUT IS SET IN THE CONNECTION STRING
                conn.Open();
                // CHECK A NEWER CHECK HAS MADE THIS OLD ONE REDUNDANT
                if (_checkRequest != (int)state)
                {
                    return;
                }
                // MAKE NOTE OF EXISTING DATABASES
                SqlConnectionEnumDatabases(conn);
                conn.Close();
                // Same credentials, now with the database. A wrong database name therefore fails
                // here, after the database list is already filled.
                _checkConnection = MakeConnectionString(_checkServerName, _checkDatabaseName, _checkUserName == "<Windows>" ? null : _checkUserName, _checkPassword);
                // ATTEMPT TO OPEN CONNECTION WITH DATABASE
                conn = new SqlConnection(_checkConnection);
                // TIMEOUT IS SET IN THE CONNECTION STRING
                conn.Open();
                // CHECK A NEWER CHECK HAS MADE THIS OLD ONE REDUNDANT
                if (_checkRequest != (int)state)
                {
                    return;
                }
                conn.Close();
                // TAG THIS CONNECTION AS ACTIVE
                activeConnection = conn;
            }
            // HANDLE SQL EXCEPTIONS
            catch (SqlException ex)
            {
                // "?" remains in the message if fcSql cannot parse the server from the connection
                // string.
                string server = "?";
                try
                {
                    fcSql db = new fcSql(_checkConnection);
                    server = db.Server;
                    // An empty lookup result turns an opaque SQL error into "Cannot resolve
                    // server". If the name resolves, the original SQL message is kept.
                    ArrayList hosts = DNS.LookupA(server);
                    if (hosts.Count == 0)
                    {
                        _checkError = "Cannot resolve server " + server;
                    }
                    else
                    {
                        _checkError = ex.Message;
                    }
                }
                catch (Exception ex2)
                {
                    _checkError = ex2.Message + " Server " + server + " ?";
                }
            }
            // HANDLE GENERAL EXCEPTIONS
            catch (Exception ex)
            {
                _checkError = ex.Message;
            }
            // SET COMPLETION VARIABLE ONLY IF CHECK IS STILL CURRENT
            lock (this)
            {
                // Only the current request may report completion. A stale worker leaves the flag
                // alone, so the UI never acts on its error text.
                if (_checkRequest != (int)state)
                {
                    return;
                }
                _checkCompleted = true;
            }
        }

        /// <summary>
        /// Polls every 500 ms and bridges threads: button and key handlers only set
        /// _checkRequested, the worker only sets _checkCompleted, and all control updates happen
        /// here. A request found on the same tick as an old completion resets _checkCompleted
        /// first, so the stale result is never shown. For example, after Enter in the password box
        /// the check starts within 500 ms, and a successful worker leads to OnValidConnection on
        /// the following tick after it finishes.
        /// </summary>
        private void sqlConnectionCheckTimer_Tick(object sender, EventArgs e)
        {
            // DETECT UI THREAD REQUEST
            if (_checkRequested)
            {
                _checkRequested = false;
                BeginSqlConnectionCheck();
            }
            // DETECT COMPLETION OF CHECK
            if (_checkCompleted)
            {
                _checkCompleted = false;
                if (_checkError != null)
                {
                    OnConnectionError();
                }
                else
                {
                    OnValidConnection();
                }
            }
        }

        /// <summary>
        /// Paints all four captions red and shows the error as a hint over whichever connection
        /// field has focus, or as a free hint if none does. The workbench stays disabled until a
        /// later check succeeds.
        /// </summary>
        private void OnConnectionError()
        {
            // SHOW USER ERROR
            serverAddressLabel.ForeColor = Color.Red;
            databaseNameLabel.ForeColor = Color.Red;
            userNameLabel.ForeColor = Color.Red;
            passwordLabel.ForeColor = Color.Red;

            // FIND THE CORRECT TOOL TIP TO DISPLAY
            if (passwordTextBox.Focused)
            {
                toolTipController.ShowHint(_checkError, passwordTextBox, DevExpress.Utils.ToolTipLocation.TopCenter);
            }
            else if (loginNameComboBox.Focused)
            {
                toolTipController.ShowHint(_checkError, loginNameComboBox, DevExpress.Utils.ToolTipLocation.TopCenter);
            }
            else if (databaseComboBox.Focused)
            {
                toolTipController.ShowHint(_checkError, databaseComboBox, DevExpress.Utils.ToolTipLocation.TopCenter);
            }
            else if (serverTextBox.Focused)
            {
                toolTipController.ShowHint(_checkError, serverTextBox, DevExpress.Utils.ToolTipLocation.TopCenter);
            }
            else
            {
                toolTipController.ShowHint(_checkError);
            }
            if (dataFilter.Enabled)
            {
                // DISABLE THE WORKBENCH
                AllowInteraction(false);
            }
        }

        /// <summary>
        /// Applies a successful check. The first success creates ri and either recovers the last
        /// session or starts a new report. Later successes only retarget ri's data connector. It
        /// then saves the verified connection string, copies filter selections into ri, refreshes
        /// the database list and enables the workbench.
        /// </summary>
        private void OnValidConnection()
        {
            serverAddressLabel.ForeColor = Color.Green;
            databaseNameLabel.ForeColor = Color.Green;
            userNameLabel.ForeColor = Color.Green;
            passwordLabel.ForeColor = Color.Green;
            // A successful result can only be acted on with a connection to bind the filter and
            // report to.
            if (activeConnection == null)
            {
                return;
            }
            dataFilter.DataSource = activeConnection.ConnectionString;

            // INITIAL REPORT OBJECT
            if (ri == null)
            {
                ri = new fcReportNode();
                ri.DataConnector = activeConnection.ConnectionString;
                // Reading ShouldRecover also rewrites the AutoSave.started marker. It is read only
                // here, when ri is first created, so each session marks itself as started exactly
                // once.
                if (ShouldRecover)
                {
                    if (MessageBox.Show("Do you want to open the last report you were working on?", "Auto recover", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        AutoRecover();
                    }
                    else
                    {
                        OnNewReport(null, null);
                        // _checkDatabases is assigned in BeginSqlConnectionCheck, so a further
                        // check is started here only when no database list has been built yet.
                        if (_checkDatabases == null)
                        {
                            BeginSqlConnectionCheck();
                        }
                    }
                }
                else
                {
                    OnNewReport(null, null);
                    // FIRST TIME AROUND, WE START OFF THE DATABASE CHECK
                    if (_checkDatabases == null)
                    {
                        BeginSqlConnectionCheck();
                    }
                }
                // Starts the auto-save clock. infoTimer_Tick saves the first time more than 30 s
                // have passed since this moment.
                riSaved = DateTime.Now;
            }
            else
            {
                ri.DataConnector = activeConnection.ConnectionString;
            }

            // NOTE THAT CONNECTION IS VALID
            Settings.Default.ConnectionString = activeConnection.ConnectionString;
            Settings.Default.Save();

            // COPY ANY DATA FILTER SELECTIONS
            ri.CopyFrom(dataFilter);

            // UPDATE DATABASE LIST TO REFLECT ONLINE SERVERS
            string initialDatabase = _checkDatabaseName == null || _checkDatabaseName.Trim().Length == 0 ? "sdssequelworking" : _checkDatabaseName;
            databaseComboBox.Properties.BeginUpdate();
            databaseComboBox.Properties.Items.Clear();
            databaseComboBox.Properties.Items.AddRange(_checkDatabases);
            foreach (string s in _checkDatabases)
            {
                if (string.Compare(s, initialDatabase, true) == 0)
                {
                    // Selecting an item can raise databaseComboBox_EditValueChanged, which
                    // disables interaction when the text differs. The AllowInteraction(true) below
                    // therefore has to stay after this loop.
                    databaseComboBox.SelectedIndex = _checkDatabases.IndexOf(s);
                    break;
                }
            }
            databaseComboBox.Properties.EndUpdate();

            // ENABLE THE WORKBENCH FROM ERROR STATE
            if (!dataFilter.Enabled)
            {
                AllowInteraction(true);
            }
        }

        /// <summary>
        /// Toggles the data filter and every item in the File Management and Report Management
        /// ribbon groups. The connection bar and the error-log button stay usable, so the user can
        /// still fix the connection while the workbench is disabled.
        /// </summary>
        private void AllowInteraction(bool allow)
        {
            dataFilter.Enabled = allow;
            foreach (DevExpress.XtraBars.BarItemLink b in this.editorSelectionGroup.ItemLinks)
            {
                b.Item.Enabled = allow;
            }
            foreach (DevExpress.XtraBars.BarItemLink b in this.reportFileGroup.ItemLinks)
            {
                b.Item.Enabled = allow;
            }
        }

        /// <summary>
        /// Each caption label moves focus to its field when clicked. The three handlers below
        /// follow the same pattern.
        /// </summary>
        private void databaseNameLabel_Click(object sender, EventArgs e)
        {
            databaseComboBox.Focus();
        }

        private void userNameLabel_Click(object sender, EventArgs e)
        {
            loginNameComboBox.Focus();
        }

        private void passwordLabel_Click(object sender, EventArgs e)
        {
            passwordTextBox.Focus();
        }

        private void serverAddressLabel_Click(object sender, EventArgs e)
        {
            serverTextBox.Focus();
        }
        #endregion

        #region maintain tabs

        #region generic tab selection
        /// <summary>
        /// The panel now shown. Null is treated as dataFilterTab, which the constructor brings to
        /// the front.
        /// </summary>
        private PanelControl currentTab;
        /// <summary>
        /// Switches panels in a fixed order: the old panel's deselect hook runs first (the data
        /// filter can veto), then the old panel is hidden and the new one shown, then the check
        /// buttons are resynced, and finally the new panel's select hook runs. Choosing the current
        /// panel does nothing. The data filter has no select hook, and xslTab has neither hook.
        /// </summary>
        private void SelectTab(DevExpress.XtraBars.BarButtonItem button, PanelControl tab) {
            if (currentTab == null) { currentTab = dataFilterTab; }
            if (tab == currentTab) { return; }

            if (currentTab == dataFilterTab)
            {
                // On a veto the method returns before any visibility change, so currentTab still
                // names the data filter.
                if (!DeselectDataFilterTab()) { return; }
            }
            else if (currentTab == designTab)
            {
                DeselectDesignTab();
            }
            else if (currentTab == previewTab)
            {
                DeselectPreviewTab();
            }
            else if (currentTab == sourceTab)
            {
                DeselectSourceTab();
            }
            else if (currentTab == sqlTab)
            {
                DeselectSqlTab();
            }
            currentTab.Visible = false;
            currentTab = tab;
            tab.Visible = true;
            tab.BringToFront();

            // Check-style buttons toggle themselves on click, so every button is rewritten here to
            // leave only the chosen one pressed.
            foreach (DevExpress.XtraBars.BarItemLink link in editorSelectionGroup.ItemLinks)
            {
                if (link.Item == button)
                {
                    button.Down = true;
                }
                else if (link.Item is DevExpress.XtraBars.BarButtonItem)
                {
                    (link.Item as DevExpress.XtraBars.BarButtonItem).Down = false;
                }
            }

            if (tab == designTab)
            {
                SelectDesignTab();
            }
            else if (tab == sourceTab)
            {
                SelectSourceTab();
            }
            else if (tab == previewTab)
            {
                SelectPreviewTab();
            }
            else if (tab == sqlTab)
            {
                SelectSqlTab();
            }
        }

        private void dataSelectionButton_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SelectDataFilterTab();
        }

        private void designLayoutBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SelectTab(designLayoutBtn, designTab);
        }
        private void previewBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SelectTab(previewBtn, previewTab);
        }

        private void sourceCodeBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SelectTab(sourceCodeBtn, sourceTab);
        }

        private void sqlEditorBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SelectTab(sqlEditorBtn, sqlTab);
        }
        #endregion

        #region report tab

        private void SelectDataFilterTab()
        {
            SelectTab(dataSelectionBtn, dataFilterTab);
        }

        /// <summary>
        /// Non-null only while the "waiting for data" dialog is up. dataLoaded uses it to close the
        /// dialog from the load notification.
        /// </summary>
        private DeselectDataTabDialog deselectDataTabDialog;

        /// <summary>
        /// Vetoes leaving the data filter while its data is still loading, unless the user waits. A
        /// modal dialog is shown and dataLoaded closes it with Continue once loading finishes. On
        /// Cancel the buttons are reset and false is returned. On any other result the filter
        /// selections are copied into ri before the designer or preview reads them.
        /// </summary>
        private bool DeselectDataFilterTab()
        {

            // HANDLE EDGE CONDITION; CLICKED REPORT TAB BEFORE DATA LOADED
            // FINISHED LOADING WHILST USER LOOKING AT SAVE LAYOUT BOX
            if (!dataFilter.DataLoaded)
            {
                dataFilter.OnDataLoaded += dataLoaded;
                deselectDataTabDialog = new DeselectDataTabDialog();
                DeselectDataTabDialog dialog = deselectDataTabDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.ShowDialog();
                DeselectDataTabResult result = dialog.result;
                if (result == DeselectDataTabResult.Cancel)
                {
                    deselectDataTabDialog = null;
                    // RESET BUTTONS TO PREVENT DISPARITY
                    foreach (DevExpress.XtraBars.BarItemLink b in this.editorSelectionGroup.ItemLinks)
                    {
                        if (b.Item == this.dataSelectionBtn)
                        {
                            this.dataSelectionBtn.Down = true;
                        }
                        else
                        {
                            (b.Item as DevExpress.XtraBars.BarButtonItem).Down = false;
                        }
                    }
                    return false;
                }
            }
            // Every other tab reads ri rather than the filter control, so the selections must be
            // copied across before the switch completes.
            ri.CopyFrom(dataFilter);
            // this fixes the end user designer appears hosted in red error marking
            // since the data view wasn't yet available while it was designing
            // instead we just delay a little
            Thread.Sleep(TimeSpan.FromMilliseconds(100));
            return true;
        }

        /// <summary>
        /// Raised by the filter when loading finishes. With no dialog open, for example when data
        /// was already loaded, it does nothing. Otherwise it marks the dialog Continue and closes
        /// it, which lets ShowDialog in DeselectDataFilterTab return.
        /// </summary>
        private void dataLoaded(object sender, EventArgs e)
        {
            if (deselectDataTabDialog == null) { return; }
            deselectDataTabDialog.setLabelText("Loaded. Selecting new tab...");
            deselectDataTabDialog.result = DeselectDataTabResult.Continue;
            deselectDataTabDialog.Close();
        }

        /// <summary>
        /// Records the new server for the next check and disables the workbench, because ri's
        /// connection no longer matches what the fields say. No check starts until Connect or
        /// Enter.
        /// </summary>
        private void serverTextBox_EditValueChanged(object sender, EventArgs e)
        {
            _checkServerName = serverTextBox.Text;
            AllowInteraction(false);
        }

        private void databaseComboBox_EditValueChanged(object sender, EventArgs e)
        {
            // The unchanged-value guard stops OnValidConnection's programmatic reselection of the
            // same name from disabling the workbench again.
            if (_checkDatabaseName == databaseComboBox.EditValue.ToString()) { return; }
            _checkDatabaseName = databaseComboBox.EditValue.ToString();
            AllowInteraction(false);
        }

        private void loginNameComboBox_EditValueChanged(object sender, EventArgs e)
        {
            if (_checkUserName == loginNameComboBox.EditValue.ToString()) { return; }
            _checkUserName = loginNameComboBox.EditValue.ToString();
            AllowInteraction(false);
            // "<Windows>" hides the password because the check will use a trusted connection. The
            // two built-in logins fill in their password and hide it. Any other login shows the
            // password field. Setting passwordTextBox.Text raises its own handler, which updates
            // _checkPassword.
            switch (_checkUserName)
            {
                case "<Windows>":
                    passwordGroup.Visible = false;
                    break;
                case "drabetro user":
                    passwordGroup.Visible = false;
                    passwordTextBox.Text = "<drabetro-user-password>";
                    break;
                case "drabetro query":
                    passwordGroup.Visible = false;
                    passwordTextBox.Text = "<drabetro-query-password>";
                    break;
                default:
                    passwordGroup.Visible = true;
                    break;
            }
        }

        private void passwordTextBox_EditValueChanged(object sender, EventArgs e)
        {
            if (_checkPassword == passwordTextBox.Text) { return; }
            AllowInteraction(false);
            _checkPassword = passwordTextBox.Text;
        }

        #endregion

        #region source editor

        private PanelControl sourceTab;
        private ctlEditor sourceEditor;

        /// <summary>
        /// Refills the object list each time the tab opens, because the designer may have added,
        /// removed or renamed controls since the last visit.
        /// </summary>
        private void SelectSourceTab()
        {
            sourceEditor.Focus();
            EnumerateReportObjects();
        }

        private void DeselectSourceTab()
        {
            SaveText();
        }

        /// <summary>
        /// Raised while the event-bar lists are rebuilt in code, because setting their selected
        /// index fires the same change events the user's choices do.
        /// </summary>
        bool ignoreEditorEventBar;

        /// <summary>
        /// Rebuilds the object list: an empty wrapper for the whole layout first, then the report
        /// tree. It preselects the control last selected in the designer, then lifts the guard and
        /// runs the object-changed handler once by hand so the event list and text match the
        /// selection.
        /// </summary>
        private void EnumerateReportObjects()
        {
            ignoreEditorEventBar = true;
            DevExpress.XtraEditors.Controls.ComboBoxItemCollection coll = sourceEditor.EventBarObjectList;
            coll.Clear();
            ControlWrapper cc = new ControlWrapper();
            coll.Add(cc);
            int index = EnumerateReportObjects(coll, ri.Report as XtraReport);
            sourceEditor.EventBarEventList.Clear();
            sourceEditor.EventBarObjectSelectedIndex = index;
            ignoreEditorEventBar = false;
            EventBarObjectList_Changed(null, null);
        }
        
        /// <summary>
        /// Adds a wrapper for control and each descendant in pre-order. It returns the list index
        /// of the entry whose Name matches the designer's primary selection, or 0 if none does, and
        /// a positive child result overrides the parent's. For the list [all, report=1, band=2,
        /// label=3] with label selected, the band call returns 3, so the report call returns 3 too.
        /// </summary>
        private int EnumerateReportObjects(DevExpress.XtraEditors.Controls.ComboBoxItemCollection cbObjectItems, XRControl control)
        {
            ControlWrapper wp = new ControlWrapper();
            wp.control = control;
            int index = cbObjectItems.Add(wp);
            if (primarySelection == null || (primarySelection as XRControl).Name != control.Name) { index = 0; }
            // recurse through child bands
            foreach (XRControl c in control.Controls)
            {
                int n = EnumerateReportObjects(cbObjectItems, c);
                if (n > 0) { index = n; }
            }
            return index;
        }

        /// <summary>
        /// Wraps the editor text as UTF-8 bytes in a MemoryStream positioned at 0, ready for
        /// ReportLoadLayoutRepx.
        /// </summary>
        public Stream GetEditedSource(bool includeCriteria)
        {
            string test = sourceEditor.Text;
            byte[] data = Encoding.UTF8.GetBytes(test);
            MemoryStream ms = new MemoryStream(data);
            return ms;
        }

        /// <summary>
        /// Writes the editor back according to the current selection. The whole-layout entry
        /// reloads ri from the edited text. An event entry sets the script property by reflection.
        /// A control with no event selected writes nothing. Empty text, or text equal to the
        /// prototype once spaces, tabs, CR and LF are ignored, is stored as null so untouched
        /// events keep no boilerplate. For example, a prototype with only an extra blank line added
        /// still compares equal.
        /// </summary>
        private void SaveText()
        {
            if (currentControl == null)
            {
                return;
            }
            if (currentProperty == null)
            {
                if (currentControl.control == null)
                {
                    // top level source code
                    ri.ReportLoadLayoutRepx(GetEditedSource(true));
                }
            }
            else
            {
                // event script
                string text = sourceEditor.Text;
                if (text.Length == 0)
                {
                    text = null;
                }
                else if (currentProperty.prototype != null && 
                    text.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", "") ==
                    currentProperty.prototype.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("\t", ""))
                {
                    // removed unnecessary prototype
                    text = null;
                }
                currentProperty.property.SetValue(currentControl.control.Scripts, text, new object[] { });
            }
        }

        /// <summary>
        /// Runs when the user picks another event. It saves the previous event's text before
        /// switching currentProperty, then shows the stored script, or the generated prototype when
        /// the script is null or empty.
        /// </summary>
        private void EventBarEventList_Changed(object sender, System.EventArgs e)
        {
            if (ignoreEditorEventBar) { return; }
            ControlWrapper cw = sourceEditor.EventBarSelectedObject as ControlWrapper;
            if (cw == null) { return; }
            PropertyWrapper pw = sourceEditor.EventBarSelectedEvent as PropertyWrapper;

            // did we just switch event
            if (pw != currentProperty)
            {
                SaveText();
                currentProperty = pw;
            }
            if (pw == null)
            {
                sourceEditor.Text = "";
                return;
            }
            string script = (string)pw.property.GetValue(cw.control.Scripts, new object[] { });
            if (script == null || script.Length == 0) { script = pw.prototype; }
            sourceEditor.Text = script;
        }

        public string GetReportLayout()
        {
            return ri.ReportLayoutStringRepx;
        }

        /// <summary>
        /// Runs when the user picks another object. A changed object saves the old text and forgets
        /// the selected event. The whole-layout entry shows the report's layout text. A control
        /// lists its string properties on Scripts whose names start with "On" and that have a
        /// default script. Selection then prefers the previously chosen event name, then
        /// OnBeforePrint, then the first entry, and finally the event handler is run to load its
        /// text.
        /// </summary>
        private void EventBarObjectList_Changed(object sender, System.EventArgs e)
        {
            if (ignoreEditorEventBar) { return; }
            ignoreEditorEventBar = true;
            ControlWrapper cw = sourceEditor.EventBarSelectedObject as ControlWrapper;
            if (cw != currentControl) 
            {
                SaveText();
                currentControl = cw;
                currentProperty = null;
            }
            if (cw == null) { ignoreEditorEventBar = false; return; }
            DevExpress.XtraEditors.Controls.ComboBoxItemCollection coll = sourceEditor.EventBarEventList;
            // Captured before the list is cleared, so moving between two labels keeps the same
            // event selected.
            PropertyInfo oldPi = sourceEditor.EventBarSelectedEvent is PropertyWrapper ? (sourceEditor.EventBarSelectedEvent as PropertyWrapper).property : null;
            coll.Clear();
            if (cw == null || cw.control == null)
            {
                // all source code
                sourceEditor.EventBarSelectedEvent = null;
                sourceEditor.Text = GetReportLayout();
            }
            else
            {
                // list individual events
                XRControlScripts sc = cw.control.Scripts;
                foreach (PropertyInfo pi in sc.GetType().GetProperties())
                {
                    if (pi.PropertyType != typeof(string)) { continue; }
                    if (!pi.Name.StartsWith("On")) { continue; }
                    PropertyWrapper pw = new PropertyWrapper();
                    pw.prototype = cw.control.Scripts.GenerateDefaultEventScript(pi.Name);
                    if (pw.prototype == null || pw.prototype.Length == 0) { continue; }
                    Type tt = cw.control.GetType();
                    // Inserts a typed "me" line before every closing brace. A prototype ending
                    // "{\r\n}" for an XRLabel becomes "{\r\n\t<full type name> me = sender as
                    // <full type name>;\r\n}".
                    pw.prototype = pw.prototype.Replace("}", "\t" + tt.FullName + " me = sender as " + tt.FullName + ";\r\n}");
                    pw.property = pi;
                    int nn = coll.Add(pw);
                    if (oldPi != null && pi.Name == oldPi.Name)
                    {
                        sourceEditor.EventBarEventSelectedIndex = nn;
                    }
                    else if (pi.Name == "OnBeforePrint" && sourceEditor.EventBarEventSelectedIndex < 0)
                    {
                        sourceEditor.EventBarEventSelectedIndex = nn;
                    }
                }
                if (sourceEditor.EventBarEventSelectedIndex < 0 && coll.Count > 0)
                {
                    sourceEditor.EventBarEventSelectedIndex = 0;
                }
                // The guard is lifted before the call so the event handler is not skipped. It is
                // cleared again below for the whole-layout path.
                ignoreEditorEventBar = false;
                EventBarEventList_Changed(coll, e);
            }
            ignoreEditorEventBar = false;
        }

        private void sourceEditor_Leave(object sender, System.EventArgs e)
        {
            SaveText();
        }

        /// <summary>
        /// ctlEditor raises its own events when the event-bar selections change. These two handlers
        /// forward them to the list handlers above.
        /// </summary>
        private void sourceEditor_EventBarEventChanged(object sender, EventArgs e)
        {
            EventBarEventList_Changed(sender, e);
        }

        private void sourceEditor_EventBarObjectChanged(object sender, EventArgs e)
        {
            EventBarObjectList_Changed(sender, e);
        }
        #endregion

        #region preview editor

        private PanelControl previewTab;
        private DevExpress.XtraPrinting.Preview.PrintPreviewFormEx previewControl;

        /// <summary>
        /// Two preview paths. An XML data source shows an HtmlPreview fed with the first row's
        /// appraisalXml from the "Appraisals" table and the report's HTML and Excel XSLT layouts.
        /// Otherwise the report's print preview form is embedded. Data is generated when none is
        /// bound, a fresh form is embedded only when ri's preview form changed, and any failure is
        /// shown as a read-only-style text box holding the message and stack traces.
        /// </summary>
        private void SelectPreviewTab()
        {
            if (ri.hasXmlDataSource)
            {
                Cursor = Cursors.WaitCursor;
                htmlPreview = new HtmlPreview.HtmlPreview();
                previewTab.Controls.Add(htmlPreview);
                htmlPreview.Visible = true;
                htmlPreview.Enabled = true;
                htmlPreview.Dock = DockStyle.Fill;
                htmlPreview.Focus();

                if (ri != null)
                {
                    System.Data.DataTable dt = ri.DataView.Table.DataSet.Tables["Appraisals"];
                    if (dt != null)
                    {
                        // Reads row 0, so the Appraisals table needs at least one row.
                        htmlPreview.Xml = dt.Rows[0]["appraisalXml"] as String;
                    }
                    htmlPreview.HtmlXsl = ri.ReportLayoutStringXsltHtml;
                    htmlPreview.ExcelXsl = ri.ReportLayoutStringXsltExcel;
                }
                Cursor = Cursors.Default;
            }
            else
            {
                Cursor = Cursors.WaitCursor;
                TextBox text;
                try
                {
                    // Drops whatever the previous visit left on the panel, such as an error text
                    // box.
                    previewTab.Controls.Clear();
                    // ENSURE REPORT HAS DATA
                    if (DesignMode || ri.ReportDataSource == null)
                    {
                        // GenerateData(-1) supplies rows for the preview when the report has no
                        // data source yet, or while the form itself is being designed.
                        DataTable rowset = ri.GenerateData(-1);
                        ri.ReportDataSource = rowset;
                    }
                    // A changed preview form replaces the old one on the panel. The same form is
                    // just shown again through ReportShowPreview.
                    if (previewControl != ri.ReportPreviewForm)
                    {
                        if (previewControl != null)
                        {
                            previewTab.Controls.Remove(previewControl);
                        }
                        previewControl = ri.ReportPreviewForm as DevExpress.XtraPrinting.Preview.PrintPreviewFormEx;
                        ri.PreviewWindow(previewTab);
                        // ShowPreview returns false instead of throwing, so its LastError gets the
                        // same text-box treatment as exceptions caught below.
                        if (!ri.ShowPreview())
                        {
                            text = new TextBox();
                            text.Dock = DockStyle.Fill;
                            text.Text = ri.LastError.Message + "\r\n" + ri.LastError.StackTrace;
                            if (ri.LastError.InnerException != null)
                            {
                                text.Text += "\r\n" + ri.LastError.InnerException.Message + "\r\n" + ri.LastError.InnerException.StackTrace;
                            }

                            text.Font = new Font("Courier New", 12);
                            text.Multiline = true;
                            text.ScrollBars = ScrollBars.Both;
                            previewTab.Controls.Add(text);
                            text.Show();
                            text.BringToFront();
                            text.Focus();
                            text.SelectionLength = 0;
                        }
                    }
                    else
                    {
                        ri.ReportShowPreview();
                        previewControl = ri.ReportPreviewForm as DevExpress.XtraPrinting.Preview.PrintPreviewFormEx;
                    }
                    previewControl.Focus();
                }
                catch (Exception ex)
                {
                    text = new TextBox();
                    text.Dock = DockStyle.Fill;
                    text.Text = ex.Message + "\r\n" + ex.StackTrace;
                    if (ex.InnerException != null)
                    {
                        text.Text += "\r\n" + ex.InnerException.Message + "\r\n" + ex.InnerException.StackTrace;
                    }

                    text.Font = new Font("Courier New", 12);
                    text.Multiline = true;
                    text.ScrollBars = ScrollBars.Both;
                    previewTab.Controls.Add(text);
                    text.Show();
                    text.BringToFront();
                    text.Focus();
                    text.SelectionLength = 0;
                }
                Cursor = null;
            }
        }

        private void DeselectPreviewTab()
        {
            DestroyPreview();
        }

        /// <summary>
        /// Called on leaving the preview, on switching reports and before saving to a database. The
        /// XML path drops every child control. The print path closes and removes the embedded form,
        /// returning early if there is none. GC.Collect then reclaims the released preview.
        /// </summary>
        private void DestroyPreview()
        {
            if (ri.hasXmlDataSource)
            {
                previewTab.Controls.Clear();
            }
            else
            {
                if (previewControl == null) { return; }
                previewControl.Close();
                previewTab.Controls.Remove(previewControl);
                previewControl = null;
            }
            GC.Collect();
        }

        #endregion

        #region sql editor

        private PanelControl sqlTab;
        private SelveVik.fcSqlEditor sqlEdit;
        private SelveVik.fcSqlEditor.SqlTreeNode sqlSelect;
        private SelveVik.fcSqlEditor.SqlTreeNode sqlEditView;

        /// <summary>
        /// Creates the SQL editor on first use only. The "Select" and "Create View" templates are
        /// also added once, but their text is refreshed from ri.LastQuery on every visit. The
        /// editor's database comes from the last checked connection string.
        /// </summary>
        private void SelectSqlTab()
        {
            if (sqlEdit == null) {

                sqlEdit = new fcSqlEditor();
                sqlEdit.Dock = DockStyle.Fill;
                sqlTab.Controls.Add(sqlEdit);
                sqlEdit.Visible = true;
                sqlEdit.Enabled = true;
                sqlEdit.Focus();
            }
            if (this.sqlSelect == null) {
                sqlSelect = sqlEdit.AddCustomTemplate("Select");
            }
            sqlSelect.Prototype = ri.LastQuery;
            sqlSelect.CheckImages();
            sqlSelect.Node.ParentNode.ExpandAll();
            if (this.sqlEditView == null)
            {
                this.sqlEditView = sqlEdit.AddCustomTemplate("Create View");
            }
            // Prefixes the last query with a CREATE VIEW header whose schema and view names are
            // placeholders for the user to replace.
            this.sqlEditView.Prototype = "Create view [<schema name here>].[<put name here>] as\r\n" + ri.LastQuery;
            this.sqlEditView.CheckImages();
            sqlEdit.Database = new fcSql(_checkConnection);
        }

        /// <summary>
        /// Reloads the filter's database metadata on leaving, so the data filter reflects the
        /// database as it stands after work in the SQL editor.
        /// </summary>
        private void DeselectSqlTab()
        {
            dataFilter.RefreshMetadata();
        }
        #endregion

        private PanelControl designTab;
        /// <summary>
        /// Column name mapped to its 1-based position in ri's DataView. tree_CompareNodeValues uses
        /// it to sort the designer's field list in query order instead of alphabetically.
        /// </summary>
        private Hashtable columns;

        /// <summary>
        /// Edits a separate designed report rather than ri's own report. Layout flows in through
        /// ReportLayout here and back out in DeselectDesignTab. For XML data sources the designer's
        /// data source is narrowed to the "Appraisals" table. The designer is created on first
        /// entry and otherwise reopened. Each visit also rebuilds the column order map and
        /// configures the field list.
        /// </summary>
        private void SelectDesignTab()
        {
            if ( designedReportNode == null ) {
                designedReport = new fcDefaultReport();
                designedReportNode = new fcReportNode { Report = designedReport };
                HookupReportEvents(designedReportNode);
            } else {
                // The data view is cleared before the new one is assigned.
                designedReportNode.DataView = null;
            }
            if (ri.ReportDataSource != null)
            {
                string s = ri.ReportDataSource.ToString();
            }
            designedReportNode.DataView = ri.DataView;
            if (ri.hasXmlDataSource)
            {
                // Whatever shape the data source has (view, set or table), the designer ends up
                // bound to the Appraisals table of the same DataSet.
                if (designedReport.DataSource is DataView)
                {
                    designedReport.DataSource = (designedReport.DataSource as DataView).Table.DataSet.Tables["Appraisals"];
                }
                else if (designedReport.DataSource is DataSet)
                {
                    designedReport.DataSource = (designedReport.DataSource as DataSet).Tables["Appraisals"];
                }
                else if (designedReport.DataSource is DataTable)
                {
                    DataTable table = designedReport.DataSource as DataTable;
                    if (table.TableName.ToLower() != "appraisals")
                    {
                        designedReport.DataSource = table.DataSet.Tables["Appraisals"];
                    }
                }
                designedReportNode.ReportDataSource = designedReport.DataSource;
            }
            designedReportNode.ReportLayout = ri.ReportLayout;

            if (designControl == null)
            {
                CreateDesigner();
            }
            else
            {
                designControl.HasXmlDataSource = ri.hasXmlDataSource;
                // Opening an empty report first forces the designer to drop its old document and
                // reload designedReport with the new layout.
                designControl.OpenReport(new XtraReport());
                designControl.OpenReport(designedReport);
            }

            columns = new Hashtable();
            int i = 1;
            DataView dv = ri.DataView;
            if ( dv == null
                || dv.Table == null
                || dv.Table.Columns == null ) {
                // GenerateData(0) supplies a schema when ri has no usable view, so the column
                // order map can still be built.
                ri.DataView = ri.GenerateData(0).DefaultView;
                dv = ri.DataView;
            }
            if ( dv != null ) {
		        foreach (DataColumn col in dv.Table.Columns)
		        {
		            // DataTable column names are unique, so Hashtable.Add does not meet a
		            // duplicate key. Columns Id, Name map to {Id:1, Name:2}.
		            columns.Add(col.ColumnName, i++);
		        }
            }
            DevExpress.XtraReports.UserDesigner.FieldListDockPanel fieldListDock
                = (DevExpress.XtraReports.UserDesigner.FieldListDockPanel)designControl.DesignDockManager[DevExpress.XtraReports.UserDesigner.DesignDockPanelType.FieldList];
            // Reaches into the field-list panel's child controls to find its TreeList. This
            // depends on DevExpress placing the tree as the first child of the panel's first
            // child.
            DevExpress.XtraTreeList.TreeList tree 
                = fieldListDock.Controls[0].Controls[0] as DevExpress.XtraTreeList.TreeList;
            if (ri.hasXmlDataSource)
            {
                fieldListHideExtraneousNodes(tree, null);
                // The tree rebuilds its nodes, so hiding is repeated on every node change, not
                // only once here.
                tree.NodeChanged += new DevExpress.XtraTreeList.NodeChangedEventHandler(fieldListHideExtraneousNodes);
            }
            fieldListDock.Show();
            fieldListDock.BringToFront();
            tree.CompareNodeValues += new DevExpress.XtraTreeList.CompareNodeValuesEventHandler(tree_CompareNodeValues);
            tree.OptionsView.ShowColumns = false;
            designControl.Show();
            designControl.Focus();
        }

        /// <summary>
        /// Hides every child of the first root node except "Appraisals" (compared ignoring case),
        /// leaving only that table in the field list for XML reports.
        /// </summary>
        void fieldListHideExtraneousNodes(object tree, EventArgs e)
        {
            TreeListNode root = (tree as DevExpress.XtraTreeList.TreeList).Nodes.FirstNode;
            if (root != null)
            {
                foreach (TreeListNode child in root.Nodes)
                {
                    string name = child.GetDisplayText(0);
                    if (!name.Equals("Appraisals", StringComparison.InvariantCultureIgnoreCase))
                    {
                        child.Visible = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Orders field-list nodes by their position in the query. For x1=2 and x2=5 the result is
        /// -1 ascending and 1 descending. A member missing from the map unboxes null, throws
        /// NullReferenceException, and is logged with result 0.
        /// </summary>
        private void tree_CompareNodeValues(object sender, DevExpress.XtraTreeList.CompareNodeValuesEventArgs e)
        {
            DevExpress.XtraReports.Native.DataMemberListNode n1 = e.Node1 as DevExpress.XtraReports.Native.DataMemberListNode;
            if ( n1 == null ) { return; }
            DevExpress.XtraReports.Native.DataMemberListNode n2 = e.Node2 as DevExpress.XtraReports.Native.DataMemberListNode;
            if ( n2 == null ) { return; }
            try
            {
                int x1 = (int)columns[n1.DataMember];
                int x2 = (int)columns[n2.DataMember];
                if (e.SortOrder == System.Windows.Forms.SortOrder.Ascending)
                {
                    e.Result = x1 > x2 ? 1 : -1;
                }
                else
                {
                    e.Result = x1 < x2 ? 1 : -1;
                }
            }
            catch (Exception ex)
            {
                fcTracing.LogError(ex);
                e.Result = 0;
            }
        }

        /// <summary>
        /// Copies the designed layout back into ri. While the layout is serialized, a
        /// SaveComponents handler strips DataSet, DataTable and DataView components so data is not
        /// written into it, and the handler is detached straight after. The designer is then
        /// destroyed, a collection is forced when private memory exceeds 524288000 bytes (500 MiB)
        /// or cannot be read (-1), and ri's XSLT is refreshed from the new layout.
        /// </summary>
        private void DeselectDesignTab()
        {
            XtraReport rep = designedReport;
            System.EventHandler<SaveComponentsEventArgs> saver = removeDataSetFromSaveComponents;
            rep.SaveComponents += saver;
            rep.Tag = null;
            ri.ReportLayout = designedReportNode.ReportLayout;
            rep.SaveComponents -= saver;
            DestroyDesigner();
            long mem = GetUsedMemory();
            if ( mem > 524288000 || mem < 0 ) { GC.Collect(); }
            ri.RefreshXslt();
        }

        /// <summary>
        /// Registered for the Closing command in DestroyDesigner. It takes no action and returns
        /// true.
        /// </summary>
        private bool doNothing(fcCustomEndUserDesigner designer, XRDesignPanel designPanel, XtraReport report, object[] args)
        {
            return true;
        }
        /// <summary>
        /// Walks backwards so each removal does not shift the items still to be visited.
        /// </summary>
        private void removeDataSetFromSaveComponents(object sender, SaveComponentsEventArgs e)
        {
            for(int i = e.Components.Count - 1;i >=0; i--)
            {
                object o = e.Components[i];
                if (o is System.Data.DataSet 
                    || o is System.Data.DataTable
                    || o is System.Data.DataView)
                {
                    e.Components.Remove(o);
                }
            }
        }
        #endregion

        #region designer handling

        /// <summary>
        /// The static drop types are set before construction so dragged fields become the project's
        /// label, cell and rich-text controls. New, open, save and wizard commands are hidden,
        /// leaving file handling to the ribbon. The designer form is embedded by clearing its
        /// top-level state through reflection, because a top-level Form cannot be added to another
        /// control's Controls.
        /// </summary>
        private void CreateDesigner()
        {
            // SET TYPES TO WHAT THE DESIGNER CAN PLACE
            fcCustomEndUserDesigner.SingleFieldDropType = typeof(fcReportLabel);
            fcCustomEndUserDesigner.MultipleFieldDropType = typeof(fcReportCell);
            fcCustomEndUserDesigner.RichTextFieldDropType = typeof(fcReportRichText);
            // CREATE DESIGNER CONTROL
            designControl = new fcCustomEndUserDesigner(designedReport, ri.hasXmlDataSource);
            // HOOK UP VARIOUS STUFF
            designControl.Closing += new CancelEventHandler(designControl_Closing);
            designer = designControl.DesignPanel;

            designer.SetCommandVisibility(ReportCommand.NewReport, CommandVisibility.None);
            designer.SetCommandVisibility(ReportCommand.OpenFile, CommandVisibility.None);
            designer.SetCommandVisibility(ReportCommand.SaveFile, CommandVisibility.None);
            designer.SetCommandVisibility(ReportCommand.SaveFileAs, CommandVisibility.None);
            designer.SetCommandVisibility(ReportCommand.NewReportWizard, CommandVisibility.None);
            designer.ComponentAdded += new System.ComponentModel.Design.ComponentEventHandler(designer_ComponentAdded);
            designer.SelectionChanged += new EventHandler(designer_SelectionChanged);
            designControl.FormBorderStyle = FormBorderStyle.None;
            designControl.Dock = DockStyle.Fill;
            // Invokes Control.SetTopLevel(false) on the designer form, which has no public way to
            // do this.
            refSetTopMost.Invoke(designControl, new object[] { false });
            designControl.Visible = true;
            designTab.Controls.Add(designControl);
        }

        /// <summary>
        /// Loads a .repx file into the designer. A blank report is opened first to release the
        /// current one. The data source is cleared before the layout is loaded and set to ri's view
        /// afterwards, and the file's header is rewritten by MakeReportCompatible. Cancelling the
        /// dialog changes nothing. It returns true in every case.
        /// </summary>
        public static bool OpenReportHandler(fcCustomEndUserDesigner designer, XRDesignPanel panel, XtraReport report, object[] args)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Filter = "XtraReports (*.repx)|*.repx;*.rep|All Files (*.*)|*.*";
            fileDlg.FilterIndex = 0;
            fileDlg.Multiselect = false;
            fileDlg.Title = "Select a report file to open";
            using (OpenFileDialog openFileDlg = fileDlg)
            {
                if (openFileDlg.ShowDialog() == DialogResult.OK)
                {
                    designer.OpenReport(new XtraReport());
                    report.DataSource = null;
                    Stream data = MakeReportCompatible( openFileDlg.OpenFile());
                    report.LoadLayout(data);
                    report.DataSource = null;
                    report.DataSource = ri.DataView;
                    designer.OpenReport(report);
                    panel.FileName = openFileDlg.FileName;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the "///" header of a layout file with one naming fcReport's assembly-qualified
        /// name, full type name and the current culture, and keeps every other non-empty line. For
        /// example, a file with four header lines followed by XML lines comes back with the new
        /// header and the same XML. Blank lines are dropped, lines end in Environment.NewLine, and
        /// the result is UTF-8 with no byte order mark.
        /// </summary>
        static Stream MakeReportCompatible(Stream raw)
        {
            StreamReader reader = new StreamReader(raw);
            string content = reader.ReadToEnd();
            reader.Close();
            raw.Close();
            // The root serializable object for loading documents is XRTypeInfo. 
            // XRTypeInfo contains information which is required to load an XtraReport via the ASPxReportDesigner.
            // Example:
            //  /// <XRTypeInfo>   
            //  ///   <AssemblyFullName>SqlReport</AssemblyFullName>
            //  ///   <TypeName>Reports.SqlReport1</TypeName>
            //  ///   <Localization>zh-CHS</Localization>
            //  /// </XRTypeInfo>
            // AssemblyFullName — contains the report object's assembly full name.
            // TypeName — contains the report object's type full name.
            // Localization — contains localization information which is required by the ASPxReportDesigner.
            Type rt = typeof(DataControls.fcReport);
            StringBuilder xrtypeNode = new StringBuilder();
            xrtypeNode.AppendFormat("/// <XRTypeInfo>\r\n///   <AssemblyFullName>{0}</AssemblyFullName>\r\n///   <TypeName>{1}</TypeName>\r\n///   <Localization>{2}</Localization>\r\n/// </XRTypeInfo>\r\n", rt.AssemblyQualifiedName, rt.FullName, System.Windows.Forms.Application.CurrentCulture.Name);
            foreach (string line in content.Split(new char[]{'\r','\n'}, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!line.StartsWith("///"))
                {
                    xrtypeNode.AppendLine(line);
                }
            }
            string xml = xrtypeNode.ToString();
            byte[] data = UTF8Encoding.UTF8.GetBytes(xml);
            MemoryStream ms = new MemoryStream(data);
            return ms;
        }
        
        /// <summary>
        /// Asks the panel to save pending changes. Cancel leaves the current report. Any other
        /// answer clears the file name and opens a new default report bound to ri's view, passed as
        /// a layout stream. Assigning the report parameter does not change the caller's report.
        /// </summary>
        public static bool CreateNewReportHandler(fcCustomEndUserDesigner designer, XRDesignPanel panel, XtraReport report, object[] args)
        {
            DialogResult mbRes = panel.SaveChangedReport();
            switch (mbRes)
            {
                case DialogResult.None:
                case DialogResult.Yes:
                case DialogResult.No:
                    panel.FileName = string.Empty;
                    {
                        report = CreateNewReport(ri.DataView);
                        MemoryStream ms = new MemoryStream();
                        report.SaveLayout(ms);
                        ms.Position = 0;
                        panel.OpenReport(ms);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns true after saving. The data source is restored whether or not the user saved.
        /// </summary>
        public static bool SaveReportHandler(fcCustomEndUserDesigner designer, XRDesignPanel panel, XtraReport report, object[] args)
        {
            // Intercept default behavior:
            // we want to set datasource to null when designer saves file
            // so that it doesn't save all this extraneous data as well
            object tmp = report.DataSource;
            report.DataSource = null;
            panel.SaveReport();
            report.DataSource = tmp;
            return true;
        }
        
        public static bool SaveReportAsHandler(fcCustomEndUserDesigner designer, XRDesignPanel panel, XtraReport report, object[] args)
        {
            // Intercept default behavior:
            // we want to set datasource to null when designer saves file
            // so that it doesn't save all this extraneous data as well
            object tmp = report.DataSource;
            report.DataSource = null;
            panel.SaveReportAs();
            report.DataSource = tmp;
            return true;
        }

        XRDesignPanel designer;
        fcCustomEndUserDesigner designControl;
        IDesignerHost designerHost;
        object[] designerSelection;
        fcReportNode designedReportNode;
        XtraReport designedReport;
        /// <summary>
        /// The designer's primary selection, updated on every selection change.
        /// EnumerateReportObjects uses it to preselect that control in the source editor.
        /// </summary>
        object primarySelection;

        /// <summary>
        /// Wires the designer-loaded and before-print handlers on a report node. It runs for ri on
        /// each report change and for designedReportNode when that node is created.
        /// </summary>
        private void HookupReportEvents(fcReportNode rep)
        {
            rep.AddReportDesignerLoaded(new DesignerLoadedEventHandler(rep_DesignerLoaded));
            rep.AddReportBeforePrint(new System.Drawing.Printing.PrintEventHandler(rep_BeforePrint));
        }

        /// <summary>
        /// retrieve a method information from a type missing an intellisense definition
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static MethodInfo FindMethod(Type type, string name)
        {
            // Scans only non-public instance methods and returns the first with a matching name,
            // so with overloads the first one reflection reports wins.
            MethodInfo[] all = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (MethodInfo mi in all)
            {
                if (mi.Name == name)
                {
                    return mi;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolved once per form instance, when the field is initialized. CreateDesigner uses it
        /// to embed the designer.
        /// </summary>
        MethodInfo refSetTopMost = FindMethod(typeof(Control), "SetTopLevel");
        /// <summary>
        ///  static function for searching down the component hierarchy
        /// </summary>
        /// <param name="control">control to search at the same level first, ancestor to descend</param>
        /// <param name="targetType">specific type you're looking for - note this method doesn't work to look
        /// for all derived types at once</param>
        /// <returns></returns>
        static Control FindChildControl(Control ancestor, Type targetType)
        {
            // Depth-first: a child is tested, then its descendants, before the next sibling. The
            // first exact type match wins.
            foreach (Control child in ancestor.Controls)
            {
                if (child.GetType() == targetType)
                {
                    return child;
                }
                Control desc = FindChildControl(child, targetType);
                if (desc != null) { return desc; }
            }
            return null;
        }

        /// <summary>
        /// Runs when the designer form closes. It detaches the panel and form handlers and removes
        /// the form from the design tab so SelectDesignTab builds a new one. The unsubscriptions
        /// use new delegate instances, which still match because delegate equality compares the
        /// target and the method.
        /// </summary>
        private void designControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            designControl = sender as fcCustomEndUserDesigner;
            // UN-HOOK UP SHIT
            designer.ComponentAdded -= new System.ComponentModel.Design.ComponentEventHandler(designer_ComponentAdded);
            designer.SelectionChanged -= new EventHandler(designer_SelectionChanged);
            designer = null;
            // NULL DESIGNER SO THAT WHEN ANOTHER ONE IS MADE
            // IT IS TO READ IN THE REPORT
            designControl.Closing -= new CancelEventHandler(designControl_Closing);
            designTab.Controls.Remove(designControl);
            designControl = null;
        }

        /// <summary>
        /// A newly dropped subreport gets a new empty report as its source. The open/save panel is
        /// then shown for the subform without leaving the design tab, linked to both the parent
        /// node and the subreport control.
        /// </summary>
        private void designer_ComponentAdded(object sender, System.ComponentModel.Design.ComponentEventArgs e)
        {
            if (e.Component.GetType() == typeof(DevExpress.XtraReports.UI.XRSubreport))
            {
                // THIS GUI MAGIC S IN THE WRONG PLACE:
                // WE WANT TO AUTO-GENERATE A REPORT AND ASK TO SAVE THE SUBFORM
                // WHILST REMAINING AT THE PARENT REPORT, VERY MORE LIKE SDP DESIGNER
                DevExpress.XtraReports.UI.XRSubreport sub = (DevExpress.XtraReports.UI.XRSubreport)e.Component;
                fcSubReportNode subrep = new fcSubReportNode();
                XtraReport newreport = new XtraReport();
                subrep.Report = newreport;
                sub.ReportSource = newreport;
                if (openSaveControl == null)
                {
                    CreateOpenSaveControl(false);
                }
                openSaveControl.ReportFileName = subrep.Name;
                openSaveControl.SelectedReport = subrep;
                openSaveControl.ShowOpenSubForm(designedReportNode, subrep);
                openSaveControl.XRSubreportControl = sub;
            }
        }

        /// <summary>
        /// Stores all selected components plus the primary selection from the panel's
        /// ISelectionService.
        /// </summary>
        private void designer_SelectionChanged(object sender, EventArgs e)
        {
            XRDesignPanel docDesigner = sender as XRDesignPanel;
            designerSelection = docDesigner.GetSelectedComponents();

            ISelectionService selSvc = (ISelectionService)docDesigner.GetService(typeof(ISelectionService));
            primarySelection = selSvc.PrimarySelection;
        }

        /// <summary>
        /// Registers the do-nothing Closing handler, then closes without saving. Clearing the
        /// designer, designed report and designed node makes the next SelectDesignTab build all
        /// three again.
        /// </summary>
        private void DestroyDesigner()
        {
            if (designControl == null) { return; }
            designControl.AddCommandHandler(ReportCommand.Closing, new fcCustomEndUserDesigner.CommandHandler(doNothing));
            // FINAL CLEANUP TO ENABLE FORMAT MEMORY TO SAVE
            designControl.CloseWithoutSaving();
            designControl = null;
            designedReport = null;
            designedReportNode = null;
        }
        #endregion

        #region replace tokens with variable text

        /// <summary>
        /// Copies source while replacing {token} placeholders, matched ignoring case. Text between
        /// tokens is copied unchanged, and an opening brace with no closing brace copies the rest
        /// as is. "Hi {User Name}!" becomes "Hi " + Environment.UserName + "!", and "a{x" stays
        /// "a{x".
        /// </summary>
        private string ReplaceDynamicText(string source)
        {
            StringBuilder target = new StringBuilder();
            int cur = 0;
            while (true)
            {
                int oi = source.IndexOf('{', cur);
                if (oi < 0)
                {
                    if ( cur < source.Length ) { target.Append( source.Substring(cur, source.Length-cur) ); }
                    break;
                }
                if (oi > cur)
                {
                    target.Append(source.Substring(cur, oi - cur));
                }
                cur = oi;
                int ci = source.IndexOf('}', cur);
                if (ci < 0)
                {
                    target.Append(source.Substring(cur, source.Length - cur));
                    break;
                }
                // ADD ANY DELIMETERED TEXT
                // PERFORM SUBSTITUTIONS
                string token = source.Substring(cur + 1, ci - 1 - cur).ToLower();
                switch (token)
                {
                    case "username":
                    case "user name":
                        target.Append(Environment.UserName);
                        break;
                    case "domainname":
                    case "domain name":
                        target.Append(Environment.UserDomainName);
                        break;
                    case "date":
                        // {date} and {time} use the culture's short patterns. {datetime} and {now}
                        // use day/month/year and 24-hour time.
                        target.Append(DateTime.Now.ToShortDateString());
                        break;
                    case "time":
                        target.Append(DateTime.Now.ToShortTimeString());
                        break;
                    case "datetime":
                    case "date time":
                    case "now":
                        target.Append(DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
                        break;
                    case "reportname":
                    case "report name":
                        // Replaced with ri's current display text, the same text shown in the
                        // window title.
                        target.Append(ri.Text);
                        break;
                    default:
                        target.Append(source.Substring(cur, ci - cur));
                        break;
                }
                cur = ci + 1;
            }
            return target.ToString();
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Substitutes tokens in the header and footer band controls only; detail bands are left
        /// alone. The designed texts come back once the document is built.
        /// </summary>
        private void rep_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            XtraReport rep = sender as XtraReport;
            foreach (Band b in rep.Bands)
            {
                if (b is ReportHeaderBand || b is ReportFooterBand || b is PageHeaderBand || b is PageFooterBand)
                {
                    foreach (XRControl child in b.Controls)
                    {
                        string designed = child.Text;
                        child.Text = ReplaceDynamicText(designed);
                        // Declared null before the lambda is assigned so the lambda can
                        // unsubscribe itself. Each substituted control gets a one-shot AfterPrint
                        // handler that puts the designed text back, so a layout saved after
                        // printing still contains the tokens.
                        EventHandler restore = null;
                        restore = delegate { child.Text = designed; rep.AfterPrint -= restore; };
                        rep.AfterPrint += restore;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the designer host and hides the component tray once the designer has loaded.
        /// </summary>
        private void rep_DesignerLoaded(object sender, DesignerLoadedEventArgs e)
        {
            designerHost = e.DesignerHost;
            if (designer != null)
            {
                designer.ShowComponentTray = false;
            }
        }
        #endregion

        /// <summary>
        /// Offers to save before starting a new report. A file save must succeed, or nothing more
        /// happens. A database save is asynchronous, so the blank report is deferred to the
        /// open/save panel's Close event. Declining to save starts the blank report at once.
        /// </summary>
        private void newReportBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SavePrompt sp = new SavePrompt();
            sp.StartPosition = FormStartPosition.CenterScreen;
            sp.ShowDialog();
            if ( sp.Result == SavePromptResult.cancel ) { return; }
            if ( sp.Result == SavePromptResult.saveToFile && !saveToFile() ) { return; }
            if ( sp.Result == SavePromptResult.saveToDatabase ) {
                SaveToDatabase(null, null);
                // Added after the panel already subscribed openSave_Close, so openBlankReport runs
                // second when the panel closes and still sees the save result.
                openSaveControl.Close += new ctlOpenOrSave.ClosedEventHandler(openBlankReport);
            } else {
                this.openBlankReport(null, null);
            }
        }

        /// <summary>
        /// A null e means a direct call. Otherwise the blank report follows only a successful save.
        /// The filter is reset, ri gets an empty ID and a new report on its existing data
        /// connector, and OnDifferentReport refreshes the UI.
        /// </summary>
        private void openBlankReport(object sender, ctlOpenOrSave.OpenSaveEventArgs e)
        {
            if ( e == null || e.ReportSaved ) {
                if ( currentTab != dataFilterTab ) { SelectDataFilterTab(); }
                dataFilter.Reset();
                ri.ID = Guid.Empty;
                ri.Text = "New Report";
                ri.Report = CreateNewReport( ri.DataConnector );
                OnDifferentReport();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            DialogResult res = MessageBox.Show("Are you sure you want to close the application?", "DRABETRO Report Designer", MessageBoxButtons.YesNo);
            if (res == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Saves one last time, then deletes the AutoSave.started marker. A run that ends without
        /// reaching this point leaves the marker behind, and the next start offers recovery.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            AutoSave();
            ShouldRecover = false;
        }

        private DevExpress.XtraBars.BarButtonItem newReportBtn;



        private DevExpress.XtraBars.BarStaticItem programInfoLabel;
        private DevExpress.XtraBars.BarStaticItem programInfoLabel2;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup editorSelectionGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup versionGroup;
        private DevExpress.Utils.ImageCollection images;
        private DevExpress.XtraBars.BarButtonItem dataSelectionBtn;
        private DevExpress.XtraBars.BarButtonItem designLayoutBtn;
        private DevExpress.XtraBars.BarButtonItem sourceCodeBtn;
        private DevExpress.XtraBars.BarButtonItem previewBtn;
        private DevExpress.XtraBars.BarButtonItem sqlEditorBtn;
        private DevExpress.XtraBars.BarButtonItem barErrorLogButton;

        private DevExpress.XtraBars.PopupControlContainer popupControlContainer;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.SimpleButton clearLogButton;
        private DevExpress.XtraEditors.MemoEdit editor;
        private DevExpress.XtraEditors.SimpleButton closeErrorLogButton;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private DevExpress.XtraBars.BarSubItem openReportMenu;
        private DevExpress.XtraBars.BarButtonItem openFromDatabaseButton;
        private DevExpress.XtraBars.BarButtonItem openFromFileButton;
        private DevExpress.XtraBars.BarSubItem saveReportMenu;
        private DevExpress.XtraBars.BarButtonItem saveToDatabaseButton;
        private DevExpress.XtraBars.BarButtonItem saveToFileButton;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;

        /// <summary>
        /// Creates the open/save panel once per use, docked over tabHostPanel. It refreshes the
        /// panel's connection string from the last check and disables the workbench until
        /// openSave_Close enables it again. Passing false keeps the current tab, which the
        /// subreport path in the designer needs.
        /// </summary>
        private void CreateOpenSaveControl(bool selectDataTab = true)
        {
            // A subreport dropped in the designer keeps the designer open under the panel.
            if (selectDataTab && this.currentTab != this.dataFilterTab)
            {
                this.SelectDataFilterTab();
            }
            if (openSaveControl == null)
            {
                openSaveControl = new ctlOpenOrSave();
                openSaveControl.Dock = DockStyle.Fill;
                openSaveControl.Location = new System.Drawing.Point(5, 43);
                openSaveControl.Name = "openSaveControl";
                openSaveControl.Size = new System.Drawing.Size(758, 505);
                openSaveControl.TabIndex = 18;
                openSaveControl.Visible = false;
                openSaveControl.Close += new ctlOpenOrSave.ClosedEventHandler(openSave_Close);
                tabHostPanel.Controls.Add(openSaveControl);
            }
            openSaveControl.SqlConnectionString = _checkConnection;
            AllowInteraction(false);
        }

        /// <summary>
        /// Applies the panel's outcome. A report opened from a database (no file name) syncs the
        /// connection bar and active connection to that database, lists its databases, rebinds ri
        /// and reruns OnValidConnection. Any other opened report only refreshes the UI. A saved
        /// report that is not a subreport becomes ri. The field is cleared every time, so the next
        /// use creates a new panel.
        /// </summary>
        private void openSave_Close(object sender, ctlOpenOrSave.OpenSaveEventArgs e)
        {
            AllowInteraction(true);
            if (e.ReportOpened)
            {
                ri = openSaveControl.SelectedReport;
                if (openSaveControl.ReportFileName == null)
                {
                    // YIPPEE - DATABASE SELECTION
                    if (serverTextBox.Text != openSaveControl.db.Address)
                    {
                        // Setting these fields raises their change handlers, which update the
                        // _check fields and disable interaction. OnValidConnection below enables
                        // it again.
                        serverTextBox.Text = openSaveControl.db.Address;
                    }
                    if (databaseComboBox.Text != openSaveControl.db.Database)
                    {
                        databaseComboBox.Text = openSaveControl.db.Database;
                    }
                    if (activeConnection != null && (activeConnection.State != ConnectionState.Closed))
                    {
                        activeConnection.Close();
                    }
                    activeConnection = new SqlConnection(openSaveControl.db.ConnectionString);
                    SqlConnectionEnumDatabases(activeConnection);

                    ri.SqlConnection = openSaveControl.db.ConnectionString;
                    OnDifferentReport();
                    OnValidConnection();
                }
                else
                {
                    this.OnDifferentReport();
                }
            }
            else if (!e.SubReportOpened && e.ReportSaved)
            {
                ri = openSaveControl.SelectedReport;
                this.OnDifferentReport();
            }
            openSaveControl = null;
        }

        /// <summary>
        /// Refreshes everything that depends on ri after it is replaced. It rehooks report events,
        /// sets the title from the file-name part of ri.Text, pushes ri's filter settings into the
        /// data filter, drops the preview and returns to the data tab. For precompiled reports it
        /// disables the design and source buttons. It also resets the source-editor selection so
        /// stale wrappers are never saved. A Text of "C:\r\sales.repx" titles the window
        /// "&lt;product&gt; - sales.repx".
        /// </summary>
        private void OnDifferentReport()
        {
            HookupReportEvents(ri);
            this.Text = String.Format("{0} - {1}", Application.ProductName, Path.GetFileName( ri.Text ));
            ri.CopyTo(dataFilter);
            DestroyPreview();
            SelectTab(dataSelectionBtn, dataFilterTab);
            // Enable / disable design features
            designLayoutBtn.Enabled = !ri.IsPrecompiled;
            sourceCodeBtn.Enabled = !ri.IsPrecompiled;

            currentControl = null;
            currentProperty = null;
        }

        /// <summary>
        /// The panel is created first because creating it switches to the data tab, which runs the
        /// deselect hooks before ri is read. ri then takes the filter state and the open preview is
        /// released before the panel shows its save form.
        /// </summary>
        private void SaveToDatabase(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CreateOpenSaveControl();
            dataSelectionBtn.Down = true;
            DestroyPreview();
            currentControl = null;
            currentProperty = null;
            ri.CopyFrom(dataFilter);
            openSaveControl.SelectedReport = ri;
            openSaveControl.ReportFileName = ri.Text;
            openSaveControl.ShowSaveForm();
        }
        /// <summary>
        /// Version used by the new-report prompt. It returns true only when the layout was written.
        /// It runs a sysobjects query on the active connection before showing the dialog. Errors
        /// are logged through fcTracing, which makes the error-log button appear on the next
        /// infoTimer tick.
        /// </summary>
        private bool saveToFile() {
            if ( currentTab != dataFilterTab ) { SelectDataFilterTab(); }
            string scriptTables = "\r\nselect name\r\nfrom sysobjects\r\n";
            fcSql db = new fcSql(activeConnection.ConnectionString);
            db.Connected = true;
            db.GetTable(scriptTables);
            db.Connected = false;
            saveFileDialog1.FileName = ri.Text;
            if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }
            try
            {
                Stream s = saveFileDialog1.OpenFile();
                MemoryStream ms = new MemoryStream();
                // The layout is serialized into memory first and copied to the file in one write.
                ri.SaveReportLayout(ms);
                ms.WriteTo(s);
                s.Close();
                this.Text = String.Format("{0} - {1}", Application.ProductName, Path.GetFileName(saveFileDialog1.FileName));
                return true;
            }
            catch (Exception ex)
            {
                fcTracing.LogInformation("Saving file {0}", saveFileDialog1.FileName);
                fcTracing.LogError(ex);
            }
            return false;
        }
        /// <summary>
        /// Ribbon version of the same save. Its steps match saveToFile() except that it reports no
        /// result.
        /// </summary>
        private void saveToFile(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (currentTab != dataFilterTab) { SelectDataFilterTab(); }
            string scriptTables = "\r\nselect name\r\nfrom sysobjects\r\n";
            fcSql db = new fcSql(activeConnection.ConnectionString);
            db.Connected = true;
            db.GetTable(scriptTables);
            db.Connected = false;
            saveFileDialog1.FileName = ri.Text;
            if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            try
            {
                Stream s = saveFileDialog1.OpenFile();
                MemoryStream ms = new MemoryStream();
                ri.SaveReportLayout(ms);
                ms.WriteTo(s);
                s.Close();
                this.Text = String.Format("{0} - {1}", Application.ProductName, Path.GetFileName(saveFileDialog1.FileName));
            }
            catch (Exception ex)
            {
                fcTracing.LogInformation("Saving file {0}", saveFileDialog1.FileName);
                fcTracing.LogError(ex);
            }
        }
        /// <summary>
        /// Builds a new node on the active connection from a layout file and makes it ri. Its
        /// display text is the file name and its base table is cleared. The layout text goes into
        /// ReportLayoutSaveFile. Cancelling the dialog changes nothing. A failure is logged and
        /// leaves ri unchanged unless it happens after the assignment.
        /// </summary>
        private void OpenFromFile(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (openFileDialog1.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                this.SelectTab(dataSelectionBtn, dataFilterTab);
                fcReportNode rep = new fcReportNode();
                rep.SqlConnection = activeConnection.ConnectionString;
                rep.LoadAll();
                rep.Text = Path.GetFileName(openFileDialog1.FileName);
                rep.BaseTable = null;
                Stream s = openFileDialog1.OpenFile();
                StreamReader sr = new StreamReader(s);
                string layout = sr.ReadToEnd();
                sr.Close();
                s.Close();
                rep.ReportLayoutSaveFile = layout;
                ri = rep;
                OnDifferentReport();
            }
            catch (Exception ex)
            {
                fcTracing.LogInformation("Loading file {0}", openFileDialog1.FileName);
                fcTracing.LogError(ex);
            }
        }
        /// <summary>
        /// Switches to the data tab, then hands ri to the open/save panel. openSave_Close applies
        /// whatever the user opens.
        /// </summary>
        private void OpenFromDatabase(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.SelectTab(dataSelectionBtn, dataFilterTab);
            CreateOpenSaveControl();
            openSaveControl.SelectedReport = ri;
            openSaveControl.ReportFileName = ri.Text;
            openSaveControl.ShowOpenForm();
        }
        /// <summary>
        /// Runs every 5 s while the form is visible. Auto-save needs more than 30 s since riSaved:
        /// with riSaved at t=0, the ticks at 5 to 30 s skip and the tick at 35 s saves. The second
        /// caption shows the last connection error, otherwise the process's private memory.
        /// </summary>
        private void infoTimer_Tick(object sender, EventArgs e)
        {
            if ( ri != null && riSaved != DateTime.MinValue ) {
                // Auto-saves once more than 30 seconds have passed since riSaved.
                if ( DateTime.Now.Subtract(riSaved).TotalSeconds > 30.0 ) {
                    AutoSave();
                    riSaved = DateTime.Now;
                }
            }
            barErrorLogButton.Visibility = fcTracing.HasErrors ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            programInfoLabel.Caption = String.Format("Version {0}", assemblyVersion);
            long mem;
            if ( _checkError != null ) {
                if ( programInfoLabel2.Caption != _checkError ) {
                   programInfoLabel2.Caption = _checkError;
                }
            } else if (!bDontGetUsedMemory) {
                try {
                    mem = GetUsedMemory();
                    // "#,##0" groups thousands, so 123456789 shows as "123,456,789" in an English
                    // culture.
                    programInfoLabel2.Caption = string.Format("(using {0:#,##0} bytes)", mem);
                } catch {
                    bDontGetUsedMemory = true;
                }
            }
        }
        /// <summary>
        /// Recovery is offered only when a "AutoSave.started" marker is left from a previous run
        /// (the app did not reach OnClosed) and an "AutoSave.drabetroReport" file exists.
        /// </summary>
        private bool ShouldRecover {
            // Reading the property also creates AutoSave.started, arming detection for this run.
            // If the last run crashed and left both files, the result is true. After a clean exit
            // the marker was deleted, so the result is false even though a saved report exists.
            // Storage errors yield false.
            get {
                bool prevCrash = false;
                bool recoverFound = false;
                try
                {
                    using (System.IO.IsolatedStorage.IsolatedStorageFile fileStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(
                        System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly,
                        null, null))
                    {
                        foreach (string f in fileStore.GetFileNames("AutoSave.*"))
                        {
                            // GetExtension of "AutoSave.started" is ".started", so only the two
                            // expected names set a flag.
                            switch (System.IO.Path.GetExtension(f))
                            {
                                case ".started": prevCrash = true; break;
                                case ".drabetroReport": recoverFound = true; break;
                            }
                        }
                        using (System.IO.IsolatedStorage.IsolatedStorageFileStream isoStream
                            = new System.IO.IsolatedStorage.IsolatedStorageFileStream("AutoSave.started", System.IO.FileMode.Create, fileStore))
                        {
                            isoStream.WriteByte(1);
                        }
                    }
                }
                catch (Exception)
                {
                }
                if ( prevCrash ) { return recoverFound; }
                return false;
            }
            // True writes the marker. False deletes it, which OnClosed uses to record a clean
            // exit. Storage errors are ignored.
            set {
                try
                {
                    using (System.IO.IsolatedStorage.IsolatedStorageFile fileStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(
                        System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly,
                        null, null))
                    {
                        if (value)
                        {
                            using (System.IO.IsolatedStorage.IsolatedStorageFileStream isoStream
                                = new System.IO.IsolatedStorage.IsolatedStorageFileStream("AutoSave.started", System.IO.FileMode.Create, fileStore))
                            {
                                isoStream.WriteByte(1);
                            }
                        }
                        else
                        {
                            foreach (string f in fileStore.GetFileNames("AutoSave.started"))
                            {
                                fileStore.DeleteFile(f);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        private void AutoRecover() {
            try
            {
                using (System.IO.IsolatedStorage.IsolatedStorageFile fileStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(
                    System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly,
                    null, null))
                {
                    using (System.IO.IsolatedStorage.IsolatedStorageFileStream isoStream
                        = new System.IO.IsolatedStorage.IsolatedStorageFileStream("AutoSave.drabetroReport", System.IO.FileMode.Open, fileStore))
                    {
                        // Reads the auto-save file "AutoSave.drabetroReport": a four-byte length
                        // prefix, then the GZip-compressed layout. Any failure is reported in a
                        // message box and leaves ri as it was.
                        byte[] len = new byte[4];
                        isoStream.Read(len, 0, len.Length);
                        // The prefix is big-endian: bytes 00 01 00 00 decode to 65536, the size of
                        // the buffer allocated next.
                        int totLen = (len[0] << 24) + (len[1] << 16) + (len[2] << 8) + len[3];
                        len = new byte[totLen];
                        using (System.IO.Compression.GZipStream gzStream = new System.IO.Compression.GZipStream(isoStream, System.IO.Compression.CompressionMode.Decompress))
                        {
                            // GZipStream.Read may return fewer bytes than asked, so reading loops
                            // until the buffer is full or the stream returns 0.
                            for (int read = 0, n = 1; read < len.Length && n > 0; read += n)
                                n = gzStream.Read(len, read, len.Length - read);
                        }

                        ri.BaseTable = null;
                        ri.ReportLayout = len;
                        // AutoRecover is only called from OnValidConnection, so activeConnection
                        // is set at this point.
                        ri.SqlConnection = activeConnection.ConnectionString;
                        OnDifferentReport();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Sorry, auto recover was not successful on this occasion.");
            }
        }

        /// <summary>
        /// Static so OnClosed and the timer share it. It serializes ri's layout to memory, then
        /// writes the uncompressed length as four big-endian bytes followed by the GZip-compressed
        /// layout into isolated storage. Each call overwrites the previous file. All failures are
        /// ignored, including a null ri.
        /// </summary>
        private static void AutoSave() {
            try
            {
                MemoryStream ms = new MemoryStream(65536);
                ri.SaveReportLayout(ms);
                ms.Position = 0;
                string text = new System.IO.StreamReader(ms).ReadToEnd();
                long uncompressedLen = ms.Length;
                using (System.IO.IsolatedStorage.IsolatedStorageFile fileStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(
                    System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly,
                    null, null))
                {
                    using (System.IO.IsolatedStorage.IsolatedStorageFileStream isoStream
                        = new System.IO.IsolatedStorage.IsolatedStorageFileStream("AutoSave.drabetroReport", System.IO.FileMode.Create, fileStore))
                    {
                        // 70000 bytes is 0x11170, written as 00 01 11 70. Only the low 32 bits of
                        // the length are kept.
                        byte[] len = new byte[] {(byte)(uncompressedLen >> 24), (byte)(uncompressedLen >> 16), (byte)(uncompressedLen >> 8), (byte)uncompressedLen };
                        isoStream.Write(len, 0, len.Length);
                        // leaveOpen is true so closing the GZip stream flushes its final block
                        // without closing isoStream, which still takes the trailer below.
                        using (System.IO.Compression.GZipStream gzStream = new System.IO.Compression.GZipStream(isoStream, System.IO.Compression.CompressionMode.Compress, true))
                        {
                            ms.WriteTo(gzStream);
                            gzStream.Flush();
                            gzStream.Close();
                            // The trailer follows the compressed data. AutoRecover decompresses
                            // only the prefixed number of bytes.
                            len = Encoding.ASCII.GetBytes("THE END");
                            isoStream.Write(len, 0, len.Length);
                        }
                        isoStream.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the process's private bytes, or -1 once reading them has failed. The failure is
        /// latched in bDontGetUsedMemory.
        /// </summary>
        private long GetUsedMemory() {
            if (!bDontGetUsedMemory) {
                try {
                    return Process.GetCurrentProcess().PrivateMemorySize64;
                } catch {
                    bDontGetUsedMemory = true;
                }
            }
            return -1;
        }

        private ZalvaTra.HtmlPreview.HtmlPreview htmlPreview;

        /// <summary>
        /// Shows the accumulated log in the read-only memo with the caret at the end, in a popup
        /// sized to cover the tab host.
        /// </summary>
        private void barErrorLogButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            editor.Text = fcTracing.LogText;
            editor.Select(editor.Text.Length, 0);
            popupControlContainer.Size = tabHostPanel.Size;
            popupControlContainer.ShowPopup(tabHostPanel.Location);
        }

        private void clearLogButton_Click(object sender, EventArgs e)
        {
            fcTracing.Clear();
            popupControlContainer.HidePopup();
        }

        private void closeErrorLogButton_Click(object sender, EventArgs e)
        {
            popupControlContainer.HidePopup();
        }




        private ctlOpenOrSave openSaveControl;
        private DevExpress.XtraEditors.SimpleButton connecButton;
        /// <summary>
        /// A null username means a trusted connection, and the password is applied only when a
        /// username is given. The 10 s timeout bounds each Open in the checker. PersistSecurityInfo
        /// keeps the password in ConnectionString after opening, which the code relies on when it
        /// saves that string to settings and builds new connections from it.
        /// </summary>
        private string MakeConnectionString( string server, string database, string username, string password ) {
            fcSqlConnectionString cs = new fcSqlConnectionString();
            cs.Address = server;
            cs.Database = database;
            if ( username != null ) {
                cs.TrustedConnection = false;
                cs.UserName = username;
                if ( password != null ) {
                    cs.Password = password;
                }
            } else {
                cs.TrustedConnection = true;
            }
            cs.ConnectTimeoutSeconds = 10;
            cs.PersistSecurityInfo = true;
            return cs.ConnectionString;
        }

        /// <summary>
        /// Only raises the flag. sqlConnectionCheckTimer_Tick starts the check within 500 ms on the
        /// UI thread.
        /// </summary>
        private void connectButton_Click(object sender, EventArgs e)
        {
            _checkRequested = true;
        }

        /// <summary>
        /// Enter in any of the four connection fields requests a check, the same as the Connect
        /// button. The next three handlers repeat this.
        /// </summary>
        private void serverTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ( e.KeyCode == Keys.Return ) {
                _checkRequested = true;
            }
        }

        private void databaseComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ( e.KeyCode == Keys.Return ) {
                _checkRequested = true;
            }
        }

        private void loginNameComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ( e.KeyCode == Keys.Return ) {
                _checkRequested = true;
            }
        }

        private void passwordTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ( e.KeyCode == Keys.Return ) {
                _checkRequested = true;
            }
        }

        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup reportFileGroup;
        private DevExpress.XtraEditors.PanelControl xslTab;
    }

}
