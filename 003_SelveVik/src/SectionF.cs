using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionF.repx, so its report type becomes DRABETROReportSectionF.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionF : SectionBase
    {
        public SectionF()
            : base("Layout_SectionF.repx")
        {

        }
    }
}
