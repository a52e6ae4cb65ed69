/*
 * Implements a tab strip on a UserControl that lays out, paints and switches among fcTabPage
 * children kept in an owned fcTabPageCollection. ComputeLayout measures each page's text, stores a
 * rectangle in the page's tab field, flags and raises the selected page, and reassigns Padding so
 * DockPadding reserves room for the strip. OnPaint draws only from those stored rectangles, and
 * the mouse and keyboard handlers route through HitTest, SelectedIndex and SelectedTab, whose
 * setter raises SelectedIndexChanged and then reruns the layout. Most layout-affecting setters
 * call ComputeLayout, while ImageAlign and TextAlign only repaint. The toolTips field must exist
 * before any layout runs.
 */
namespace DataControls
{
 using System;
 using System.Drawing;
 using System.Windows.Forms;
 using System.ComponentModel;
 using System.ComponentModel.Design;
 using System.Collections;
 using System.Runtime.CompilerServices;

 /// <summary>
 /// The designer type fcTabControlDesigner supplies design-time behavior, and SelectedIndexChanged
 /// is the event the designer wires by default.
 /// </summary>
 [DefaultProperty("TabPages"), ToolboxBitmap(typeof(fcTabControl), "OutlookBar.ico"), Designer(typeof(fcTabControlDesigner)), DesignTimeVisible(true), ToolboxItem(true), DefaultEvent("SelectedIndexChanged")]
 public class fcTabControl : UserControl
 {
   private TabAlignment alignment;
   private TabAppearance appearance;
   private EventHandler buttonCheckHandler;
   private TabDrawMode drawMode;
   private bool hottrack;
   private ImageList imagelist;
   private ContentAlignment imagealign;
   private Size itemSize;
   private bool multiline;
   /// <summary>
   /// Uses a Point rather than padding per side: X is applied to the left and right edges and Y to
   /// the top and bottom, except on the edge that holds the strip.
   /// </summary>
   private Point padding;
   /// <summary>
   /// Number of tab rows produced by the last ComputeLayout; Padding multiplies it by the item
   /// height to size the strip.
   /// </summary>
   private int rowcount;
   /// <summary>
   /// Assigned directly by ComputeLayout to the first page when null, which raises no
   /// SelectedIndexChanged event.
   /// </summary>
   private fcTabPage selectedtab;
   private bool showtooltips;
   private TabSizeMode sizemode;
   /// <summary private=true> Required designer variable.
   /// </summary>
   private System.ComponentModel.Container components = null;
   internal DataControls.fcTabPageCollection tabs;
   private ContentAlignment textalign;
   private ToolTip toolTips;
   public delegate void IndexChangedEventHandler(object sender, IndexChangedArgs e);
   public event IndexChangedEventHandler SelectedIndexChanged;
   /// <summary>
   /// A handler may overwrite newPage, and the SelectedTab setter then stores that page instead of
   /// the requested one.
   /// </summary>
   public class IndexChangedArgs : EventArgs
   {
     public fcTabPage oldPage;
     public fcTabPage newPage;
     public IndexChangedArgs()
     {
     }
   }
   public fcTabControl()
   {
     this.tabs = new DataControls.fcTabPageCollection(this);
     // UserPaint with AllPaintingInWmPaint makes OnPaint responsible for drawing the whole strip,
     // and SupportsTransparentBackColor permits a transparent BackColor.
     this.SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
     this.imagealign = ContentAlignment.MiddleRight;
     this.textalign = ContentAlignment.MiddleLeft;
     this.multiline = false;
     this.hottrack = false;
     this.alignment = TabAlignment.Top;
     this.buttonCheckHandler = new EventHandler(button_CheckedChanged);
     // Default item size from the font: a Font.Height of 13 gives 13*10+8 = 138 by 13+8 = 21.
     this.itemSize = new Size(this.Font.Height * 10 + 8, this.Font.Height + 8);
     this.rowcount = 1;
     this.showtooltips = true;
     this.sizemode = TabSizeMode.Normal;
     this.padding = new Point(0, 0);
     this.drawMode = TabDrawMode.Normal;
     // Must stay after the field setup and before any layout, because it creates toolTips, on
     // which ComputeLayout calls RemoveAll.
     InitializeComponent();
   }
   [Category("Appearance"), Browsable(true)]
   public virtual TabAlignment Alignment
   {
     get
     {
       return alignment;
     }
     set
     {
       alignment = value;
       // Left and Right force MultiLine on, and that setter already runs ComputeLayout, so for
       // those two sides layout runs twice; Top and Bottom keep the current MultiLine value.
       switch (alignment)
       {
         case TabAlignment.Left:
           this.MultiLine = true;
           break;
         case TabAlignment.Right:
           this.MultiLine = true;
           break;
         case TabAlignment.Top:
           break;
         case TabAlignment.Bottom:
           break;
       }
       ComputeLayout();
     }
   }
   [Browsable(true), Category("Appearance")]
   public virtual TabAppearance Appearance
   {
     get
     {
       return appearance;
     }
     set
     {
       appearance = value;
       ComputeLayout();
     }
   }
   /// <summary>
   /// Selects the page stored in the sender's Tag; a Tag that is not an fcTabPage yields null,
   /// which the SelectedTab setter accepts.
   /// </summary>
   private void button_CheckedChanged(object sender, EventArgs e)
   {
     SelectedTab = (sender as Control).Tag as fcTabPage;
   }
   internal virtual void ComputeLayout()
   {
     int totalWidth;
     int totalHeight;
     int computedHeight;
     Size textSize;
     int maxHeight;
     int totalItemWidth;
     int totalItemHeight;
     totalWidth = 0;
     totalHeight = 0;
     int maxWidth;
     // Despite its name, this is the length of the edge carrying the tabs: Width for Top or
     // Bottom, Height for Left or Right. stripLength keeps the original because FillToRight later
     // decrements computedHeight.
     computedHeight = (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom) ? this.Width : this.Height;
     int stripLength = computedHeight;
     maxHeight = 0;
     totalItemWidth = 0;
     maxWidth = 0;
     totalItemHeight = 0;
     // First pass: collects the widest and tallest text and the sums of widths and heights over
     // all pages.
     foreach (fcTabPage tp in tabs)
     {
       textSize = tp.TextSize(computedHeight, true);
       if (textSize.Width > maxWidth)
       {
         maxWidth = textSize.Width;
       }
       if (textSize.Height > maxHeight)
       {
         maxHeight = textSize.Height;
       }
       totalItemWidth += textSize.Width;
       totalItemHeight += textSize.Height;
     }
     int computedWidth;
     Size itemConsumption;
     {
       // Total space the tabs need along the strip, used by FillToRight to find the spare length.
       computedWidth = ((alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)) ? totalItemWidth : totalItemHeight;
       if (this.sizemode != TabSizeMode.Fixed)
       {
         // Outside Fixed mode the item size can only grow to fit the largest text, never shrink:
         // 138x21 with a largest text of 150x18 becomes 150x21.
         this.itemSize = new Size((maxWidth > this.itemSize.Width) ? maxWidth : this.itemSize.Width, (maxHeight > this.itemSize.Height) ? maxHeight : this.itemSize.Height);
       }
       rowcount = 1;
       // Tooltips are cleared on every layout pass.
       this.toolTips.RemoveAll();
       foreach (fcTabPage tp in tabs)
       {
         if (this.selectedtab == null) this.selectedtab = tp;
         itemConsumption = tp.TextSize(stripLength, true);
         switch (this.sizemode)
         {
           case TabSizeMode.FillToRight:
             if (computedWidth < computedHeight)
             {
               // Spreads the spare strip length evenly over the tabs with integer division: strip
               // 400, total 300, 4 tabs adds 25 to each, and a remainder such as 2 of 102 is left
               // unused.
               itemConsumption = new Size(itemConsumption.Width + (computedHeight - computedWidth) / tabs.Count, this.itemSize.Height);
             }
             else
             {
               itemConsumption = new Size(itemConsumption.Width, this.itemSize.Height);
             }
             break;
           case TabSizeMode.Normal:
             itemConsumption = new Size(itemConsumption.Width, this.itemSize.Height);
             break;
           case TabSizeMode.Fixed:
             itemConsumption = this.itemSize;
             break;
         }
         // Wraps only when MultiLine is on; otherwise tabs keep extending past the strip end. A
         // wrap restarts at offset 0 one item height further out.
         if (totalWidth + itemConsumption.Width > stripLength && multiline)
         {
           rowcount++;
           totalWidth = 0;
           totalHeight += this.itemSize.Height;
         }
         if (this.sizemode == TabSizeMode.FillToRight && computedWidth < computedHeight)
         {
           // Both totals drop by the same amount, so their difference and the per-tab bonus stay
           // constant for later tabs: after a 95-wide tab, 300/400 becomes 205/305.
           computedWidth -= itemConsumption.Width;
           computedHeight -= itemConsumption.Width;
         }
         // Rectangle in unrotated strip coordinates; OnPaint applies the rotation for Left and
         // Right, and HitTest compares mouse points against it as is.
         tp.tab = new Rectangle(totalWidth, totalHeight, itemConsumption.Width, itemConsumption.Height);
         tp.selected = tp == this.SelectedTab;
         // Every page is docked to Fill over the same area, so bringing the selected one to the
         // front is what makes it visible.
         if (tp.selected) tp.BringToFront();
         tp.Dock = DockStyle.Fill;
         totalWidth += itemConsumption.Width;
       }
       // Reassigning Padding recomputes DockPadding with the new rowcount and item height, and
       // repaints.
       this.Padding = this.padding;
     }
   }
   protected override void Dispose(bool disposing)
   {
     if (disposing && components != null)
     {
       // The container owns the ToolTip created in InitializeComponent.
       components.Dispose();
     }
     base.Dispose(disposing);
   }
   [Browsable(true), Category("Appearance")]
   public virtual TabDrawMode DrawMode
   {
     get
     {
       return drawMode;
     }
     set
     {
       drawMode = value;
     }
   }
   public virtual Control HitTest(Point p)
   {
     Control ctl;
     Rectangle tabLoc;
     // If any child control lies under the point, the control itself is returned rather than a
     // page; tab rectangles are searched only over bare strip area, and the first rectangle
     // containing the point wins.
     ctl = this.GetChildAtPoint(p);
     if (ctl == null)
     {
       foreach (fcTabPage tp in tabs)
       {
         tabLoc = tp.tab;
         if (tabLoc.Contains(p))
         {
           return tp;
         }
       }
       return this;
     }
     else
     {
       return this;
     }
   }
   [Browsable(true), Category("Behavior")]
   public virtual bool HotTrack
   {
     get
     {
       return hottrack;
     }
     set
     {
       hottrack = value;
     }
   }
   [Browsable(true), Category("Appearance")]
   public virtual ImageList ImageList
   {
     get
     {
       return imagelist;
     }
     set
     {
       imagelist = value;
       // Images can change what the strip needs, so layout is recomputed rather than only
       // repainted.
       ComputeLayout();
     }
   }

   [Category("Appearance"), Browsable(true)]
   public virtual ContentAlignment ImageAlign
   {
     get
     {
       return imagealign;
     }
     set
     {
       imagealign = value;
       // Only repaints, since image placement is computed inside OnPaint and does not change tab
       // rectangles.
       this.Refresh();
     }
   }
   private void InitializeComponent()
   { 
     this.components = new System.ComponentModel.Container();
     this.toolTips = new System.Windows.Forms.ToolTip(components);

     // Padding
     this.DockPadding.All = 5;
     // fcTabControl
     this.Name = "fcTabControl";
   }

   protected override bool IsInputKey(Keys keyData)
   {
     if ((int)(keyData & Keys.Control) > 0)
       {
       // Ctrl+PageDown, Ctrl+PageUp, Ctrl+Tab and Ctrl+Shift+Tab are kept out of normal input
       // so that ProcessDialogKey handles them.
       if (keyData == (Keys.PageDown | Keys.Control))
         return false;
       if (keyData == (Keys.PageUp | Keys.Control))
         return false;
       if (keyData == (Keys.Tab | Keys.Control))
         return false;
       if (keyData == (Keys.Tab | Keys.Shift | Keys.Control))
       return false;
       }
     return base.IsInputKey(keyData);
   }
   [Browsable(true), Category("Appearance")]
   public virtual Size ItemSize
   {
     get
     {
       return itemSize;
     }
     set
     {
       itemSize = value;
       ComputeLayout();
     }
   }
   [Browsable(true), Category("Appearance")]
   public virtual bool MultiLine
   {
     get
     {
       return multiline;
     }
     set
     {
       multiline = value;
       ComputeLayout();
     }
   }
   protected override void OnControlAdded(ControlEventArgs e)
   {
     if (e.Control is fcTabPage)
     {
       // Registers a page added through Controls in TabPages as well.
       this.TabPages.Add(e.Control);
     }
     base.OnControlAdded(e);
   }

   protected override void OnMouseDown(MouseEventArgs e)
   {
     Control ctl;
     base.OnMouseDown(e);
     // A result equal to this means no tab was hit, so the click is ignored.
     ctl = this.HitTest(new Point(e.X, e.Y));
     if (object.ReferenceEquals(ctl, this))
     {
       return;
     }
     this.SelectedTab = ctl as fcTabPage;
     if (this.DesignMode)
     {
       ISelectionService selsvc;
       ArrayList comps;
       // At design time, pushes the clicked page into the designer's selection so it becomes the
       // selected component.
       selsvc = GetService(typeof(ISelectionService)) as ISelectionService;
       comps = new ArrayList();
       comps.Add(ctl);
       if (selsvc == null)
       {
         MessageBox.Show("No ISelectionService");
         return;
       }
       selsvc.SetSelectedComponents(comps, SelectionTypes.Click);
     }
   }
   protected override void OnMouseMove(MouseEventArgs e)
   {
     base.OnMouseMove(e);
     // Hand cursor over a tab; null clears this control's own cursor elsewhere.
     this.Cursor = (this.HitTest(new Point(e.X, e.Y)) == this) ? null : Cursors.Hand;
   }

   protected override void OnPaint(PaintEventArgs e)
   {
     Rectangle tabLoc;
     Brush b;
     Size sz;
     int x, y;
     Bitmap bmp;
     base.OnPaint(e);
     // Left and Right rotate the whole drawing about the origin, so the tab rectangles are drawn
     // in rotated space.
     switch (alignment)
     {
       case TabAlignment.Left:
         e.Graphics.RotateTransform(-90);
         break;
       case TabAlignment.Right:
         e.Graphics.RotateTransform(90);
         break;
       case TabAlignment.Top:
         break;
       case TabAlignment.Bottom:
         break;
     }
     foreach (fcTabPage tp in tabs)
     {
       tabLoc = tp.tab;
       // The selected tab takes its page's BackColor so it blends with the page body; others use
       // the strip's BackColor.
       b = tp.selected ? new SolidBrush(tp.BackColor) : new SolidBrush(this.BackColor);
       e.Graphics.FillRectangle(b, tabLoc);
       x = tabLoc.X;
       y = tabLoc.Y;
       // A page Bitmap takes precedence; the ImageList is used only when ImageIndex is within its
       // image count.
       bmp = tp.Bitmap;
       if (bmp != null)
       {
         sz = bmp.Size;
         // Horizontal image placement with a 4 px inset: for a 100-wide tab and a 16-wide image,
         // left adds 4, center adds 42, right adds 80.
         switch (this.imagealign)
         {
           case ContentAlignment.TopLeft:
             x += 4;
             break;
           case ContentAlignment.MiddleLeft:
             x += 4;
             break;
           case ContentAlignment.BottomLeft:
             x += 4;
             break;
           case ContentAlignment.TopCenter:
           case ContentAlignment.MiddleCenter:
           case ContentAlignment.BottomCenter:
             x += (tabLoc.Width - sz.Width) / 2;
             break;
           case ContentAlignment.TopRight:
           case ContentAlignment.MiddleRight:
           case ContentAlignment.BottomRight:
             x += tabLoc.Width - sz.Width - 4;
             break;
         }
         // Vertical placement uses a 2 px inset at top and bottom and centering for Middle.
         switch (this.imagealign)
         {
           case ContentAlignment.TopLeft:
           case ContentAlignment.TopCenter:
           case ContentAlignment.TopRight:
             y += 2;
             break;
           case ContentAlignment.MiddleLeft:
           case ContentAlignment.MiddleCenter:
           case ContentAlignment.MiddleRight:
             y += (tabLoc.Height - sz.Height) / 2;
             break;
           case ContentAlignment.BottomLeft:
           case ContentAlignment.BottomCenter:
           case ContentAlignment.BottomRight:
             y += tabLoc.Height - sz.Height - 2;
             break;
         }
         e.Graphics.DrawImage(bmp, x, y);
         // Resets the origin so the text is positioned from the tab corner independently of the
         // image.
         x = tabLoc.X;
         y = tabLoc.Y;
       }
       else if (imagelist != null && imagelist.Images.Count > tp.ImageIndex && tp.ImageIndex >= 0)
       {
         sz = imagelist.ImageSize;
         switch (this.imagealign)
         {
           case ContentAlignment.TopLeft:
             x += 4;
             break;
           case ContentAlignment.MiddleLeft:
             x += 4;
             break;
           case ContentAlignment.BottomLeft:
             x += 4;
             break;
           case ContentAlignment.TopCenter:
           case ContentAlignment.MiddleCenter:
           case ContentAlignment.BottomCenter:
             x += (tabLoc.Width - sz.Width) / 2;
             break;
           case ContentAlignment.TopRight:
           case ContentAlignment.MiddleRight:
           case ContentAlignment.BottomRight:
             x += tabLoc.Width - sz.Width - 4;
             break;
         }
         switch (this.imagealign)
         {
           case ContentAlignment.TopLeft:
           case ContentAlignment.TopCenter:
           case ContentAlignment.TopRight:
             y += 2;
             break;
           case ContentAlignment.MiddleLeft:
           case ContentAlignment.MiddleCenter:
           case ContentAlignment.MiddleRight:
             y += (tabLoc.Height - sz.Height) / 2;
             break;
           case ContentAlignment.BottomLeft:
           case ContentAlignment.BottomCenter:
           case ContentAlignment.BottomRight:
             y += tabLoc.Height - sz.Height - 2;
             break;
         }
         imagelist.Draw(e.Graphics, x, y, tp.ImageIndex);
         x = tabLoc.X;
         y = tabLoc.Y;
       }
       sz = tp.TextSize(tabLoc.Width, false);
       switch (this.textalign)
       {
         case ContentAlignment.TopLeft:
           x += 4;
           break;
         case ContentAlignment.MiddleLeft:
           x += 4;
           break;
         case ContentAlignment.BottomLeft:
           x += 4;
           break;
         case ContentAlignment.TopCenter:
         case ContentAlignment.MiddleCenter:
         case ContentAlignment.BottomCenter:
           x += (tabLoc.Width - sz.Width) / 2;
           break;
         case ContentAlignment.TopRight:
         case ContentAlignment.MiddleRight:
         case ContentAlignment.BottomRight:
           x += tabLoc.Width - sz.Width - 4;
           break;
       }
       switch (this.textalign)
       {
         case ContentAlignment.TopLeft:
         case ContentAlignment.TopCenter:
         case ContentAlignment.TopRight:
           y += 2;
           break;
         case ContentAlignment.MiddleLeft:
         case ContentAlignment.MiddleCenter:
         case ContentAlignment.MiddleRight:
           y += (tabLoc.Height - sz.Height) / 2;
           break;
         case ContentAlignment.BottomLeft:
         case ContentAlignment.BottomCenter:
         case ContentAlignment.BottomRight:
           y += tabLoc.Height - sz.Height - 2;
           break;
       }
       // Disabled pages draw their text in the system gray text color.
       b = new SolidBrush(tp.Enabled ? tp.ForeColor : SystemColors.GrayText);
       e.Graphics.DrawString(tp.Text, tp.selected ? new Font(this.Font, FontStyle.Bold) : this.Font, b, x, y);
       // Border lines are drawn only for Top alignment; the other sides get fills, images and text
       // but no outline.
       switch (alignment)
       {
         case TabAlignment.Top:
           if (tp.selected)
           {
             // The selected tab gets a raised outline with light left and top edges, dark right
             // edges, and a baseline running from the control's left to the tab and on from the
             // tab to the right, leaving a gap under the tab so it joins its page.
             e.Graphics.DrawLine(SystemPens.ControlLight, 0, tabLoc.Bottom - 1, tabLoc.Left, tabLoc.Bottom - 1);
             e.Graphics.DrawLine(SystemPens.ControlLight, tabLoc.Left, tabLoc.Bottom - 1, tabLoc.Left, tabLoc.Top);
             e.Graphics.DrawLine(SystemPens.ControlLight, tabLoc.Left, tabLoc.Top, tabLoc.Right, tabLoc.Top);
             e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, tabLoc.Bottom, tabLoc.Left + 1, tabLoc.Bottom);
             e.Graphics.DrawLine(SystemPens.ControlLightLight, tabLoc.Left + 1, tabLoc.Bottom, tabLoc.Left + 1, tabLoc.Top + 1);
             e.Graphics.DrawLine(SystemPens.ControlLightLight, tabLoc.Left + 1, tabLoc.Top + 1, tabLoc.Right - 1, tabLoc.Top + 1);
             e.Graphics.DrawLine(SystemPens.ControlDark, tabLoc.Right - 1, tabLoc.Top + 1, tabLoc.Right - 1, tabLoc.Bottom - 1);
             e.Graphics.DrawLine(SystemPens.ControlDarkDark, tabLoc.Right, tabLoc.Top, tabLoc.Right, tabLoc.Bottom);
             e.Graphics.DrawLine(SystemPens.ControlLight, tabLoc.Right, tabLoc.Bottom - 1, this.Right, tabLoc.Bottom - 1);
             e.Graphics.DrawLine(SystemPens.ControlLightLight, tabLoc.Right, tabLoc.Bottom, this.Right, tabLoc.Bottom);
           }
           else
           {
             // Unselected tabs get only a dark separator one pixel right of their rectangle.
             e.Graphics.DrawLine(SystemPens.ControlDark, tabLoc.Right + 1, tabLoc.Top + 1, tabLoc.Right + 1, tabLoc.Bottom - 1);
           }
           break;
       }
     }
   }
   [Browsable(true), Category("Appearance")]
   public virtual System.Drawing.Point Padding
   {
     get
     {
       return padding;
     }
     set
     {
       int pad;
       // The strip edge gets item height times rows: Top alignment with height 21 and 2 rows sets
       // Top to 42, Left and Right to X, and Bottom to Y.
       pad = this.itemSize.Height * rowcount;
       this.DockPadding.Left = (alignment == TabAlignment.Left ? pad : value.X);
       this.DockPadding.Right = alignment == TabAlignment.Right ? pad : value.X;
       this.DockPadding.Top = (alignment == TabAlignment.Top ? pad : value.Y);
       this.DockPadding.Bottom = alignment == TabAlignment.Bottom ? pad : value.Y;
       this.padding = value;
       this.Refresh();
     }
   }
   protected override bool ProcessDialogKey(Keys keyData)
   {
     int key;
     string str;
     int i;
     int start;
     string name;
     if ((int)(keyData & Keys.Control) > 0)
     {
       if (keyData == (Keys.PageDown | Keys.Control))
       {
         // Ctrl+PageDown and Ctrl+Tab step forward and wrap from the last tab to index 0;
         // Ctrl+PageUp and Ctrl+Shift+Tab step back and wrap from index 0 to the last.
         if (SelectedIndex < tabs.Count - 1)
         {
           SelectedIndex += 1;
         }
         else
         {
           SelectedIndex = 0;
         }
         return true;
       }
       else if (keyData == (Keys.PageUp | Keys.Control))
       {
         if (SelectedIndex > 0)
         {
           SelectedIndex -= 1;
         }
         else
         {
           SelectedIndex = tabs.Count - 1;
         }
         return true;
       }
       else if (keyData == (Keys.Tab | Keys.Control))
       {
         if (SelectedIndex < tabs.Count - 1)
         {
           SelectedIndex += 1;
         }
         else
         {
           SelectedIndex = 0;
         }
         return true;
       }
       else if (keyData == (Keys.Tab | Keys.Shift | Keys.Control))
       {
         if (SelectedIndex > 0)
         {
           SelectedIndex -= 1;
         }
         else
         {
           SelectedIndex = tabs.Count - 1;
         }
         return true;
       }
     }
   else if ((int)(keyData & Keys.Alt) > 0)
     {
       if ((keyData & Keys.Shift) == 0 && (keyData & Keys.Control) == 0 && tabs.Count > 0)
       {
         // XOR strips the Alt bit, leaving the key code; for letter keys that code matches the
         // uppercase character, which is why the page text is uppercased before comparing.
         key = (int)keyData ^ (int)Keys.Alt;;
         str = "&" + (char)key;;
         // The search begins just after the current tab, wraps, and checks the current tab last;
         // with nothing selected it begins at index 0.
         start = SelectedIndex < 0 ? tabs.Count - 1 : SelectedIndex;
         i = start;
         do
         {
           if ((i = i + 1) >= tabs.Count)
           {
             i = 0;
           }
           name = TabPages[i].Text.ToUpper();
           // Matches a text starting with the letter or containing the mnemonic "&letter": from
           // index 0 of "&File" and "Edit", Alt+E selects index 1.
           if (name.StartsWith(str.Substring(1)) || name.IndexOf(str) >= 0)
           {
             SelectedIndex = i;
             return true;
           }
         }
         
         while(i != start);
       }
     }
     // Keys not consumed above go to the base dialog-key handling.
     return base.ProcessDialogKey(keyData);
   }
   [Browsable(false)]
   public virtual int RowCount
   {
     get
     {
       return rowcount;
     }
   }
   [Browsable(false)]
   public virtual int SelectedIndex
   {
     get
     {
       return tabs.IndexOf(SelectedTab);
     }
     set
     {
       if (tabs.Count == 0)
       {
         SelectedTab = null;
         return;
       }
       // Out-of-range values fall back to the first tab: 7 with 3 tabs selects index 0.
       if (value < 0 || value >= tabs.Count)
         value = 0;
       SelectedTab = tabs[value];
     }
   }
   [Browsable(true)]
   public virtual fcTabPage SelectedTab
   {
     get
     {
       return this.selectedtab;
     }
     set
     {
       // Reselecting the current page raises no event and causes no layout.
       if (selectedtab == value)
         return;
       if ((this.SelectedIndexChanged != null))
       {
         IndexChangedArgs icea;
         icea = new IndexChangedArgs();
         icea.oldPage = selectedtab;
         icea.newPage = value;
         this.SelectedIndexChanged(this, icea);
         this.selectedtab = icea.newPage;
       }
       else
       {
         this.selectedtab = value;
       }
       // Layout refreshes every page's selected flag and brings the new page to the front.
       this.ComputeLayout();
     }
   }
   [Category("Appearance"), Browsable(true)]
   public virtual bool ShowToolTips
   {
     get
     {
       return showtooltips;
     }
     set
     {
       showtooltips = value;
       ComputeLayout();
     }
   }
   [Browsable(true), Category("Appearance")]
   public virtual TabSizeMode SizeMode
   {
     get
     {
       return sizemode;
     }
     set
     {
       sizemode = value;
       ComputeLayout();
     }
   }
   [Browsable(false)]
   public virtual int TabCount
   {
     get
     {
       int Z;
       Z = 0;
       // Counts fcTabPage children of Controls, not entries in TabPages.
       foreach (Control ctl in this.Controls)
       {
         if (ctl is fcTabPage)
         {
           Z += 1;
         }
       }
       return Z;
     }
   }
   [Browsable(true), Category("Appearance")]
   public virtual ContentAlignment TextAlign
   {
     get
     {
       return textalign;
     }
     set
     {
       textalign = value;
       // Only repaints, since text placement is computed inside OnPaint.
       this.Refresh();
     }
   }
   /// <summary>
   /// Hidden from designer serialization.
   /// </summary>
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
   public fcTabPageCollection TabPages
   {
     get
     {
       return tabs;
     }
   }
 }
}
