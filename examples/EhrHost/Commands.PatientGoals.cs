/*
 * EhrHost command for BEHPatientGoals (002): the host's part for its COM form PatientGoals. A form
 * creates it and shows it; its Load runs the Patient Goals bootstrapper, which shows the current
 * patient. Under Mono it stops at the first WPF type (ElementHost), which is printed.
 */
using System.Windows.Forms;
using BEHPatientGoals;

namespace EhrHost
{
	internal static class PatientGoalsCommands
	{
		[HostCommand("patient-goals", "BEHPatientGoals: a form with PatientGoals (Load runs the bootstrapper, shows the patient)")]
		private static void OpenPatientGoals(string[] args)
		{
			Program.Show("PatientGoals", () => _open());
		}

		private static string _open()
		{
			var goals = new PatientGoals { Dock = DockStyle.Fill };
			var form = new Form { Text = "Patient Goals", Width = 600, Height = 400 };
			form.Controls.Add(goals);
			form.FormClosed += (s, e) => goals.Dispose();
			form.Show(Program.Window);
			return $"shown, help file {goals.HelpFile}";
		}
	}
}
