using System.Collections.Concurrent;
using System.Threading;
using BEHEPCSMon.Common;
using BEHEPCSMon.Config;
using SimpleInjector;

namespace BEHEPCSMon.CertificateCheck
{
    /// <summary>
    /// Certificate check job that, before doing its work for each tenant, makes sure only one run
    /// is active and that the tenant has a new-certificate listener.
    /// </summary>
    public class TenantAwareCertificateCheckJob : TenantAwareJob<CertificateCheckJob>
    {
        public TenantAwareCertificateCheckJob(Container container, ILogger logger, string jobName) : base(container, logger, jobName)
        { }

        public override void Execute()
        {
            try
            {
                base.Execute();
            }
            finally
            {
                // Cleared when the whole run ends, after every tenant, whether or not it threw;
                // left alone when a later run has already taken it over.
                Interlocked.CompareExchange(ref ActiveCheckThread, null, Thread.CurrentThread);
            }
        }

        protected override void BeforeTenantProcessing()
        {
            _ensureSingleExecution();
            base.BeforeTenantProcessing();
        }

        protected override void OnExecute(IServiceProxy serviceProxy)
        {
            _registerNewCertificateListener(serviceProxy);

            base.OnExecute(serviceProxy);
        }

        /// <summary>
        /// Static, so it is shared by every instance of this job across runs.
        /// </summary>
        static Thread ActiveCheckThread = null;
        private void _ensureSingleExecution()
        {
            //only allow one certificate check job to run at a time - explicitly kill any existing job that is still running because there is some chance that Job Scheduler will think the job is complete (i.e. cancel out) before it actually is
            Logger.Info("Ensuring that only a single certificate check job is active.");
            if (!(ActiveCheckThread is null))
            {
                Logger.Info($"The previous {nameof(CertificateCheckJob)} instance is still running. Previous check job thread: '{ActiveCheckThread.ManagedThreadId}', new check job thread '{Thread.CurrentThread.ManagedThreadId}'");
                var previousThread = ActiveCheckThread;
                
                // A pool thread can be reused. The same ID then means the earlier run ended
                // without clearing the field, and aborting would kill the current run.
                if (previousThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId )
                {
                    Logger.Info("Previous certificate check thread has same thread ID as current thread. This implies that the previous thread completed successfully, but the ActiveCheckThread variable was not cleared.");
                }
                else
                {
                    // The abort is issued from a pool thread, so this run continues without
                    // waiting for it.
                    ThreadPool.QueueUserWorkItem( new WaitCallback( x=>
                    {
                        Logger.Info("Exiting previous thread...");
                        previousThread.Abort();
                        Logger.Info("Successfully aborted previous certificate check thread.");
                    }));
                }
            }
            // Set whether or not an earlier run was found, so this thread becomes the one a later
            // run will stop.
            ActiveCheckThread = Thread.CurrentThread;
        }

        /// <summary>
        /// Static and keyed by tenant, so each tenant gets one listener for the life of the
        /// process. Listeners are never removed.
        /// </summary>
        static ConcurrentDictionary<string, System.Tuple<Tenant, NewCertificateListener>> TenantsWithListeners = new ConcurrentDictionary<string, System.Tuple<Tenant, NewCertificateListener>>();
        private void _registerNewCertificateListener(IServiceProxy serviceProxy)
        {
            try
            {
                var tenant = serviceProxy.Tenant;
                // Ip, Port and Namespace are concatenated with no separator.
                string tenantUID = $"{tenant.Ip}{tenant.Port}{tenant.Namespace}";

                // Check-then-add is not atomic. A concurrent duplicate fails TryAdd below and is
                // logged as an error.
                if (TenantsWithListeners.ContainsKey(tenantUID))
                    return;

                //need to register new certificate listener *outside* of thread scope or else it will not persist
                var certListener = new NewCertificateListener(tenant, Logger, Container.GetInstance<ICertificateStatusService>());

                //add new certificate listener logic for this job run here and not in NewCertificateListener class to preserve SRP
                //note that all instances of event handler fire regardless of whether they were notified through ReceivedNewCertificateCreated or not, so need to do additional validation checks
                certListener.ReceivedNewCertificate += (x, e) =>
                {
                    //register newly added certificate in scope because need to check against conccurrent dictionary and use certificateCheckService
                    using (SimpleInjector.Lifestyles.ThreadScopedLifestyle.BeginScope(Container))
                    {
                        var proxyInfo = Container.GetInstance<IServiceProxy>();
                        // The proxy gets the tenant stored for this key, so services resolved in
                        // this scope talk to this listener's server.
                        proxyInfo.Tenant = TenantsWithListeners[tenantUID].Item1;
                        proxyInfo.Job = JobName;

                        //startup new verify & query for new records.
                        var checkService = Container.GetInstance<ICertificateCheckService>();
                        checkService.CheckGroup(e.CertInfos);
                    }
                };

                if (!TenantsWithListeners.TryAdd(tenantUID, System.Tuple.Create(tenant, certListener)))
                    throw new System.Exception("Unable to add listener to TenantsWithListeners due to concurrent dictionary rejection");

            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Error registering new certificate listener.");
            }
        }
    }
}
