/*
 * NLog-backed logger named after the full name of the type argument. It adds the JobName property
 * as a "Job" field on every entry it writes.
 */
using NLog.Fluent;
using System;

namespace BEHEPCSMon.Common
{
    public class Logger<T> : ILogger
    {
        /// <summary>
        /// Static per closed generic type, so all Logger&lt;T&gt; instances for the same T share
        /// one NLog logger.
        /// </summary>
        private static readonly NLog.ILogger Log = NLog.LogManager.GetLogger(typeof(T).FullName);

        /// <summary>
        /// Read at each write, so changing it affects every later entry from this instance.
        /// </summary>
        public string JobName { get; set; }

        public Logger()
        { }

        public void Info(string message)
            => Log.Info().Message(message)
                .Property("Job", JobName).Write();
        public void Debug(string message)
            => Log.Debug().Message(message)
                .Property("Job", JobName).Write();

        public void Error(Exception ex, string message = null)
            => Log.Error()
                .Message(message)
                .Exception(ex)
                .Property("Job", JobName).Write();

        public void Fatal(string message)
            => Log.Fatal().Message(message)
                .Property("Job", JobName).Write();
    }
}
