/*
 * EhrHost commands for 005's server calls: RpcClient blocking, async and background calls, VCInit's
 * call helpers, and XPar-style parameter reads and writes (CIAVMRPC GETPAR/SETPAR/GETPARLI/GETPARWP).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENLEVEL.VC.Common;
using FENLEVEL.VC.Common.VueCentric;

namespace EhrHost
{
	/// <summary>
	/// Most calls go through Program.Show, so a failing call prints its exception type and message
	/// and the next call still runs.
	/// </summary>
	internal static class RpcCommands
	{
		[HostCommand("rpc", "RpcClient blocking calls: string, int, bool, list, text; then an RPC the server doesn't have")]
		private static void Blocking(string[] args)
		{
			// No level is given here; the label marks this as the user's value, against the SYS
			// read on the next line.
			Program.Show("CallString GETPAR greeting (ALL: the user's)", () => RpcClient.CallString("CIAVMRPC GETPAR", "CIAV DEMO GREETING"));
			Program.Show("CallString GETPAR greeting (SYS)", () => RpcClient.CallString("CIAVMRPC GETPAR", "CIAV DEMO GREETING", "SYS"));
			Program.Show("CallBool MedHistory level", () => RpcClient.CallBool("CIAVMRPC GETPAR", "APSP NCPDP USER SERVICE LEVEL", "USR.`2", "MedHistory"));
			// The parameter is unset, so this shows what CallInt gives when the server has no
			// value. If it throws, Show prints the exception instead.
			Program.Show("CallInt unset parameter", () => RpcClient.CallInt("CIAVMRPC GETPAR", "CIAV NOT SET"));
			Program.Show("CallList GETPARLI colors", () => string.Join(" | ", RpcClient.CallList("CIAVMRPC GETPARLI", "CIAV DEMO COLORS")));
			// Line breaks in the text are replaced with " / " to keep the answer on one console
			// line.
			Program.Show("CallText GETPARWP note", () => RpcClient.CallText("CIAVMRPC GETPARWP", "CIAV DEMO NOTE").Replace("\r\n", " / "));
			Program.Show("CallString NO SUCH RPC", () => RpcClient.CallString("NO SUCH RPC"));
		}

		[HostCommand("rpc-async", "RpcClient async calls: a string and a list answered later on the UI thread; a refused call")]
		private static void Async(string[] args)
		{
			// pending starts at the number of calls made below. Each success or error callback
			// lowers it, and WaitFor pumps messages until it reaches zero or 5000 ms pass.
			var pending = 3;
			RpcClient.CallStringAsync("CIAVMRPC GETPAR", new object[] { "CIAV DEMO GREETING" }, (h, d) => { Console.WriteLine($"async #{h} string: {d}"); pending--; });
			RpcClient.CallListAsync("CIAVMRPC GETPARLI", new object[] { "CIAV DEMO COLORS" }, (h, l) => { Console.WriteLine($"async #{h} list: {string.Join(" | ", l)}"); pending--; });
			// The refused call has both a success and an error callback, and each lowers pending,
			// so either outcome counts.
			RpcClient.CallStringAsync("NO SUCH RPC", new object[0], (h, d) => pending--, (h, c, t) => { Console.WriteLine($"async #{h} error {c}: {t}"); pending--; });
			Console.WriteLine("calls started; the host keeps running while they are answered");
			// On a timeout, pending is the number of calls that never reached a callback.
			if (!Program.WaitFor(() => pending == 0, 5000))
				Console.WriteLine($"{pending} call(s) unanswered (a refused call reports through LogService, which needs WPF)");
		}

		[HostCommand("rpc-background", "RpcClient background calls: queued, run in order, callbacks delivered; CancelQueuedRpcs")]
		private static void Background(string[] args)
		{
			// A plug-in reaches Context on the UI thread first (the session is bound to that thread).
			Console.WriteLine("plug-in loaded for " + Context.Patient.Name);
			// The four callbacks below fill results. WaitFor waits for all four with its default
			// 10000 ms limit and ignores the outcome, so only the results that arrived are
			// printed.
			var results = new List<string>();
			RpcClient.BackgroundCallString("CIAVMRPC GETPAR", r => results.Add("string: " + r), "CIAV DEMO GREETING", "SYS");
			RpcClient.BackgroundCallList("CIAVMRPC GETPARLI", r => results.Add("list: " + string.Join(" | ", r)), "CIAV DEMO COLORS");
			RpcClient.BackgroundCallBool("CIAVMRPC GETPAR", r => results.Add("bool: " + r), "APSP NCPDP USER SERVICE LEVEL", "USR.`2", "MedHistory");
			RpcClient.BackgroundCallInt("CIAVMRPC GETPAR", r => results.Add("int: " + r), "CIAV NOT SET");
			Program.WaitFor(() => results.Count == 4);
			results.ForEach(r => Console.WriteLine("background " + r));
			RpcClient.BackgroundLoopInterval = 200;
			// The late call is queued and then cancelled at once. The count past four after up to
			// 1000 ms shows whether its callback still ran.
			RpcClient.BackgroundCallString("CIAVMRPC GETPAR", r => results.Add("late: " + r), "CIAV DEMO GREETING");
			RpcClient.CancelQueuedRpcs();
			Program.WaitFor(() => results.Count > 4, 1000);
			// If results still holds four entries, this prints 0, meaning the cancelled call never
			// answered.
			Console.WriteLine($"after CancelQueuedRpcs: {results.Count - 4} more callback(s)");
		}

		[HostCommand("vcinit", "VCInit: context getters, StartService (found and not found), its RPC helpers")]
		private static void VcInit(string[] args)
		{
			// Each getter's result is cut down to one field, so Show prints a single value.
			Program.Show("VCPatient", () => VCInit.VCPatient().Name);
			Program.Show("VCUser", () => VCInit.VCUser().Handle);
			Program.Show("VCEncounter", () => VCInit.VCEncounter().VisitID);
			Program.Show("VCSite", () => VCInit.VCSite().LongName);
			Program.Show("FMToday / FMNow", () => $"{VCInit.FMToday()} / {VCInit.FMNow()}");
			// Main registered a vcPrintXClass with the session, so its GUID is the found case. The
			// next line uses a fresh random GUID as the not-found case.
			Program.Show("StartService vcPrintX", () => VCInit.StartService(typeof(vcPrint.vcPrintXClass).GUID, "vcPrint"));
			Program.Show("StartService unknown", () => VCInit.StartService(Guid.NewGuid(), "Unknown"));
			// CallRPCList fills the given ArrayList, which is printed after the call. It is not
			// wrapped in Show, so an exception here ends the command through Main's
			// TargetInvocationException handler with exit code 1.
			var list = new ArrayList();
			VCInit.CallRPCList("CIAVMRPC GETPARLI", list, "CIAV DEMO COLORS");
			Console.WriteLine("CallRPCList: " + string.Join(" | ", list.ToArray()));
			Program.Show("CallRPCStr", () => VCInit.CallRPCStr("CIAVMRPC GETPAR", "CIAV DEMO GREETING"));
			Program.Show("CallRPCBool", () => VCInit.CallRPCBool("CIAVMRPC GETPAR", "APSP NCPDP USER SERVICE LEVEL", "USR.`2", "MedHistory"));
			Program.Show("Utility.GetSite", () => Utility.GetSite());
		}

		[HostCommand("xpar", "Parameters: SETPAR at user level, GETPAR back at ALL/USR/SYS, GETPARLI, GETPARWP; an unset one")]
		private static void XPar(string[] args)
		{
			// Without arguments, the value carries the current time, so each run writes a
			// different greeting. With arguments, they are joined with spaces.
			var value = args.Length > 0 ? string.Join(" ", args) : "Set by EhrHost at " + DateTime.Now.ToString("HH:mm:ss");
			// The value is written at user level and then read back at ALL and SYS, so the two
			// levels can be compared.
			Program.Show("SETPAR CIAV DEMO GREETING (USR)", () => RpcClient.CallString("CIAVMRPC SETPAR", "CIAV DEMO GREETING", value, "USR"));
			Program.Show("GETPAR (ALL)", () => RpcClient.CallString("CIAVMRPC GETPAR", "CIAV DEMO GREETING", "ALL"));
			Program.Show("GETPAR (SYS)", () => RpcClient.CallString("CIAVMRPC GETPAR", "CIAV DEMO GREETING", "SYS"));
			Program.Show("GETPARLI colors", () => string.Join(" | ", RpcClient.CallList("CIAVMRPC GETPARLI", "CIAV DEMO COLORS", "SYS")));
			Program.Show("GETPARWP note", () => RpcClient.CallText("CIAVMRPC GETPARWP", "CIAV DEMO NOTE").Replace("\r\n", " / "));
			// The quotes around the answer make an empty string visible.
			Program.Show("GETPAR unset", () => "'" + RpcClient.CallString("CIAVMRPC GETPAR", "CIAV NOT SET") + "'");
		}
	}
}
