/*
 * The Patient Goals shell: a plain WPF user control that shows the current patient from the
 * host's context. Dispose drops the reference to the host's patient object.
 */
namespace PG
{
	using System;
	using System.Windows.Controls;

	using FENLEVEL.VC.Common.VueCentric;

	public partial class PatientGoalsShell : UserControl, IDisposable
	{
		public PatientGoalsShell()
		{
			InitializeComponent();
		}

		public void ShowPatient()
		{
			DataContext = Context.Patient;
		}

		public void Dispose()
		{
			DataContext = null;
		}
	}
}
