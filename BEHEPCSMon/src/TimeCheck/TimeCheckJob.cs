namespace BEHEPCSMon.TimeCheck
{
    using Alert;
    using Broker;
    using Common;
    using IndianHealthService.BMXNet;
    using System;
    using System.Net.Sockets;

    public partial class TimeCheckJob : ITenantAwareJob
    {
        private readonly IRemoteSession remoteSession;
        private readonly IAuditLog auditLog;
        private readonly INotificationService notificationService;
        private readonly ILogger logger;
        private readonly ITimeServerProvider timeServerProvider;

        public TimeCheckJob(IRemoteSession remoteSession, IAuditLog auditLog, INotificationService notificationService,
            ILogger logger, ITimeServerProvider timeServerProvider)
        {
            this.remoteSession = remoteSession;
            this.auditLog = auditLog;
            this.notificationService = notificationService;
            this.logger = logger;
            this.timeServerProvider = timeServerProvider;
        }

        /// <summary>
        /// Runs once per tenant inside that tenant's scope. An exception escaping DoWithRetry is
        /// logged and audited as EPCS02 rather than rethrown, so the remaining tenants still run.
        /// </summary>
        public void Execute()
        {
            try
            {
                DoWithRetry(_internalTimeCheck, 3);
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                try
                {
                    auditLog.Audit("EPCS02", string.Empty, string.Empty, string.Empty);
                }
                catch (Exception auditException)
                {
                    // The audit goes to the tenant's server; when that refuses it, it is logged instead.
                    logger.Error(auditException, auditException.Message);
                }
            }
        }

        /// <summary>
        /// Servers are tried in order, and the method returns after the first complete check. Each
        /// failing server is logged and skipped. The exception at the end is thrown only when every
        /// server has failed.
        /// </summary>
        private void _internalTimeCheck()
        {
            try
            {
                foreach (string server in timeServerProvider.GetAvailableServers())
                {
                    try
                    {
                        logger.Info($"Attempting to synchronize time with {server}");
                        TimeServer timeServer = new TimeServer(server);
                        // Up to 21 tries with a 5 s receive timeout each, so one silent server can
                        // take about 105 s before the next is tried.
                        NtpResponse nistTime = timeServer.QueryTime(TimeServer.DefaultAttemptCount);
                        // Read after the NIST reply arrives, so the delay between the two calls
                        // counts toward the measured drift.
                        var serverTime = remoteSession.GetServerTime();
                        // The NtpResponse converts to DateTime implicitly here.
                        ExecuteTimeChecks(nistTime, serverTime);
                        logger.Info("Time synchronization check succeeded.");
                        return;
                    }
                    // A broker error is not the time server's: it goes on to the handler below.
                    catch (Exception ex) when (!(ex is BMXNetException))
                    {
                        logger.Error(ex, "Error checking NIST server");
                    }
                }

                throw new Exception("Failed time check: No time servers could be contacted.");
            }
            catch (BMXNetException e) when (e.InnerException is SocketException se)
            {
                string message = e.Message;

                switch (se.SocketErrorCode)
                {
                    case SocketError.ConnectionRefused:
                        message = $"BMXRPC Broker is not running. {e.Message}";
                        break;
                }
                logger.Error(e, message);
            }
        }

        /// <summary>
        /// A positive diff means the server is ahead. Above 300000 ms (5 min) EPCS04 is audited;
        /// above 180000 ms (3 min) EPCS03 is audited. For example, a server 4 min behind gives diff
        /// −240000: EPCS01 with "-240000", then EPCS03.
        /// </summary>
        private void ExecuteTimeChecks(DateTime nistTime, DateTime serverTime)
        {

            //difference is greater than or equal to 0 and less than 3.0 minutes, this is normal
            var diff = serverTime.Subtract(nistTime);
            var absDiff = Math.Abs(diff.TotalMilliseconds);


            // difference is greater than 3.0 and up to 5.0 minutes, audited as a large variance
            // difference is greater than 5.0 minutes, audited with severity

            //Greater than 300,000 milliseconds would equate to more than 5 minutes
            auditLog.Audit("EPCS01", diff.TotalMilliseconds.ToString("F0"), string.Empty, string.Empty);

            if (absDiff > 300000)
            {
                auditLog.Audit("EPCS04", string.Empty, string.Empty, string.Empty);

            }
            else if (absDiff > 180000)
            {
                //Between 3 and 5 minutes
                auditLog.Audit("EPCS03", string.Empty, string.Empty, string.Empty);
            }
        }
    }
};
