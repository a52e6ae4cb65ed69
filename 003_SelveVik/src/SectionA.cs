using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionA.repx, so its report type becomes DRABETROReportSectionA.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionA : SectionBase
    {
        public SectionA()
            : base("Layout_SectionA.repx")
        {

        }
    }
}
