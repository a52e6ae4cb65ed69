namespace SelveVik
{
    partial class SqlExpressionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtSqlExpression = new System.Windows.Forms.TextBox();
            this.btnSubmitExpression = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtSqlExpression
            // 
            this.txtSqlExpression.Location = new System.Drawing.Point(13, 33);
            this.txtSqlExpression.Multiline = true;
            this.txtSqlExpression.Name = "txtSqlExpression";
            this.txtSqlExpression.Size = new System.Drawing.Size(259, 188);
            this.txtSqlExpression.TabIndex = 0;
            this.txtSqlExpression.TextChanged += new System.EventHandler(this.txtSqlExpression_TextChanged);
            // 
            // btnSubmitExpression
            // 
            this.btnSubmitExpression.Location = new System.Drawing.Point(197, 227);
            this.btnSubmitExpression.Name = "btnSubmitExpression";
            this.btnSubmitExpression.Size = new System.Drawing.Size(75, 23);
            this.btnSubmitExpression.TabIndex = 1;
            this.btnSubmitExpression.Text = "Submit";
            this.btnSubmitExpression.UseVisualStyleBackColor = true;
            this.btnSubmitExpression.Click += new System.EventHandler(this.btnSubmitExpression_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Enter your custom SQL Expression:";
            // 
            // SqlExpressionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSubmitExpression);
            this.Controls.Add(this.txtSqlExpression);
            this.Name = "SqlExpressionForm";
            this.Text = "SqlExpressionForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtSqlExpression;
        private System.Windows.Forms.Button btnSubmitExpression;
        private System.Windows.Forms.Label label1;
    }
}
