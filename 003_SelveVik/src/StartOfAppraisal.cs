using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_StartOfAppraisal.repx as an DRABETROReportStartOfAppraisal report.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class StartOfAppraisal : SectionBase
    {
        public StartOfAppraisal()
            : base("Layout_StartOfAppraisal.repx")
        {

        }
    }
}
