using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionI.repx, so its report type becomes DRABETROReportSectionI.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionI : SectionBase
    {
        public SectionI()
            : base("Layout_SectionI.repx")
        {

        }
    }
}
