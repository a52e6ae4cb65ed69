using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionC.repx, so its report type becomes DRABETROReportSectionC.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionC : SectionBase
    {
        public SectionC()
            : base("Layout_SectionC.repx")
        {

        }
    }
}
