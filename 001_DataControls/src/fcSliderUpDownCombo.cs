/*
 * Couples a vertical TrackBar and a NumericUpDown inside a group box so both always show the same
 * integer, 0 to 255 by default. A user change in either control is copied to the other, stored in
 * value and raises Changed once. The check against value at the top of each handler stops the
 * echo: copying into the other control fires that control's handler, which then sees no change and
 * returns. Min and Max set both controls' ranges together, and Text sets the group box caption.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// Summary description for SliderUpDownCombo.
	/// </summary>
	[DefaultProperty("Text"), DefaultEvent("Changed")]
	public class fcSliderUpDownCombo : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.GroupBox groupbox;
        private System.Windows.Forms.TrackBar slider;
        private System.Windows.Forms.NumericUpDown updown;
		public event System.EventHandler Changed;
        /// <summary>
        /// Last synchronized value; both handlers compare against it to avoid duplicate Changed
        /// events.
        /// </summary>
        private int value;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        #region Constructors and Destructors
        public fcSliderUpDownCombo()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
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
        #endregion

        #region Designer Generated Code
        private void InitializeComponent()
		{
			 this.groupbox = new System.Windows.Forms.GroupBox();
			 this.slider = new System.Windows.Forms.TrackBar();
			 this.updown = new System.Windows.Forms.NumericUpDown();
			 this.groupbox.SuspendLayout();
			 ((System.ComponentModel.ISupportInitialize)(this.slider)).BeginInit();
			 ((System.ComponentModel.ISupportInitialize)(this.updown)).BeginInit();
			 this.SuspendLayout();
			 // 
			 // groupbox
			 // 
			 this.groupbox.Controls.Add(this.slider);
			 this.groupbox.Controls.Add(this.updown);
			 this.groupbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			 this.groupbox.Location = new System.Drawing.Point(0, 0);
			 this.groupbox.Name = "groupbox";
			 this.groupbox.Size = new System.Drawing.Size(54, 150);
			 this.groupbox.TabIndex = 2;
			 this.groupbox.TabStop = false;
			 this.groupbox.Text = "Red";
			 // 
			 // slider
			 // 
			 this.slider.LargeChange = 8;
			 this.slider.Location = new System.Drawing.Point(8, 16);
			 this.slider.Maximum = 255;
			 this.slider.Name = "slider";
			 this.slider.Orientation = System.Windows.Forms.Orientation.Vertical;
			 this.slider.Size = new System.Drawing.Size(34, 104);
			 this.slider.TabIndex = 0;
			 this.slider.TickFrequency = 16;
			 this.slider.Scroll += new System.EventHandler(this.slider_Scroll);
			 // 
			 // updown
			 // 
			 this.updown.Location = new System.Drawing.Point(8, 120);
			 this.updown.Maximum = new System.Decimal(new int[] {
																   255,
																   0,
																   0,
																   0});
			 this.updown.Name = "updown";
			 this.updown.Size = new System.Drawing.Size(40, 20);
			 this.updown.TabIndex = 2;
			 this.updown.Value = new System.Decimal(new int[] {
																  0,
																  0,
																  0,
																  0});
			 this.updown.ValueChanged += new System.EventHandler(this.updown_ValueChanged);
			 // 
			 // SliderUpDownCombo
			 // 
			 this.Controls.Add(this.groupbox);
			 this.Name = "fcSliderUpDownCombo";
			 this.Size = new System.Drawing.Size(54, 150);
			 this.groupbox.ResumeLayout(false);
			 ((System.ComponentModel.ISupportInitialize)(this.slider)).EndInit();
			 ((System.ComponentModel.ISupportInitialize)(this.updown)).EndInit();
			 this.ResumeLayout(false);

		}
		#endregion

        #region Events
        protected virtual void OnChanged()
        {
            if (Changed != null)
                Changed(this, new EventArgs());
        }
        private void slider_Scroll(object sender, System.EventArgs e)
        {
            if (value == slider.Value)
                return;
            value = slider.Value;
            // Fires updown_ValueChanged, which returns early because value already matches.
            updown.Value = value;
            OnChanged();
        }
        private void updown_ValueChanged(object sender, System.EventArgs e)
        {
            // The cast truncates the decimal; with no decimal places set, the control's values are
            // whole numbers.
            if (value == (int)updown.Value)
                return;
            value = (int)updown.Value;
            slider.Value = value;
            OnChanged();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged (e);
            groupbox.Text = this.Text;
        }
        #endregion

        #region Properties
        public virtual int Value
        {
            get { return this.value; }
            set 
            {
                // The field is set first, so the handlers fired by the two assignments return
                // early and Changed is not raised.
                this.value = value;
                slider.Value = value;
                updown.Value = value;
            }
        }
        public virtual int Min
        {
            get { return slider.Minimum; }
            set
            {
                // Both controls get the same bound so a value taken from one always fits the
                // other.
                slider.Minimum = value;
                updown.Minimum = value;
            }
        }
        public virtual int Max
        {
            get { return slider.Maximum; }
            set
            {
                slider.Maximum = value;
                updown.Maximum = value;
            }
        }
        #endregion

        #region Text
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
        #endregion
	}
}
