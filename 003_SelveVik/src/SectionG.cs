using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionG.repx, so its report type becomes DRABETROReportSectionG.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionG : SectionBase
    {
        public SectionG()
            : base("Layout_SectionG.repx")
        {

        }
    }
}
