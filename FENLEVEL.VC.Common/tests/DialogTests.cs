/* The WinForms dialogs under Xvfb, answered by Host.Answer. */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Drawing.Printing;
using System.Windows.Forms;
using Xunit;

namespace FENLEVEL.VC.Common.Tests
{
    /// <summary>
    /// Drives the library's WinForms dialogs on the host UI thread. Host.Answer closes each window
    /// it sees and returns the window's title, gathered text and bounds in the order the windows
    /// appeared. Each test's order of calls therefore fixes the order of the records that its
    /// assertions index. Reflection reaches VCPrinter's private print document and print data, so
    /// printing can be checked through a preview controller.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void DisplayTextData_ShowsTwoColumns()
        {
            Host.Ui(() =>
            {
                // Rows are field~value split at the first tilde only, so "Note~a~b" shows a~b as
                // its value and an empty field shows as a space.
                var rows = new StringCollection { "Name~DEMO,PATIENT ONE", "Note~a~b", "~blank first" };
                var forms = Host.Answer(() => new frmDisplayTextData(rows, "Patient data", "Current patient", "Field", "Value").ShowDialog(), f => DialogResult.OK);
                Assert.Equal("Patient data", forms.Single().Title);
                Assert.Contains("Current patient", forms[0].Text);
                // AllText renders each ListView row as its sub-items joined by |, one row per
                // line.
                Assert.Contains("Name|DEMO,PATIENT ONE\nNote|a~b\n |blank first", forms[0].Text);

                frmDisplayTextData blank = null;
                // Given a blank caption, the form reports the error in a message box, which is the
                // only window recorded.
                forms = Host.Answer(() => (blank = new frmDisplayTextData(rows, " ", "Label", "A", "B")).Show(), f => DialogResult.OK);
                Assert.Contains("Form Caption cannot be null or blank", forms.Single().Text);
                Assert.True(blank.IsDisposed);   // closed as soon as it is shown
            });
        }

        [Fact]
        public void ModelessDialog_ShowsTitleAndCascades()
        {
            Host.Ui(() =>
            {
                var dialog = new frmModelessDialog();
                var forms = Host.Answer(() =>
                {
                    Assert.True(dialog.ShowModelessDialog("Lab results", "New results are ready", null, false).Visible);   // still open: modeless
                    dialog.ShowModelessDialog("Orders", "Two orders need signing", null, true);
                    // An empty title returns null and opens no window, so only two titles are
                    // recorded.
                    Assert.Null(dialog.ShowModelessDialog("", "no title", null, false));
                }, f => DialogResult.OK);
                Assert.Equal(new[] { "Lab results", "Orders" }, forms.Select(f => f.Title));
                Assert.Contains("New results are ready", forms[0].Text);
                // The second dialog must open below and to the right of the first.
                Assert.True(forms[1].Bounds.Left > forms[0].Bounds.Left && forms[1].Bounds.Top > forms[0].Bounds.Top);

                // Eight open notes cascade from the centre and stay on screen; each shows its whole message.
                var notes = new frmModelessDialog();
                // Eight notes with a long two-line message exercise both the cascade placement and
                // the sizing of the label.
                var open = Enumerable.Range(1, 8).Select(i => notes.ShowModelessDialog("Note " + i, "Two orders for DEMO,PATIENT ONE need signing before the shift ends\nand one result needs review", null, false)).ToList();
                var area = Screen.PrimaryScreen.WorkingArea;
                // The first note's first control is taken as its message label before the forms
                // close.
                var label = open[0].Controls[0];
                open.ForEach(f => f.Close());
                // Every note must lie inside the primary screen's working area, measured from 0,0.
                Assert.All(open, f => Assert.True(f.Left >= 0 && f.Top >= 0 && f.Right <= area.Width && f.Bottom <= area.Height, f.Bounds.ToString()));
                // The label's preferred size must fit within its actual size, so no part of the
                // message is clipped.
                Assert.True(label.PreferredSize.Width <= label.Width && label.PreferredSize.Height <= label.Height, label.PreferredSize + " in " + label.Size);
            });
        }

        /// <summary>
        /// A prompt without a question mark is shown with "? " appended; one that already ends in ?
        /// is shown unchanged.
        /// </summary>
        [Theory]
        [InlineData("Delete record", DialogResult.Yes, true, "Delete record? ")]
        [InlineData("Sign now?", DialogResult.No, false, "Sign now?")]
        public void Confirm_AsksYesNo(string prompt, DialogResult answer, bool expected, string shown)
        {
            Host.Ui(() =>
            {
                var result = false;
                // The answer given to the Yes/No box decides what Confirm returns.
                var forms = Host.Answer(() => result = Utility.Confirm(prompt), f => answer);
                Assert.Equal(expected, result);
                Assert.Equal("Confirm", forms.Single().Title);
                Assert.Contains(shown, forms[0].Text);
            });
        }

        [Fact]
        public void MessageHelpers_ShowTheirCaptions()
        {
            Host.Ui(() =>
            {
                var forms = Host.Answer(() =>
                {
                    Utility.ShowInfo("Saved");
                    Utility.ShowWarning("Unsigned note", "Sign");
                    // An empty message opens no box, so only two captions are recorded.
                    Utility.ShowInfo("");
                }, f => DialogResult.OK);
                // ShowInfo without a caption uses "Information Message"; ShowWarning's second
                // argument becomes the caption.
                Assert.Equal(new[] { "Information Message", "Sign" }, forms.Select(f => f.Title));
                Assert.Contains("Unsigned note", forms[1].Text);
            });
        }

        [Fact]
        public void ReportBoxes_GoThroughThePrintService()
        {
            Host.Ui(() =>
            {
                var forms = Host.Answer(() =>
                {
                    VCPrinter.ModalReportBox(new ArrayList { "Line one", "Line two" }, "Vitals");
                    VCPrinter.ModelessReportBox("Modeless text", "Notes");
                    VCPrinter.CreateReportBox("Created", "Box", true, true, "Header text", "Footer text");
                }, f => DialogResult.OK);
                Assert.Equal(new[] { "Vitals", "Notes", "Box" }, forms.Select(f => f.Title));
                var text = forms[0].Text;
                Assert.Contains("Line one", text);
                Assert.Contains("Line two", text);
                // The report also shows the current patient, DEMO,PATIENT ONE from the default
                // selection.
                Assert.Contains("DEMO,PATIENT ONE", text);
                Assert.Contains("Footer text", forms[2].Text);

                // Unregistering the service and releasing VCPrinter's cached reference leaves the
                // next report without a print service.
                Host.Session.UnregisterObject(VCPrinter.FPrintService);
                VCPrinter.ReleaseAll();
                forms = Host.Answer(() => VCPrinter.ModalReportBox("x", "No service"), f => DialogResult.OK);
                // Re-registered before the assertion, so later tests still find a print service.
                Host.Session.RegisterObject(new vcPrint.vcPrintXClass());
                // The missing service shows up as a CreateReportBox error message rather than as
                // an exception.
                Assert.Contains("CreateReportBox Error", forms.Single().Text);
            });
        }

        [Fact]
        public void PrintControl_PrintsTheControlsText_HandlingEachPageOnce()
        {
            Host.Ui(() =>
            {
                new VCPrinter();
                var doc = (PrintDocument)typeof(VCPrinter).GetField("_printDoc", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // The preview controller renders pages to memory; PrintControl may still throw
                // InvalidPrinterException without a printer, and that is ignored.
                doc.PrintController = new PreviewPrintController();
                // Printing twice shows whether the PrintPage handler is attached once in total or
                // once per call.
                for (int i = 0; i < 2; i++)
                    try { VCPrinter.PrintControl(new TextBox { Text = "Blood pressure 120/80" }, "Page"); } catch (InvalidPrinterException) { }
                // Finds PrintDocument's private PrintPage delegate by its type and counts its
                // subscribers.
                var handlers = (PrintPageEventHandler)typeof(PrintDocument).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Single(f => f.FieldType == typeof(PrintPageEventHandler)).GetValue(doc);
                Assert.Single(handlers.GetInvocationList());
                var printed = (ArrayList)typeof(VCPrinter).GetField("_printData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Contains("Blood pressure 120/80", printed[0].ToString());

                // A printer that is finalized leaves the shared print service to its other users.
                var service = VCPrinter.FPrintService;
                // A VCPrinter created on another thread and then dropped is collected and
                // finalized, and FPrintService must stay the same object.
                var thread = new System.Threading.Thread(() => new VCPrinter());
                thread.Start();
                thread.Join();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                Assert.Same(service, VCPrinter.FPrintService);
            });
        }
    }
}
