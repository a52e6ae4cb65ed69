/*
 * A color picker: a group box holds a label showing a horizontal gradient from black through a
 * center color to white, and the user picks a color by clicking or dragging across it. Setting
 * CenterColor rescales the color's channels, paints the gradient into a bitmap and uses that
 * bitmap as the label's image. Mouse moves record the pointer's x position in analog. A click, or
 * a move with a button held, samples the bitmap at that x and stores the pixel as Value, raising
 * Changed only when the color differs. Setting Value in code repaints but raises no event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// Summary description for IntensitySlider.
	/// </summary>
	[DefaultProperty("Value"), DefaultEvent("Changed")]
	public class fcIntensitySlider : UserControl
	{
        private GroupBox groupBox;
		private System.Windows.Forms.Label lblHue;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        public event System.EventHandler Changed;
        /// <summary>
        /// Gradient image built by CenterColor; null until it has run, and the click handler does
        /// nothing while it is null.
        /// </summary>
        Bitmap hues;
        Color value;
        Color center;
        /// <summary>
        /// Last mouse x over the label, in label pixels; it may lie outside the bitmap and is
        /// clamped when sampled.
        /// </summary>
        int analog;

        #region Constructors
        public fcIntensitySlider()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Builds the first gradient bitmap, sized to the label's client area as the designer
            // laid it out.
            CenterColor = Color.Red;
        }
        #endregion

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			 this.groupBox = new System.Windows.Forms.GroupBox();
			 this.lblHue = new System.Windows.Forms.Label();
			 this.groupBox.SuspendLayout();
			 this.SuspendLayout();
			 // 
			 // groupBox
			 // 
			 this.groupBox.Controls.Add(this.lblHue);
			 this.groupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			 this.groupBox.Location = new System.Drawing.Point(0, 0);
			 this.groupBox.Name = "groupBox";
			 this.groupBox.Size = new System.Drawing.Size(256, 40);
			 this.groupBox.TabIndex = 6;
			 this.groupBox.TabStop = false;
			 this.groupBox.Text = "Hue";
			 // 
			 // lblHue
			 // 
			 this.lblHue.BackColor = System.Drawing.Color.Black;
			 this.lblHue.Dock = System.Windows.Forms.DockStyle.Fill;
			 this.lblHue.Location = new System.Drawing.Point(3, 16);
			 this.lblHue.Name = "lblHue";
			 this.lblHue.Size = new System.Drawing.Size(250, 21);
			 this.lblHue.TabIndex = 0;
			 this.lblHue.Click += new System.EventHandler(this.lblHue_Click);
			 this.lblHue.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblHue_MouseMove);
			 // 
			 // fcIntensitySlider
			 // 
			 this.Controls.Add(this.groupBox);
			 this.Name = "fcIntensitySlider";
			 this.Size = new System.Drawing.Size(256, 40);
			 this.groupBox.ResumeLayout(false);
			 this.ResumeLayout(false);

		}
		#endregion

        #region Properties
        public virtual Color Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Invalidate();
            }
        }
        public virtual Color CenterColor
        {
            get { return center; }
            set
            {
                // Stretches the channels so the smallest becomes 0 and the largest nearly 255. Max
                // is stored as channel+1, which keeps the divisor nonzero. Example (200,100,50):
                // min 50, max 201, scale 256/151 ≈ 1.695, giving (254,84,0). A gray such as
                // (128,128,128) gives scale 256 and becomes black.
                int[] i = new int[3]{value.R, value.G, value.B};
                int min = int.MaxValue;
                int max = int.MinValue;
                foreach (int j in i)
                {
                    if (j < min)
                        min = j;
                    if (j > max)
                        max = j + 1;
                }
                float scale = 256f / (max - min);
                for (int j = 0; j < i.Length; j++)
                {
                    i[j] = (int)((i[j] - min) * scale);
                    if (i[j] > 255)
                        i[j] = 255;
                }
                center = Color.FromArgb(i[0], i[1], i[2]);
                LinearGradientBrush lgb = new LinearGradientBrush(lblHue.ClientRectangle, Color.Black, Color.White, 0, true);
                // Three stops: black at the left edge, the normalized center color at the
                // midpoint, white at the right edge.
                ColorBlend cb = new ColorBlend(3);
                cb.Colors[0] = Color.Black; cb.Colors[1] = center; cb.Colors[2] = Color.White;
                cb.Positions[0] = 0.0f; cb.Positions[1] = 0.5f; cb.Positions[2] = 1.0f;
                lgb.InterpolationColors = cb;
                // The bitmap takes the label's client size at the moment of this call; later
                // resizing does not rebuild it.
                hues = new Bitmap(lblHue.ClientSize.Width, lblHue.ClientSize.Height);
                Graphics g = Graphics.FromImage(hues);
                g.FillRectangle(lgb, 0, 0, lblHue.ClientSize.Width, lblHue.ClientSize.Height);
                lblHue.Image = hues;
                Invalidate();
            }
        }
        protected virtual void OnChanged()
        {
            if (this.Changed != null)
                this.Changed(this, new EventArgs());
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged (e);
            groupBox.Text = this.Text;
        }
        #endregion

        #region Events
        private void lblHue_Click(object sender, EventArgs e)
        {
            if (hues == null)
                return;
            // Clamps the recorded x to 0 through width-1 so GetPixel stays inside the bitmap. The
            // sample is taken from row 1.
            int x = Math.Max(0, Math.Min(analog, hues.Width - 1));
            Color c = hues.GetPixel(x, 1);
            if (c == value)
                return;
            value = c;
            OnChanged();
        }
        private void lblHue_MouseMove(object sender, MouseEventArgs e)
        {
            // Hover alone only records x; with any button held the move acts like a click, so
            // dragging picks colors continuously.
            analog = e.X;
            if (e.Button != MouseButtons.None)
                lblHue_Click(sender, null);
        }
        #endregion

        #region Text
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public override string Text
        {
            get { return groupBox.Text; }
            set { groupBox.Text = value; }
        }
        #endregion
    }
}
