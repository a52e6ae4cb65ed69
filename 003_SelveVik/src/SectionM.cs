using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionM.repx, so its report type becomes DRABETROReportSectionM.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionM : SectionBase
    {
        public SectionM()
            : base("Layout_SectionM.repx")
        {

        }
    }
}
