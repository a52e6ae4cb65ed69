/*
 * Provides three report brick types (label, rich text, shape) that let the control which owns them
 * paint its own background when the brick is drawn. Each brick keeps its owner only if that owner
 * implements IShaded, and in Draw it hands the graphics and bounds to that owner. The label and
 * rich text bricks then run the standard drawing, so their content lands on top of the owner's
 * painting. The shape brick draws nothing beyond what the owner paints.
 */
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using System.Drawing;
using DevExpress.XtraReports.UI;

namespace SelveVik
{
    public class fcCustomLabelBrick : LabelBrick
    {
        /// <summary>
        /// This name is returned by BrickType and is also the key the factory is registered under,
        /// so the two must stay equal.
        /// </summary>
        const string brickType = "CustomLabelBrick";

        /// <summary>
        /// Runs once, before the type is first used, and registers a factory so the printing system
        /// can map the "CustomLabelBrick" name back to this class.
        /// </summary>
        static fcCustomLabelBrick()
        {
            DevExpress.XtraPrinting.Native.BrickFactory.RegisterFactory(brickType, new DevExpress.XtraPrinting.Native.DefaultBrickFactory<fcCustomLabelBrick>());
        }

        /// <summary>
        /// With this constructor owner stays null, so Draw skips the custom painting and does only
        /// the base drawing.
        /// </summary>
        public fcCustomLabelBrick() { }

        private IShaded owner = null;
        public fcCustomLabelBrick(IBrickOwner owner)
            : base(owner)
        {
            // The 'as' cast yields null for an owner that does not implement IShaded, which turns
            // off custom painting for this brick.
            this.owner = owner as IShaded;
        }
        /// <summary>
        /// The owner paints first so the label text drawn by base.Draw sits above the shading.
        /// </summary>
        protected override void Draw(DevExpress.XtraPrinting.IGraphics g, RectangleF rc, RectangleF parentRect)
        {
            if (owner != null)
                owner.Draw(this, g , rc );
            base.Draw(g, rc, parentRect);
        }
        public override string BrickType { get { return brickType; } }
    }

    public class fcCustomRichBrick : RichTextBrick
    {
        const string brickType = "CustomRichTextBrick";

        static fcCustomRichBrick()
        {
            DevExpress.XtraPrinting.Native.BrickFactory.RegisterFactory(brickType, new DevExpress.XtraPrinting.Native.DefaultBrickFactory<fcCustomRichBrick>());
        }

        public fcCustomRichBrick() { }

        private IShaded owner = null;
        public fcCustomRichBrick(IBrickOwner owner)
            : base(owner)
        {
            this.owner = owner as IShaded;
        }
        protected override void Draw(DevExpress.XtraPrinting.IGraphics g, RectangleF rc, RectangleF parentRect)
        {
            if (owner != null)
                owner.Draw(this, g, rc);
            base.Draw(g, rc, parentRect);
        }
        public override string BrickType { get { return brickType; } }
    }

    public class fcCustomShapeBrick : ShapeBrick
    {
        const string brickType = "CustomShapeBrick";

        static fcCustomShapeBrick()
        {
            DevExpress.XtraPrinting.Native.BrickFactory.RegisterFactory(brickType, new DevExpress.XtraPrinting.Native.DefaultBrickFactory<fcCustomShapeBrick>());
        }

        public fcCustomShapeBrick() { }

        private IShaded owner = null;
        public fcCustomShapeBrick(IBrickOwner owner)
            : base(owner)
        {
            this.owner = owner as IShaded;
        }
        /// <summary>
        /// There is no base.Draw call here, so the owner's IShaded.Draw is the only rendering this
        /// brick produces.
        /// </summary>
        protected override void Draw(DevExpress.XtraPrinting.IGraphics g, RectangleF rc, RectangleF parentRect)
        {
            if (owner != null)
                owner.Draw(this, g, rc);
        }
        public override string BrickType { get { return brickType; } }
    }

}
