/*
 * Report node that adds two designer-serialized strings: the parent-child binding text and the
 * report file name. Both are null until set and are stored exactly as given, with no checks.
 */
using System.ComponentModel;
using DataControls;
using DevExpress.Data;
namespace SelveVik
{
	public class fcSubReportNode : fcReportNode
	{
		private string parentChildLinks		=		null;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string	ParentChildBindings
		{
			get 
			{
				return parentChildLinks;
			}
			set
			{
				parentChildLinks=value;
			}
		}
		private string reportFileName		=		null;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ReportFileName
		{
			get { return reportFileName; }
			set { reportFileName = value; }
		}
	}
}
