using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionB.repx, so its report type becomes DRABETROReportSectionB.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionB : SectionBase
    {
        public SectionB()
            : base("Layout_SectionB.repx")
        {

        }
    }
}
