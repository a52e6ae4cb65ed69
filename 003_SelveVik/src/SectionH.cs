using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionH.repx, so its report type becomes DRABETROReportSectionH.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionH : SectionBase
    {
        public SectionH()
            : base("Layout_SectionH.repx")
        {

        }
    }
}
