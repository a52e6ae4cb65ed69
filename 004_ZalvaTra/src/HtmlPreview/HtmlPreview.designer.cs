namespace ZalvaTra.HtmlPreview
{
    using ActiproSoftware.SyntaxEditor;

    /// <summary>
    /// HtmlPreview user control.
    /// </summary>
    public partial class HtmlPreview
    {        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// InitializeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            Document document2 = new Document();
            Document document1 = new Document();
            this.htmlBrowser = new System.Windows.Forms.WebBrowser();
            this.htmlTabControl = new System.Windows.Forms.TabControl();
            this.internetExplorerView = new System.Windows.Forms.TabPage();
            this.ExcelSource = new System.Windows.Forms.TabPage();
            this.excelEditor = new ctlEditor();
            this.ExcelXslView = new System.Windows.Forms.TabPage();
            this.excelXslEditor = new ctlEditor();
            this.HTMLSource = new System.Windows.Forms.TabPage();
            this.htmlEditor = new ctlEditor();
            this.HtmlXslView = new System.Windows.Forms.TabPage();
            this.htmlXslEditor = new ctlEditor();
            this.fcSyntaxEditor1 = new SelveVik.fcSyntaxEditor();
            this.fcSyntaxEditor2 = new SelveVik.fcSyntaxEditor();
            this.htmlTabControl.SuspendLayout();
            this.internetExplorerView.SuspendLayout();
            this.ExcelSource.SuspendLayout();
            this.ExcelXslView.SuspendLayout();
            this.HTMLSource.SuspendLayout();
            this.HtmlXslView.SuspendLayout();
            this.SuspendLayout();
            // 
            // htmlBrowser
            // 
            this.htmlBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlBrowser.Location = new System.Drawing.Point(3, 3);
            this.htmlBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.htmlBrowser.Name = "htmlBrowser";
            this.htmlBrowser.Size = new System.Drawing.Size(688, 551);
            this.htmlBrowser.TabIndex = 0;
            this.htmlBrowser.Tag = "fdsdjfhbsdf";
            // 
            // htmlTabControl
            // 
            this.htmlTabControl.Controls.Add(this.internetExplorerView);
            this.htmlTabControl.Controls.Add(this.ExcelSource);
            this.htmlTabControl.Controls.Add(this.ExcelXslView);
            this.htmlTabControl.Controls.Add(this.HTMLSource);
            this.htmlTabControl.Controls.Add(this.HtmlXslView);
            this.htmlTabControl.Location = new System.Drawing.Point(3, 3);
            this.htmlTabControl.Name = "htmlTabControl";
            this.htmlTabControl.SelectedIndex = 0;
            this.htmlTabControl.Size = new System.Drawing.Size(702, 583);
            this.htmlTabControl.TabIndex = 2;
            this.htmlTabControl.Tag = "";
            // 
            // internetExplorerView
            // 
            this.internetExplorerView.Controls.Add(this.htmlBrowser);
            this.internetExplorerView.Location = new System.Drawing.Point(4, 22);
            this.internetExplorerView.Name = "internetExplorerView";
            this.internetExplorerView.Padding = new System.Windows.Forms.Padding(3);
            this.internetExplorerView.Size = new System.Drawing.Size(694, 557);
            this.internetExplorerView.TabIndex = 0;
            this.internetExplorerView.Text = "Internet Explorer";
            this.internetExplorerView.UseVisualStyleBackColor = true;
            // 
            // ExcelSource
            // 
            this.ExcelSource.Controls.Add(this.excelEditor);
            this.ExcelSource.Location = new System.Drawing.Point(4, 22);
            this.ExcelSource.Name = "ExcelSource";
            this.ExcelSource.Padding = new System.Windows.Forms.Padding(3);
            this.ExcelSource.Size = new System.Drawing.Size(694, 557);
            this.ExcelSource.TabIndex = 3;
            this.ExcelSource.Text = "Excel";
            this.ExcelSource.UseVisualStyleBackColor = true;
            // 
            // excelEditor
            // 
            this.excelEditor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156)))));
            this.excelEditor.Location = new System.Drawing.Point(88, 44);
            this.excelEditor.Name = "excelEditor";
            this.excelEditor.Size = new System.Drawing.Size(800, 536);
            this.excelEditor.TabIndex = 1;
            // 
            // ExcelXslView
            // 
            this.ExcelXslView.Controls.Add(this.excelXslEditor);
            this.ExcelXslView.Location = new System.Drawing.Point(4, 22);
            this.ExcelXslView.Name = "ExcelXslView";
            this.ExcelXslView.Padding = new System.Windows.Forms.Padding(3);
            this.ExcelXslView.Size = new System.Drawing.Size(694, 557);
            this.ExcelXslView.TabIndex = 4;
            this.ExcelXslView.Text = "View Excel Xsl";
            this.ExcelXslView.UseVisualStyleBackColor = true;
            // 
            // excelXslEditor
            // 
            this.excelXslEditor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156)))));
            this.excelXslEditor.EventBarVisible = true;
            this.excelXslEditor.Location = new System.Drawing.Point(-316, -203);
            this.excelXslEditor.Name = "excelXslEditor";
            this.excelXslEditor.Size = new System.Drawing.Size(800, 536);
            this.excelXslEditor.TabIndex = 2;
            // 
            // HTMLSource
            // 
            this.HTMLSource.Controls.Add(this.htmlEditor);
            this.HTMLSource.Location = new System.Drawing.Point(4, 22);
            this.HTMLSource.Name = "HTMLSource";
            this.HTMLSource.Padding = new System.Windows.Forms.Padding(3);
            this.HTMLSource.Size = new System.Drawing.Size(694, 557);
            this.HTMLSource.TabIndex = 1;
            this.HTMLSource.Text = "HTML";
            this.HTMLSource.UseVisualStyleBackColor = true;
            // 
            // htmlEditor
            // 
            this.htmlEditor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156)))));
            this.htmlEditor.EventBarVisible = true;
            this.htmlEditor.Location = new System.Drawing.Point(-316, -203);
            this.htmlEditor.Name = "htmlEditor";
            this.htmlEditor.Size = new System.Drawing.Size(800, 536);
            this.htmlEditor.TabIndex = 2;
            // 
            // HtmlXslView
            // 
            this.HtmlXslView.Controls.Add(this.htmlXslEditor);
            this.HtmlXslView.Location = new System.Drawing.Point(4, 22);
            this.HtmlXslView.Name = "HtmlXslView";
            this.HtmlXslView.Padding = new System.Windows.Forms.Padding(3);
            this.HtmlXslView.Size = new System.Drawing.Size(694, 557);
            this.HtmlXslView.TabIndex = 2;
            this.HtmlXslView.Text = "View HTML Xsl";
            this.HtmlXslView.UseVisualStyleBackColor = true;
            // 
            // htmlXslEditor
            // 
            this.htmlXslEditor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156)))));
            this.htmlXslEditor.EventBarVisible = true;
            this.htmlXslEditor.Location = new System.Drawing.Point(-316, -203);
            this.htmlXslEditor.Name = "htmlXslEditor";
            this.htmlXslEditor.Size = new System.Drawing.Size(800, 536);
            this.htmlXslEditor.TabIndex = 2;
            // 
            // fcSyntaxEditor1
            // 
            this.fcSyntaxEditor1.Document = document2;
            this.fcSyntaxEditor1.Location = new System.Drawing.Point(6, 6);
            this.fcSyntaxEditor1.Name = "fcSyntaxEditor1";
            this.fcSyntaxEditor1.Size = new System.Drawing.Size(124, 106);
            this.fcSyntaxEditor1.TabIndex = 0;
            // 
            // fcSyntaxEditor2
            // 
            this.fcSyntaxEditor2.Document = document1;
            this.fcSyntaxEditor2.Location = new System.Drawing.Point(3, 3);
            this.fcSyntaxEditor2.Name = "fcSyntaxEditor2";
            this.fcSyntaxEditor2.Size = new System.Drawing.Size(124, 106);
            this.fcSyntaxEditor2.TabIndex = 0;
            // 
            // HtmlPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.htmlTabControl);
            this.Name = "HtmlPreview";
            this.htmlTabControl.ResumeLayout(false);
            this.internetExplorerView.ResumeLayout(false);
            this.ExcelSource.ResumeLayout(false);
            this.ExcelXslView.ResumeLayout(false);
            this.HTMLSource.ResumeLayout(false);
            this.HtmlXslView.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.WebBrowser htmlBrowser;
        private System.Windows.Forms.TabControl htmlTabControl;
        private System.Windows.Forms.TabPage internetExplorerView;
        private System.Windows.Forms.TabPage HTMLSource;
        private SelveVik.fcSyntaxEditor fcSyntaxEditor1;
        private System.Windows.Forms.TabPage HtmlXslView;
        private System.Windows.Forms.TabPage ExcelSource;
        private SelveVik.fcSyntaxEditor fcSyntaxEditor2;
        private System.Windows.Forms.TabPage ExcelXslView;
        private ctlEditor excelEditor;
        private ctlEditor excelXslEditor;
        private ctlEditor htmlEditor;
        private ctlEditor htmlXslEditor;

    } // End of Class HtmlPreview
} // End of namespace HtmlPreview
