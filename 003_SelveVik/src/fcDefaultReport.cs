/*
 * Landscape A4 report template at 254 dpi in tenths of a millimetre, with a report header holding
 * placeholder title and run-info labels, a page footer holding page info, detail, page header and
 * report footer bands with no controls, and a DRAFT watermark, all built by InitializeComponent in
 * the constructor.
 */
namespace SelveVik
{
    /// <summary>
    /// Generates a default report, can be overriden
    /// </summary>
    public class fcDefaultReport : DevExpress.XtraReports.UI.XtraReport
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.PageHeaderBand PageHeader;
        private DevExpress.XtraReports.UI.PageFooterBand PageFooter;
        private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        private DevExpress.XtraReports.UI.ReportFooterBand ReportFooter;
        /// <summary>
        /// Sized 2715 wide, which is the 2969 page width minus the 127 margin on each side, so it
        /// spans the printable width.
        /// </summary>
        private DevExpress.XtraReports.UI.XRPageInfo pi;
        private DevExpress.XtraReports.UI.XRLabel head1;
        private DevExpress.XtraReports.UI.XRLabel head2;

        public fcDefaultReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check is needed because InitializeComponent does not assign components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.PageHeader = new DevExpress.XtraReports.UI.PageHeaderBand();
            this.PageFooter = new DevExpress.XtraReports.UI.PageFooterBand();
            this.pi = new DevExpress.XtraReports.UI.XRPageInfo();
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            this.head1 = new DevExpress.XtraReports.UI.XRLabel();
            this.head2 = new DevExpress.XtraReports.UI.XRLabel();
            this.ReportFooter = new DevExpress.XtraReports.UI.ReportFooterBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Dpi = 254F;
            this.Detail.Height = 64;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 254F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // PageHeader
            // 
            this.PageHeader.Dpi = 254F;
            this.PageHeader.Height = 64;
            this.PageHeader.Name = "PageHeader";
            this.PageHeader.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 254F);
            this.PageHeader.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // PageFooter
            // 
            this.PageFooter.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.pi});
            this.PageFooter.Dpi = 254F;
            this.PageFooter.Height = 80;
            this.PageFooter.Name = "PageFooter";
            this.PageFooter.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 254F);
            this.PageFooter.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // pi
            // 
            this.pi.Dpi = 254F;
            this.pi.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Italic);
            this.pi.Location = new System.Drawing.Point(0, 30);
            this.pi.Name = "pi";
            this.pi.Size = new System.Drawing.Size(2715, 50);
            this.pi.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // ReportHeader
            // 
            this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.head1,
            this.head2});
            this.ReportHeader.Dpi = 254F;
            this.ReportHeader.Height = 230;
            this.ReportHeader.Name = "ReportHeader";
            // 
            // head1
            // 
            this.head1.Dpi = 254F;
            this.head1.Font = new System.Drawing.Font("Verdana", 20F);
            this.head1.Location = new System.Drawing.Point(0, 0);
            this.head1.Name = "head1";
            this.head1.Size = new System.Drawing.Size(2715, 170);
            this.head1.Text = "{Report name}";
            this.head1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // head2
            // 
            this.head2.Dpi = 254F;
            this.head2.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Italic);
            this.head2.Location = new System.Drawing.Point(0, 170);
            this.head2.Name = "head2";
            this.head2.Size = new System.Drawing.Size(2715, 60);
            this.head2.Text = "Report run by {username} on {date} @ {time}";
            this.head2.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // ReportFooter
            // 
            this.ReportFooter.Dpi = 254F;
            this.ReportFooter.Height = 64;
            this.ReportFooter.Name = "ReportFooter";
            // 
            // fcDefaultReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.PageHeader,
            this.PageFooter,
            this.ReportHeader,
            this.ReportFooter});
            this.Dpi = 254F;
            this.Font = new System.Drawing.Font("Tahoma", 10F);
            this.Landscape = true;
            this.Margins = new System.Drawing.Printing.Margins(127, 127, 127, 127);
            this.Name = "fcDefaultReport";
            this.PageHeight = 2101;
            this.PageWidth = 2969;
            this.PaperKind = System.Drawing.Printing.PaperKind.A4;
            this.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
            this.Version = "9.1";
            this.Watermark.Font = new System.Drawing.Font("Verdana", 72F);
            this.Watermark.ImageTransparency = ((byte)(200));
            this.Watermark.ImageViewMode = DevExpress.XtraPrinting.Drawing.ImageViewMode.Stretch;
            this.Watermark.Text = "DRAFT";
            this.Watermark.TextTransparency = ((byte)(224));
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
