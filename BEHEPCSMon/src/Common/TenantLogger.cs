/*
 * NLog-backed logger that adds "Job" and "Tenant" fields to every entry, taken from the injected
 * service proxy. The proxy is read at write time, so later changes to its job or tenant show up in
 * entries written afterwards.
 */
using System;
using BEHEPCSMon.Config;
using NLog.Fluent;
using SimpleInjector.Lifestyles;

namespace BEHEPCSMon.Common
{
    public class TenantLogger<T> : ILogger
    {
        /// <summary>
        /// Shared by all TenantLogger&lt;T&gt; instances with the same T, and named after T's full
        /// name.
        /// </summary>
        private static readonly NLog.ILogger Log = NLog.LogManager.GetLogger(typeof(T).FullName);

        private readonly IServiceProxy serviceProxy;

        public TenantLogger(IServiceProxy serviceProxy)
        {
            this.serviceProxy = serviceProxy;
        }

        public string JobName { get; set; }

        public void Info(string message)
            => Log.Info().Message(message)
                .Property("Job", Job)
                .Property("Tenant", Server)
                .Write();

        /// <summary>
        /// A null job on the proxy is logged as an empty string.
        /// </summary>
        public string Job { get => serviceProxy.Job ?? ""; }
        /// <summary>
        /// Formatted as ip:port. The proxy's Tenant must be set before any write, or this throws
        /// NullReferenceException.
        /// </summary>
        public string Server { get => $"{serviceProxy.Tenant.Ip}:{serviceProxy.Tenant.Port}"; }

        public void Debug(string message)
            => Log.Debug().Message(message)
                .Property("Job", Job)
                .Property("Tenant", Server)
                .Write();

        public void Error(Exception ex, string message = null)
            => Log.Error()
                .Message(message)
                .Exception(ex)
                .Property("Job", Job)
                .Property("Tenant", Server)
                .Write();

        public void Fatal(string message)
            => Log.Fatal().Message(message)
                .Property("Job", Job)
                .Property("Tenant", Server).Write();
    }
}
