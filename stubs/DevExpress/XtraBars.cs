// Stand-in for DevExpress XtraBars (bars, menus and the ribbon), which can't be had here: own code
// written from this project's callers. Bar items become WinForms ToolStrip items whose clicks raise
// ItemClick; bars become ToolStrips in their dock controls; popup menus are ContextMenuStrips.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Bars, submenus, popup menus and ribbon groups hold BarItemLinks, and BarManager.Build,
    /// RibbonControl.Build and PopupMenu.ShowPopup turn each link into a new ToolStrip item through
    /// BarItem.CreateView. The item keeps every such view, so its property setters can restyle all
    /// of them at once. Filling LinksPersistInfo through its AddRange replaces ItemLinks, and
    /// ItemLinks.Add or Set rebuilds the owning bar or submenu. A bar is built only after
    /// BarManager.Form is set and a dock control exists for its side. Shortcuts run from the form's
    /// KeyDown, with KeyPreview turned on.
    /// </summary>
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarStaticItemSize { None, Content, Spring }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarShortcut
    {
        public BarShortcut(Keys key) { Key = key; }
        public Keys Key { get; private set; }
    }

    public class BarManagerCategory
    {
        public BarManagerCategory(string name, Guid guid) { Name = name; Guid = guid; }
        public string Name { get; private set; }
        public Guid Guid { get; private set; }
    }

    public class BarManagerCategoryCollection : List<BarManagerCategory>
    {
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; private set; }
        public bool BeginGroup { get; private set; }
    }

    public class LinksInfo : List<LinkPersistInfo>
    {
        internal event EventHandler Changed;

        public new void AddRange(IEnumerable<LinkPersistInfo> links)
        {
            base.AddRange(links);
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An item where it appears: in a bar, a menu or a ribbon group.
    /// </summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; private set; }
        public bool BeginGroup { get; set; }
        public string Caption { get { return Item.Caption; } }
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        internal event EventHandler Changed;

        public BarItemLink Add(BarItem item) { return Add(item, false); }

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = new BarItemLink(item, beginGroup);
            base.Add(link);
            if (Changed != null) Changed(this, EventArgs.Empty);
            return link;
        }

        internal void Set(LinksInfo infos)
        {
            Clear();
            foreach (LinkPersistInfo info in infos) base.Add(new BarItemLink(info.Item, info.BeginGroup));
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A command of a bar, menu or ribbon. Each place it shows gets its own ToolStrip item, kept
    /// in step with the item's caption, image, state and visibility.
    /// </summary>
    public class BarItem : Component
    {
        private string caption = "";
        private bool enabled = true;
        private BarItemVisibility visibility;
        private Image glyph, largeGlyph;
        private int imageIndex = -1;
        protected readonly List<ToolStripItem> views = new List<ToolStripItem>();

        public event ItemClickEventHandler ItemClick;

        public string Name { get; set; }
        public int Id { get; set; }
        public Guid CategoryGuid { get; set; }
        public BarManagerCategory Category { get; set; }
        public string Description { get; set; }
        public string Hint { get; set; }
        public object Tag { get; set; }
        public BarShortcut ItemShortcut { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonItemStyles RibbonStyle { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public Image GlyphDisabled { get; set; }
        public Image LargeGlyphDisabled { get; set; }
        /// <summary>
        /// SuperTip is stored but never shown in this stub, because tooltips come only from Hint,
        /// Description or the caption; DevExpress shows a SuperTip that is set.
        /// </summary>
        public DevExpress.Utils.SuperToolTip SuperTip { get; set; }
        public BarManager Manager { get; set; }

        public string Caption { get { return caption; } set { caption = value ?? ""; Update(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Update(); } }
        public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; Update(); } }
        public Image Glyph { get { return glyph; } set { glyph = value; Update(); } }
        public Image LargeGlyph { get { return largeGlyph; } set { largeGlyph = value; Update(); } }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Update(); } }

        /// <summary>
        /// Raises ItemClick as a click on one of its places does.
        /// </summary>
        public virtual void PerformClick()
        {
            OnClick(null);
        }

        protected virtual void OnClick(BarItemLink link)
        {
            if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(this, link));
            if (Manager != null) Manager.RaiseItemClick(this, new ItemClickEventArgs(this, link));
        }

        internal ToolStripItem CreateView(bool inMenu, bool large, BarItemLink link)
        {
            ToolStripItem view = MakeView(inMenu, large);
            view.Tag = this;
            if (large)
            {
                view.TextImageRelation = TextImageRelation.ImageAboveText;
                view.ImageScaling = ToolStripItemImageScaling.None;
            }
            view.Click += delegate { OnClick(link); };
            views.Add(view);
            Update();
            return view;
        }

        protected virtual ToolStripItem MakeView(bool inMenu, bool large)
        {
            if (inMenu)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                if (ItemShortcut != null) menuItem.ShortcutKeys = ItemShortcut.Key;
                return menuItem;
            }
            return new ToolStripButton();
        }

        internal Image ImageFor(ToolStripItem view)
        {
            bool large = view.TextImageRelation == TextImageRelation.ImageAboveText;
            Image image = large && largeGlyph != null ? largeGlyph : glyph;
            if (image == null && imageIndex >= 0 && Manager != null)
            {
                ImageList list = Manager.Images as ImageList;
                if (list != null && imageIndex < list.Images.Count) image = list.Images[imageIndex];
                DevExpress.Utils.ImageCollection images = Manager.Images as DevExpress.Utils.ImageCollection;
                if (images != null && imageIndex < images.Images.Count) image = images.Images[imageIndex];
            }
            return image;
        }

        protected virtual void Update()
        {
            foreach (ToolStripItem view in views)
            {
                view.Text = caption;
                view.Enabled = enabled;
                view.Visible = visibility != BarItemVisibility.Never && visibility != BarItemVisibility.OnlyInCustomizing;
                view.Image = ImageFor(view);
                view.ToolTipText = Hint ?? Description ?? caption.Replace("&", "");
                if (!(view is ToolStripMenuItem) && view.Image != null && !(this is BarStaticItem))
                    view.DisplayStyle = PaintStyle == BarItemPaintStyle.Standard || PaintStyle == BarItemPaintStyle.CaptionGlyph || view.TextImageRelation == TextImageRelation.ImageAboveText
                        ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
            }
        }

        /// <summary>
        /// Runs the item whose shortcut is the key.
        /// </summary>
        internal bool ProcessShortcut(Keys key)
        {
            if (ItemShortcut == null || ItemShortcut.Key != key || !enabled) return false;
            OnClick(null);
            return true;
        }
    }

    public class BarButtonItem : BarItem
    {
        private bool down;

        public BarButtonStyle ButtonStyle { get; set; }
        public int GroupIndex { get; set; }
        public bool AllowAllUp { get; set; }
        /// <summary>
        /// DropDownControl and ActAsDropDown are stored but never read, and the DropDown button
        /// styles still make a plain ToolStripButton, so in this stub no arrow or attached menu
        /// appears; DevExpress shows a drop-down arrow that opens the menu.
        /// </summary>
        public PopupMenu DropDownControl { get; set; }
        public bool ActAsDropDown { get; set; }

        public bool Down
        {
            get { return down; }
            set { down = value; Update(); }
        }

        protected override void OnClick(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.Check)
            {
                // A check button of a group stays down once pressed, and lifts the others.
                if (GroupIndex != 0 && Manager != null)
                {
                    foreach (BarItem item in Manager.Items)
                    {
                        BarButtonItem other = item as BarButtonItem;
                        if (other != null && other != this && other.GroupIndex == GroupIndex) other.Down = false;
                    }
                    // AllowAllUp is ignored here, so clicking a grouped check button that is
                    // already down leaves it down. In DevExpress, setting AllowAllUp to true lets
                    // that click lift the button.
                    Down = true;
                }
                else
                    Down = !Down;
            }
            base.OnClick(link);
        }

        protected override void Update()
        {
            base.Update();
            foreach (ToolStripItem view in views)
            {
                ToolStripButton button = view as ToolStripButton;
                if (button != null) button.Checked = down;
                ToolStripMenuItem menu = view as ToolStripMenuItem;
                if (menu != null) menu.Checked = down;
            }
        }
    }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;
        public event ItemClickEventHandler CheckedChanged;

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                Update();
                if (CheckedChanged != null) CheckedChanged(this, new ItemClickEventArgs(this, null));
            }
        }

        protected override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        protected override void Update()
        {
            base.Update();
            foreach (ToolStripItem view in views)
            {
                ToolStripButton button = view as ToolStripButton;
                if (button != null) button.Checked = isChecked;
                ToolStripMenuItem menu = view as ToolStripMenuItem;
                if (menu != null) menu.Checked = isChecked;
            }
        }
    }

    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; }
        public BarStaticItemSize AutoSize { get; set; } = BarStaticItemSize.Content;
        public int Width { get; set; }
        public BorderStyles Border { get; set; }
        public bool AllowRightClickInMenu { get; set; }

        protected override ToolStripItem MakeView(bool inMenu, bool large)
        {
            ToolStripStatusLabel label = new ToolStripStatusLabel();
            label.Spring = AutoSize == BarStaticItemSize.Spring;
            if (AutoSize == BarStaticItemSize.None && Width > 0)
            {
                label.AutoSize = false;
                label.Width = Width;
            }
            label.TextAlign = TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter
                : TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            return label;
        }
    }

    /// <summary>
    /// An editor in a bar: the repository item's control, hosted in the bar.
    /// </summary>
    public class BarEditItem : BarItem
    {
        private object editValue;
        private RepositoryItem edit;
        private bool updating;
        public event EventHandler EditValueChanged;

        public int Width { get; set; } = 100;
        public bool AutoFillWidth { get; set; }
        public bool AutoHideEdit { get; set; }

        public RepositoryItem Edit
        {
            get { return edit; }
            set
            {
                edit = value;
                if (edit != null) edit.Changed += delegate { Refill(); };
                // Views made before the editor was known are made again with it.
                if (views.Count > 0 && Manager != null)
                {
                    views.Clear();
                    foreach (Bar bar in Manager.Bars) Manager.Build(bar);
                }
                Refill();
            }
        }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                Show();
                if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
                if (edit != null) edit.RaiseEditValueChanged(this, EventArgs.Empty);
            }
        }

        protected override ToolStripItem MakeView(bool inMenu, bool large)
        {
            Control editor = edit == null ? new TextBox() : edit.CreateEditor();
            if (edit != null) edit.OwnerEdit = editor;
            editor.Width = Width;
            if (edit != null) edit.Appearance.ApplyTo(editor);
            ToolStripControlHost host = new ToolStripControlHost(editor) { AutoSize = false, Width = Width };
            if (edit != null)
            {
                edit.SetEditorValue(editor, editValue);
                edit.OnEditorChanged(editor, delegate
                {
                    if (!updating) EditValue = edit.GetEditorValue(editor);
                });
            }
            return host;
        }

        private void Refill()
        {
            RepositoryItemComboBox combo = edit as RepositoryItemComboBox;
            foreach (ToolStripItem view in views)
            {
                ComboBox box = ((ToolStripControlHost)view).Control as ComboBox;
                if (box == null || combo == null) continue;
                updating = true;
                box.Items.Clear();
                foreach (object item in combo.Items) box.Items.Add(item);
                combo.SetEditorValue(box, editValue);
                updating = false;
            }
        }

        private void Show()
        {
            updating = true;
            foreach (ToolStripItem view in views)
                if (edit != null) edit.SetEditorValue(((ToolStripControlHost)view).Control, editValue);
            updating = false;
        }

        protected override void Update()
        {
            foreach (ToolStripItem view in views)
            {
                view.Enabled = Enabled;
                view.Visible = Visibility != BarItemVisibility.Never;
            }
        }

        /// <summary>
        /// The editor control of this item in its first place, if it is shown.
        /// </summary>
        public Control Editor
        {
            get { return views.Count == 0 ? null : ((ToolStripControlHost)views[0]).Control; }
        }
    }

    /// <summary>
    /// An item that opens a submenu of its links.
    /// </summary>
    public class BarSubItem : BarItem
    {
        public event EventHandler Popup;

        public BarSubItem()
        {
            LinksPersistInfo.Changed += delegate { ItemLinks.Set(LinksPersistInfo); };
            ItemLinks.Changed += delegate { Refill(); };
        }

        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        public void AddItem(BarItem item) { ItemLinks.Add(item); }

        protected override ToolStripItem MakeView(bool inMenu, bool large)
        {
            ToolStripDropDownItem view = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            view.DropDownOpening += delegate { if (Popup != null) Popup(this, EventArgs.Empty); };
            return view;
        }

        internal void Fill(ToolStripDropDownItem view)
        {
            view.DropDownItems.Clear();
            BarManager.AddLinks(view.DropDownItems, ItemLinks, true, false);
        }

        private void Refill()
        {
            foreach (ToolStripItem view in views) Fill((ToolStripDropDownItem)view);
        }

        protected override void OnClick(BarItemLink link)
        {
            // Opening the submenu is its click.
        }

        protected override void Update()
        {
            base.Update();
            foreach (ToolStripItem view in views)
                if (((ToolStripDropDownItem)view).DropDownItems.Count == 0 && ItemLinks.Count > 0)
                    Fill((ToolStripDropDownItem)view);
        }
    }

    public class OptionsBar
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
        public bool AllowRename { get; set; }
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool RotateWhenVertical { get; set; }
    }

    /// <summary>
    /// A toolbar, menu bar or status bar: a ToolStrip in the dock control of its side.
    /// </summary>
    public class Bar
    {
        private bool visible = true;
        internal ToolStrip strip;

        public Bar()
        {
            LinksPersistInfo.Changed += delegate { ItemLinks.Set(LinksPersistInfo); };
            ItemLinks.Changed += delegate { if (Manager != null) Manager.Build(this); };
        }

        public string BarName { get; set; }
        public string Text { get; set; }
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        private BarDockStyle dockStyle = BarDockStyle.Top;

        public BarDockStyle DockStyle
        {
            get { return dockStyle; }
            set { dockStyle = value; if (Manager != null) Manager.Build(this); }
        }
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public Point FloatLocation { get; set; }
        public Size FloatSize { get; set; }
        public OptionsBar OptionsBar { get; } = new OptionsBar();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public BarManager Manager { get; internal set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; if (strip != null) strip.Visible = value; }
        }
    }

    public class Bars : List<Bar>
    {
        private readonly BarManager manager;
        internal Bars(BarManager manager) { this.manager = manager; }

        public new void Add(Bar bar) { base.Add(bar); bar.Manager = manager; manager.Build(bar); }
        public new void AddRange(IEnumerable<Bar> bars) { foreach (Bar bar in bars) Add(bar); }
        public Bar this[string name] { get { return Find(b => b.BarName == name); } }
    }

    public class BarItems : List<BarItem>
    {
        private readonly BarManager manager;
        internal BarItems(BarManager manager) { this.manager = manager; }

        public new void Add(BarItem item) { base.Add(item); item.Manager = manager; }
        public new void AddRange(IEnumerable<BarItem> items) { foreach (BarItem item in items) Add(item); }
        public BarItem this[string name] { get { return Find(i => i.Name == name); } }
    }

    /// <summary>
    /// A bar's place on one side of the form.
    /// </summary>
    public class BarDockControl : Panel
    {
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();

        public BarDockControl()
        {
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color from = Appearance.BackColor, to = Appearance.BackColor2;
            if (from.IsEmpty || to.IsEmpty || Width == 0 || Height == 0)
            {
                base.OnPaintBackground(e);
                return;
            }
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, from, to, Appearance.GradientMode))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }

    public class BarDockControls : List<BarDockControl>
    {
        private static readonly DockStyle[] Sides = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };

        /// <summary>
        /// A dock control without a side takes the next one, in the order top, bottom, left, right.
        /// </summary>
        public new void Add(BarDockControl control)
        {
            if (control.Dock == DockStyle.None && Count < Sides.Length) control.Dock = Sides[Count];
            base.Add(control);
        }
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { if (container != null) container.Add(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
    }

    /// <summary>
    /// Holds a form's bars and items: it builds each bar into a ToolStrip in the dock control of
    /// its side and runs shortcuts of its items.
    /// </summary>
    public class BarManager : Component, ISupportInitialize
    {
        private Control form;
        private readonly Dictionary<Control, PopupMenu> contextMenus = new Dictionary<Control, PopupMenu>();
        public event ItemClickEventHandler ItemClick;

        public BarManager() { Bars = new Bars(this); Items = new BarItems(this); }
        public BarManager(IContainer container) : this() { if (container != null) container.Add(this); }

        public Bars Bars { get; private set; }
        public BarItems Items { get; private set; }
        public BarManagerCategoryCollection Categories { get; } = new BarManagerCategoryCollection();
        public BarDockControls DockControls { get; } = new BarDockControls();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; }
        public bool AllowMoveBarOnToolbar { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool AllowShowToolbarsPopup { get; set; }
        public BarAndDockingController Controller { get; set; }

        public Control Form
        {
            get { return form; }
            set
            {
                form = value;
                if (form != null)
                {
                    foreach (Bar bar in Bars) Build(bar);
                    Form f = form as Form;
                    if (f != null) { f.KeyPreview = true; f.KeyDown += Form_KeyDown; }
                    else
                    {
                        // A control's form is known once it stands on one: hooked when it moves or
                        // gets its window.
                        form.ParentChanged += delegate { HookKeys(); };
                        form.HandleCreated += delegate { HookKeys(); };
                        form.VisibleChanged += delegate { HookKeys(); };
                    }
                }
            }
        }

        private void HookKeys()
        {
            Form f = form.FindForm();
            if (f == null) return;
            f.KeyPreview = true;
            f.KeyDown -= Form_KeyDown;
            f.KeyDown += Form_KeyDown;
        }

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (form == null || !form.ContainsFocus) return;
            foreach (BarItem item in Items)
                if (item.ProcessShortcut(e.KeyData)) { e.Handled = true; return; }
        }

        public void BeginInit() { }

        public void EndInit()
        {
            foreach (Bar bar in Bars) Build(bar);
        }

        internal void RaiseItemClick(BarItem item, ItemClickEventArgs e)
        {
            if (ItemClick != null) ItemClick(this, e);
        }

        private BarDockControl DockFor(BarDockStyle style)
        {
            // In this stub, BarDockStyle.None and Standalone both fall into the top dock control,
            // and DockRow, DockCol and FloatLocation are never read, so bars only stack in the
            // order they are built. DevExpress floats a bar docked as None at its FloatLocation
            // and orders docked bars by row and column.
            DockStyle dock = style == BarDockStyle.Bottom ? DockStyle.Bottom : style == BarDockStyle.Left ? DockStyle.Left
                : style == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
            foreach (BarDockControl c in DockControls) if (c.Dock == dock) return c;
            return null;
        }

        /// <summary>
        /// Puts a bar's links into its ToolStrip, made on first use in the dock control of its side.
        /// </summary>
        internal void Build(Bar bar)
        {
            BarDockControl dock = DockFor(bar.DockStyle);
            if (form == null || dock == null) return;
            if (bar.strip == null)
            {
                bool status = bar == StatusBar;
                bar.strip = status ? new StatusStrip { SizingGrip = false } : bar == MainMenu ? new MenuStrip() : new ToolStrip();
                bar.strip.GripStyle = ToolStripGripStyle.Hidden;
                bar.strip.Visible = bar.Visible;
                bar.strip.Text = bar.Text;
                bar.Appearance.ApplyTo(bar.strip);
            }
            if (bar.strip.Parent != dock)
            {
                // A bar moves to the dock control of the side it names now.
                bar.strip.Dock = dock.Dock == DockStyle.Left || dock.Dock == DockStyle.Right ? dock.Dock : DockStyle.Top;
                dock.Controls.Add(bar.strip);
                // Rows are laid from the top: the last control added docks first.
                dock.Controls.SetChildIndex(bar.strip, 0);
            }
            bar.strip.Items.Clear();
            AddLinks(bar.strip.Items, bar.ItemLinks, bar == MainMenu, false);
        }

        internal static void AddLinks(ToolStripItemCollection items, IEnumerable<BarItemLink> links, bool inMenu, bool large)
        {
            foreach (BarItemLink link in links)
            {
                if (link.BeginGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                ToolStripItem view = link.Item.CreateView(inMenu, large, link);
                if (link.Item.Alignment == BarItemLinkAlignment.Right) view.Alignment = ToolStripItemAlignment.Right;
                items.Add(view);
                BarSubItem sub = link.Item as BarSubItem;
                if (sub != null) sub.Fill((ToolStripDropDownItem)view);
            }
        }

        /// <summary>
        /// Shows the popup menu when the control is right-clicked.
        /// </summary>
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            contextMenus[control] = menu;
            // The menu takes the place of the control's own, also on the controls inside it.
            foreach (Control c in Descendants(control))
            {
                c.ContextMenu = new ContextMenu();
                c.MouseUp += delegate(object sender, MouseEventArgs e)
                {
                    if (e.Button == MouseButtons.Right && contextMenus.ContainsKey(control))
                        contextMenus[control].ShowPopup(((Control)sender).PointToScreen(e.Location));
                };
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            yield return control;
            foreach (Control child in control.Controls)
                foreach (Control c in Descendants(child)) yield return c;
        }

        public PopupMenu GetPopupContextMenu(Control control)
        {
            PopupMenu menu;
            return contextMenus.TryGetValue(control, out menu) ? menu : null;
        }
    }

    /// <summary>
    /// A context menu of links, on a ContextMenuStrip built each time it opens.
    /// </summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private readonly ContextMenuStrip strip = new ContextMenuStrip();
        public event CancelEventHandler BeforePopup;
        public event EventHandler CloseUp;

        public PopupMenu() { LinksPersistInfo.Changed += delegate { ItemLinks.Set(LinksPersistInfo); }; }
        public PopupMenu(IContainer container) : this() { if (container != null) container.Add(this); }

        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public object Ribbon { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public bool Visible { get { return strip.Visible; } }

        public void AddItem(BarItem item) { ItemLinks.Add(item); }
        public void ClearLinks() { ItemLinks.Clear(); }
        public void BeginInit() { }
        public void EndInit() { }

        public void ShowPopup(Point screenPoint)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (BeforePopup != null) BeforePopup(this, e);
            if (e.Cancel) return;
            strip.Items.Clear();
            BarManager.AddLinks(strip.Items, ItemLinks, true, false);
            strip.Closed -= Strip_Closed;
            strip.Closed += Strip_Closed;
            strip.Show(screenPoint);
        }

        private void Strip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (CloseUp != null) CloseUp(this, EventArgs.Empty);
        }

        public void HidePopup() { strip.Close(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) strip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A panel that pops up over its form at a point and hides again.
    /// </summary>
    public class PopupControlContainer : DevExpress.XtraEditors.PanelControl
    {
        public PopupControlContainer() { }
        public PopupControlContainer(IContainer container) { if (container != null) container.Add(this); }

        public BarManager Manager { get; set; }
        public object Ribbon { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowSizeGrip { get; set; }

        public void ShowPopup(Point screenPoint)
        {
            ShowPopup(null, screenPoint);
        }

        public void ShowPopup(BarManager manager, Point screenPoint)
        {
            // The manager argument is ignored in this stub. The panel becomes a child of the
            // owning form, or of the active form if it has no parent, and is clamped into that
            // form's client area, rather than opening in a separate popup window as in DevExpress.
            Form owner = Parent == null ? Form.ActiveForm : FindForm();
            if (owner == null) return;
            if (Parent != owner) owner.Controls.Add(this);
            Point p = owner.PointToClient(screenPoint);
            p.X = Math.Max(0, Math.Min(p.X, owner.ClientSize.Width - Width));
            p.Y = Math.Max(0, Math.Min(p.Y, owner.ClientSize.Height - Height));
            Location = p;
            Visible = true;
            BringToFront();
        }

        public void HidePopup()
        {
            Visible = false;
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    [Flags] public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
    public enum ShowPageHeadersMode { Default, Show, Hide, ShowOnMultiplePages }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

    public class RibbonPageGroup
    {
        public RibbonPageGroup() { }
        public RibbonPageGroup(string text) { Text = text; }

        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowCaptionButton { get; set; }
        public Image Glyph { get; set; }
        public bool Visible { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPageGroupCollection : List<RibbonPageGroup>
    {
    }

    public class RibbonPage
    {
        public RibbonPage() { }
        public RibbonPage(string text) { Text = text; }

        public string Name { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    public class RibbonPageCollection : List<RibbonPage>
    {
    }

    public class RibbonItems : List<BarItem>
    {
        private readonly RibbonControl owner;
        internal RibbonItems(RibbonControl owner) { this.owner = owner; }

        public new void Add(BarItem item) { base.Add(item); item.Manager = owner.Manager; }
        public new void AddRange(IEnumerable<BarItem> items) { foreach (BarItem item in items) Add(item); }
    }

    /// <summary>
    /// The ribbon: a ToolStrip with the groups of its selected page, large items with their
    /// captions under their images and the group names beneath.
    /// </summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly ToolStrip strip = new ToolStrip();
        private RibbonPage selectedPage;

        public RibbonControl()
        {
            Manager = new BarManager();
            Items = new RibbonItems(this);
            Dock = DockStyle.Top;
            strip.Dock = DockStyle.Fill;
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.ImageScalingSize = new Size(32, 32);
            strip.RenderMode = ToolStripRenderMode.System;
            Controls.Add(strip);
        }

        public BarManager Manager { get; private set; }
        public RibbonItems Items { get; private set; }
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public BarManagerCategoryCollection Categories { get; } = new BarManagerCategoryCollection();
        public Image ApplicationIcon { get; set; }
        public int MaxItemId { get; set; }
        public ShowPageHeadersMode ShowPageHeadersMode { get; set; }
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public object Images { get { return Manager.Images; } set { Manager.Images = value; } }

        public RibbonPage SelectedPage
        {
            get { return selectedPage; }
            set { selectedPage = value; Build(); }
        }

        public void BeginInit() { }
        public void EndInit() { Build(); }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            Form form = FindForm();
            if (form != null) Manager.Form = form;
            Build();
        }

        private void Build()
        {
            strip.Items.Clear();
            // This stub shows only the selected page, or the first page when none is selected, and
            // it ignores RibbonPage.Visible, ShowPageHeadersMode and ToolbarLocation. It draws no
            // page tabs and no group captions, whereas the DevExpress ribbon shows a tab for each
            // page and a caption under each group.
            RibbonPage page = selectedPage ?? (Pages.Count > 0 ? Pages[0] : null);
            if (page == null) return;
            foreach (RibbonPageGroup group in page.Groups)
            {
                if (!group.Visible) continue;
                if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                foreach (BarItemLink link in group.ItemLinks) link.Item.Manager = Manager;
                BarManager.AddLinks(strip.Items, group.ItemLinks, false, true);
            }
        }

        /// <summary>
        /// The ribbon's ToolStrip item for the bar item, where it shows.
        /// </summary>
        internal ToolStripItem ViewOf(BarItem item)
        {
            foreach (ToolStripItem view in strip.Items) if (view.Tag == item) return view;
            return null;
        }
    }
}
