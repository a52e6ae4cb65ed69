/*
 * Dialog that collects a free-text SQL expression: callers may prefill the box with
 * setSqlExpression, the public SqlExpression field mirrors the box on each edit, and Submit just
 * closes the form.
 */
using System;
using System.Windows.Forms;

namespace SelveVik
{
    public partial class SqlExpressionForm : DevExpress.XtraEditors.XtraForm
    {
        public string SqlExpression = "";

        public SqlExpressionForm()
        {
            InitializeComponent();
        }

        public void setSqlExpression(string sqlExpression)
        {
            // Setting Text to a new value raises TextChanged, so SqlExpression picks up the
            // prefilled text too.
            this.txtSqlExpression.Text = sqlExpression;
        }

        private void btnSubmitExpression_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void txtSqlExpression_TextChanged(object sender, EventArgs e)
        {
            SqlExpression = this.txtSqlExpression.Text;
        }

       
    }
}
