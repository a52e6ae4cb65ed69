using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionK.repx, so its report type becomes DRABETROReportSectionK.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionK : SectionBase
    {
        public SectionK()
            : base("Layout_SectionK.repx")
        {

        }
    }
}
