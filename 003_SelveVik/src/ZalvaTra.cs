/*
 * Report types for a custom designer. A band factory makes detail bands of type
 * DRABETRODetailBand, and that band hands the report's data source to its section subreports
 * before printing. A base report installs the factory through reflection when its designer loads,
 * and one empty report subclass exists per section. SectionBase rewrites "DRABETROReport" in a
 * loaded layout to one of these subclass names, so each section's layout loads as its own type.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraReports.UI;

namespace SelveVik
{
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROBandFactory : BandFactory
    {
        public DRABETROBandFactory()
        {
        }

        /// <summary>
        /// Only detail bands are replaced; every other band kind comes from the base factory.
        /// </summary>
        public override Band CreateInstance(BandKind bandKind)
        {
            if (bandKind == BandKind.Detail)
            {
                return new DRABETRODetailBand();
            }
            return base.CreateInstance(bandKind);
        }
    }

    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETRODetailBand : DevExpress.XtraReports.UI.DetailBand
    {
        public DRABETRODetailBand()
        {

        }

        /// <summary>
        /// Only SectionBase controls placed directly in this band receive the report's data source,
        /// and deeper nested subreports are not reached. The source is set before the base call
        /// runs.
        /// </summary>
        protected override void BeforeReportPrint()
        {
            foreach (var o in Controls)
            {
                if (o is SectionBase)
                {
                    (o as SectionBase).ReportSource.DataSource = this.Report.DataSource;
                }
            }
            
            base.BeforeReportPrint();
        }

        /// <summary>
        /// Only calls the base method; the same holds for CreateBrick and ValidateBrick below.
        /// </summary>
        protected override void AfterReportPrint()
        {
            base.AfterReportPrint();
        }

        protected override DevExpress.XtraPrinting.VisualBrick CreateBrick(DevExpress.XtraPrinting.VisualBrick[] childrenBricks)
        {
            return base.CreateBrick(childrenBricks);
        }

        protected override void ValidateBrick(DevExpress.XtraPrinting.VisualBrick brick, RectangleF bounds, PointF offset)
        {
            base.ValidateBrick(brick, bounds, offset);
        }
    }

    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportBase : DevExpress.XtraReports.UI.XtraReport
    {
        public DRABETROReportBase()
        {
            // Subscribed per instance; the handler detaches itself after its first run.
            DesignerLoaded += new DevExpress.XtraReports.UserDesigner.DesignerLoadedEventHandler(DRABETROReportBase_DesignerLoaded);
        }

        void DRABETROReportBase_DesignerLoaded(object sender, DevExpress.XtraReports.UserDesigner.DesignerLoadedEventArgs e)
        {
            // Looks up a static non-public field named bandFactory on the base type of XtraReport.
            // GetField returns null if no such field exists, and SetValue then throws.
            var fieldInfo = typeof(DRABETROReportBase).BaseType.BaseType.GetField("bandFactory", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            // The field is static, so the instance argument is ignored and the factory applies to
            // every report sharing that field, not only this one.
            fieldInfo.SetValue(sender as DRABETROReportBase, new DRABETROBandFactory());
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            DesignerLoaded -= new DevExpress.XtraReports.UserDesigner.DesignerLoadedEventHandler(DRABETROReportBase_DesignerLoaded);
        }
    }

    /// <summary>
    /// This type's name is the text SectionBase replaces in layout files.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReport : DRABETROReportBase
    {
        public DRABETROReport()
            : base()
        {
        }
    }

    #region Start of Appraisal
    /// <summary>
    /// Target type for the StartOfAppraisal layout; each empty Section class below follows the same
    /// pattern, one per section subreport.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportStartOfAppraisal : DRABETROReportBase
    {
        public DRABETROReportStartOfAppraisal()
            : base()
        {
        }
    }
    #endregion
    #region Section A
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionA : DRABETROReportBase
    {
        public DRABETROReportSectionA()
            : base()
        {
        }
    }
    #endregion
    #region Section B
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionB : DRABETROReportBase
    {
        public DRABETROReportSectionB()
            : base()
        {
        }
    }
    #endregion
    #region Section C
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionC : DRABETROReportBase
    {
        public DRABETROReportSectionC()
            : base()
        {
        }
    }
    #endregion
    #region Section D
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionD : DRABETROReportBase
    {
        public DRABETROReportSectionD()
            : base()
        {
        }
    }
    #endregion
    #region Section E
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionE : DRABETROReportBase
    {
        public DRABETROReportSectionE()
            : base()
        {
        }
    }
    #endregion
    #region Section F
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionF : DRABETROReportBase
    {
        public DRABETROReportSectionF()
            : base()
        {
        }
    }
    #endregion
    #region Section G
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionG : DRABETROReportBase
    {
        public DRABETROReportSectionG()
            : base()
        {
        }
    }
    #endregion
    #region Section H
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionH : DRABETROReportBase
    {
        public DRABETROReportSectionH()
            : base()
        {
        }
    }
    #endregion
    #region Section I
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionI : DRABETROReportBase
    {
        public DRABETROReportSectionI()
            : base()
        {
        }
    }
    #endregion
    #region Section J
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionJ : DRABETROReportBase
    {
        public DRABETROReportSectionJ()
            : base()
        {
        }
    }
    #endregion
    #region Section K
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionK : DRABETROReportBase
    {
        public DRABETROReportSectionK()
            : base()
        {
        }
    }
    #endregion
    #region Section L
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionL : DRABETROReportBase
    {
        public DRABETROReportSectionL()
            : base()
        {
        }
    }
    #endregion
    #region Section M
    [System.ComponentModel.ToolboxItem(true)]
    public class DRABETROReportSectionM : DRABETROReportBase
    {
        public DRABETROReportSectionM()
            : base()
        {
        }
    }
    #endregion
}
