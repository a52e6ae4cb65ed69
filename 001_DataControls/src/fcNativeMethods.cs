/*
 * Declares user32 and gdi32 entry points, and draws check boxes, buttons, caption and scroll
 * buttons, size grips and a whole caption bar through WinForms' ControlPaint. The two frame
 * methods first fold their flags into one ButtonState through State, then pick the ControlPaint
 * call from the button type or frame element. DrawCaption paints a gradient bar, then lays it out:
 * the form's icon from the left edge, caption buttons from the right edge inward, and the bold
 * text in the gap between them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// The user32 and gdi32 declarations that fcRawBitmap uses, and the frame drawing of
	/// fcSystemButton and fcSystemTitleBar, done with WinForms' ControlPaint.
	/// </summary>
	public class fcNativeMethods
	{
		#region Structures
		/// <summary>
		/// Sequential layout lets Marshal copy the native 40-byte header field for field: nine ints
		/// and two shorts, so field order and widths must stay as they are.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct BITMAPINFOHEADER
		{
			public int biSize;
			public int biWidth;
			public int biHeight;
			public short biPlanes;
			public short biBitCount;
			public int biCompression;
			public int biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public int biClrUsed;
			public int biClrImportant;

			/// <summary>
			/// The size of the header, which a header read from a file carries in biSize.
			/// </summary>
			public int Length
			{
				get { return Marshal.SizeOf(typeof(BITMAPINFOHEADER)); }
			}
		}

		/// <summary>
		/// Mirrors the Win32 ICONINFO that GetIconInfo fills; the two bitmap handles it returns
		/// belong to the caller, who frees them with DeleteObject.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct IconInfo
		{
			/// <summary>
			/// A bool in a struct marshals as the 4-byte Win32 BOOL: true for an icon, false for a
			/// cursor, whose hotspot fields then matter.
			/// </summary>
			public bool fIcon;
			public int xHotspot;
			public int yHotspot;
			public IntPtr hbmMask;
			public IntPtr hbmColor;
		}

		/// <summary>
		/// A LOGPALETTE with room for 256 entries after palEntry000.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 4 + 256 * 4)]
		public class LOGPALLETTE
		{
			/// <summary>
			/// The two shorts take the first 4 bytes, and the Size on the class leaves 256 * 4 =
			/// 1024 bytes after them, so palEntry000 is the first of 256 four-byte slots.
			/// </summary>
			public short palVersion;
			public short palNumEntries;
			public int palEntry000;
		}
		#endregion

		#region user32 and gdi32
		[DllImport("user32.dll")]
		public static extern bool GetIconInfo(IntPtr hIcon, out IconInfo piconinfo);
		/// <summary>
		/// A DC from GetDC (client area) or GetWindowDC (whole window with its frame) goes back
		/// through ReleaseDC with the same window handle.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		/// <summary>
		/// A DC from CreateCompatibleDC is freed with DeleteDC, not ReleaseDC.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int width, int height);
		/// <summary>
		/// Returns the object previously selected into the DC, which goes back in before the DC is
		/// deleted.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);
		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hDC, int index);
		[DllImport("gdi32.dll")]
		public static extern int GetSystemPaletteEntries(IntPtr hDC, int start, int entries, out int paletteEntries);
		/// <summary>
		/// Being a class, LOGPALLETTE is passed as a pointer to its 1028-byte block, the form
		/// CreatePalette takes.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreatePalette(LOGPALLETTE palette);
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectPalette(IntPtr hDC, IntPtr hPalette, bool forceBackground);
		[DllImport("gdi32.dll")]
		public static extern int RealizePalette(IntPtr hDC);
		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hDestDC, int x, int y, int width, int height, IntPtr hSrcDC, int xSrc, int ySrc, int rop);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hDC);
		#endregion

		#region Frame drawing
		public enum FrameButtonType
		{
			Check,
			Radio,
			ButtonPush,
			ButtonTriState
		}

		public enum FrameElement
		{
			Titlebar_Close,
			Titlebar_Minimize,
			Titlebar_Maximize,
			Titlebar_Restore,
			Titlebar_Help,
			Scrollbar_Up,
			Scrollbar_Down,
			Scrollbar_Left,
			Scrollbar_Right,
			Scrollbar_Combo,
			Scrollbar_SizeGrip,
			Scrollbar_SizeGripRight
		}

		/// <summary>
		/// Folds the flags into one ButtonState; for example checked, flat, not hot and enabled
		/// gives Pushed | Checked | Flat, and a disabled button adds Inactive.
		/// </summary>
		private static ButtonState State(bool bChecked, bool bFlat, bool bHot, bool bEnabled, bool bPushed, bool bTransparent)
		{
			ButtonState state = ButtonState.Normal;
			if (bChecked || bPushed) state |= ButtonState.Pushed;
			if (bChecked) state |= ButtonState.Checked;
			// A flat button stands out only while the pointer is over it.
			if (bFlat && !bHot) state |= ButtonState.Flat;
			if (!bEnabled) state |= ButtonState.Inactive;
			return state;
		}

		public static void DrawFrameControlGenericButton(Graphics g, ref Rectangle r, FrameButtonType type, bool bChecked, bool bFlat, bool bHot, bool bEnabled, bool bPushed, bool bTransparent)
		{
			ButtonState state = State(bChecked, bFlat, bHot, bEnabled, bPushed, bTransparent);
			switch (type)
			{
				case FrameButtonType.Check:
					ControlPaint.DrawCheckBox(g, r, state);
					break;
				case FrameButtonType.Radio:
					ControlPaint.DrawRadioButton(g, r, state);
					break;
				case FrameButtonType.ButtonTriState:
					// Checked is added here whatever bChecked says.
					ControlPaint.DrawMixedCheckBox(g, r, state | ButtonState.Checked);
					break;
				// ButtonPush, and any value not named above, draws a plain push button.
				default:
					ControlPaint.DrawButton(g, r, state);
					break;
			}
		}

		public static void DrawFrameButton(Graphics g, ref Rectangle r, FrameElement element, bool bChecked, bool bFlat, bool bHot, bool bEnabled, bool bPushed, bool bTransparent)
		{
			ButtonState state = State(bChecked, bFlat, bHot, bEnabled, bPushed, bTransparent);
			switch (element)
			{
				case FrameElement.Titlebar_Close: ControlPaint.DrawCaptionButton(g, r, CaptionButton.Close, state); break;
				case FrameElement.Titlebar_Minimize: ControlPaint.DrawCaptionButton(g, r, CaptionButton.Minimize, state); break;
				case FrameElement.Titlebar_Maximize: ControlPaint.DrawCaptionButton(g, r, CaptionButton.Maximize, state); break;
				case FrameElement.Titlebar_Restore: ControlPaint.DrawCaptionButton(g, r, CaptionButton.Restore, state); break;
				case FrameElement.Titlebar_Help: ControlPaint.DrawCaptionButton(g, r, CaptionButton.Help, state); break;
				case FrameElement.Scrollbar_Up: ControlPaint.DrawScrollButton(g, r, ScrollButton.Up, state); break;
				case FrameElement.Scrollbar_Down: ControlPaint.DrawScrollButton(g, r, ScrollButton.Down, state); break;
				case FrameElement.Scrollbar_Left: ControlPaint.DrawScrollButton(g, r, ScrollButton.Left, state); break;
				case FrameElement.Scrollbar_Right: ControlPaint.DrawScrollButton(g, r, ScrollButton.Right, state); break;
				case FrameElement.Scrollbar_Combo: ControlPaint.DrawComboButton(g, r, state); break;
				case FrameElement.Scrollbar_SizeGrip:
				{
					// The grip drawn mirrored, for the bottom-left corner.
					GraphicsState saved = g.Save();
					// Translating by 2 * Left + Width and then scaling x by -1 maps x to 2 * Left
					// + Width - x, so r lands on itself mirrored; with Left 10 and Width 16, x =
					// 10 maps to 26 and x = 26 maps to 10.
					g.TranslateTransform(2 * r.Left + r.Width, 0);
					g.ScaleTransform(-1, 1);
					ControlPaint.DrawSizeGrip(g, SystemColors.Control, r);
					// Restoring the saved state keeps later drawing on g from being mirrored.
					g.Restore(saved);
					break;
				}
				case FrameElement.Scrollbar_SizeGripRight: ControlPaint.DrawSizeGrip(g, SystemColors.Control, r); break;
			}
		}

		/// <summary>
		/// Draws a caption bar with the control's text, the form's icon and the caption buttons.
		/// </summary>
		public static void DrawCaption(Control control, Graphics g, ref Rectangle r, bool bActive, bool bButtons, bool bGradient, bool bIcon, bool bTaskbar, bool bToolwindow, bool bText)
		{
			Color left = bActive ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
			// Without bGradient both ends share one colour, so the brush fills flat.
			Color right = bGradient ? (bActive ? SystemColors.GradientActiveCaption : SystemColors.GradientInactiveCaption) : left;
			// Returns before drawing, since LinearGradientBrush throws on a rectangle without
			// area.
			if (r.Width <= 0 || r.Height <= 0) return;
			using (LinearGradientBrush brush = new LinearGradientBrush(r, left, right, LinearGradientMode.Horizontal))
				g.FillRectangle(brush, r);

			// x is the left edge of the next item, starting two pixels in, and moves right past
			// the icon.
			int x = r.Left + 2;
			Form form = control.FindForm();
			if (bIcon && !bToolwindow && form != null && form.Icon != null)
			{
				// The icon is at most 16 pixels and at most the bar height less 2; with r.Height
				// 20 it is 16, drawn at Top + 2.
				int size = Math.Min(16, r.Height - 2);
				g.DrawIcon(form.Icon, new Rectangle(x, r.Top + (r.Height - size) / 2, size, size));
				x += size + 2;
			}

			// right0 steps left past each button and ends as the right limit of the text.
			int right0 = r.Right;
			if (bButtons)
			{
				// Square buttons 4 pixels shorter than the bar, each size + 2 left of the one
				// before; with r.Height 20 and r.Right 300, Close starts at 282, Maximize at 264
				// and Minimize at 246.
				int size = r.Height - 4;
				// A tool window gets only the close button.
				CaptionButton[] buttons = bToolwindow ? new CaptionButton[] { CaptionButton.Close } : new CaptionButton[] { CaptionButton.Close, CaptionButton.Maximize, CaptionButton.Minimize };
				foreach (CaptionButton button in buttons)
				{
					right0 -= size + 2;
					ControlPaint.DrawCaptionButton(g, new Rectangle(right0, r.Top + 2, size, size), button, bActive ? ButtonState.Normal : ButtonState.Inactive);
				}
			}

			if (bText)
			{
				Color textColor = bActive ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
				// The text fits between icon and buttons; Math.Max keeps the width at zero when
				// they overlap, and EndEllipsis shortens a title that doesn't fit.
				Rectangle textRect = new Rectangle(x, r.Top, Math.Max(0, right0 - x), r.Height);
				// The bold font is made for this one draw and disposed right after.
				using (Font font = new Font(control.Font, FontStyle.Bold))
					TextRenderer.DrawText(g, control.Text, font, textRect, textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
		}
		#endregion
	}
}
