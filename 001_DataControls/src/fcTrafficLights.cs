/*
 * Shows a three-lamp traffic light made of six icon buttons on a transparent bar. Each lamp
 * position holds a coloured button and a grey button at the same location, and the status decides
 * which of the pair is in front. SetStatus reorders those pairs; it is called by the status-taking
 * constructor and by the Status property, while the parameterless constructor simply puts every
 * grey button on top. Only the coloured buttons have Click handlers, and each raises its event
 * only while that button's MouseHoverEffect flag is true; the ...Enabled properties expose that
 * flag. Optional caption text is painted centred over each coloured button, and a designer for the
 * transparent bar adds an Insert Button verb and a dashed design-time border.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;

namespace DataControls
{
	public class fcTrafficLights : System.Windows.Forms.UserControl
	{
		#region Form Controls
		/// <summary>
		/// Bar that hosts all six buttons; IconSize centres it vertically inside this control.
		/// </summary>
		internal fcTransparentBar tb;
		/// <summary>
		/// Each coloured button shares its location with the grey button of the same lamp, so
		/// z-order alone decides which one is visible and clickable.
		/// </summary>
		internal fcTransparentButton tbrRed;
		internal fcTransparentButton tbrGrey;
		internal fcTransparentButton tbaAmber;
		internal fcTransparentButton tbgGreen;
		internal fcTransparentButton tbaGrey;
		internal fcTransparentButton tbgGrey;
		#endregion

		private System.ComponentModel.Container components = null;

		#region Events

        /// <summary>
        /// Each event is raised only from its coloured button's Click handler, and only while that
        /// button's MouseHoverEffect is true.
        /// </summary>
        public event LightClicked GreenLightClicked;
        public event LightClicked AmberLightClicked;
        public event LightClicked RedLightClicked;
        #endregion

        /// <summary>
        /// Values other than Green, Amber and Red, including AllOff, fall to the default branch of
        /// SetStatus and show all three lamps grey.
        /// </summary>
        public enum TLStatus
        {
            AllOff = 0,
            Green = 1,
            Amber = 2,
            Red = 3
        }

        public delegate void LightClicked();

        /// <summary>
        /// Each value is a pixel edge length used as both width and height, so Medium gives 32 by
        /// 32 buttons and a minimum control width of 96.
        /// </summary>
        public enum tlIconSize
        {
            Small = 16,
            Medium = 32,
            Large = 48
        }

        internal tlIconSize iconSize = tlIconSize.Medium;
        /// <summary>
        /// Not set by the parameterless constructor, so it keeps the default AllOff, which matches
        /// the all-grey z-order set there.
        /// </summary>
        internal TLStatus status;

        /// <summary>
        /// Starting empty rather than null lets the paint handlers read Length before any caption
        /// is assigned.
        /// </summary>
        internal string greenText = "";
        internal string amberText = "";
        internal string redText = "";

        /// <summary>
        /// Applied to the Graphics in each paint handler before the caption is measured and drawn.
        /// </summary>
        private TextRenderingHint trhRenderHint = TextRenderingHint.ClearTypeGridFit;


        public fcTrafficLights()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Putting all three grey buttons on top gives the all-off look, and because the grey
            // buttons have no Click handler, clicks raise no event.
            this.tbgGrey.BringToFront();
            this.tbaGrey.BringToFront();
            this.tbrGrey.BringToFront();

            this.tbgGrey.Top = 0;
            this.tbaGrey.Top = 0;
            this.tbrGrey.Top = 0;

            this.tbgGreen.Top = 0;
            this.tbaAmber.Top = 0;
            this.tbrRed.Top = 0;

        }

        /// <summary>
        /// Unlike the parameterless constructor, the status argument drives the initial z-order
        /// through SetStatus and is stored in the status field.
        /// </summary>
        public fcTrafficLights(TLStatus status)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.tbgGrey.BringToFront();
            this.tbaGrey.BringToFront();
            this.tbrGrey.BringToFront();

            SetStatus(status);

        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when called from Dispose(); the base call runs
			// in both cases.
			if( disposing )
			{
				if (components != null) 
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(fcTrafficLights));
            this.tb = new DataControls.fcTransparentBar();
            this.tbaGrey = new DataControls.fcTransparentButton();
            this.tbrGrey = new DataControls.fcTransparentButton();
            this.tbaAmber = new DataControls.fcTransparentButton();
            this.tbrRed = new DataControls.fcTransparentButton();
            this.tbgGreen = new DataControls.fcTransparentButton();
            this.tbgGrey = new DataControls.fcTransparentButton();
            this.tb.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb
            // 
            this.tb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.tb.Controls.Add(this.tbaGrey);
            this.tb.Controls.Add(this.tbrGrey);
            this.tb.Controls.Add(this.tbaAmber);
            this.tb.Controls.Add(this.tbrRed);
            this.tb.Controls.Add(this.tbgGrey);
            this.tb.Controls.Add(this.tbgGreen);
            this.tb.Location = new System.Drawing.Point(0, 0);
            this.tb.Name = "tb";
            this.tb.Size = new System.Drawing.Size(96, 32);
            this.tb.TabIndex = 7;
            // 
            // tbaGrey
            // 
            this.tbaGrey.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.tbaGrey.Border = System.Windows.Forms.BorderStyle.None;
            this.tbaGrey.ButtonText = "";
            this.tbaGrey.Icon = ((System.Drawing.Icon)(resources.GetObject("tbaGrey.Icon")));
            this.tbaGrey.Location = new System.Drawing.Point(32, 0);
            this.tbaGrey.MouseHoverEffect = false;
            this.tbaGrey.Name = "tbaGrey";
            this.tbaGrey.Shortcut = System.Windows.Forms.Shortcut.None;
            this.tbaGrey.Size = new System.Drawing.Size(32, 32);
            this.tbaGrey.State = System.Windows.Forms.Border3DStyle.Flat;
            this.tbaGrey.TabIndex = 1;
            this.tbaGrey.Tooltip = null;
            // 
            // tbrGrey
            // 
            this.tbrGrey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.tbrGrey.Border = System.Windows.Forms.BorderStyle.None;
            this.tbrGrey.ButtonText = "";
            this.tbrGrey.Icon = ((System.Drawing.Icon)(resources.GetObject("tbrGrey.Icon")));
            this.tbrGrey.Location = new System.Drawing.Point(64, 0);
            this.tbrGrey.MouseHoverEffect = false;
            this.tbrGrey.Name = "tbrGrey";
            this.tbrGrey.Shortcut = System.Windows.Forms.Shortcut.None;
            this.tbrGrey.Size = new System.Drawing.Size(32, 32);
            this.tbrGrey.State = System.Windows.Forms.Border3DStyle.Flat;
            this.tbrGrey.TabIndex = 2;
            this.tbrGrey.Tooltip = null;
            // 
            // tbaAmber
            // 
            this.tbaAmber.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.tbaAmber.Border = System.Windows.Forms.BorderStyle.None;
            this.tbaAmber.ButtonText = "";
            this.tbaAmber.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tbaAmber.Icon = ((System.Drawing.Icon)(resources.GetObject("tbaAmber.Icon")));
            this.tbaAmber.Location = new System.Drawing.Point(32, 0);
            this.tbaAmber.MouseHoverEffect = true;
            this.tbaAmber.Name = "tbaAmber";
            this.tbaAmber.Shortcut = System.Windows.Forms.Shortcut.None;
            this.tbaAmber.Size = new System.Drawing.Size(32, 32);
            this.tbaAmber.State = System.Windows.Forms.Border3DStyle.Flat;
            this.tbaAmber.TabIndex = 4;
            this.tbaAmber.Tooltip = null;
            this.tbaAmber.Click += new System.EventHandler(this.tbaAmber_Click);
            this.tbaAmber.Paint += new System.Windows.Forms.PaintEventHandler(this.tbaAmber_Paint);
            // 
            // tbrRed
            // 
            this.tbrRed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.tbrRed.Border = System.Windows.Forms.BorderStyle.None;
            this.tbrRed.ButtonText = "";
            this.tbrRed.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tbrRed.Icon = ((System.Drawing.Icon)(resources.GetObject("tbrRed.Icon")));
            this.tbrRed.Location = new System.Drawing.Point(64, 0);
            this.tbrRed.MouseHoverEffect = true;
            this.tbrRed.Name = "tbrRed";
            this.tbrRed.Shortcut = System.Windows.Forms.Shortcut.None;
            this.tbrRed.Size = new System.Drawing.Size(32, 32);
            this.tbrRed.State = System.Windows.Forms.Border3DStyle.Flat;
            this.tbrRed.TabIndex = 5;
            this.tbrRed.Tooltip = null;
            this.tbrRed.Click += new System.EventHandler(this.tbrRed_Click);
            this.tbrRed.Paint += new System.Windows.Forms.PaintEventHandler(this.tbrRed_Paint);
            // 
            // tbgGreen
            // 
            this.tbgGreen.Border = System.Windows.Forms.BorderStyle.None;
            this.tbgGreen.ButtonText = "";
            this.tbgGreen.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tbgGreen.Icon = ((System.Drawing.Icon)(resources.GetObject("tbgGreen.Icon")));
            this.tbgGreen.Location = new System.Drawing.Point(0, 0);
            this.tbgGreen.MouseHoverEffect = true;
            this.tbgGreen.Name = "tbgGreen";
            this.tbgGreen.Shortcut = System.Windows.Forms.Shortcut.None;
            this.tbgGreen.Size = new System.Drawing.Size(32, 32);
            this.tbgGreen.State = System.Windows.Forms.Border3DStyle.Flat;
            this.tbgGreen.TabIndex = 3;
            this.tbgGreen.Tooltip = null;
            this.tbgGreen.Click += new System.EventHandler(this.tbgGreen_Click);
            this.tbgGreen.Paint += new System.Windows.Forms.PaintEventHandler(this.tbgGreen_Paint);
            // 
            // tbgGrey
            // 
            this.tbgGrey.Border = System.Windows.Forms.BorderStyle.None;
            this.tbgGrey.ButtonText = "";
            this.tbgGrey.Icon = ((System.Drawing.Icon)(resources.GetObject("tbgGrey.Icon")));
            this.tbgGrey.Location = new System.Drawing.Point(0, 0);
            this.tbgGrey.MouseHoverEffect = false;
            this.tbgGrey.Name = "tbgGrey";
            this.tbgGrey.Shortcut = System.Windows.Forms.Shortcut.None;
            this.tbgGrey.Size = new System.Drawing.Size(32, 32);
            this.tbgGrey.State = System.Windows.Forms.Border3DStyle.Flat;
            this.tbgGrey.TabIndex = 0;
            this.tbgGrey.Tooltip = null;
            // 
            // fcTrafficLights
            // 
            this.Controls.Add(this.tb);
            this.Name = "fcTrafficLights";
            this.Size = new System.Drawing.Size(96, 32);
            this.tb.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Keeps the control at least one icon high and three icons wide; with Medium, a resize to
        /// 80 by 20 becomes 96 by 32. Setting Height or Width here raises another resize, which
        /// stops because the limits are then met.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (this.Height < (int)iconSize)
            {
                this.Height = (int)iconSize;
            }

            if (this.Width <= 3 * (int)iconSize)
            {
                this.Width = 3 * (int)iconSize;
            }
        }

        /// <summary>
        /// A click gives no event while the lamp is disabled through GreenLightEnabled, even though
        /// the button still receives it.
        /// </summary>
        private void tbgGreen_Click(object sender, System.EventArgs e)
        {
            if (this.tbgGreen.MouseHoverEffect == true)
            {
                if (GreenLightClicked != null)
                {
                    GreenLightClicked();
                }
            }
        }

        private void tbaAmber_Click(object sender, System.EventArgs e)
        {
            if (this.tbaAmber.MouseHoverEffect == true)
            {
                if (AmberLightClicked != null)
                {
                    AmberLightClicked();
                }
            }
        }

        private void tbrRed_Click(object sender, System.EventArgs e)
        {
            if (this.tbrRed.MouseHoverEffect == true)
            {
                if (RedLightClicked != null)
                {
                    RedLightClicked();
                }
            }
        }

        /// <summary>
        /// Centres greenText on the green button: a 32-pixel button with text measured 20 wide is
        /// drawn from x = 6. Nothing is drawn for an empty caption.
        /// </summary>
        private void tbgGreen_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = trhRenderHint;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            SizeF stringSize = new SizeF();
            stringSize = e.Graphics.MeasureString(greenText, this.Font);

            if (greenText.Length > 0)
            {
                using (Brush b = new SolidBrush(this.ForeColor))
                {
                    e.Graphics.DrawString(greenText, this.Font, b,
                        (tbgGreen.Width - stringSize.Width) / 2, 
                        (tbgGreen.Height - stringSize.Height) / 2);
                }
            }
        }

        /// <summary>
        /// Same centring as the green handler, using amberText and the amber button's size.
        /// </summary>
        private void tbaAmber_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = trhRenderHint;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            SizeF stringSize = new SizeF();
            stringSize = e.Graphics.MeasureString(amberText, this.Font);

            if (amberText.Length > 0)
            {
                using (Brush b = new SolidBrush(this.ForeColor))
                {
                    e.Graphics.DrawString(amberText, this.Font, b,
                        (tbaAmber.Width - stringSize.Width) / 2, 
                        (tbaAmber.Height - stringSize.Height) / 2);
                }
            }
        }

        /// <summary>
        /// Same centring as the green handler, using redText and the red button's size.
        /// </summary>
        private void tbrRed_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = trhRenderHint;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            SizeF stringSize = new SizeF();
            stringSize = e.Graphics.MeasureString(redText, this.Font);

            if (redText.Length > 0)
            {
                using (Brush b = new SolidBrush(this.ForeColor))
                {
                    e.Graphics.DrawString(redText, this.Font, b,
                        (tbrRed.Width - stringSize.Width) / 2, 
                        (tbrRed.Height - stringSize.Height) / 2);
                }
            }
        }

        /// <summary>
        /// Only the bar's theme changes; the buttons keep their own settings.
        /// </summary>
        public void ChangeBackgroundTheme(fcTheme NewTheme)
        {
            tb.Theme = NewTheme;
        }

        /// <summary>
        /// Bringing the lit lamp's coloured button and the other two grey buttons to the front
        /// makes exactly one colour visible and clickable. Every branch brings all three lamp
        /// positions forward, so the result does not depend on the previous status.
        /// </summary>
        public void SetStatus(TLStatus status)
        {
            this.status = status;

            switch (status)
            {
                case TLStatus.Green:
                    this.tbgGreen.BringToFront();
                    this.tbaGrey.BringToFront();
                    this.tbrGrey.BringToFront();
                    break;

                case TLStatus.Amber:
                    this.tbaAmber.BringToFront();
                    this.tbgGrey.BringToFront();
                    this.tbrGrey.BringToFront();
                    break;

                case TLStatus.Red:
                    this.tbrRed.BringToFront();
                    this.tbgGrey.BringToFront();
                    this.tbaGrey.BringToFront();
                    break;

                default:
                    this.tbgGrey.BringToFront();
                    this.tbaGrey.BringToFront();
                    this.tbrGrey.BringToFront();
                    break;

            }
        }

        /// <summary>
        /// Setting the text repaints only the green button, so the new caption shows at once.
        /// </summary>
        public string GreenText
        {
            get
            {
                return greenText;
            }
            set
            {
                greenText = value;
                tbgGreen.Refresh();
            }
        }

        public string AmberText
        {
            get
            {
                return amberText;
            }
            set
            {
                amberText = value;
                tbaAmber.Refresh();
            }
        }

        public string RedText
        {
            get
            {
                return redText;
            }
            set
            {
                redText = value;
                tbrRed.Refresh();
            }
        }

        /// <summary>
        /// MouseHoverEffect serves as the enabled flag: the Click handler checks it before raising
        /// GreenLightClicked.
        /// </summary>
        public bool GreenLightEnabled
        {
            get
            {
                return tbgGreen.MouseHoverEffect;
            }
            set
            {
                tbgGreen.MouseHoverEffect = value;
            }
        }

        public bool AmberLightEnabled
        {
            get
            {
                return tbaAmber.MouseHoverEffect;
            }
            set
            {
                tbaAmber.MouseHoverEffect = value;
            }
        }

        public bool RedLightEnabled
        {
            get
            {
                return tbrRed.MouseHoverEffect;
            }
            set
            {
                tbrRed.MouseHoverEffect = value;
            }
        }

        /// <summary>
        /// Resizes all six buttons to squares of the new size and realigns amber to the centre and
        /// red to the right edge of the bar; green keeps its Left. With a 96-wide bar and Small
        /// (16), amber and its grey button move to x = 40, red and its grey button to x = 80. The
        /// bar then gets the icon height and is centred vertically, so a 32-high control puts it at
        /// Top 8.
        /// </summary>
        public tlIconSize IconSize
        {
            get
            {
                return iconSize;
            }
            set
            {
                iconSize = value;
                Size newSize = new Size((int)iconSize, (int)iconSize);

                tbgGrey.Size = newSize;
                tbaGrey.Size = newSize;
                tbrGrey.Size = newSize;

                tbgGreen.Size = newSize;
                tbaAmber.Size = newSize;
                tbrRed.Size = newSize;

                tbaAmber.Left = (tb.Width - (int)iconSize) / 2;
                tbaGrey.Left = tbaAmber.Left;
                tbrRed.Left = tb.Width - (int)iconSize;
                tbrGrey.Left = tbrRed.Left;

                tb.Height = newSize.Height;
                tb.Top = (this.Height - newSize.Height) / 2;
            }
        }

        /// <summary>
        /// The setter goes through SetStatus so the stored value and the button z-order always
        /// change together.
        /// </summary>
        public TLStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                SetStatus(value);
            }
        }
    }

    #region Designers

    /// <summary>
    /// Design-time support for fcTransparentBar: as a ParentControlDesigner it lets controls be
    /// dropped into the bar, adds a verb for inserting a button and draws a border outline.
    /// </summary>
    internal class fcTransparentBarDesigner : ParentControlDesigner
	{
		public override DesignerVerbCollection Verbs
		{
			get
			{
				return new DesignerVerbCollection(
					new DesignerVerb[]
						{
							new DesignerVerb("&Insert Button", new EventHandler(this.InsertButton))
						}
				);

			}
		}

		/// <summary>
		/// Adding the button to the designer host's container before the bar's Controls makes it a
		/// designed component rather than only a child control.
		/// </summary>
		private void InsertButton(object sender, EventArgs e)
		{
			IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			IContainer container = host.Container;
			fcTransparentBar tb = this.Control as fcTransparentBar;

			// Seeding from the current millisecond gives a different random back colour on most
			// inserts.
			Random r = new Random(DateTime.Now.Millisecond);

			fcTransparentButton tbButton = new fcTransparentButton();
			// Next(255) returns 0 to 254 for each channel.
			tbButton.BackColor = Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));

			// Dark back colours get white text so the caption stays readable; otherwise the
			// default fore colour is kept.
			if (tbButton.BackColor.GetBrightness() < 0.5)
			{
				tbButton.ForeColor = Color.White;
			}

			container.Add(tbButton);
			tb.Controls.Add(tbButton);
		}

		/// <summary>
		/// The border is drawn only as a designer adornment, so it never appears at run time.
		/// </summary>
		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			fcTransparentBar tb = this.Control as fcTransparentBar;

			DrawDesignTimeBorder(pe.Graphics, tb);

			base.OnPaintAdornments (pe);
		}

		public void DrawDesignTimeBorder(Graphics g, System.Windows.Forms.Control control)
		{
			Rectangle rectangle = control.ClientRectangle;

			Color cbg = control.BackColor;
			Color c;

			// A light back colour gets a darker dash and a dark one a lighter dash, so the outline
			// stays visible on either.
			if (cbg.GetBrightness() >= .5)
			{
				c = ControlPaint.Dark(control.BackColor);
			}
			else
			{
				c = ControlPaint.Light(control.BackColor);
			}
			Pen p = new Pen(c);
			p.DashStyle = DashStyle.Dash;
			// DrawRectangle covers width + 1 by height + 1 pixels, so shrinking by one keeps the
			// right and bottom edges inside the client area.
			rectangle.Width = rectangle.Width - 1;
			rectangle.Height = rectangle.Height - 1;
			g.DrawRectangle(p, rectangle);
			p.Dispose();


		}

	}
	#endregion

}
