/*
 * EhrHost commands for 005's WinForms dialogs: frmDisplayTextData, frmModelessDialog, Utility's
 * message boxes and VCPrinter's report boxes (through the host's vcPrintX service).
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using FENLEVEL.VC.Common;
using FENLEVEL.VC.Common.VueCentric;

namespace EhrHost
{
	internal static class DialogCommands
	{
		[HostCommand("textdata", "frmDisplayTextData: the current patient in a two-column list; then a blank caption")]
		private static void TextData(string[] args)
		{
			// Each row joins a label and a value with a tilde, matching the two column headings
			// passed to the form below.
			var rows = new StringCollection
			{
				"Name~" + Context.Patient.Name,
				"Sex~" + Context.Patient.Sex,
				"Born~" + DateFunctions.DefaultDateFormat(Context.Patient.DOB),
				"Visit~" + Context.Encounter.VisitID + " (" + Context.Encounter.ProviderName + ")",
				"Site~" + Context.Site.LongName
			};
			new frmDisplayTextData(rows, "Patient data", "Current patient", "Field", "Value").ShowDialog();
			// This form gets the same rows with a one-space caption. The console line reports
			// whether the form is still visible after ShowDialog returns.
			var blank = new frmDisplayTextData(rows, " ", "Current patient", "Field", "Value");
			blank.ShowDialog();
			Console.WriteLine("blank caption: error shown, form left open: " + blank.Visible);
		}

		[HostCommand("modeless", "frmModelessDialog: two cascading message windows left open (the host exits when they are closed); an empty title shows none")]
		private static void Modeless(string[] args)
		{
			var dialog = new frmModelessDialog();
			// The last argument is false here and true for the second window. Both windows are
			// owned by the host window, and _closeWhenAlone keeps the host open while
			// Application.OpenForms counts more than one form.
			var lab = dialog.ShowModelessDialog("Lab results", "New results for " + Context.Patient.Name, Program.Window, false);
			var orders = dialog.ShowModelessDialog("Orders", "Two orders need signing", Program.Window, true);
			Console.WriteLine($"open: '{lab.Text}' at {lab.Location}, '{orders.Text}' at {orders.Location}");
			// The null-conditional and the "null" fallback let a null result for an empty title
			// print instead of throwing.
			Console.WriteLine("empty title gives: " + (dialog.ShowModelessDialog("", "no title", Program.Window, false)?.ToString() ?? "null"));
		}

		[HostCommand("dialogs", "Utility.Confirm, ShowError, ShowInfo, ShowWarning")]
		private static void Dialogs(string[] args)
		{
			// Only Confirm's answer is printed. The other three are called as statements for the
			// boxes they show.
			Console.WriteLine("Confirm: " + Utility.Confirm("Sign the note for " + Context.Patient.Name));
			Utility.ShowError("The note could not be saved", "Save");
			Utility.ShowInfo("Note saved");
			Utility.ShowWarning("The visit is locked", "Visit");
		}

		[HostCommand("report", "VCPrinter: a modal report box, a modeless one, CreateReportBox with header and footer; then no print service")]
		private static void Report(string[] args)
		{
			VCPrinter.ModalReportBox(new ArrayList { "Blood pressure  120/80", "Pulse           72" }, "Vitals");
			VCPrinter.CreateReportBox("Line 1\r\nLine 2", "Report with header", true, true, "Header for " + Context.Patient.Name, "End of report");
			// The print service is unregistered and VCPrinter released before the next box, so
			// that call runs without a service. A new vcPrintXClass is registered again before the
			// modeless box.
			Program.Session.UnregisterObject(VCPrinter.FPrintService);
			VCPrinter.ReleaseAll();
			VCPrinter.ModalReportBox("not shown", "No print service");
			Program.Session.RegisterObject(new vcPrint.vcPrintXClass());
			// This window outlives the command, and the host keeps running until it is closed.
			VCPrinter.ModelessReportBox("This window stays open; the host exits when it is closed.", "Modeless report");
		}
	}
}
