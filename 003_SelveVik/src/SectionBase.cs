/*
 * Builds a subreport from a layout file under a fixed drive root. It reads the text, renames every
 * "DRABETROReport" after the concrete section type, and loads the result through a temporary copy.
 */
using System;
using System.IO;
using DevExpress.XtraReports.UI;

namespace SelveVik
{
    [System.ComponentModel.ToolboxItem(true)]
    public class SectionBase : XRSubreport
    {
        /// <summary>
        /// Loads the layout file and renames "DRABETROReport" to this section's report class, e.g.
        /// SectionA gives DRABETROReportSectionA.
        /// </summary>
        public SectionBase(string fileName)
        {
            string path = string.Format("S:\\{0}", fileName);

	        System.IO.StreamReader sr = new System.IO.StreamReader(path);
	        string input = sr.ReadToEnd();
	        sr.Close();

            // Every occurrence is replaced, including inside longer names, so "DRABETROReportBase"
            // would become "DRABETROReportSectionABase".
            input = input.Replace("DRABETROReport", string.Format("DRABETROReport{0}", GetType().Name));

            // The GUID prefix gives each copy its own name, and the copy is deleted once loaded.
            path = string.Format("S:\\{0}{1}", Guid.NewGuid().ToString(), fileName);
	        System.IO.StreamWriter sw = new System.IO.StreamWriter(path);
            sw.Write(input);
	        sw.Close();

            ReportSource = XtraReport.FromFile(path, true);

	        System.IO.File.Delete(path);
        }
    }
}
