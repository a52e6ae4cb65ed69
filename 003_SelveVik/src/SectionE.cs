using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionE.repx, so its report type becomes DRABETROReportSectionE.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionE : SectionBase
    {
        public SectionE()
            : base("Layout_SectionE.repx")
        {

        }
    }
}
