/*
 * Shows a 7-by-8 grid of 56 colored check boxes, drawn as 16-pixel buttons inside a group box, and
 * lets the user pick one color. Every box's CheckedChanged goes to CheckChanged, which keeps at
 * most one box checked, stores the picked BackColor in the color field and raises Changed. The
 * Value setter stores a color directly, then checks the box whose color matches exactly, or only
 * gives focus to the nearest box when none matches. Text reads and writes the group box caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
	{
	/// <summary>
	/// A custom control that displays check boxes for standard colors
	/// </summary>
	[DefaultProperty("Value"),DefaultEvent("Changed")]
	public class fcStandardColors : UserControl
		{
	//	Constructor: Normal control construction
		public fcStandardColors( )
			{
			this.InitializeComponent();
			}
			
		// clean up any resources being used
		protected override void Dispose( bool disposing )
			{
			if ( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
			}
			
	#region Constructor
		private void InitializeComponent()
			{
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.button49 = new System.Windows.Forms.CheckBox();
			this.button50 = new System.Windows.Forms.CheckBox();
			this.button51 = new System.Windows.Forms.CheckBox();
			this.button52 = new System.Windows.Forms.CheckBox();
			this.button53 = new System.Windows.Forms.CheckBox();
			this.button54 = new System.Windows.Forms.CheckBox();
			this.button55 = new System.Windows.Forms.CheckBox();
			this.button56 = new System.Windows.Forms.CheckBox();
			this.button43 = new System.Windows.Forms.CheckBox();
			this.button44 = new System.Windows.Forms.CheckBox();
			this.button45 = new System.Windows.Forms.CheckBox();
			this.button46 = new System.Windows.Forms.CheckBox();
			this.button47 = new System.Windows.Forms.CheckBox();
			this.button48 = new System.Windows.Forms.CheckBox();
			this.button37 = new System.Windows.Forms.CheckBox();
			this.button38 = new System.Windows.Forms.CheckBox();
			this.button39 = new System.Windows.Forms.CheckBox();
			this.button40 = new System.Windows.Forms.CheckBox();
			this.button41 = new System.Windows.Forms.CheckBox();
			this.button42 = new System.Windows.Forms.CheckBox();
			this.button31 = new System.Windows.Forms.CheckBox();
			this.button32 = new System.Windows.Forms.CheckBox();
			this.button33 = new System.Windows.Forms.CheckBox();
			this.button34 = new System.Windows.Forms.CheckBox();
			this.button35 = new System.Windows.Forms.CheckBox();
			this.button36 = new System.Windows.Forms.CheckBox();
			this.button25 = new System.Windows.Forms.CheckBox();
			this.button26 = new System.Windows.Forms.CheckBox();
			this.button27 = new System.Windows.Forms.CheckBox();
			this.button28 = new System.Windows.Forms.CheckBox();
			this.button29 = new System.Windows.Forms.CheckBox();
			this.button30 = new System.Windows.Forms.CheckBox();
			this.button19 = new System.Windows.Forms.CheckBox();
			this.button20 = new System.Windows.Forms.CheckBox();
			this.button21 = new System.Windows.Forms.CheckBox();
			this.button22 = new System.Windows.Forms.CheckBox();
			this.button23 = new System.Windows.Forms.CheckBox();
			this.button24 = new System.Windows.Forms.CheckBox();
			this.button13 = new System.Windows.Forms.CheckBox();
			this.button14 = new System.Windows.Forms.CheckBox();
			this.button15 = new System.Windows.Forms.CheckBox();
			this.button16 = new System.Windows.Forms.CheckBox();
			this.button17 = new System.Windows.Forms.CheckBox();
			this.button18 = new System.Windows.Forms.CheckBox();
			this.button7 = new System.Windows.Forms.CheckBox();
			this.button8 = new System.Windows.Forms.CheckBox();
			this.button9 = new System.Windows.Forms.CheckBox();
			this.button10 = new System.Windows.Forms.CheckBox();
			this.button11 = new System.Windows.Forms.CheckBox();
			this.button12 = new System.Windows.Forms.CheckBox();
			this.button6 = new System.Windows.Forms.CheckBox();
			this.button5 = new System.Windows.Forms.CheckBox();
			this.button4 = new System.Windows.Forms.CheckBox();
			this.button3 = new System.Windows.Forms.CheckBox();
			this.button2 = new System.Windows.Forms.CheckBox();
			this.button1 = new System.Windows.Forms.CheckBox();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.button49);
			this.groupBox.Controls.Add(this.button50);
			this.groupBox.Controls.Add(this.button51);
			this.groupBox.Controls.Add(this.button52);
			this.groupBox.Controls.Add(this.button53);
			this.groupBox.Controls.Add(this.button54);
			this.groupBox.Controls.Add(this.button55);
			this.groupBox.Controls.Add(this.button56);
			this.groupBox.Controls.Add(this.button43);
			this.groupBox.Controls.Add(this.button44);
			this.groupBox.Controls.Add(this.button45);
			this.groupBox.Controls.Add(this.button46);
			this.groupBox.Controls.Add(this.button47);
			this.groupBox.Controls.Add(this.button48);
			this.groupBox.Controls.Add(this.button37);
			this.groupBox.Controls.Add(this.button38);
			this.groupBox.Controls.Add(this.button39);
			this.groupBox.Controls.Add(this.button40);
			this.groupBox.Controls.Add(this.button41);
			this.groupBox.Controls.Add(this.button42);
			this.groupBox.Controls.Add(this.button31);
			this.groupBox.Controls.Add(this.button32);
			this.groupBox.Controls.Add(this.button33);
			this.groupBox.Controls.Add(this.button34);
			this.groupBox.Controls.Add(this.button35);
			this.groupBox.Controls.Add(this.button36);
			this.groupBox.Controls.Add(this.button25);
			this.groupBox.Controls.Add(this.button26);
			this.groupBox.Controls.Add(this.button27);
			this.groupBox.Controls.Add(this.button28);
			this.groupBox.Controls.Add(this.button29);
			this.groupBox.Controls.Add(this.button30);
			this.groupBox.Controls.Add(this.button19);
			this.groupBox.Controls.Add(this.button20);
			this.groupBox.Controls.Add(this.button21);
			this.groupBox.Controls.Add(this.button22);
			this.groupBox.Controls.Add(this.button23);
			this.groupBox.Controls.Add(this.button24);
			this.groupBox.Controls.Add(this.button13);
			this.groupBox.Controls.Add(this.button14);
			this.groupBox.Controls.Add(this.button15);
			this.groupBox.Controls.Add(this.button16);
			this.groupBox.Controls.Add(this.button17);
			this.groupBox.Controls.Add(this.button18);
			this.groupBox.Controls.Add(this.button7);
			this.groupBox.Controls.Add(this.button8);
			this.groupBox.Controls.Add(this.button9);
			this.groupBox.Controls.Add(this.button10);
			this.groupBox.Controls.Add(this.button11);
			this.groupBox.Controls.Add(this.button12);
			this.groupBox.Controls.Add(this.button6);
			this.groupBox.Controls.Add(this.button5);
			this.groupBox.Controls.Add(this.button4);
			this.groupBox.Controls.Add(this.button3);
			this.groupBox.Controls.Add(this.button2);
			this.groupBox.Controls.Add(this.button1);
			this.groupBox.Location = new System.Drawing.Point(0, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(120, 150);
			this.groupBox.TabIndex = 9;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Standard Colors";
			// 
			// button49
			// 
			this.button49.Appearance = System.Windows.Forms.Appearance.Button;
			this.button49.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(255)));
			this.button49.Location = new System.Drawing.Point(100, 128);
			this.button49.Name = "button49";
			this.button49.Size = new System.Drawing.Size(16, 16);
			this.button49.TabIndex = 62;
			this.button49.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button50
			// 
			this.button50.Appearance = System.Windows.Forms.Appearance.Button;
			this.button50.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(255)));
			this.button50.Location = new System.Drawing.Point(100, 112);
			this.button50.Name = "button50";
			this.button50.Size = new System.Drawing.Size(16, 16);
			this.button50.TabIndex = 61;
			this.button50.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button51
			// 
			this.button51.Appearance = System.Windows.Forms.Appearance.Button;
			this.button51.BackColor = System.Drawing.Color.LightCyan;
			this.button51.Location = new System.Drawing.Point(100, 96);
			this.button51.Name = "button51";
			this.button51.Size = new System.Drawing.Size(16, 16);
			this.button51.TabIndex = 60;
			this.button51.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button52
			// 
			this.button52.Appearance = System.Windows.Forms.Appearance.Button;
			this.button52.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(255)), ((System.Byte)(224)));
			this.button52.Location = new System.Drawing.Point(100, 80);
			this.button52.Name = "button52";
			this.button52.Size = new System.Drawing.Size(16, 16);
			this.button52.TabIndex = 59;
			this.button52.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button53
			// 
			this.button53.Appearance = System.Windows.Forms.Appearance.Button;
			this.button53.BackColor = System.Drawing.Color.LightYellow;
			this.button53.Location = new System.Drawing.Point(100, 64);
			this.button53.Name = "button53";
			this.button53.Size = new System.Drawing.Size(16, 16);
			this.button53.TabIndex = 58;
			this.button53.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button54
			// 
			this.button54.Appearance = System.Windows.Forms.Appearance.Button;
			this.button54.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.button54.Location = new System.Drawing.Point(100, 48);
			this.button54.Name = "button54";
			this.button54.Size = new System.Drawing.Size(16, 16);
			this.button54.TabIndex = 57;
			this.button54.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button55
			// 
			this.button55.Appearance = System.Windows.Forms.Appearance.Button;
			this.button55.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.button55.Location = new System.Drawing.Point(100, 32);
			this.button55.Name = "button55";
			this.button55.Size = new System.Drawing.Size(16, 16);
			this.button55.TabIndex = 56;
			this.button55.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button56
			// 
			this.button56.Appearance = System.Windows.Forms.Appearance.Button;
			this.button56.BackColor = System.Drawing.Color.White;
			this.button56.Location = new System.Drawing.Point(100, 16);
			this.button56.Name = "button56";
			this.button56.Size = new System.Drawing.Size(16, 16);
			this.button56.TabIndex = 55;
			this.button56.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button43
			// 
			this.button43.Appearance = System.Windows.Forms.Appearance.Button;
			this.button43.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(255)));
			this.button43.Location = new System.Drawing.Point(84, 128);
			this.button43.Name = "button43";
			this.button43.Size = new System.Drawing.Size(16, 16);
			this.button43.TabIndex = 54;
			this.button43.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button44
			// 
			this.button44.Appearance = System.Windows.Forms.Appearance.Button;
			this.button44.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.button44.Location = new System.Drawing.Point(68, 128);
			this.button44.Name = "button44";
			this.button44.Size = new System.Drawing.Size(16, 16);
			this.button44.TabIndex = 53;
			this.button44.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button45
			// 
			this.button45.Appearance = System.Windows.Forms.Appearance.Button;
			this.button45.BackColor = System.Drawing.Color.Magenta;
			this.button45.Location = new System.Drawing.Point(52, 128);
			this.button45.Name = "button45";
			this.button45.Size = new System.Drawing.Size(16, 16);
			this.button45.TabIndex = 52;
			this.button45.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button46
			// 
			this.button46.Appearance = System.Windows.Forms.Appearance.Button;
			this.button46.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(192)));
			this.button46.Location = new System.Drawing.Point(36, 128);
			this.button46.Name = "button46";
			this.button46.Size = new System.Drawing.Size(16, 16);
			this.button46.TabIndex = 51;
			this.button46.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button47
			// 
			this.button47.Appearance = System.Windows.Forms.Appearance.Button;
			this.button47.BackColor = System.Drawing.Color.Purple;
			this.button47.Location = new System.Drawing.Point(20, 128);
			this.button47.Name = "button47";
			this.button47.Size = new System.Drawing.Size(16, 16);
			this.button47.TabIndex = 50;
			this.button47.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button48
			// 
			this.button48.Appearance = System.Windows.Forms.Appearance.Button;
			this.button48.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(64)));
			this.button48.Location = new System.Drawing.Point(4, 128);
			this.button48.Name = "button48";
			this.button48.Size = new System.Drawing.Size(16, 16);
			this.button48.TabIndex = 49;
			this.button48.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button37
			// 
			this.button37.Appearance = System.Windows.Forms.Appearance.Button;
			this.button37.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			this.button37.Location = new System.Drawing.Point(84, 112);
			this.button37.Name = "button37";
			this.button37.Size = new System.Drawing.Size(16, 16);
			this.button37.TabIndex = 48;
			this.button37.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button38
			// 
			this.button38.Appearance = System.Windows.Forms.Appearance.Button;
			this.button38.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.button38.Location = new System.Drawing.Point(68, 112);
			this.button38.Name = "button38";
			this.button38.Size = new System.Drawing.Size(16, 16);
			this.button38.TabIndex = 47;
			this.button38.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button39
			// 
			this.button39.Appearance = System.Windows.Forms.Appearance.Button;
			this.button39.BackColor = System.Drawing.Color.Blue;
			this.button39.Location = new System.Drawing.Point(52, 112);
			this.button39.Name = "button39";
			this.button39.Size = new System.Drawing.Size(16, 16);
			this.button39.TabIndex = 46;
			this.button39.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button40
			// 
			this.button40.Appearance = System.Windows.Forms.Appearance.Button;
			this.button40.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(192)));
			this.button40.Location = new System.Drawing.Point(36, 112);
			this.button40.Name = "button40";
			this.button40.Size = new System.Drawing.Size(16, 16);
			this.button40.TabIndex = 45;
			this.button40.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button41
			// 
			this.button41.Appearance = System.Windows.Forms.Appearance.Button;
			this.button41.BackColor = System.Drawing.Color.Navy;
			this.button41.Location = new System.Drawing.Point(20, 112);
			this.button41.Name = "button41";
			this.button41.Size = new System.Drawing.Size(16, 16);
			this.button41.TabIndex = 44;
			this.button41.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button42
			// 
			this.button42.Appearance = System.Windows.Forms.Appearance.Button;
			this.button42.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.button42.Location = new System.Drawing.Point(4, 112);
			this.button42.Name = "button42";
			this.button42.Size = new System.Drawing.Size(16, 16);
			this.button42.TabIndex = 43;
			this.button42.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button31
			// 
			this.button31.Appearance = System.Windows.Forms.Appearance.Button;
			this.button31.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.button31.Location = new System.Drawing.Point(84, 96);
			this.button31.Name = "button31";
			this.button31.Size = new System.Drawing.Size(16, 16);
			this.button31.TabIndex = 42;
			this.button31.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button32
			// 
			this.button32.Appearance = System.Windows.Forms.Appearance.Button;
			this.button32.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.button32.Location = new System.Drawing.Point(68, 96);
			this.button32.Name = "button32";
			this.button32.Size = new System.Drawing.Size(16, 16);
			this.button32.TabIndex = 41;
			this.button32.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button33
			// 
			this.button33.Appearance = System.Windows.Forms.Appearance.Button;
			this.button33.BackColor = System.Drawing.Color.Aqua;
			this.button33.Location = new System.Drawing.Point(52, 96);
			this.button33.Name = "button33";
			this.button33.Size = new System.Drawing.Size(16, 16);
			this.button33.TabIndex = 40;
			this.button33.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button34
			// 
			this.button34.Appearance = System.Windows.Forms.Appearance.Button;
			this.button34.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(192)));
			this.button34.Location = new System.Drawing.Point(36, 96);
			this.button34.Name = "button34";
			this.button34.Size = new System.Drawing.Size(16, 16);
			this.button34.TabIndex = 39;
			this.button34.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button35
			// 
			this.button35.Appearance = System.Windows.Forms.Appearance.Button;
			this.button35.BackColor = System.Drawing.Color.Teal;
			this.button35.Location = new System.Drawing.Point(20, 96);
			this.button35.Name = "button35";
			this.button35.Size = new System.Drawing.Size(16, 16);
			this.button35.TabIndex = 38;
			this.button35.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button36
			// 
			this.button36.Appearance = System.Windows.Forms.Appearance.Button;
			this.button36.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.button36.Location = new System.Drawing.Point(4, 96);
			this.button36.Name = "button36";
			this.button36.Size = new System.Drawing.Size(16, 16);
			this.button36.TabIndex = 37;
			this.button36.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button25
			// 
			this.button25.Appearance = System.Windows.Forms.Appearance.Button;
			this.button25.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.button25.Location = new System.Drawing.Point(84, 80);
			this.button25.Name = "button25";
			this.button25.Size = new System.Drawing.Size(16, 16);
			this.button25.TabIndex = 36;
			this.button25.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button26
			// 
			this.button26.Appearance = System.Windows.Forms.Appearance.Button;
			this.button26.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(255)), ((System.Byte)(128)));
			this.button26.Location = new System.Drawing.Point(68, 80);
			this.button26.Name = "button26";
			this.button26.Size = new System.Drawing.Size(16, 16);
			this.button26.TabIndex = 35;
			this.button26.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button27
			// 
			this.button27.Appearance = System.Windows.Forms.Appearance.Button;
			this.button27.BackColor = System.Drawing.Color.Lime;
			this.button27.Location = new System.Drawing.Point(52, 80);
			this.button27.Name = "button27";
			this.button27.Size = new System.Drawing.Size(16, 16);
			this.button27.TabIndex = 34;
			this.button27.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button28
			// 
			this.button28.Appearance = System.Windows.Forms.Appearance.Button;
			this.button28.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
			this.button28.Location = new System.Drawing.Point(36, 80);
			this.button28.Name = "button28";
			this.button28.Size = new System.Drawing.Size(16, 16);
			this.button28.TabIndex = 33;
			this.button28.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button29
			// 
			this.button29.Appearance = System.Windows.Forms.Appearance.Button;
			this.button29.BackColor = System.Drawing.Color.Green;
			this.button29.Location = new System.Drawing.Point(20, 80);
			this.button29.Name = "button29";
			this.button29.Size = new System.Drawing.Size(16, 16);
			this.button29.TabIndex = 32;
			this.button29.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button30
			// 
			this.button30.Appearance = System.Windows.Forms.Appearance.Button;
			this.button30.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(64)), ((System.Byte)(0)));
			this.button30.Location = new System.Drawing.Point(4, 80);
			this.button30.Name = "button30";
			this.button30.Size = new System.Drawing.Size(16, 16);
			this.button30.TabIndex = 31;
			this.button30.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button19
			// 
			this.button19.Appearance = System.Windows.Forms.Appearance.Button;
			this.button19.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.button19.Location = new System.Drawing.Point(84, 64);
			this.button19.Name = "button19";
			this.button19.Size = new System.Drawing.Size(16, 16);
			this.button19.TabIndex = 30;
			this.button19.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button20
			// 
			this.button20.Appearance = System.Windows.Forms.Appearance.Button;
			this.button20.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(128)));
			this.button20.Location = new System.Drawing.Point(68, 64);
			this.button20.Name = "button20";
			this.button20.Size = new System.Drawing.Size(16, 16);
			this.button20.TabIndex = 29;
			this.button20.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button21
			// 
			this.button21.Appearance = System.Windows.Forms.Appearance.Button;
			this.button21.BackColor = System.Drawing.Color.Yellow;
			this.button21.Location = new System.Drawing.Point(52, 64);
			this.button21.Name = "button21";
			this.button21.Size = new System.Drawing.Size(16, 16);
			this.button21.TabIndex = 28;
			this.button21.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button22
			// 
			this.button22.Appearance = System.Windows.Forms.Appearance.Button;
			this.button22.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(0)));
			this.button22.Location = new System.Drawing.Point(36, 64);
			this.button22.Name = "button22";
			this.button22.Size = new System.Drawing.Size(16, 16);
			this.button22.TabIndex = 27;
			this.button22.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button23
			// 
			this.button23.Appearance = System.Windows.Forms.Appearance.Button;
			this.button23.BackColor = System.Drawing.Color.Olive;
			this.button23.Location = new System.Drawing.Point(20, 64);
			this.button23.Name = "button23";
			this.button23.Size = new System.Drawing.Size(16, 16);
			this.button23.TabIndex = 26;
			this.button23.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button24
			// 
			this.button24.Appearance = System.Windows.Forms.Appearance.Button;
			this.button24.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(0)));
			this.button24.Location = new System.Drawing.Point(4, 64);
			this.button24.Name = "button24";
			this.button24.Size = new System.Drawing.Size(16, 16);
			this.button24.TabIndex = 25;
			this.button24.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button13
			// 
			this.button13.Appearance = System.Windows.Forms.Appearance.Button;
			this.button13.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(192)));
			this.button13.Location = new System.Drawing.Point(84, 48);
			this.button13.Name = "button13";
			this.button13.Size = new System.Drawing.Size(16, 16);
			this.button13.TabIndex = 24;
			this.button13.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button14
			// 
			this.button14.Appearance = System.Windows.Forms.Appearance.Button;
			this.button14.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
			this.button14.Location = new System.Drawing.Point(68, 48);
			this.button14.Name = "button14";
			this.button14.Size = new System.Drawing.Size(16, 16);
			this.button14.TabIndex = 23;
			this.button14.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button15
			// 
			this.button15.Appearance = System.Windows.Forms.Appearance.Button;
			this.button15.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(0)));
			this.button15.Location = new System.Drawing.Point(52, 48);
			this.button15.Name = "button15";
			this.button15.Size = new System.Drawing.Size(16, 16);
			this.button15.TabIndex = 22;
			this.button15.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button16
			// 
			this.button16.Appearance = System.Windows.Forms.Appearance.Button;
			this.button16.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(64)), ((System.Byte)(0)));
			this.button16.Location = new System.Drawing.Point(36, 48);
			this.button16.Name = "button16";
			this.button16.Size = new System.Drawing.Size(16, 16);
			this.button16.TabIndex = 21;
			this.button16.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button17
			// 
			this.button17.Appearance = System.Windows.Forms.Appearance.Button;
			this.button17.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(64)), ((System.Byte)(0)));
			this.button17.Location = new System.Drawing.Point(20, 48);
			this.button17.Name = "button17";
			this.button17.Size = new System.Drawing.Size(16, 16);
			this.button17.TabIndex = 20;
			this.button17.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button18
			// 
			this.button18.Appearance = System.Windows.Forms.Appearance.Button;
			this.button18.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(32)), ((System.Byte)(16)));
			this.button18.Location = new System.Drawing.Point(4, 48);
			this.button18.Name = "button18";
			this.button18.Size = new System.Drawing.Size(16, 16);
			this.button18.TabIndex = 19;
			this.button18.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button7
			// 
			this.button7.Appearance = System.Windows.Forms.Appearance.Button;
			this.button7.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(192)));
			this.button7.Location = new System.Drawing.Point(84, 32);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(16, 16);
			this.button7.TabIndex = 18;
			this.button7.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button8
			// 
			this.button8.Appearance = System.Windows.Forms.Appearance.Button;
			this.button8.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.button8.Location = new System.Drawing.Point(68, 32);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(16, 16);
			this.button8.TabIndex = 17;
			this.button8.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button9
			// 
			this.button9.Appearance = System.Windows.Forms.Appearance.Button;
			this.button9.BackColor = System.Drawing.Color.Red;
			this.button9.Location = new System.Drawing.Point(52, 32);
			this.button9.Name = "button9";
			this.button9.Size = new System.Drawing.Size(16, 16);
			this.button9.TabIndex = 16;
			this.button9.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button10
			// 
			this.button10.Appearance = System.Windows.Forms.Appearance.Button;
			this.button10.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.button10.Location = new System.Drawing.Point(36, 32);
			this.button10.Name = "button10";
			this.button10.Size = new System.Drawing.Size(16, 16);
			this.button10.TabIndex = 15;
			this.button10.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button11
			// 
			this.button11.Appearance = System.Windows.Forms.Appearance.Button;
			this.button11.BackColor = System.Drawing.Color.Maroon;
			this.button11.Location = new System.Drawing.Point(20, 32);
			this.button11.Name = "button11";
			this.button11.Size = new System.Drawing.Size(16, 16);
			this.button11.TabIndex = 14;
			this.button11.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button12
			// 
			this.button12.Appearance = System.Windows.Forms.Appearance.Button;
			this.button12.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.button12.Location = new System.Drawing.Point(4, 32);
			this.button12.Name = "button12";
			this.button12.Size = new System.Drawing.Size(16, 16);
			this.button12.TabIndex = 13;
			this.button12.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button6
			// 
			this.button6.Appearance = System.Windows.Forms.Appearance.Button;
			this.button6.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.button6.Location = new System.Drawing.Point(84, 16);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(16, 16);
			this.button6.TabIndex = 12;
			this.button6.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button5
			// 
			this.button5.Appearance = System.Windows.Forms.Appearance.Button;
			this.button5.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.button5.Location = new System.Drawing.Point(68, 16);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(16, 16);
			this.button5.TabIndex = 11;
			this.button5.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button4
			// 
			this.button4.Appearance = System.Windows.Forms.Appearance.Button;
			this.button4.BackColor = System.Drawing.Color.Silver;
			this.button4.Location = new System.Drawing.Point(52, 16);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(16, 16);
			this.button4.TabIndex = 10;
			this.button4.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button3
			// 
			this.button3.Appearance = System.Windows.Forms.Appearance.Button;
			this.button3.BackColor = System.Drawing.Color.Gray;
			this.button3.Location = new System.Drawing.Point(36, 16);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(16, 16);
			this.button3.TabIndex = 9;
			this.button3.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button2
			// 
			this.button2.Appearance = System.Windows.Forms.Appearance.Button;
			this.button2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.button2.Location = new System.Drawing.Point(20, 16);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(16, 16);
			this.button2.TabIndex = 8;
			this.button2.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// button1
			// 
			this.button1.Appearance = System.Windows.Forms.Appearance.Button;
			this.button1.BackColor = System.Drawing.Color.Black;
			this.button1.Location = new System.Drawing.Point(4, 16);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(16, 16);
			this.button1.TabIndex = 7;
			this.button1.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// fcStandardColors
			// 
			this.Controls.Add(this.groupBox);
			this.Name = "fcStandardColors";
			this.Size = new System.Drawing.Size(120, 150);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Take the color of the checked box and clear the other boxes
		/// </summary>
		private void CheckChanged(object sender, EventArgs e)
			{
			// Unchecking the other boxes below re-enters this handler; those calls stop at the
			// Checked test, so only a box being checked goes further.
			CheckBox land = sender as CheckBox;
			if ( !land.Checked )
				return;
			Color c = land.BackColor;
			// When the box's color equals the stored one, as when the Value setter checks a box
			// matching the value it just stored, this returns without unchecking others or raising
			// Changed.
			if ( c == this.color )
				return;
			foreach ( CheckBox ck in this.groupBox.Controls )
				if ( ck != land )
					ck.Checked = false;
			this.color = c;
			this.OnChanged();
			}

		/// <summary>
		/// Value [ get, set ]
		/// </summary>
		public virtual Color Value
			{
			get
				{
				return this.color;
				}
			set
				{
				this.color = value;
				// All boxes are cleared first, so a color with no exact match leaves none checked.
				foreach ( CheckBox ck in this.groupBox.Controls )
					ck.Checked = false;
				CheckBox closest = null;
				// The score is the squared distance over R, G, B and A. For (250,250,250), the 240
				// grey box scores 300 and White scores 75, so White wins. The largest score is
				// 4*255*255 = 260100, below int.MaxValue, so the first box always replaces this
				// start value and closest is never null at Select.
				int distance = int.MaxValue;
				foreach ( CheckBox ck in this.groupBox.Controls )
					{
					Color c = ck.BackColor;
					int dx = c.R - value.R;
					int dy = c.G - value.G;
					int dz = c.B - value.B;
					int da = c.A - value.A;
					int d = dx*dx + dy*dy + dz*dz + da*da;
					// Strict less-than keeps the earlier box in Controls order when two boxes
					// share a color.
					if ( d < distance )
						{
						distance = d;
						closest = ck;
						if ( d == 0 )
							{
							ck.Checked = true;
							break;
							}
						}
					}
				closest.Select();
				}
			}

		/// <summary>
		/// Fire Changed
		/// </summary>
		protected virtual void OnChanged()
			{
			if ( this.Changed != null )
				this.Changed(this, new EventArgs());
			}

		/// <summary>
		/// Event: Changed
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// OnTextChanged
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
			{
			base.OnTextChanged (e);
			this.groupBox.Text = this.Text;
			}

		/// <summary>
		/// Text
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
			{
			get
				{
				return this.groupBox.Text;
				}
			set
				{
				this.groupBox.Text = value;
				}
			}

	#region Member Data

		private GroupBox groupBox;
		private CheckBox button49;
		private CheckBox button50;
		private CheckBox button51;
		private CheckBox button52;
		private CheckBox button53;
		private CheckBox button54;
		private CheckBox button55;
		private CheckBox button56;
		private CheckBox button43;
		private CheckBox button44;
		private CheckBox button45;
		private CheckBox button46;
		private CheckBox button47;
		private CheckBox button48;
		private CheckBox button37;
		private CheckBox button38;
		private CheckBox button39;
		private CheckBox button40;
		private CheckBox button41;
		private CheckBox button42;
		private CheckBox button31;
		private CheckBox button32;
		private CheckBox button33;
		private CheckBox button34;
		private CheckBox button35;
		private CheckBox button36;
		private CheckBox button25;
		private CheckBox button26;
		private CheckBox button27;
		private CheckBox button28;
		private CheckBox button29;
		private CheckBox button30;
		private CheckBox button19;
		private CheckBox button20;
		private CheckBox button21;
		private CheckBox button22;
		private CheckBox button23;
		private CheckBox button24;
		private CheckBox button13;
		private CheckBox button14;
		private CheckBox button15;
		private CheckBox button16;
		private CheckBox button17;
		private CheckBox button18;
		private CheckBox button7;
		private CheckBox button8;
		private CheckBox button9;
		private CheckBox button10;
		private CheckBox button11;
		private CheckBox button12;
		private CheckBox button6;
		private CheckBox button5;
		private CheckBox button4;
		private CheckBox button3;
		private CheckBox button2;
		private CheckBox button1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The picked color, written by CheckChanged and the Value setter and compared against in
		/// CheckChanged.
		/// </summary>
		private Color color;

		#endregion
		}
	}
