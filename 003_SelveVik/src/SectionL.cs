using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionL.repx, so its report type becomes DRABETROReportSectionL.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionL : SectionBase
    {
        public SectionL()
            : base("Layout_SectionL.repx")
        {

        }
    }
}
