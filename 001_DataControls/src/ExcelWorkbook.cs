/*
 * Builds an Excel XML spreadsheet document as one string and writes it out as UTF-8 bytes.
 * ToString writes the XML declaration, the document properties, fixed window settings and the
 * protection flags. It then appends the markup of each style in Styles and each sheet in Sheets,
 * in that order, and closes the Workbook element. Save with a file name opens the file and hands
 * the stream to Save with a stream, which writes the whole text in one call.
 */
namespace DataControls
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Text;
	
	/// <summary>
	/// A workbook in the Excel XML spreadsheet format.
	/// </summary>
	public class ExcelWorkbook
	{
		#region public members
		
		public DateTime	Created = DateTime.Now;
		public double	Version = 11.6568;
		

		/// <summary>
		/// Author!
		/// </summary>
		public string	Author;

		/// <summary>
		/// Company!
		/// </summary>
		public string	Company;


		public bool ProtectStructure;

		public bool ProtectWindows;

		public ExcelSheetCollection Sheets;

		public ArrayList Styles = new ArrayList();



		#endregion

		#region constructor
		/// <summary>
		/// The sheet collection is given this workbook, and a style with ID Default is added first,
		/// so it heads the Styles output unless callers remove it.
		/// </summary>
		public ExcelWorkbook()
		{
			this.Sheets = new ExcelSheetCollection(this);

			ExcelStyle style = new ExcelStyle();
			style.Name = "Normal";
			style.ID = "Default";
			style.Alignment.Vertical = ExcelVerticalAlignment.Bottom;

			this.Styles.Add(style);

		}
		#endregion


		#region tostring
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();


			sb.Append("<?xml version=\"1.0\" ?>\r\n");
			sb.Append("<?mso-application progid=\"Excel.Sheet\"?>\r\n");
			sb.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"\r\n");
			sb.Append("\txmlns:x=\"urn:schemas-microsoft-com:office:excel\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"\r\n");
			sb.Append("\txmlns:html=\"http://www.w3.org/TR/REC-html40\">\r\n");
			sb.Append("\t<DocumentProperties xmlns=\"urn:schemas-microsoft-com:office:office\">\r\n");
			
			// Author fills both Author and LastAuthor, and a null or empty value skips both. The
			// text is XML-escaped because it goes between tags.
			if (this.Author != null && this.Author.Length > 0)
			{
				sb.AppendFormat("\t\t<Author>{0}</Author>\r\n", System.Security.SecurityElement.Escape(this.Author));
				sb.AppendFormat("\t\t<LastAuthor>{0}</LastAuthor>\r\n", System.Security.SecurityElement.Escape(this.Author));
			}
			// Created defaults to the time of construction, and setting it to DateTime.MinValue
			// leaves the element out.
			if (this.Created > DateTime.MinValue)
			{
				sb.AppendFormat("\t\t<Created>{0}</Created>\r\n", this.Created);
			}
			if (this.Company != null && this.Company.Length > 0)
			{
				sb.AppendFormat("\t\t<Company>{0}</Company>\r\n", System.Security.SecurityElement.Escape(this.Company));
			}

			// A zero or negative Version leaves the element out.
			if (this.Version > 0) 
			{
				sb.AppendFormat("\t\t<Version>{0}</Version>\r\n", this.Version);
			}

			sb.Append("\t</DocumentProperties>\r\n");
			sb.Append("\t<ExcelWorkbook xmlns=\"urn:schemas-microsoft-com:office:excel\">\r\n");
			sb.Append("\t\t<WindowHeight>13035</WindowHeight>\r\n");
			sb.Append("\t\t<WindowWidth>15195</WindowWidth>\r\n");
			sb.Append("\t\t<WindowTopX>240</WindowTopX>\r\n");
			sb.Append("\t\t<WindowTopY>30</WindowTopY>\r\n");
			sb.AppendFormat("\t\t<ProtectStructure>{0}</ProtectStructure>\r\n", this.ProtectStructure);
			sb.AppendFormat("\t\t<ProtectWindows>{0}</ProtectWindows>\r\n", this.ProtectWindows);
			sb.Append("\t</ExcelWorkbook>\r\n");

			sb.Append("\t<Styles>\r\n");

			// Styles accepts any object, but each entry is cast to ExcelStyle here, so a non-style
			// entry throws when the workbook is written.
			foreach (ExcelStyle style in this.Styles)
			{
				sb.Append(style.ToString());
			}

			sb.Append("\t</Styles>\r\n");
			
			foreach (ExcelSheet sh in this.Sheets)
			{
				sb.Append(sh.ToString());
			}

			sb.Append("</Workbook>\r\n");

			return sb.ToString();
		}
		#endregion

		#region save
		public void Save(string filename)
		{
			// FileMode.Create overwrites an existing file, and FileShare.Read lets others read it
			// during the write.
			FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);

			if (fs != null) 
			{
				Save(fs);
			}

			fs.Close();
		}

		public void Save(Stream fs)
		{
			// The whole document is built in memory before any byte is written, and GetBytes adds
			// no byte order mark.
			Byte[] buffer = System.Text.Encoding.UTF8.GetBytes(this.ToString());
			fs.Write(buffer, 0, buffer.Length);
		}

		#endregion

	}
}
