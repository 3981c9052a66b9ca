/*
 * Starts the Patient Goals screen inside an ElementHost. Run (from the base) builds the Unity
 * container and the shell and puts the shell into the host, before the host has a parent. Setup,
 * called once the host is on the form, shows the current patient. Stop disposes the container
 * and the shell and does not touch the host, which may already be disposed.
 */
namespace PG
{
	using System.Windows;
	using System.Windows.Forms.Integration;

	using Microsoft.Practices.Composite.UnityExtensions;
	using Microsoft.Practices.Unity;

	public class PGUserControlBootstrapper : UnityBootstrapper
	{
		private readonly ElementHost _host;
		private PatientGoalsShell _shell;

		public PGUserControlBootstrapper(ElementHost host)
		{
			_host = host;
		}

		public void Setup()
		{
			_shell.ShowPatient();
		}

		public void Stop()
		{
			_shell?.Dispose();
			_shell = null;
			Container?.Dispose();
		}

		protected override DependencyObject CreateShell()
		{
			_shell = Container.Resolve<PatientGoalsShell>();
			_host.Child = _shell;
			return _shell;
		}
	}
}
