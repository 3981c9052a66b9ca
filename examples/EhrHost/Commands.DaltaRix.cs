/*
 * EhrHost command for DaltaRix (004): the host's part for its COM class BEHeRxSupportService
 * (ProgId BEHeRxSupportService.eRxSupport). With the session set to the site, user, patient and
 * visit, it creates the class, calls the method named on the command line with the current
 * patient and provider, prints what it returns, and disposes it as a COM host releases it.
 */
using System;
using System.IO;
using DaltaRix;

namespace EhrHost
{
	internal static class DaltaRixCommands
	{
		[HostCommand("daltarix", "DaltaRix: BEHeRxSupportService.<method>: RequestMedHistory | DisplayMedHistory <n> <response.xml> [Summary] | IsConsentAvailable | HasMedHistoryAccess | HasEligPatientDifferences <n> | DisplayEligPatientDifferences <n>")]
		private static void Call(string[] args)
		{
			var service = new BEHeRxSupportService();
			var patient = Program.Session.Patient.Handle.ToString();
			var method = args.Length > 0 ? args[0] : "";
			Func<int, int> number = i => int.Parse(args[i]);
			switch (method)
			{
				case "RequestMedHistory":
					Program.Show(method, () => service.RequestMedHistory(patient, Program.Session.Encounter.Provider.ToString()));
					break;
				case "DisplayMedHistory":
					var type = args.Length > 3 ? (Constants.ReportType)Enum.Parse(typeof(Constants.ReportType), args[3], true) : Constants.ReportType.Complete;
					Program.Show(method, () => service.DisplayMedHistory(number(1), File.ReadAllText(args[2]), type));
					break;
				case "IsConsentAvailable":
					Program.Show(method, () => service.IsConsentAvailable(patient));
					break;
				case "HasMedHistoryAccess":
					Program.Show(method, () => service.HasMedHistoryAccess());
					break;
				case "HasEligPatientDifferences":
					Program.Show(method, () => service.HasEligPatientDifferences(number(1)));
					break;
				case "DisplayEligPatientDifferences":
					Program.Show(method, () => { service.DisplayEligPatientDifferences(number(1)); return "window closed"; });
					break;
				default:
					Console.WriteLine($"Unknown method '{method}'.");
					break;
			}
			Program.Show("Dispose", () => { service.Dispose(); return "host objects released"; });
		}
	}
}
