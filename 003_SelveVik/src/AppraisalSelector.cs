/*
 * A small form that lists one label per row of a supplied DataTable and lets the user tick which
 * rows to keep. Setting DataTable rebuilds the checked list, deriving each label from text in the
 * row's first column. When the form closes, by Submit or any other way, the first column of every
 * unticked row is set to null. List items and table rows are matched purely by index, so the table
 * must not be reordered or shortened between the two steps.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace SelveVik
{
    public class AppraisalSelector: DevExpress.XtraEditors.XtraForm 
    {
        /// <summary>
        /// Rows line up one-to-one, by index, with the items in chkLstAppraisals, and the closing
        /// handler writes back through that index.
        /// </summary>
        private DataTable dataTable;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckedListBox chkLstAppraisals;
        private System.Windows.Forms.Label lblPleaseSelectAppraisals;
        private System.Windows.Forms.Button btnAppraisalSelectorSubmit;

        /// <summary>
        /// the datatable containing our data
        /// </summary>
        public DataTable DataTable
        {
            get { return dataTable; }
            set
            {
                // A null value is not accepted: the list is cleared, then reading Rows from null
                // throws.
                dataTable = value;
                // UPDATE the list to display appraisals
                chkLstAppraisals.Items.Clear();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // A first column that is not a string (as gives null) or is empty still adds
                    // an item with an empty label, so indices stay aligned.
                    this.chkLstAppraisals.Items.Add(getSchemeName(dataTable.Rows[i][0] as String));
                }
            }
        }

        /// <summary>
        /// Kludge to get a name for a appraisal (?).
        /// given appraisal is a string: the appraisal data from our table (scheme)
        /// we look for a specific string in scheme: SchemeName!x.value="               "-->name
        /// we get  name from chars after "Value",removing spaces
        /// </summary>
        /// <param name="appraisal"></param>
        /// <returns></returns>
        private string getSchemeName(string appraisal)
        {
            if (appraisal == null || appraisal.Length==0 )
                return "";
            //Somehow get the name from the scheme
            string schemeName = appraisal.Substring(appraisal.IndexOf("SchemeName") + 1);
            // The search starts one character past the start of "SchemeName", or at 0 when it is
            // absent, because IndexOf gives -1. Example: SchemeName Value="Alpha" leaves chemeName
            // Value="Alpha", where Value is at 10 and skipping 7 lands on A.
            int valueIndex = schemeName.IndexOf("Value");
            // Seven skips "Value" plus two more characters; the check keeps Substring within the
            // string.
            if (valueIndex < 0 || valueIndex + 7 > schemeName.Length)
                return "";
            schemeName = schemeName.Substring(valueIndex + 7);
            int quoteIndex = schemeName.IndexOf('"');
            if (quoteIndex < 0)
                return "";
            // In the example the quote is at 5, giving Alpha; when no closing quote follows, an
            // empty string is returned instead.
            return schemeName.Substring(0,quoteIndex);
        }

        public AppraisalSelector()
        {
        
            this.InitializeComponent();
        
        }

        private void btnAppraisalSelectorSubmit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Assumes DataTable was set whenever the list has items, and that Rows.Count is at least
        /// Items.Count.
        /// </summary>
        private void AppraisalSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            for (int i = 0; i < chkLstAppraisals.Items.Count; i++)
            {
                if (!chkLstAppraisals.GetItemChecked(i))
                    dataTable.Rows[i][0] = null;
            }
        }

        /// <summary>
        /// Leave fires when focus moves from this form as a control; the handler pulls focus back
        /// and raises the form.
        /// </summary>
        private void AppraisalSelector_Leave(object sender, EventArgs e)
        {
            this.Focus();
            this.BringToFront();            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the Leave and FormClosing handlers; without FormClosing no
        /// selection would be written back to the table.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkLstAppraisals = new System.Windows.Forms.CheckedListBox();
            this.lblPleaseSelectAppraisals = new System.Windows.Forms.Label();
            this.btnAppraisalSelectorSubmit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkLstAppraisals
            // 
            this.chkLstAppraisals.CheckOnClick = true;
            this.chkLstAppraisals.FormattingEnabled = true;
            this.chkLstAppraisals.Location = new System.Drawing.Point(12, 39);
            this.chkLstAppraisals.Name = "chkLstAppraisals";
            this.chkLstAppraisals.Size = new System.Drawing.Size(260, 164);
            this.chkLstAppraisals.TabIndex = 0;
            // 
            // lblPleaseSelectAppraisals
            // 
            this.lblPleaseSelectAppraisals.AutoSize = true;
            this.lblPleaseSelectAppraisals.Location = new System.Drawing.Point(13, 13);
            this.lblPleaseSelectAppraisals.Name = "lblPleaseSelectAppraisals";
            this.lblPleaseSelectAppraisals.Size = new System.Drawing.Size(221, 13);
            this.lblPleaseSelectAppraisals.TabIndex = 1;
            this.lblPleaseSelectAppraisals.Text = "Please select the appraisals you wish to use:";
            // 
            // btnAppraisalSelectorSubmit
            // 
            this.btnAppraisalSelectorSubmit.Location = new System.Drawing.Point(197, 209);
            this.btnAppraisalSelectorSubmit.Name = "btnAppraisalSelectorSubmit";
            this.btnAppraisalSelectorSubmit.Size = new System.Drawing.Size(75, 23);
            this.btnAppraisalSelectorSubmit.TabIndex = 2;
            this.btnAppraisalSelectorSubmit.Text = "Submit";
            this.btnAppraisalSelectorSubmit.UseVisualStyleBackColor = true;
            this.btnAppraisalSelectorSubmit.Click += new System.EventHandler(this.btnAppraisalSelectorSubmit_Click);
            // 
            // AppraisalSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 241);
            this.Controls.Add(this.btnAppraisalSelectorSubmit);
            this.Controls.Add(this.lblPleaseSelectAppraisals);
            this.Controls.Add(this.chkLstAppraisals);
            this.Name = "AppraisalSelector";
            this.Text = "AppraisalSelector";
            this.Leave += new System.EventHandler(this.AppraisalSelector_Leave);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AppraisalSelector_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
