/*
 * Runs a per-tenant job once for each configured tenant on every scheduled run. Settings are read
 * once, when the wrapper is constructed. Each tenant gets its own thread scope. In that scope the
 * scoped service proxy is given the tenant and job name before the job itself is resolved.
 */
using BEHEPCSMon.Config;
using FluentScheduler;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace BEHEPCSMon.Common
{
    public class TenantAwareJob<T> : IJob where T : class, ITenantAwareJob
    {

        protected Container Container { get; }
        protected ILogger Logger { get; }
        protected AppSettings Settings { get; }
        protected string JobName { get; }

        public TenantAwareJob(Container container, ILogger logger, string jobName)
        {
            this.JobName = jobName;
            this.Container = container;
            this.Logger = logger;
            this.Logger.JobName = jobName;

            var appSettingsService = container.GetInstance<IAppSettingsService>();

            Settings = appSettingsService.Load();
        }

        public virtual void Execute()
        {
            if (Settings.Tenants.Count == 0)
            {
                Logger.Fatal("Invalid Configuration. Please add server configuration. Aborting");
                return;
            }

            //For each configured tenant, run the configured job.
            BeforeTenantProcessing();
            foreach (var tenant in Settings.Tenants)
            {
                using (ThreadScopedLifestyle.BeginScope(Container))
                {
                    var serviceProxy = Container.GetInstance<IServiceProxy>();
                    serviceProxy.Tenant = tenant;
                    serviceProxy.Job = JobName;


                    // T is resolved only after the proxy is set, so any scoped dependency on
                    // IServiceProxy gets this same filled-in instance. An exception here leaves
                    // the loop and skips the remaining tenants on this run.
                    Container.GetInstance<T>().Execute();
                    OnExecute(serviceProxy);
                }
            }
        }

        protected virtual void BeforeTenantProcessing()
        {

        }
        protected virtual void OnExecute(IServiceProxy serviceProxy)
        {
            
        }

    }
}
