/*
 * EhrHost: a small WinForms program playing the EHR host for the hosted components. It does the
 * host's part: connects the host session (stubs/VueCentric; RPMS_SERVER and RPMS_SIGNON name the
 * RPMS stand-in and the sign-on codes), sets the current site, patient and encounter
 * (/site:8001 /patient:101 /visit:5001 on the command line), registers the host's services
 * (vcPrintX), shows its window and runs the command its command line names, as a plug-in would.
 * Commands are static methods marked [HostCommand("word", "what it shows")] in any file of this
 * project (Commands.*.cs), found by reflection: a component adds its own file. The host window
 * stays open while a window a command opened is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CIA_CSS;
using IndianHealthService.BMXNet;
using vcPrint;

namespace EhrHost
{
	/// <summary>Marks a static method taking the command's arguments (string[]) as a host command.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class HostCommandAttribute : Attribute
	{
		public HostCommandAttribute(string word, string description)
		{
			Word = word;
			Description = description;
		}

		public string Word { get; }
		public string Description { get; }
	}

	public static partial class Program
	{
		/// <summary>The host's session (the one every plug-in reaches through CSS_Server).</summary>
		public static CSS_SessionClass Session { get; private set; }

		/// <summary>The host's main window.</summary>
		public static HostWindow Window { get; private set; }

		[STAThread]
		public static int Main(string[] args)
		{
			var commands = typeof(Program).Assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Select(m => new { Method = m, Command = m.GetCustomAttribute<HostCommandAttribute>() })
				.Where(c => c.Command != null)
				.ToDictionary(c => c.Command.Word, StringComparer.OrdinalIgnoreCase);
			// Only the host's own switches; any other argument (e.g. /caption:text) goes to the command.
			Func<string, bool> isSwitch = a => new[] { "/site:", "/patient:", "/visit:", "/user:" }.Any(s => a.StartsWith(s, StringComparison.OrdinalIgnoreCase));
			var options = args.Where(isSwitch).Select(a => a.Substring(1).Split(new[] { ':' }, 2))
				.ToDictionary(o => o[0], o => o[1], StringComparer.OrdinalIgnoreCase);
			var words = args.Where(a => !isSwitch(a)).ToArray();
			if (words.Length == 0 || !commands.TryGetValue(words[0], out var command))
			{
				Console.WriteLine("Usage: EhrHost [/site:N] [/patient:DFN] [/visit:ID] [/user:DUZ] <command> [args]");
				Console.WriteLine("Commands:");
				foreach (var c in commands.Values.OrderBy(c => c.Command.Word))
					Console.WriteLine($"  {c.Command.Word,-16} {c.Command.Description}");
				return 2;
			}

			// Under Mono the WPF-bound MessageService can't load. Touching it once makes Mono mark it
			// failed, so 005 methods that name it only on an error path (RpcClient's background loop,
			// DesignModeTracker's handler) still compile; that error path itself throws.
			try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(FENLEVEL.VC.Common.Service.Message.MessageService).TypeHandle); }
			catch (Exception) { }

			// The host's part: its session, its context and its services. A refused sign-on or an
			// unknown site, user, patient or visit is the server's error.
			Session = (CSS_SessionClass)new CSS_ServerClass().Session;
			try
			{
				Session.SetSite(_option(options, "site", "8001"));
				if (options.ContainsKey("user"))
					Session.SetUser(options["user"]);
				Session.SetPatient(_option(options, "patient", "101"));
				Session.SetEncounter(_option(options, "visit", "5001"));
			}
			catch (BMXNetException ex)
			{
				Console.WriteLine("Error: " + ex.Message);
				return 1;
			}
			Session.RegisterObject(new vcPrintXClass());

			Application.EnableVisualStyles();
			Window = new HostWindow(Session);
			var exitCode = 0;
			Window.Shown += (s, e) =>
			{
				try
				{
					command.Method.Invoke(null, new object[] { words.Skip(1).ToArray() });
				}
				catch (TargetInvocationException ex)
				{
					Console.WriteLine("Error: " + ex.InnerException.Message);
					exitCode = 1;
				}
				_closeWhenAlone();
			};
			Application.Run(Window);
			Session.Disconnect();
			return exitCode;
		}

		private static string _option(Dictionary<string, string> options, string name, string deflt)
		{
			return options.TryGetValue(name, out var value) ? value : deflt;
		}

		/// <summary>Closes the host window once no other window is open.</summary>
		private static void _closeWhenAlone()
		{
			var timer = new System.Windows.Forms.Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				if (Application.OpenForms.Count > 1)
					return;
				timer.Stop();
				Window.Close();
			};
			timer.Start();
		}

		/// <summary>Prints label: value, or the error reading the value gave (e.g. a WPF type Mono lacks).</summary>
		public static void Show(string label, Func<object> value)
		{
			try
			{
				Console.WriteLine($"{label}: {value()}");
			}
			catch (Exception ex)
			{
				Console.WriteLine($"{label}: failed: {ex.GetType().Name}: {ex.Message}");
			}
		}

		/// <summary>Keeps the host's messages flowing until done() or the timeout; true when done.</summary>
		public static bool WaitFor(Func<bool> done, int timeoutMs = 10000)
		{
			var end = DateTime.Now.AddMilliseconds(timeoutMs);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}
	}
}
