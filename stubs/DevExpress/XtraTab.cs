// Stand-in for DevExpress XtraTab, which can't be had here: own code written from this project's
// callers, on the WinForms TabControl.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        private Image image;

        public string Tooltip { get { return ToolTipText; } set { ToolTipText = value; } }

        /// <summary>
        /// The page's image, shown before its caption through its tab control's image list.
        /// </summary>
        public Image Image
        {
            get { return image; }
            set { image = value; XtraTabControl tabs = Parent as XtraTabControl; if (tabs != null) tabs.ShowImages(); }
        }
    }

    public class XtraTabPageCollection
    {
        private readonly XtraTabControl owner;
        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }

        public void Add(XtraTabPage page) { owner.BasePages.Add(page); owner.ShowImages(); }
        public void AddRange(XtraTabPage[] pages) { foreach (XtraTabPage page in pages) Add(page); }
        public int Count { get { return owner.BasePages.Count; } }
        public XtraTabPage this[int index] { get { return (XtraTabPage)owner.BasePages[index]; } }
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; private set; }
        public XtraTabPage Page { get; private set; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class XtraTabControl : TabControl, System.ComponentModel.ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        private XtraTabPage previous;
        public event TabPageChangedEventHandler SelectedPageChanged;

        public XtraTabControl()
        {
            ShowToolTips = true;
        }

        public new XtraTabPageCollection TabPages { get { return new XtraTabPageCollection(this); } }
        internal TabPageCollection BasePages { get { return base.TabPages; } }

        /// <summary>
        /// Whether the tabs share the whole width of the control.
        /// </summary>
        public DefaultBoolean HeaderAutoFill
        {
            get { return SizeMode == TabSizeMode.FillToRight ? DefaultBoolean.True : DefaultBoolean.Default; }
            set { SizeMode = value == DefaultBoolean.True ? TabSizeMode.FillToRight : TabSizeMode.Normal; }
        }

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { SelectedTab = value; }
        }

        public int SelectedTabPageIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        internal void ShowImages()
        {
            if (ImageList == null) ImageList = new ImageList();
            ImageList.Images.Clear();
            foreach (TabPage page in base.TabPages)
            {
                XtraTabPage x = page as XtraTabPage;
                if (x != null && x.Image != null)
                {
                    ImageList.Images.Add(x.Image);
                    x.ImageIndex = ImageList.Images.Count - 1;
                }
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            XtraTabPage page = SelectedTabPage;
            if (SelectedPageChanged != null)
                SelectedPageChanged(this, new TabPageChangedEventArgs(previous, page));
            previous = page;
        }
    }
}
