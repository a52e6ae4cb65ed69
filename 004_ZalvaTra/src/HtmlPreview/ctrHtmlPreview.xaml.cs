using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Windows.Forms;
using System;
using ActiproSoftware.SyntaxEditor;
using ZalvaTra.Properties;

namespace ZalvaTra.HtmlPreview
{
    /// <summary>
    /// HtmlPreview user control.
    /// </summary>
    public partial class HtmlPreview : DevExpress.XtraEditors.XtraUserControl
    {
        private string sourceHtml;
        private string sourceExcel;
        private string xml;
        private string htmlXsl;
        private string excelXsl;

        /// <summary>
        /// Raw Html source property.
        /// </summary>
        public string SourceHtml
        {
            get { return this.sourceHtml; }

            set
            {
                // Blank the browser before assigning new text, so the old page is never left
                // showing while the new document loads.
                this.htmlBrowser.Navigate("about:blank");
                this.sourceHtml = value;

                // Document is null until the browser has loaded a page at least once, so the write
                // is skipped on first use.
                if (this.htmlBrowser.Document != null)
                {
                    this.htmlBrowser.Document.Write(string.Empty);
                }

                // DocumentText loads asynchronously, so the rendered page may appear after this
                // setter returns.
                this.htmlBrowser.DocumentText = value;

                // Add Html to proper xml control
                if (this.htmlEditor != null)
                {
                    // The null check covers calls that arrive before InitializeComponent has
                    // created the editor.
                    this.htmlEditor.Text = value;
                }
            }
        }
        public string SourceExcel
        {
            get { return this.sourceExcel; }

            set
            {
                this.sourceExcel = value;

                // Add Html to proper xml control
                if (this.excelEditor != null)
                {
                    this.excelEditor.Text = value;
                }
            }
        }

        /// <summary>
        /// Xml Source property.
        /// Takes raw Xml that will be output as html.
        /// </summary>
        public string Xml
        {
            get { return this.xml; }

            set
            {
                // Both outputs are rebuilt from the same XML; each is skipped while its own
                // stylesheet is still null or empty.
                this.xml = value;
                this.updateHtml();
                this.updateExcel();
            }
        }

        /// <summary>
        /// Xsl html that will be used as a translation matrix
        /// to present the raw xml as Html.
        /// </summary>
        public string HtmlXsl
        {
            get
            {
                return this.htmlXsl;
            }

            set
            {
                this.htmlXsl = value;
                // Unlike the HTML and Excel output setters, this has no null check on the editor,
                // so it must only be set after construction.
                this.htmlXslEditor.Text = value;

                this.updateHtml();
            }
        }

        /// <summary>
        /// Xsl Html that will be used as a translation matrix
        /// to presnt the raw xml as Excel.
        /// </summary>
        public string ExcelXsl
        {
            get
            {
                return this.excelXsl;
            }

            set
            {
                this.excelXsl = value;
                this.excelXslEditor.Text = value;

                this.updateExcel();
            }
        }

        /// <summary>
        /// Html Preview Contructor.
        /// </summary>
        public HtmlPreview()
        {
            this.InitializeComponent();
            // Nothing is transformed here because xml and htmlXsl are still null; the call only
            // sets docking.
            this.updateHtml();

            this.excelEditor.EventBarVisible = false;
            this.excelXslEditor.EventBarVisible = false;
            this.htmlEditor.EventBarVisible = false;
            this.htmlXslEditor.EventBarVisible = false;
        }

        private void updateHtml()
        {
            // Docking is reapplied on every update, which overrides the designer's fixed editor
            // locations and sizes.
            this.htmlTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlXslEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            

            // An empty result from the transform still replaces the previous HTML, so a failing
            // stylesheet blanks the preview.
            if (this.xml != null && this.xml.Length > 0 && this.htmlXsl != null && this.htmlXsl.Length > 0)
            {
                this.SourceHtml = XslTransformation.Transform(this.htmlXsl, this.xml);
            }
        }

        private void updateExcel()
        {
            this.excelEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.excelXslEditor.Dock = System.Windows.Forms.DockStyle.Fill;

            if (this.xml != null && this.xml.Length > 0 && this.excelXsl != null && this.excelXsl.Length > 0)
            {
                // Setting the property rather than the field keeps the Excel editor in step with
                // the stored markup.
                this.SourceExcel = XslTransformation.Transform(this.excelXsl, this.xml);
            }
        }
    } // End of Class HtmlPreview

    /// <summary>
    /// Xsl Transformation class.
    /// Converts xml formatted text into Html formatted
    /// text.
    /// </summary>
    static class XslTransformation
    {
        /// <summary>
        /// Translation functionality.
        /// </summary>
        /// <param name="xsl">Xsl translation matrix.</param>
        /// <param name="xml">Xml source to be translated.</param>
        /// <returns>Html translated xml.</returns>
        public static string Transform(string xsl, string xml)
        {
            // Holds translation routine result.
            string result = string.Empty;

            // Create disposeable Xsl reader.
            using (StringReader xslReader = new StringReader(xsl))
            {
                // Create disposeable Xml reader.
                using (StringReader xmlReader = new StringReader(xml))
                {
                    // Create Xsl reader.
                    using (XmlReader xsltReader = XmlReader.Create(xslReader))
                    {
                        // Create Xml reader.
                        using (XmlReader xmldataReader = XmlReader.Create(xmlReader))
                        {
                            // Compilied Xsl transformer.
                            XslCompiledTransform transformer = new XslCompiledTransform();

                            // Attempt to load Xsl document.
                            try
                            {
                                // If loading fails the error is only written to the console, and
                                // the Transform call below then throws and is caught too, so the
                                // caller gets an empty string.
                                transformer.Load(xsltReader);
                            }
                            catch (Exception e)
                            {
                                Console.Out.WriteLine(e.Message);
                            }

                            using (StringWriter writer = new StringWriter())
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // Transform Xml doc and send it to a memory stream.
                                    try
                                    {
                                        // Output goes to a byte stream so the stylesheet's own
                                        // output settings, including its encoding, apply to what
                                        // is written.
                                        transformer.Transform(xmldataReader, null, stream);

                                        // Rewind to the start before reading, otherwise ReadToEnd
                                        // would start at the end of the written output and return
                                        // nothing.
                                        stream.Position = 0;

                                        // Use a reader to write out the memory stream.
                                        StreamReader memStreamReader = new StreamReader(stream);
                                        // StreamReader detects the byte-order mark the transform
                                        // may emit, so the returned text has no leading mark.
                                        result = memStreamReader.ReadToEnd();
                                    }
                                    catch (Exception e)
                                    {
                                        Console.Out.WriteLine(e.Message);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    } // End of Xsl Transformation class
}
