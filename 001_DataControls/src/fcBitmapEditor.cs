/*
 * Shows a bitmap scaled by a zoom factor, lets the user paint on it with a one-colour brush or
 * drag out a rectangular selection, and exposes single pixels through an indexer. Mouse handlers
 * turn pointer positions into bitmap pixel coordinates by removing the scroll offset and dividing
 * by zoom; mouseX/mouseY and startX/startY are the two corners both painting and the Selection
 * property read. A timer forces a repaint every half second, and each repaint advances a counter
 * that shifts the background colour and swaps the dash offsets of two dotted pens. Pixel and
 * surface access is wrapped in lock(this).
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Threading;

namespace DataControls
{
    /// <summary>
    /// Summary description for fcBitmapEditor.
    /// </summary>
    [DefaultProperty("Image")]
    [DefaultEvent("SelectionChanged")]
    public class fcBitmapEditor : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The bitmap being edited; null until Image is set, and paint and the indexer check for
        /// that.
        /// </summary>
        private Bitmap surface = null;
        /// <summary>
        /// Bitmap pixel last under the pointer; it is also the moving corner of the selection.
        /// </summary>
        private int mouseX, mouseY;
        /// <summary>
        /// Fixed corner of the selection, placed at the pixel where a selection drag began.
        /// </summary>
        private int startX, startY;
        /// <summary>
        /// Cached from surface by the Image setter for the indexer's bounds checks and the Zoom
        /// scroll size.
        /// </summary>
        int width;
        int height;
        private Rectangle selection;
        private Rectangle pixel;
        /// <summary>
        /// The white and black dotted pens are offset by one dot from each other, so the outline
        /// shows on light and dark pixels alike.
        /// </summary>
        private Pen selection1;
        private Pen selection2;
        private Color color = Color.Empty;
        /// <summary>
        /// Incremented on each paint; its low bit animates the dashes and its other bits pick the
        /// background colour.
        /// </summary>
        private int counter = 0;
        private LinearGradientBrush lgb;
        private System.Windows.Forms.Timer timer1;
        private float zoom = 1;
        private Tools mode = Tools.Brush;

        /// <include file='docs/BitmapEditor.xml' path='BitmapEditor/Selection/*'/>
        public event System.EventHandler SelectionChanged;

  

        public fcBitmapEditor()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Goes through the Image setter so width, height and the scroll size are set from the
            // embedded bitmap.
            Image = new System.Drawing.Bitmap(typeof(fcBitmapEditor), "Theme.background.bmp");

            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            
            selection1 = new Pen(Color.White,1);
            selection1.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            selection1.DashOffset=0;
            selection2 = new Pen(Color.Black,1);
            selection2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            selection2.DashOffset=1;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
                
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer1.Enabled=true;
            this.timer1.Interval=500;
            this.timer1.Tick+=new EventHandler(this.timer1_Tick);
            this.Name="fcBitmapEditor";
            this.Size = new System.Drawing.Size(224, 168);
            this.MouseUp+=new MouseEventHandler(this.fcBitmapEditor_MouseUp);
            this.MouseMove+=new MouseEventHandler(this.fcBitmapEditor_MouseMove);
            this.MouseDown+=new MouseEventHandler(this.fcBitmapEditor_MouseDown);            
        }
        #endregion

        /// <summary>
        /// Gets or sets the value of the control.
        /// </summary>
        /// <value>The drawing colour of the control.</value>
        /// <preliminary/>
        public Color Color
        {
            // Brush colour used by painting in Brush mode; assigning it raises no event and
            // repaints nothing.
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        private void fcBitmapEditor_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Example: at zoom 4 with AutoScrollPosition.X of -40, e.X 10 maps to (10 + 40) / 4 =
            // bitmap x 12.
            int pX = e.X - AutoScrollPosition.X;
            int pY = e.Y - AutoScrollPosition.Y;

            pX = (int) (pX / zoom);
            pY = (int) (pY / zoom);

            // Moves within the same bitmap pixel return here, so no drawing is repeated and
            // SelectionChanged is not raised.
            if(pX == mouseX && pY == mouseY) {
                return;
            }

            switch(mode){
                case Tools.Selection:
                    // Only the moving corner follows the pointer; startX/startY stay where the
                    // drag began.
                    if(e.Button == MouseButtons.Left) {
                        mouseX = pX;
                        mouseY = pY;
                        Invalidate();
                    }
                    break;
                case Tools.Brush:
                    if(e.Button == MouseButtons.Left) {
                        Graphics gibmp = Graphics.FromImage(surface);
                        // SourceCopy writes the brush colour, alpha included, over the pixels
                        // instead of blending with them.
                        gibmp.CompositingMode=CompositingMode.SourceCopy;
                        // Pen width is 1 / zoom + 1 bitmap pixels: 2 at zoom 1, 1.25 at zoom 4.
                        Pen p = new Pen(color, 1 / zoom +1);

                        // Joins the previous pixel to the current one, so a fast drag leaves a
                        // continuous stroke rather than gaps.
                        gibmp.DrawLine(p, mouseX, mouseY, pX, pY);
                        
                        gibmp = null;
                        p = null;
                    }
                    Invalidate();
                    mouseX = pX;
                    mouseY = pY;
                    // In Brush mode both corners follow the pointer, so Selection collapses to the
                    // single pixel under it.
                    startX = pX;
                    startY = pY;
                    break;
            }
            OnSelectionChanged();

        }

        private void fcBitmapEditor_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Runs the move logic first so mouseX/mouseY hold the clicked pixel before painting or
            // starting a selection.
            fcBitmapEditor_MouseMove(sender, e);
            if(mode == Tools.Brush && e.Button == MouseButtons.Left) {
                // If the pointer was already on the recorded pixel the move call returned before
                // drawing, so this paints the clicked pixel directly.
                this[mouseX, mouseY] = color;
            }
            
            if(mode != Tools.Selection) {
                return;
            }

            // Puts the fixed corner on the clicked pixel, beginning a new one-pixel selection.
            startX = mouseX;
            startY = mouseY;
            Invalidate();
        }

        private void fcBitmapEditor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Records the release position so a selection ends on the pixel where the button was
            // let go.
            fcBitmapEditor_MouseMove(sender, e);
        }

        /// <include file='docs/BitmapEditor.xml' path='BitmapEditor/Image/*'/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Bitmap Image
        {
            get
            {
                return surface;
            }
            set
            {
                lock(this)
                {
                    // Value must be non-null, since MakeTransparent is called on it right after.
                    surface = value;
                    surface.MakeTransparent(Color.Empty);
                    width = surface.Width;
                    height = surface.Height;
                    // Reassigning the current zoom recomputes AutoScrollMinSize for the new
                    // bitmap's dimensions.
                    Zoom = zoom;
                    Invalidate();
                }
            }
        }

        public Tools Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }


        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {

            lock(this) {
                counter++;

                e.Graphics.ResetTransform();

                // Example: counter 19 gives red 3 * 16 = 48 and green 16; green's 16 bit is set,
                // so red becomes 240 - 48 = 192.
                int red = (counter & 15)*16;
                int green = (counter & 240);
                int blue = (counter & 3840)>>8;
                if((blue & 16) > 0) {
                    green = 240 - green;
                }
                if((green & 16) > 0) {
                    red = 240 - red;
                }

                e.Graphics.Clear(Color.FromArgb(red , green , blue));

                // Nearest-neighbour keeps each enlarged pixel a sharp square; bilinear smooths the
                // image at zoom 1 or below.
                if(Zoom > 1) {
                    e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                } else {
                    e.Graphics.InterpolationMode = InterpolationMode.Bilinear;
                }

                if(surface == null) {
                    return;
                }
                try 
                {
                    
                    // Translate then scale, so bitmap pixel x lands at scroll offset plus x times
                    // zoom; the outlines below are drawn in bitmap coordinates and scale with it.
                    e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
                    e.Graphics.ScaleTransform(zoom, zoom);
                    e.Graphics.DrawImage(surface, 0, 0);



                    int left = (mouseX > startX) ? startX : mouseX;
                    int right = (mouseX > startX) ? mouseX : startX;

                    int top = (mouseY > startY) ? startY : mouseY;
                    int bottom = (mouseY > startY) ? mouseY : startY;

                    // The + 1 makes both corner pixels inclusive: corners x 2 and 5 give left 2
                    // and width 4, covering pixels 2 to 5.
                    selection = new Rectangle(left, top, right-left + 1, bottom-top + 1);
                    pixel = new Rectangle(mouseX, mouseY, 1, 1);


                    Rectangle[] rects = new Rectangle[]{selection, pixel};
                    
                    // Offsets flip between 0 and 1 on each paint, so with the timer the dots
                    // appear to crawl around the outline.
                    selection1.DashOffset= (counter & 1);
                    e.Graphics.DrawRectangles(selection1, rects);
                    selection2.DashOffset= 1 - (counter & 1);
                    e.Graphics.DrawRectangles(selection2, rects);

                } catch {
                }   
            }
        }

        /// <include file='docs/BitmapEditor.xml' path='BitmapEditor/OnSelectionChanged/*'/>
        protected virtual void OnSelectionChanged() {
            lock(this) {
                // Raised under the same lock as painting and pixel access.
                if(SelectionChanged != null) SelectionChanged(this, new EventArgs());
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Rectangle r = new Rectangle(0, 0, this.Width - 16, this.Height - 16);
            // Brush covers the client area less 16 pixels each way, with its gradient at 12
            // degrees.
            lgb = new LinearGradientBrush(r, Color.Black, Color.White, 12, true);

            // Seven hue stops about a sixth apart, starting and ending on red so the spectrum
            // wraps around.
            ColorBlend cb = new ColorBlend(7);
            cb.Colors[0] = Color.Red;
            cb.Colors[1] = Color.Yellow;
            cb.Colors[2] = Color.Green;
            cb.Colors[3] = Color.Cyan;
            cb.Colors[4] = Color.Blue;
            cb.Colors[5] = Color.Magenta;
            cb.Colors[6] = Color.Red;

            cb.Positions[0] = 0.000F;
            cb.Positions[1] = 0.167F;
            cb.Positions[2] = 0.333F;
            cb.Positions[3] = 0.500F;
            cb.Positions[4] = 0.666F;
            cb.Positions[5] = 0.833F;
            cb.Positions[6] = 1.0000F;

            lgb.InterpolationColors = cb;
        }




        /// <include file='docs/BitmapEditor.xml' path='BitmapEditor/Selection/*'/>
        public virtual Rectangle Selection
        {
            get {
                // Normalises the two corners as OnPaint does, so the rectangle is valid whichever
                // way the drag went.
                int left = (mouseX > startX) ? startX : mouseX;
                int right = (mouseX > startX) ? mouseX : startX;

                int top = (mouseY > startY) ? startY : mouseY;
                int bottom = (mouseY > startY) ? mouseY : startY;
                return new Rectangle(left, top, right-left + 1, bottom-top+1);

            }
            set {
                startX = value.Left;
                startY = value.Top;
                // Right and Bottom lie one past the last pixel, so subtracting 1 stores the
                // inclusive corner: Rectangle(2, 3, 4, 5) sets corners (2, 3) and (5, 7) and reads
                // back unchanged.
                mouseX = value.Right - 1;
                mouseY = value.Bottom - 1;
                Invalidate();
            }
        }


        /// <include file='docs/BitmapEditor.xml' path='BitmapEditor/this/*'/>
        public Color this[int x, int y] {
            get {
                lock(this) {
                    // Reads with no surface or outside the bitmap return Color.Empty instead of
                    // throwing.
                    if(surface == null) {
                        return Color.Empty;
                    }
                    if(x < 0 || x >= width) {
                        return Color.Empty;
                    }
                    if(y < 0 || y >= height) {
                        return Color.Empty;
                    }
                    try
                    {
                        return surface.GetPixel(x, y);
                    }
                    catch (Exception ex)
                    {
                        // A GetPixel failure shows a message box with the coordinates and yields
                        // Color.Empty.
                        MessageBox.Show("GetPixel("+x.ToString() +","+ y.ToString() +")", ex.Message);
                        return Color.Empty;
                    }
                }

            }
            set {
                lock(this) {
                    // Writes with no surface or outside the bitmap are silently ignored.
                    if(surface == null) {
                        return;
                    }
                    if(x < 0 || x >= width) {
                        return;
                    }
                    if(y < 0 || y >= height) {
                        return;
                    }
                    surface.SetPixel(x, y, value);
                    Invalidate();
                }
            }
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // This repaint every 500 ms is what animates the dashes and the background colour.
            Invalidate();
        }

        private int toBitmapX(int x) {
            // Same screen-to-bitmap mapping as the mouse handlers, truncated to whole pixels.
            return (int) ((x - AutoScrollPosition.X) / zoom);
        }

        private int toBitmapY(int y) {
            return (int) ((y - AutoScrollPosition.Y) / zoom);
        }

        private int toScreenX(int x) {
            // Scales only; unlike toBitmapX it does not add back the scroll offset.
            return (int) (x * zoom);
        }

        private int toScreenY(int y) {
            return (int) (y * zoom);
        }


        public int X {
            // Bitmap pixel last under the pointer, which is also the moving selection corner.
            get {
                return mouseX;
            }
        }

        public int Y {
            get {
                return mouseY;
            }
        }


        public float Zoom {
            get {
                return zoom;
            }
            set {
                // Example: a 100 x 60 bitmap at zoom 2.5 gives a scroll size of 250 x 150 screen
                // pixels.
                zoom = value;
                float w = width * zoom; 
                float h = height * zoom;

                AutoScrollMinSize = new Size((int) w, (int) h);

                Invalidate();
            }
        }

        /// <include file='docs/BitmapEditor.xml' path='BitmapEditor/Tools/*'/>
        public enum Tools {
            /// <summary>
            /// Left-button drags span a rectangle between startX/startY and the pointer.
            /// </summary>
            Selection,
            /// <summary>
            /// Left-button drags paint with Color, and Selection follows the pointer's pixel.
            /// </summary>
            Brush
        }
    }
}
