/*
 * Draws a themed button or window-frame glyph that keeps its own pressed, hot and checked state.
 * Element picks one of two paths and records it in bGeneric. Check, Push and Radio are drawn
 * through fcNativeMethods.DrawFrameControlGenericButton, and caption or scrollbar parts through
 * DrawFrameButton. Mouse handlers update bPushed and bHot, and a left-button release advances the
 * value field, which in turn sets bChecked. OnPaint turns all the flags into one native draw call,
 * and setters repaint only when their value actually changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataControls
{
	[System.ComponentModel.DefaultProperty("FrameElement")]
	[System.ComponentModel.DefaultEvent("Click")]
	public class fcSystemButton : System.Windows.Forms.UserControl
	{
		public enum ElementType
		{
			Check,Push,Radio,Close,Minimize,Maximize,Restore,Help,Up,Down,Left,Right,Combo,SizeGripLeft,SizeGripRight
		}
		/// <summary>
		/// Frame part drawn when bGeneric is false; Element updates it only for non-generic kinds.
		/// </summary>
		private fcNativeMethods.FrameElement element;

		/// <summary>
		/// Drawing kind used when bGeneric is true; Checked and OnMouseUp may swap it between
		/// ButtonPush and ButtonTriState.
		/// </summary>
		private fcNativeMethods.FrameButtonType buttonType;

		private fcSystemButton.ElementType type;

		private bool bChecked;

		private bool bFlat;

		private bool bHot;

		private bool bPushed;

		private bool bTransparent;

		private bool bHotTrack;

		private bool bTriState;

		/// <summary>
		/// True for Check, Push and Radio; it selects the native draw call in OnPaint and decides
		/// whether clicks change value.
		/// </summary>
		private bool bGeneric;

		/// <summary>
		/// Click state: -1 unchecked, 0 middle (reached only by clicking with TriState on), 1
		/// checked; bChecked is true only at 1.
		/// </summary>
		private int value=-1;

		private System.ComponentModel.Container components = null;

		public fcSystemButton()
		{
			// SupportsTransparentBackColor must be on before BackColor is set to Transparent
			// below, or Windows Forms rejects that color. UserPaint with AllPaintingInWmPaint
			// sends all drawing through OnPaint, and ResizeRedraw repaints on every size change.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.FixedWidth | ControlStyles.FixedHeight | ControlStyles.AllPaintingInWmPaint, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.BackColor=Color.Transparent;
			bHotTrack=true;
			bTransparent=false;
			// The type field starts as Check, the enum's first value, so assigning Push passes the
			// setter's equality test and runs the switch that sets bGeneric and buttonType.
			Element=ElementType.Push;
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Checked
		{
			get
			{
				return bChecked;
			}
			set
			{
				// Forces value to 1 or -1, so setting Checked from code always leaves the middle
				// state, and a push button drawn as ButtonTriState goes back to ButtonPush.
				if (bChecked==value) return;

				bChecked=value;
				this.value=value?1:-1;
				if (buttonType==fcNativeMethods.FrameButtonType.ButtonTriState)
					buttonType=fcNativeMethods.FrameButtonType.ButtonPush;
				this.Refresh();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[System.ComponentModel.DefaultValue(ElementType.Push)]
		public ElementType Element
		{
			get
			{
				return type;
			}
			set
			{
				if (type==value) return;
				type=value;
				// Each case sets bGeneric and either buttonType or element; the other field keeps
				// its earlier value, and OnPaint ignores it.
				switch(type)
				{
					case ElementType.Check:
						bGeneric=true;
						buttonType=fcNativeMethods.FrameButtonType.Check;
						break;
					case ElementType.Close:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Titlebar_Close;
						break;
					case ElementType.Combo:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_Combo;
						break;
					case ElementType.Down:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_Down;
						break;
					case ElementType.Help:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Titlebar_Help;
						break;
					case ElementType.Left:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_Left;
						break;
					case ElementType.Maximize:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Titlebar_Maximize;
						break;
					case ElementType.Minimize:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Titlebar_Minimize;
						break;
					case ElementType.Push:
						bGeneric=true;
						buttonType=fcNativeMethods.FrameButtonType.ButtonPush;
						break;
					case ElementType.Radio:
						bGeneric=true;
						buttonType=fcNativeMethods.FrameButtonType.Radio;
						break;
					case ElementType.Restore:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Titlebar_Restore;
						break;
					case ElementType.Right:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_Right;
						break;
					case ElementType.SizeGripLeft:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_SizeGrip;
						break;
					case ElementType.SizeGripRight:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_SizeGripRight;
						break;
					case ElementType.Up:
						bGeneric=false;
						element=fcNativeMethods.FrameElement.Scrollbar_Up;
						break;
				}
				this.Refresh();
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Flat
		{
			get
			{
				return bFlat;
			}
			set
			{
				if (bFlat==value) return;

				bFlat=value;
				this.Refresh();
			}
		}

		[System.ComponentModel.DefaultValue(true)]
		public bool HotTrack
		{
			get
			{
				return bHotTrack;
			}
			set
			{
				if (bHotTrack==value) return;

				bHotTrack=value;
				this.Refresh();
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		protected override void OnEnabledChanged(System.EventArgs e)
		{
			base.OnEnabledChanged (e);
			// Enabled is passed to the draw call, so the glyph must be redrawn when it changes.
			this.Refresh();
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if (e.Button==MouseButtons.Left)
			{
				bPushed=true;
				Invalidate();
				// Capturing the mouse makes this control receive the matching MouseUp even if the
				// pointer is released outside it.
				Capture=true;
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (e.Button==MouseButtons.Left)
			{
				bPushed=false;
				// Only generic buttons advance value. With TriState, value++ cycles -1 → 0 → 1 →
				// -1 (2 wraps to -1); otherwise it toggles between -1 and 1, and a leftover 0 goes
				// to -1.
				if (bGeneric)
				{
					if (bTriState)
					{
						value++;
						if (value>1) value=-1;
					}
					else value=value<0?1:-1;
				}
				// Maps value onto bChecked and buttonType. Non-generic elements skip the step
				// above, so they only re-apply the value that Checked last set.
				switch(value)
				{
					case -1:
						if (buttonType==fcNativeMethods.FrameButtonType.ButtonTriState)
						buttonType=fcNativeMethods.FrameButtonType.ButtonPush;
						bChecked=false;
						break;
					case 0:
						// Only a push button switches to the ButtonTriState look for the middle
						// state; Check and Radio keep their kind and draw unchecked.
						if (buttonType==fcNativeMethods.FrameButtonType.ButtonPush)
						buttonType=fcNativeMethods.FrameButtonType.ButtonTriState;
						bChecked=false;
						break;
					case 1:
						if (buttonType==fcNativeMethods.FrameButtonType.ButtonTriState)
						buttonType=fcNativeMethods.FrameButtonType.ButtonPush;
						bChecked=true;
						break;
				}
				Invalidate();
				Capture=false;
			}
		}
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter (e);
			// The hot look is drawn only while HotTrack is also true, because OnPaint passes bHot
			// & bHotTrack.
			bHot=true;
			this.Refresh();
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave (e);
			bHot=false;
			this.Refresh();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle r=this.ClientRectangle;
			// Clears to BackColor first so nothing from an earlier paint stays beneath the glyph.
			e.Graphics.Clear(BackColor);
			try
			{
				// Any exception from the native drawing helpers is swallowed, leaving only the
				// cleared background for this paint.
				if (bGeneric)
					fcNativeMethods.DrawFrameControlGenericButton(e.Graphics, ref r,buttonType, bChecked, bFlat, bHot & bHotTrack,Enabled, bPushed, bTransparent);
				else
					fcNativeMethods.DrawFrameButton(e.Graphics, ref r,element, bChecked, bFlat, bHot & bHotTrack, Enabled, bPushed, bTransparent);
			}
			catch
			{}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Pushed
		{
			get
			{
				return bPushed;
			}
			set
			{
				// Lets code show the pressed look; the mouse handlers write bPushed directly and
				// bypass this setter.
				if (bPushed==value) return;

				bPushed=value;
				this.Refresh();
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool Transparent
		{
			get
			{
				return bTransparent;
			}
			set
			{
				if (bTransparent==value) return;

				bTransparent=value;
				this.Refresh();
			}
		}
		[System.ComponentModel.DefaultValue(false)]
		public bool TriState
		{
			get
			{
				return bTriState;
			}
			set
			{
				// Turning this off does not reset value; a button left at 0 goes to -1 on the next
				// click.
				if (bTriState==value) return;

				bTriState=value;
				this.Refresh();
			}
		}
	}
}
