using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionD.repx, so its report type becomes DRABETROReportSectionD.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionD : SectionBase
    {
        public SectionD()
            : base("Layout_SectionD.repx")
        {

        }
    }
}
