/*
 * Presents an ARGB colour picker as a dialog: red, green, blue and alpha sliders, a hue strip, an
 * intensity strip and a standard-colour set all edit the one colour held in the color field. Each
 * control's Changed handler builds a candidate colour, returns if it matches the held one, and
 * otherwise stores it and calls UpdateUI. UpdateUI then writes that colour back into every control
 * and the info label, so all controls stay in step with the most recent edit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataControls
{
    /// <summary>
    /// Dialog for choosing a colour including its alpha value.
    /// </summary>
    public class fcAlphaColorChooser : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblInfo;
        /// <summary>
        /// The one held colour that every control mirrors and that Color returns after the dialog
        /// closes.
        /// </summary>
        private System.Drawing.Color color;
        private fcSliderUpDownCombo grpRed;
        private fcSliderUpDownCombo grpGreen;
        private fcSliderUpDownCombo grpBlue;
        private fcSliderUpDownCombo grpOpacity;
        private fcHueSlider grpHue;
        private fcIntensitySlider grpIntensity;
        private fcStandardColors grpStandard;
        private fcColorPreview grpSample;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Creates the dialog.
        /// </summary>
        /// <preliminary/>
        public fcAlphaColorChooser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the designer container, if one was created, before the base form disposes
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <include file='docs/ColorChooser.xml' path='ColorChooser/InitializeComponent/*'/>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(fcAlphaColorChooser));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.grpRed = new fcSliderUpDownCombo();
            this.grpGreen = new fcSliderUpDownCombo();
            this.grpBlue = new fcSliderUpDownCombo();
            this.grpOpacity = new fcSliderUpDownCombo();
            this.grpStandard = new fcStandardColors();
            this.grpHue = new fcHueSlider();
            this.grpIntensity = new fcIntensitySlider();
            this.grpSample = new fcColorPreview();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(8, 248);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(40, 24);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(312, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblInfo.Location = new System.Drawing.Point(56, 248);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(248, 24);
            this.lblInfo.TabIndex = 12;
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grpRed
            // 
            this.grpRed.Location = new System.Drawing.Point(8, 8);
            this.grpRed.Max = 255;
            this.grpRed.Min = 0;
            this.grpRed.Name = "grpRed";
            this.grpRed.Size = new System.Drawing.Size(54, 150);
            this.grpRed.TabIndex = 13;
            this.grpRed.Text = "&Red";
            this.grpRed.Value = 0;
            this.grpRed.Changed += new System.EventHandler(this.Component_Changed);
            // 
            // grpGreen
            // 
            this.grpGreen.Location = new System.Drawing.Point(75, 8);
            this.grpGreen.Max = 255;
            this.grpGreen.Min = 0;
            this.grpGreen.Name = "grpGreen";
            this.grpGreen.Size = new System.Drawing.Size(54, 150);
            this.grpGreen.TabIndex = 14;
            this.grpGreen.Text = "&Green";
            this.grpGreen.Value = 0;
            this.grpGreen.Changed += new System.EventHandler(this.Component_Changed);
            // 
            // grpBlue
            // 
            this.grpBlue.Location = new System.Drawing.Point(142, 8);
            this.grpBlue.Max = 255;
            this.grpBlue.Min = 0;
            this.grpBlue.Name = "grpBlue";
            this.grpBlue.Size = new System.Drawing.Size(54, 150);
            this.grpBlue.TabIndex = 15;
            this.grpBlue.Text = "&Blue";
            this.grpBlue.Value = 0;
            this.grpBlue.Changed += new System.EventHandler(this.Component_Changed);
            // 
            // grpOpacity
            // 
            this.grpOpacity.Location = new System.Drawing.Point(209, 8);
            this.grpOpacity.Max = 255;
            this.grpOpacity.Min = 0;
            this.grpOpacity.Name = "grpOpacity";
            this.grpOpacity.Size = new System.Drawing.Size(54, 150);
            this.grpOpacity.TabIndex = 16;
            this.grpOpacity.Text = "&Alpha";
            this.grpOpacity.Value = 16;
            this.grpOpacity.Changed += new System.EventHandler(this.Component_Changed);
            // 
            // grpStandard
            // 
            this.grpStandard.Location = new System.Drawing.Point(272, 8);
            this.grpStandard.Name = "grpStandard";
            this.grpStandard.Size = new System.Drawing.Size(120, 150);
            this.grpStandard.TabIndex = 17;
            this.grpStandard.Text = "&Standard Colours";
            this.grpStandard.Value = System.Drawing.Color.Empty;
            this.grpStandard.Changed += new System.EventHandler(this.grpStandard_Changed);
            // 
            // grpHue
            // 
            this.grpHue.Location = new System.Drawing.Point(8, 160);
            this.grpHue.Name = "grpHue";
            this.grpHue.Size = new System.Drawing.Size(256, 40);
            this.grpHue.TabIndex = 18;
            this.grpHue.Text = "&Hue";
            this.grpHue.Value = System.Drawing.Color.Empty;
            this.grpHue.Changed += new System.Windows.Forms.MouseEventHandler(this.grpHue_Changed);
            // 
            // grpIntensity
            // 
            this.grpIntensity.CenterColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.grpIntensity.Location = new System.Drawing.Point(8, 200);
            this.grpIntensity.Name = "grpIntensity";
            this.grpIntensity.Size = new System.Drawing.Size(256, 40);
            this.grpIntensity.TabIndex = 19;
            this.grpIntensity.Text = "&Intensity";
            this.grpIntensity.Value = System.Drawing.Color.Empty;
            this.grpIntensity.Changed += new System.EventHandler(this.grpIntensity_Changed);
            // 
            // grpSample
            // 
            this.grpSample.Location = new System.Drawing.Point(272, 160);
            this.grpSample.Name = "grpSample";
            this.grpSample.Size = new System.Drawing.Size(120, 80);
            this.grpSample.TabIndex = 20;
            this.grpSample.Text = "Sample Colour";
            this.grpSample.Value = System.Drawing.Color.Black;
            // 
            // fcAlphaColorChooser
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 280);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.grpSample,
                this.grpIntensity,
                this.grpHue,
                this.grpStandard,
                this.grpOpacity,
                this.grpBlue,
                this.grpGreen,
                this.grpRed,
                this.lblInfo,
                this.btnCancel,
                this.btnOK});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fcAlphaColorChooser";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Alpha Colour Chooser";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Closes the dialog with an OK result.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult makes a ShowDialog caller receive OK, after which it can read
            // Color.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Closes the dialog with a Cancel result.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Gets or sets the value of the control.
        /// </summary>
        /// <value>The value of the control.</value>
        /// <preliminary/>
        public System.Drawing.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // Color.Equals also compares whether a colour is named, so assigning Color.Red
                // after FromArgb(255, 255, 0, 0) still refreshes the controls.
                if (color.Equals(value)) {
                    return;
                }
                color = value;
                UpdateUI();
            }
        }

        private void UpdateUI() {
            // Re-centres the intensity strip on the new colour so it offers lighter and darker
            // shades of it.
            grpIntensity.CenterColor = color;

            grpOpacity.Value = color.A;
            grpRed.Value = color.R;
            grpGreen.Value = color.G;
            grpBlue.Value = color.B;

            grpStandard.Value = color;
            grpSample.Value = color;

            string info = "";
            // Named colours get their name before the hex values, for example "Red  Hex:
            // 0xFFFF0000  Web: #ff0000".
            if(color.IsNamedColor) {
                info = color.Name;
            }
            // "X8" writes all eight digits: FromArgb(128, 255, 0, 0) shows "80FF0000" and fully
            // transparent black shows "00000000".
            info += "  Hex: 0x" + color.ToArgb().ToString("X8");
            // Masking with 0xffffff drops the alpha byte: 0x80FF0000 becomes 0xFF0000, written as
            // "ff0000".
            info += "  Web: #" + (color.ToArgb() & 0xffffff).ToString("x6");
            lblInfo.Text = info;
        }

        private void grpHue_Changed(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Keeps the RGB of the hue picked on the strip but takes alpha from the opacity
            // slider.
            Color newColor = Color.FromArgb(grpOpacity.Value, grpHue.Value);
            if(newColor == color) {
                return;
            }

            color = newColor;
            UpdateUI();
        }

        private void grpIntensity_Changed(object sender, System.EventArgs e) {
            Color newColor = Color.FromArgb(grpOpacity.Value, grpIntensity.Value);
            if(newColor == color) {
                return;
            }

            color = newColor;
            UpdateUI();
        }

        private void Component_Changed(object sender, System.EventArgs e) {
            // Builds an opaque colour from the three channel sliders, then replaces its alpha with
            // the opacity slider value.
            Color newColor = Color.FromArgb(grpOpacity.Value, Color.FromArgb(grpRed.Value, grpGreen.Value, grpBlue.Value));

            if(newColor == color) {
                return;
            }

            color = newColor;
            UpdateUI();
        }

        private void grpStandard_Changed(object sender, System.EventArgs e) {
            if(color == grpStandard.Value) {
                return;
            }

            // Takes the standard colour whole, alpha included, and UpdateUI then moves the opacity
            // slider to that alpha.
            color = grpStandard.Value;
            UpdateUI();
        }

    }
}
