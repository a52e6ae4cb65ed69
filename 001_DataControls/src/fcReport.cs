using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;

namespace DataControls
{
	/// <summary>
	/// Represents a multipage report
	/// </summary>
	public class fcReport:PrintDocument
	{
		/// <summary>
		/// Index of the page being printed. OnBeginPrint resets it and OnPrintPage advances it
		/// after drawing. PrintRectangle and the "page" placeholder read it.
		/// </summary>
		internal	int		pageNo;
		internal	ArrayList pages = new ArrayList();

		/// <summary>
		/// Constructs a new report
		/// </summary>
		public	fcReport()
		{
			// Margins are in hundredths of an inch, so 50 is half an inch on each side.
			this.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}
		/// <summary>
		/// OnBeginPrint handler
		/// </summary>
		/// <param name="e"></param>
		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);

			pageNo  = 0;
		}
		/// <summary>
		/// OnPrintPage handler
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);

			if (pageNo < pages.Count)
			{
				fcReportPage page = pages[pageNo] as fcReportPage;
				page.Print(this, e);
				pageNo++;
			}

			e.HasMorePages	= pageNo < pages.Count;
		}
		protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			// The indexer creates a missing page. An empty report therefore gains one page, cloned
			// from DefaultPageSettings, before the first page prints.
			fcReportPage page = this[pageNo];

			if (page.Settings != null)
			{
				e.PageSettings = page.Settings;
			}

			base.OnQueryPageSettings (e);
		}

		/// <summary>
		/// Opens a print preview for current report
		/// </summary>
		public virtual	PrintPreviewDialog	Preview
		{
			get
			{
				return new PrintPreviewDialog{Document = this};
			}
		}
		/// <summary>
		/// Gets normalized print rectangle of current report
		/// </summary>
		public virtual	Rectangle			PrintRectangle
		{
			get
			{
				fcReportPage	page	= this[pageNo];
				PageSettings	settings= page.Settings;
				Rectangle		pageRect= settings.Bounds;
				Margins			padding = settings.Margins;

				// Example: page bounds 850x1100 with 50 margins give (50, 50, 750, 1000).
				return	new Rectangle(padding.Left, padding.Top, pageRect.Width - padding.Right  - padding.Left, pageRect.Height - padding.Bottom - padding.Top );
			}
		}

		/// <summary>
		/// Gets nth page of current report
		/// </summary>
		public	fcReportPage	this [int pageNo]
		{
			get
			{
				// Reading past the end appends pages up to the index. Each copies the last page's
				// settings, or DefaultPageSettings when there are none. With 2 pages, this[4] adds
				// pages 2, 3 and 4. The setter does not grow the list.
				if (pageNo >= pages.Count)
				{
					fcReportPage	page = pages.Count>0? pages[pages.Count-1] as fcReportPage : null;
					PageSettings	settings = page!=null? page.Settings : DefaultPageSettings;

					for (int i = pages.Count; i <= pageNo; i++)
					{
						page = new fcReportPage();
						page.Settings = settings.Clone() as PageSettings;
						pages.Add(page);
					}
				}
				return	pages[pageNo] as fcReportPage;
			}
			set
			{
				pages[pageNo] = value;
			}
		}
	}
}
