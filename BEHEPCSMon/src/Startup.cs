/*
 * Starts the service. It registers the services with a SimpleInjector container, reads the two job
 * intervals from app.config and starts FluentScheduler with the certificate check and time check
 * registries. Scoped services use a thread-scoped lifestyle, and TenantAwareJob opens one such
 * scope per tenant, so scoped services are fresh for each tenant while singletons live for the
 * whole process. Every request for ILogger is answered with a TenantLogger closed over the
 * consuming type. Scheduler start, end and exception events go to the NLog logger.
 */
namespace BEHEPCSMon
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Alert;
    using Broker;
    using CertificateCheck;
    using Common;
    using Config;
    using FluentScheduler;
    using NLog;
    using RevocationChecking;
    using SimpleInjector;
    using SimpleInjector.Lifestyles;
    using TimeCheck;

    public class Startup
    {
        private readonly bool runAsService;
        private readonly Container container;
        private readonly NLog.ILogger logger;
        private readonly IAppSettingsService appSettings;

        public Startup(bool runAsService)
        {
            appSettings = new AppSettingsService();
            this.runAsService = runAsService;
            container = new Container();
            logger = LogManager.GetCurrentClassLogger();
        }

        public void Run()
        {
            logger.Info("Starting the Service");
            this.Configure();
        }

        private void Configure()
        {
            // Called for its side effect: when config.json is absent, Load creates it empty before
            // any job reads it.
            appSettings.Load();

            // Register your types, for instance using the scoped lifestyle:
            container.Options.DefaultScopedLifestyle = new ThreadScopedLifestyle();
            container.Register<ISessionState, SessionState>(Lifestyle.Singleton);
            container.Register<IAppSettingsService, AppSettingsService>(Lifestyle.Singleton);
            // One proxy per tenant scope, so the tenant set by TenantAwareJob is seen by every
            // service in that scope that depends on the proxy.
            container.Register<IServiceProxy, ServiceProxy>(Lifestyle.Scoped);
            container.Register<IAuditLog, AuditLog>(Lifestyle.Scoped);
            container.Register<ITimeServerProvider, NistTimeServerProvider>(Lifestyle.Singleton);
            container.Register<INotificationService, MailManNotificationService>(Lifestyle.Scoped);
            container.Register<IRemoteSession, BMXRemoteSession>(Lifestyle.Scoped);
            // A singleton, so its checker cache and the CRLs it has downloaded persist across job
            // runs.
            container.Register<IRevocationCheckerFactory, RevocationCheckerFactory>(Lifestyle.Singleton);
            container.Register<ICertificateStatusService, CertificateStatusService>(Lifestyle.Scoped);
            container.Register<ICertificateCheckService, CertificateCheckService>(Lifestyle.Scoped);
            container.Register<TenantAwareCertificateCheckJob>(() => new TenantAwareCertificateCheckJob(this.container,
                new Logger<TenantAwareJob<CertificateCheckJob>>(), "Certificate Check"));
            // A delegate registration with no lifestyle is transient, so each resolve builds a new
            // wrapper, and that wrapper reads config.json in its constructor. The job name matches
            // Constants.TimeCheck.
            container.Register<TenantAwareJob<TimeCheckJob>>(() => new TenantAwareJob<TimeCheckJob>(this.container,
                new Logger<TenantAwareJob<TimeCheckJob>>(), "Time Sync Check"));
            container.Register<CertificateCheckJob>(Lifestyle.Scoped);
            container.Register<TimeCheckJob>(Lifestyle.Scoped);

            //Register a loggers for use by my jobs
            container.RegisterConditional(
                typeof(Common.ILogger),
                c =>
                    typeof(TenantLogger<>).MakeGenericType(c.Consumer.ImplementationType),
                Lifestyle.Scoped,
                c => true);

            // Intervals are in milliseconds. An absent or unparsable key leaves 100000, which is
            // one run every 100 seconds.
            var certificateCheckSchedule = this.ReadAppSetting("CertificateCheckJobSchedule", 100000);
            var timeCheckSchedule = this.ReadAppSetting("TimeCheckJobSchedule", 100000);
            //enqueue runtime operations
            StartScheduler(certificateCheckSchedule, timeCheckSchedule);
        }

        private void StartScheduler(int certificateCheckSchedule, int timeCheckSchedule)
        {
            // Set, as the handlers are, before Initialize, because Initialize starts the ToRunNow
            // schedules and those resolve their jobs through this factory and raise these events.
            JobManager.JobFactory = new JobFactory(container);
            JobManager.JobException += JobManager_JobException;
            JobManager.JobStart += JobManager_JobStart;
            JobManager.JobEnd += JobManager_JobEnd;
            // The time check registry schedules its job to run as soon as Initialize is called and
            // then every timeCheckSchedule milliseconds.
            JobManager.Initialize(new CertificateCheckJobRegistry(certificateCheckSchedule),
                new TimeCheckJobRegistry(timeCheckSchedule));
        }

        private void JobManager_JobEnd(JobEndInfo obj)
        {
            logger.Info($"Job End. Name: {obj.Name} Duration: {obj.Duration} Next Run: {obj.NextRun}");
        }

        private void JobManager_JobStart(JobStartInfo obj)
        {
            logger.Info($"Job Start. Name: {obj.Name} Start Time: {obj.StartTime}");
        }

        private void JobManager_JobException(JobExceptionInfo obj)
        {
            // Reached for exceptions that escape a job's Execute, such as one thrown by a tenant's
            // job inside TenantAwareJob.
            logger.Fatal(obj.Exception);
        }

        /// <summary>
        /// Reads a programm configuration value from app.config or a fallback value if not existing. 
        /// </summary>
        /// <typeparam name="T">the parameter type</typeparam>
        /// <param name="searchKey">the key in app.config's 'appSettings' section.</param>
        /// <param name="defaultValue">the fallback value.</param>
        /// <returns></returns>
        public T ReadAppSetting<T>(string searchKey, T defaultValue)
        {
            // Keys are compared exactly, so the case must match the config file.
            if (ConfigurationManager.AppSettings.AllKeys.Any(key => key == searchKey))
            {
                try
                {
                    var typeConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                    // The TypeDescriptor converter for T parses the first value. For an int,
                    // "60000" gives 60000, while "abc" throws, the exception is swallowed and the
                    // default is kept.
                    defaultValue =
                        (T)typeConverter.ConvertFromString(ConfigurationManager.AppSettings.GetValues(searchKey).First());
                }
                catch
                {
                }
            }

            return defaultValue;
        }
    }
}
