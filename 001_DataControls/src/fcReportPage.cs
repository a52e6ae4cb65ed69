	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Drawing.Printing;

	namespace DataControls
	{
	/// <summary>
	/// One page of a report. Sprites are drawn in insertion order, so later sprites paint over
	/// earlier ones.
	/// </summary>
	public class fcReportPage
	{
		/// <summary>
		/// Page-specific page settings
		/// </summary>
		public		PageSettings	Settings;
		/// <summary>
		/// Page content
		/// </summary>
		public		ArrayList		Sprites = new ArrayList();

		/// <summary>
		/// Add rectangle to the page drawing
		/// </summary>
		/// <param name="bounds"></param>
		/// <param name="border"></param>
		/// <returns></returns>
		public	Sprite	AddRectangle(Rectangle bounds, Pen border)
		{
			Sprite	res = new Sprite();

			res.bounds = bounds;
			res.Border = border;
			Sprites.Add(res);

			return	res;
		}
		/// <summary>
		/// Add bitmap to the page drawing
		/// </summary>
		/// <param name="bounds"></param>
		/// <param name="image"></param>
		/// <returns></returns>
		public	PictureSprite	AddBitmap(Rectangle bounds, Bitmap image)
		{
			PictureSprite	res = new PictureSprite();

			res.bounds = bounds;
			res.Picture = image;
			Sprites.Add(res);

			return	res;
		}
		/// <summary>
		/// Add text to the page drawing
		/// </summary>
		/// <param name="bounds"></param>
		/// <param name="Text"></param>
		/// <returns></returns>
		public	TextSprite		AddText(Rectangle bounds, string Text)
		{
			TextSprite	res = new TextSprite();

			res.bounds = bounds;
			res.Text = Text;
			// Defaults: 10 pt generic sans-serif, window text colour, middle left, no wrapping.
			res.Font = new Font(FontFamily.GenericSansSerif, 10);
			res.ForeBrush = SystemBrushes.WindowText;
			res.TextAlign = ContentAlignment.MiddleLeft;
			Sprites.Add(res);

			return	res;
		}

		/// <summary>
		/// Performs page drawing itself
		/// </summary>
		/// <param name="report"></param>
		/// <param name="e"></param>
		public	virtual void Print(fcReport report, PrintPageEventArgs e)
		{
			// Each sprite paints its background and foreground before the next one starts. A later
			// sprite's background therefore covers earlier content.
			foreach(Sprite sp in Sprites)
			{
				sp.PaintBackground(report, e);
				sp.PaintForeground(report, e);
			}
		}

		/// <summary>
		/// Represents a simple item that could be drawn within a report page
		/// </summary>
		public class	Sprite
		{
			/// <summary>
			/// Destination bounds of sprite
			/// </summary>
			public		Rectangle	bounds;
			/// <summary>
			/// Background brush of sprite
			/// </summary>
			public		Brush		BackBrush;
			/// <summary>
			/// Border pen of sprite
			/// </summary>
			public		Pen			Border;

			/// <summary>
			/// Performs painting of sprite background
			/// </summary>
			/// <param name="report"></param>
			/// <param name="e"></param>
			public virtual	void	PaintBackground(fcReport report, PrintPageEventArgs e)
			{
				if (BackBrush != null)
				{
					e.Graphics.FillRectangle(BackBrush, bounds);
				}
			}
			/// <summary>
			/// Performs painting of sprite foreground
			/// </summary>
			/// <param name="report"></param>
			/// <param name="e"></param>
			public virtual	void	PaintForeground(fcReport report, PrintPageEventArgs e)
			{
				if (Border != null)
				{
					e.Graphics.DrawRectangle(Border, bounds);
				}
			}
		}
		/// <summary>
		/// Represents an image sprite
		/// </summary>
		public class	PictureSprite:Sprite
		{
			/// <summary>
			/// Sprite image
			/// </summary>
			public		Bitmap		Picture;

			/// <summary>
			/// Performs painting of sprite foreground
			/// </summary>
			/// <param name="report"></param>
			/// <param name="e"></param>
			public override	void	PaintForeground(fcReport report, PrintPageEventArgs e)
			{
				if (Picture != null)
				{
					e.Graphics.DrawImage(Picture, bounds);
				}
				// The border is drawn over the image.
				base.PaintForeground (report, e);
			}
		}
		/// <summary>
		/// Contains simple text formatting
		/// </summary>
		public class	TextSprite:Sprite
		{
			/// <summary>
			/// Text of sprite
			/// </summary>
			public		string			Text;
			/// <summary>
			/// Text font
			/// </summary>
			public		Font			Font;
			/// <summary>
			/// Text alignment
			/// </summary>
			public		ContentAlignment	TextAlign;
			/// <summary>
			/// Text fore brush
			/// </summary>
			public		Brush		ForeBrush;
			/// <summary>
			/// Line wraping by width flag
			/// </summary>
			public		bool		LineWrap;

			/// <summary>
			/// code is the text between ◄ and ►, split on ▼ into a case-insensitive name and an
			/// optional format, e.g. "date▼yyyy-MM-dd". "page" is 1-based, so index 2 gives "3".
			/// "pages" is the page count at print time. An unknown name comes back as is, without
			/// its delimiters.
			/// </summary>
			public virtual	string	SpecialCode(fcReport report, PrintPageEventArgs e, string code)
			{
				string[]	tokens	= code.Split('▼');

				switch(tokens[0].ToLower())
				{
				case "page":		return (report.pageNo+1).ToString("#,##0");
				case "pages":		return report.pages.Count.ToString("#,##0");
				case "date":		if (tokens.Length>1)
										return DateTime.Now.ToString(tokens[1]);
									// Without a format, "date" uses today's short date and "time"
									// uses the current short time.
									return DateTime.Today.ToShortDateString();
				case "time":		if (tokens.Length>1)
										return DateTime.Now.ToString(tokens[1]);
									return DateTime.Now.ToShortTimeString();
				case "document":	return report.DocumentName;
				case "printer":		return e.PageSettings.PrinterSettings.PrinterName;
				}

				return code;
			}
			/// <summary>
			/// Performs painting of sprite foreground
			/// </summary>
			/// <param name="report"></param>
			/// <param name="e"></param>
			public override	void	PaintForeground(fcReport report, PrintPageEventArgs e)
			{
				StringFormatFlags flags = StringFormatFlags.MeasureTrailingSpaces;
				if (!LineWrap)
				{
					flags |= StringFormatFlags.NoWrap;
				}
				StringFormat	sFormat	= new StringFormat(flags);
				string			code	= Text;

				// Each pass replaces the first ◄…► and rescans from the start, so a substituted
				// value containing ◄ is scanned again. A ◄ with no later ► ends the loop and stays
				// as text.
				for(int start=code.IndexOf("◄"); start>=0; start=code.IndexOf("◄"))
				{
					int	end;
					if ((end=code.IndexOf("►", start))<0)
						break;

					// Example: "Page ◄page► of ◄pages►" on the third of five pages becomes "Page 3
					// of 5".
					string	spec = code.Substring(start+1, end-start-1);

					spec = this.SpecialCode(report, e, spec);
					if (start > 0)
						spec = code.Substring(0, start) + spec;

					if (end+1 < code.Length)
						spec = spec + code.Substring(end+1);

					code = spec;
				}

				// The bounds width is used as the wrap width. The height is not limited, so text
				// can be taller than bounds.
				SizeF		vSize	= e.Graphics.MeasureString(code, Font, bounds.Width, sFormat);
				float		vy;

				switch(this.TextAlign)
				{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					// Example: Top 100, Bottom 140 and text height 20 give vy 110. A 60-high text
					// gives 90, above Top.
					vy	= (bounds.Top + bounds.Bottom - vSize.Height) / 2;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					vy	= bounds.Bottom - vSize.Height;
					break;
				default:
					vy	= bounds.Top;
					break;
				}

				float			vx;
				switch(this.TextAlign)
				{
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
				case ContentAlignment.TopRight:
					vx	= bounds.Right - vSize.Width;
					break;
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.TopCenter:
					vx	= (bounds.Left + bounds.Right - vSize.Width) / 2;
					break;
				default:
					vx	= bounds.Left;
					break;
				}

				RectangleF	area	= new RectangleF(vx, vy, vSize.Width, vSize.Height);

				// area is the measured text box, not bounds, so overflowing text is not clipped.
				e.Graphics.DrawString(code, Font, ForeBrush, area, sFormat);
				// The border is drawn over the text.
				base.PaintForeground (report, e);
			}
		}

	}
	}
