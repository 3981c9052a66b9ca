/*
 * EhrHost commands for 005's helpers: M and FileMan functions, dates (age against the host time),
 * Utility's text/record/print-line helpers, CommandLineParam, RunImage; and the host events
 * (DesignModeTracker, CachedData going stale on a patient change).
 */
using System;
using System.Collections;
using System.Linq;
using FENLEVEL.VC.Common;
using FENLEVEL.VC.Common.Data;
using FENLEVEL.VC.Common.VueCentric;

namespace EhrHost
{
	internal static class HelperCommands
	{
		[HostCommand("mumps", "MFunctions, DateFunctions, Utility text helpers, CommandLineParam (/caption:...), RunImage")]
		private static void Mumps(string[] args)
		{
			// The record holds caret-separated pieces counted from 1, as the "Piece 1 / 3" label
			// reads them.
			var record = "DEMO,PATIENT ONE^F^2850314";
			Console.WriteLine($"Piece 1 / 3: {MFunctions.Piece(record, "^")} / {record.Piece("^", 3)}; PieceCount {MFunctions.PieceCount(record, "^")}");
			// The record is passed by ref, so the next line prints the changed record with M as
			// piece 2.
			MFunctions.SetPiece(ref record, "^", "M", 2);
			Console.WriteLine("SetPiece 2: " + record);
			Console.WriteLine("Xlate: " + MFunctions.Xlate("A-B:C", "-:", "_"));
			var list = new[] { "3^pear", "1^Apple", "2^fig" };
			// The array is sorted in place by its second piece; nothing is assigned, and list is
			// printed as changed.
			MFunctions.SortByPiece(list, "^", 2);
			Console.WriteLine("SortByPiece 2: " + string.Join(", ", list));
			Console.WriteLine("FMDateToDate 3240115.103: " + DateFunctions.FMDateToDate(3240115.103).ToString("yyyy-MM-dd HH:mm"));
			Console.WriteLine("DateToFMDate now: " + DateFunctions.DateToFMDate(DateTime.Now));
			Console.WriteLine("NormalizeDate 3030126.103: " + DateFunctions.NormalizeDate("3030126.103", true));
			Console.WriteLine("FormatAge of the patient: " + DateFunctions.FormatAge(Context.Patient.DOB));
			// The date is built from the session's HostDateTime rather than DateTime.Now, so this
			// age does not depend on the local clock.
			Console.WriteLine("FormatAge of 10 days ago: " + DateFunctions.FormatAge(Context.Session.HostDateTime.AddDays(-10)));
			// date is a ref output shared by both checks. The interpolation prints it after the
			// first check and before "soon" is tried with it.
			var date = DateTime.MinValue;
			Console.WriteLine($"IsDate 26-Jan-2003: {DateFunctions.IsDayMonthYearDate("26-Jan-2003", ref date)} {date:yyyy-MM-dd}; IsDate 'soon': {DateFunctions.IsDate("soon", ref date)}");
			var names = new ArrayList { "BLOOD PRESSURE", "HEART RATE" };
			// MixedCaseList changes the ArrayList in place, and names is printed afterwards.
			Utility.MixedCaseList(names);
			Console.WriteLine("MixedCaseList: " + string.Join(", ", names.ToArray()));
			// The input has an empty middle line, so the output shows how a blank line is treated.
			Console.WriteLine("ParseTextLines: " + string.Join(" | ", Utility.ParseTextLines("line one\r\n\r\nline three").Cast<string>()));
			// The width of 10 against a 25-character sentence forces the text onto several lines.
			Console.WriteLine("FormatPrintTextToLines(10): " + string.Join(" | ", Utility.FormatPrintTextToLines("The quick brown fox jumps", 10).Cast<string>()));
			// The brackets make any padding around the centred text visible.
			Console.WriteLine("CenterPrintLine: [" + Utility.CenterPrintLine("TITLE", 11) + "]");
			// Main passes /caption:... through to the command because it is not one of the host
			// switches.
			Console.WriteLine("CommandLineParam caption: " + Utility.CommandLineParam("caption", "(none: add /caption:text)"));
			Console.WriteLine("RunImage 'echo ran' waited: " + Utility.RunImage("/bin/echo ran", 5000));
		}

		[HostCommand("events", "Host events: DesignModeTracker follows VIM.DESIGNMODE; CachedData goes stale when the host changes patient")]
		private static void Events(string[] args)
		{
			Console.WriteLine("patient: " + Context.Patient.Name);   // the library's start subscribes the tracker
			DesignModeTracker.DesignModeOpened += (s, e) => Console.WriteLine("DesignModeOpened");
			DesignModeTracker.DesignModeClosed += (s, e) => Console.WriteLine("DesignModeClosed");
			// The second False event arrives while design mode is already off, so the output shows
			// whether DesignModeClosed fires twice.
			Program.Session.EventFireLocal("VIM.DESIGNMODE", "True");
			Program.Session.EventFireLocal("VIM.DESIGNMODE", "False");
			Program.Session.EventFireLocal("VIM.DESIGNMODE", "False");
			Console.WriteLine("DesignModeActive: " + DesignModeTracker.DesignModeActive);
			var fetches = 0;
			// fetches counts the runs of the fetch function, so each printed line tells whether
			// Get reused the value or fetched again.
			var cached = new CachedData<string>(() => $"{Context.Patient.Name} (fetch {++fetches})", staleOnPatientChange: true);
			Console.WriteLine("cached: " + cached.Get());
			Console.WriteLine("cached: " + cached.Get());
			// The cache was made with staleOnPatientChange set to true, and this patient switch
			// comes just before the third Get.
			Program.Session.SetPatient("102");
			Console.WriteLine("cached after the host selects patient 102: " + cached.Get());
			cached.Dispose();
		}
	}
}
