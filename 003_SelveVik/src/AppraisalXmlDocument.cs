/*
 * Wraps a single DataSet and exposes it only through a read-only property; the constructor accepts
 * a MemoryStream.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

namespace SelveVik
{
    public class AppraisalXmlDocument
    {
        private DataSet dataSet;

        public DataSet DataSet
        {
            get { return dataSet; }
        }

        public AppraisalXmlDocument(MemoryStream appraisalStream)
        {
        }
    }
}
