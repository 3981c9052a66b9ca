/*
 * EhrHost commands for 005's context: what a plug-in reads through Context and VCInit.
 */
using System;
using FENLEVEL.VC.Common;
using FENLEVEL.VC.Common.VueCentric;

namespace EhrHost
{
	internal static class ContextCommands
	{
		[HostCommand("context", "Context: patient, user, encounter, site, FileMan today/now, visit checks, status; then a patient change")]
		private static void ShowContext(string[] args)
		{
			// The context is read once before any change, so the second _print shows what the
			// patient and visit switch altered.
			_print();
			Context.SetStatus("Context shown");
			Console.WriteLine("-- host selects patient 102, visit 5003; plug-in releases and reads again");
			Program.Session.SetPatient("102");
			Program.Session.SetEncounter("5003");
			// This runs after the host switches and before _print runs again, as a plug-in does
			// when it drops what it holds and reads the context afresh.
			Context.ReleaseUnmanagedResources();
			_print();
			Console.WriteLine("-- host selects locked visit 5002 (a visit the plug-in must not edit)");
			// Only the encounter changes here, so both visit checks are shown for visit 5002 while
			// patient 102 stays selected.
			Program.Session.SetEncounter("5002");
			Program.Show("HaveVisit", () => Context.HaveVisit());
			Program.Show("UnlockedVisitSelected", () => Context.UnlockedVisitSelected);
		}

		/// <summary>
		/// The two visit checks go through Program.Show, so an exception from either one is printed
		/// instead of ending the command.
		/// </summary>
		private static void _print()
		{
			Console.WriteLine($"Patient: {Context.Patient.Name} (DFN {Context.Patient.Handle}, {Context.Patient.Sex}, born {Context.Patient.DOB:yyyy-MM-dd})");
			Console.WriteLine($"User: {Context.User.Handle}  Site: {Context.Site.LongName} ({Context.Site.Handle})");
			Console.WriteLine($"Encounter: visit {Context.Encounter.VisitID}, provider {Context.Encounter.ProviderName} ({Context.Encounter.Provider}), locked {Context.Encounter.Locked}");
			Console.WriteLine($"FMToday: {Context.FMToday}  FMNow: {Context.FMNow}");
			Program.Show("HaveVisit", () => Context.HaveVisit());
			Program.Show("UnlockedVisitSelected", () => Context.UnlockedVisitSelected);
		}
	}
}
