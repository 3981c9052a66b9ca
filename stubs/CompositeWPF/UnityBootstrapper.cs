/*
 * Stand-in for the Prism composite library's Unity bootstrapper
 * (Microsoft.Practices.Composite.UnityExtensions), which is not served: only the base the Patient
 * Goals bootstrapper uses, handing on to Unity 3.0. Run builds a Unity container that resolves
 * itself, lets the subclass configure it and then has the subclass create the shell.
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
			Container.RegisterInstance<IUnityContainer>(Container);
			ConfigureContainer();
			CreateShell();
		}

		protected virtual void ConfigureContainer()
		{
		}

		protected abstract DependencyObject CreateShell();
	}
}
