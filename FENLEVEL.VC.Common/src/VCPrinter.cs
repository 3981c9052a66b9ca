/*
 * Report preview and printing for plug-ins. Report boxes hand their text to the host's vcPrintX
 * service, which is fetched from the session once and cached in a static field. PrintControl and
 * PrintFile render pages themselves through PrintDocument: they store the lines, font, stream and
 * headers in static fields, and the PrintPage handlers read that state and advance through it as
 * each page is requested. Because all of this state is static, only one print job can run at a
 * time, and PrintControl needs a VCPrinter to have been constructed first so that the shared
 * document exists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using FENLEVEL.VC.Common.VueCentric;
using vcPrint;

namespace FENLEVEL.VC.Common
{
    /// <summary>
    /// This class is used for reporting and printing by services
    /// running inside the VueCentric eHR environment.
    /// </summary>
    [CLSCompliant(true)]
    public class VCPrinter
    {
        private const string MODULE_NAME = "vcPrinter";
        /// <summary>
        /// Marker text passed to the print service as the page-break token.
        /// </summary>
        private const string PAGEBREAK = "**PAGE BREAK**";
        /// <summary>
        /// Default header and footer token passed unchanged to the print service.
        /// </summary>
        private const string DEFAULTHF = "@PATIENT";

        /// <summary>Print service object.</summary>
        public static vcPrintX FPrintService;

        /// <summary>
        /// Set only by the instance constructor. PrintControl calls members on it, so it throws
        /// NullReferenceException if no VCPrinter has been created.
        /// </summary>
        private static PrintDocument _printDoc;
        /// <summary>
        /// Lines for PrintDoc_PrintPage. _printLine is the index of the next line to draw and
        /// carries over from page to page.
        /// </summary>
        private static ArrayList _printData;
        private static int _printLine;
        private static Font _printFont;
        /// <summary>
        /// Open reader for PrintFile_PrintPage. Each page picks up reading where the last page
        /// stopped.
        /// </summary>
        private static StreamReader _printStream;
        private static PrinterSettings _printSettings;
        private static StringCollection _collHeader;

        /// <summary>
        /// Constructor creates the print document
        /// </summary>
        public VCPrinter()
        {
            // Each new instance replaces the shared document, so state set on the previous
            // document is dropped.
            _printDoc = new PrintDocument();
        }

        /// <summary>
        /// Get module service and start it if necessary
        /// </summary>
        /// <returns>Reference to vcPrintX object</returns>
        public static vcPrintX VCPrintService()
        {
            // First get objects from context if not fetched already
            if (FPrintService == null)
            {
                // Start service module if context didn't already.
                FPrintService = Context.Session.FindServiceByCLSID(typeof(vcPrintXClass).GUID) as vcPrintX;
                // A failed lookup raises ContextException naming vcPrintX instead of caching null.
                if (FPrintService == null)
                    throw VueCentric.ContextException.For("vcPrintX");
            }
            return FPrintService;
        }

        /// <summary>
        /// Internal Screen Reporting Interface - Test for, and format for pagination, column trimming
        /// etc. and display text in a Form view screen. Screen is not annotated.
        /// </summary>
        /// <param name="reportText">This is the report data</param>
        /// <param name="reportTitle">The title of the report form caption bar</param>
        /// <param name="allowPrint">Flags whether to allow printing</param>
        /// <param name="header">Permits header to be shown</param>
        /// <param name="footer">Permits footer to be shown</param>
        /// <param name="modal">If true, the report is modal to the window it's created on</param>
        /// <returns>Always returns 0.</returns>
        public static int CreateReportBox(string reportText, string reportTitle, bool allowPrint, bool modal, string header = DEFAULTHF, string footer = DEFAULTHF)
        {
            try
            {
                // The line width is fixed at 80 and cannot be set by callers.
                VCPrintService().Preview(reportText,
                                        reportTitle, 
                                        header,
                                        footer, 
                                        PAGEBREAK,
                                        80, 
                                        allowPrint, 
                                        modal);
            }
            catch (Exception exception)
            {
                // Failures, including a missing print service, appear only in a message box. The
                // method still returns 0.
                MessageBox.Show("CreateReportBox Error: " + exception.Message);
            }
            return 0;
        }

        /// <summary>
        /// Create a modeless report box (non-modal)
        /// </summary>
        /// <param name="reportText">This is the report data</param>
        /// <param name="reportTitle">The title of the report form caption bar</param>
        /// <param name="allowPrint">Flags whether to allow printing, default no</param>
        /// <param name="header">Permits header to be shown</param>
        /// <param name="footer">Permits footer to be shown</param>
        /// <returns>Always returns 0.</returns>
        public static int ModelessReportBox(ArrayList reportText, string reportTitle, bool allowPrint = false, 
                                            string header = DEFAULTHF, string footer = DEFAULTHF)
        {
            // The list is joined into one string by Utility.ListToText before it is previewed.
            return CreateReportBox(Utility.ListToText(reportText), reportTitle, allowPrint, false, header, footer);
        }

        /// <summary>
        /// Create a modeless report box (non-modal)
        /// </summary>
        /// <param name="reportText">This is the report data</param>
        /// <param name="reportTitle">The title of the report form caption bar</param>
        /// <param name="allowPrint">Flags whether to allow printing, default no</param>
        /// <param name="header">Permits header to be shown</param>
        /// <param name="footer">Permits footer to be shown</param>
        /// <returns>Always returns 0.</returns>
        public static int ModelessReportBox(string reportText, string reportTitle, bool allowPrint = false,
                                            string header = DEFAULTHF, string footer = DEFAULTHF)
        {
            return CreateReportBox(reportText, reportTitle, allowPrint, false, header, footer);
        }

        /// <summary>
        /// Create a modal report box.
        /// </summary>
        /// <param name="reportText">This is the report data</param>
        /// <param name="reportTitle">The title of the report form caption bar</param>
        /// <param name="allowPrint">Flags whether to allow printing, default no</param>
        /// <param name="header">Permits header to be shown</param>
        /// <param name="footer">Permits footer to be shown</param>
		public static void ModalReportBox(ArrayList reportText, string reportTitle, bool allowPrint = false, 
                                          string header = DEFAULTHF, string footer = DEFAULTHF)
        {
            CreateReportBox(Utility.ListToText(reportText), reportTitle, allowPrint, true, header, footer);
        }

        /// <summary>
        /// Create a modal report box.
        /// </summary>
        /// <param name="reportText">This is the report data</param>
        /// <param name="reportTitle">The title of the report form caption bar</param>
        /// <param name="allowPrint">Flags whether to allow printing, default yes</param>
        /// <param name="header">Permits header to be shown</param>
        /// <param name="footer">Permits footer to be shown</param>
        public static void ModalReportBox(string reportText, string reportTitle, bool allowPrint = true,
                                          string header = DEFAULTHF, string footer = DEFAULTHF)
        {
            // This string overload allows printing by default, while the ArrayList overload does
            // not.
            CreateReportBox(reportText, reportTitle, allowPrint, true, header, footer);
        }

        /// <summary>
        /// Print an existing control
        /// </summary>
        /// <param name="control">Control to print</param>
        /// <param name="pageTitle">Title of the page to show at the top of the printing</param>
        /// <param name="header">Permits header to be shown</param>
        /// <param name="footer">Permits footer to be shown</param>
        public static void PrintControl(Control control, string pageTitle, string header = DEFAULTHF, string footer = DEFAULTHF)
        {
            // A new list replaces any earlier job's lines. Its single entry is whatever the print
            // service's Format returns for the control's text with the title, header and footer.
            _printData = new ArrayList();

            // Prepend headers & footers to report
            _printData.Add(VCPrintService().Format(control.Text, pageTitle,
                                                   header, footer, PAGEBREAK, 0, 0));

            // Starting at index 0 makes the first page begin with the first stored entry.
            _printLine = 0;
            _printFont = new Font("Arial", 10);

            _printDoc.DocumentName = pageTitle;
            _printDoc.PrintPage -= PrintDoc_PrintPage;
            _printDoc.PrintPage += PrintDoc_PrintPage;
            // Print runs the page loop on this thread and raises PrintPage once per page until
            // HasMorePages is false.
            _printDoc.Print();
        }

        /// <summary>
        /// Event handler for Printing Controls only
        /// </summary>
        /// <param name="sender">PrintDocument</param>
        /// <param name="ev">Event handler data</param>
        private static void PrintDoc_PrintPage(object sender, PrintPageEventArgs ev)
        {
            int nLineNumber = 0;
            var lMargin = ev.MarginBounds.Left;
            var tMargin = ev.MarginBounds.Top;
            string strCurrLine = null;
            var nLinesPerPage = ev.MarginBounds.Height/_printFont.GetHeight(ev.Graphics);

            // The loop stops when the page is full or the entries run out. Running out leaves
            // strCurrLine null.
            while (nLineNumber < nLinesPerPage && (strCurrLine = _printLine < _printData.Count ? _printData[_printLine].ToString() : null) != null)
            {
                var yPos = tMargin + (nLineNumber * _printFont.GetHeight(ev.Graphics));
                ev.Graphics.DrawString(strCurrLine,
                    _printFont, Brushes.Black, lMargin, yPos, new StringFormat());
                nLineNumber++;
                _printLine++;
            }

            // Another page is requested only when the loop stopped on a full page rather than on
            // the end of the data.
            ev.HasMorePages = strCurrLine != null;
        }

        /// <summary>
        /// Release all context objects held onto by the vcPrinter
        /// </summary>
        public static void ReleaseAll()
        {
            // The service is shared by every caller, so it is released here, when asked, and not
            // when an instance is finalized. The next VCPrintService call looks it up again.
            if (FPrintService != null && System.Runtime.InteropServices.Marshal.IsComObject(FPrintService))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(FPrintService);
            FPrintService = null;
        }

        #region FilePrinting

        /// <summary>
        /// Returns printer settings using dialog
        /// </summary>
        /// <param name="blAllowPrintToFile">Allow print to file</param>
        /// <returns>Printer settings</returns>
        public static PrinterSettings GetPrinterSettings(bool blAllowPrintToFile)
        {
            var pd = new PrintDialog();
            try
            {
                pd.AllowPrintToFile = blAllowPrintToFile;
                // Selection and page-range printing are switched off, and new settings start at
                // one collated copy that does not print to file.
                pd.AllowSelection = false;
                pd.AllowSomePages = false;
                pd.ShowHelp = true;
                pd.ShowNetwork = true;
                pd.PrinterSettings = new PrinterSettings
                                         {
                                             Copies = 1,
                                             Collate = true,
                                             PrintToFile = false
                                         };

                // Cancel gives null. Any other result returns the chosen settings.
                if (pd.ShowDialog() == DialogResult.Cancel)
                {
                    return null;
                }
                return pd.PrinterSettings;
            }
            catch (Exception exception)
            {
                // An exception is reported and also gives null, so callers cannot tell a cancel
                // from a failure.
                Utility.HandleError(MODULE_NAME, "GetPrinterSettings", exception);
                return null;
            }
            finally
            {
                // Runs after every return path, including the early null returns.
                pd.Dispose();
            }
        }

        /// <summary>
        /// Returns printer settings using dialog
        /// </summary>
        /// <param name="inDoc">Print document</param>
        /// <param name="blAllowPrintToFile">Allow print to file</param>
        /// <returns>Printer settings</returns>
        public static PrinterSettings GetPrinterSettings(PrintDocument inDoc, bool blAllowPrintToFile)
        {
            var pd = new PrintDialog();
            try
            {
                // The dialog edits the given document's settings, and here selection and page
                // ranges are offered.
                pd.Document = inDoc;
                pd.AllowPrintToFile = blAllowPrintToFile;
                pd.AllowSelection = true;
                pd.AllowSomePages = true;
                pd.ShowHelp = true;
                pd.ShowNetwork = true;
                if (pd.ShowDialog() == DialogResult.Cancel)
                {
                    return null;
                }
                return pd.PrinterSettings;
            }

            catch (Exception exception)
            {
                Utility.HandleError(MODULE_NAME, "GetPrinterSettings", exception);
                return null;
            }
            finally
            {
                pd.Dispose();
            }
        }

        /// <summary>
        /// Print File content
        /// </summary>
        /// <param name="strFileName">Path and filename of file</param>
        /// <param name="headerCollection">Header lines printed at the top of each page</param>
        /// <param name="psPrinterSettings">Printer settings</param>
        /// <param name="pfPrintFont">Print font-optional</param>
        /// <param name="blDeleteFileWhenDone">Delete the file after printing</param>
        /// <returns>True=success, False=failure</returns>
        public static bool PrintFile(string strFileName,
                                     StringCollection headerCollection,
                                     PrinterSettings psPrinterSettings,
                                     Font pfPrintFont,
                                     bool blDeleteFileWhenDone)
        {
            var pd = new PrintDocument();
            try
            {
                // Null settings raise an exception, which the catch below turns into a false
                // return.
                _printSettings = psPrinterSettings ?? throw new Exception("Invalid printer settings");

                if (!File.Exists(strFileName))
                {
                    throw new Exception("File '" + strFileName + "' not found.");
                }

                pd.PrinterSettings = _printSettings;
                // IsValid is false when the named printer is not installed.
                if (!pd.PrinterSettings.IsValid)
                {
                    throw new Exception("Invalid Printer: '" + pd.PrinterSettings.PrinterName + "'");
                }

                // Courier New 8 is used when no font is given.
                _printFont = pfPrintFont ?? new Font("Courier New", 8);

                _collHeader = headerCollection;
                // The file stays open for the whole job, because PrintFile_PrintPage reads it page
                // by page.
                _printStream = new StreamReader(strFileName);

                pd.PrintPage += PrintFile_PrintPage;
                                
                // must be done after StreamReader opened to pass all data correctly.
                // Set Margins for printing
                pd.DefaultPageSettings.Margins.Left = 25;
                pd.DefaultPageSettings.Margins.Right = 25;
                pd.DefaultPageSettings.Margins.Top = 25;
                pd.DefaultPageSettings.Margins.Bottom = 25;
                // Print calls PrintFile_PrintPage once per page before it returns, so the file is
                // fully read by the next line.
                pd.Print();

                if (blDeleteFileWhenDone)
                {
                    // The file is deleted only after a successful print. Any earlier exception
                    // skips this and leaves the file in place.
                    File.Delete(strFileName);
                }
                return true;
            }
            catch (Exception exception)
            {
                Utility.HandleError(MODULE_NAME, "PrintFile", exception);
                return false;
            }
            finally
            {
                // The reader is closed whether or not printing succeeded, and pd is disposed
                // either way.
                _printStream?.Close();
                pd.Dispose();
            }
        }

        /// <summary>
        /// Event handler for Printing Files only
        /// </summary>
        /// <param name="sender">PrintDocument</param>
        /// <param name="ev">Event handler data</param>
        private static void PrintFile_PrintPage(object sender, PrintPageEventArgs ev)
        {
            var nLineNumber = 0;
            var lMargin = ev.MarginBounds.Left;
            var tMargin = ev.MarginBounds.Top;
            string strCurrLine = null;

            try
            {
                float nLinesPerPage = ev.MarginBounds.Height / _printFont.GetHeight(ev.Graphics);
                float yPos;
                // Headers are drawn again on every page and count toward that page's line limit.
                if (_collHeader != null && _collHeader.Count > 0)
                {
                    foreach (var header in _collHeader)
                    {
                        yPos = tMargin + (nLineNumber * _printFont.GetHeight(ev.Graphics));
                        ev.Graphics.DrawString(header,
                                               _printFont, Brushes.Black, lMargin, yPos, new StringFormat());
                        nLineNumber++;
                    }
                }

                // Reads file lines until the page is full or ReadLine returns null at end of file.
                while (nLineNumber < nLinesPerPage)
                {
                    strCurrLine = _printStream.ReadLine();
                    if (strCurrLine == null)
                    {
                        break;
                    }

                    yPos = tMargin + (nLineNumber * _printFont.GetHeight(ev.Graphics));
                    ev.Graphics.DrawString(strCurrLine,
                                           _printFont, Brushes.Black, lMargin, yPos, new StringFormat());
                    nLineNumber++;
                }

                // More pages are requested only when the page filled before the end of the file
                // was reached.
                ev.HasMorePages = strCurrLine != null;
            }
            catch (Exception exception)
            {
                // An exception here is reported and swallowed. HasMorePages keeps its default of
                // false, so the job ends after this page.
                Utility.HandleError(MODULE_NAME, "PrintFile_PrintPage", exception);
            }
        }

        #endregion
    }
}
