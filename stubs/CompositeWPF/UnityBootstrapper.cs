/*
 * Stand-in for the Prism composite library's Unity bootstrapper
 * (Microsoft.Practices.Composite.UnityExtensions), which is not served: only the base the Patient
 * Goals bootstrapper uses, handing on to Unity 3.0. Run builds a Unity container and has the
 * subclass create the shell.
 */
using System.Windows;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Composite.UnityExtensions
{
	public abstract class UnityBootstrapper
	{
		protected IUnityContainer Container { get; private set; }

		public void Run()
		{
			Container = new UnityContainer();
			CreateShell();
		}

		protected abstract DependencyObject CreateShell();
	}
}
