using DevExpress.XtraReports.UI;

namespace SelveVik
{
    /// <summary>
    /// Subreport loading Layout_SectionJ.repx, so its report type becomes DRABETROReportSectionJ.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionJ : SectionBase
    {
        public SectionJ()
            : base("Layout_SectionJ.repx")
        {

        }
    }
}
