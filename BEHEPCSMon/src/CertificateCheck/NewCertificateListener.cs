/*
 * Watches one tenant for new certificates and raises ReceivedNewCertificate with them. It keeps a
 * BMX session subscribed to a remote new-certificate event, and a timer rebuilds that session
 * every fifteen minutes. Each rebuild first snapshots the registered certificates, then disposes
 * the old session and opens and subscribes a new one. It then lists the certificates again and
 * raises the event for serials missing from the snapshot, so certificates added between the two
 * fetches are still reported. Incoming remote events have '\x1D' turned into carets and are parsed
 * as one certificate record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BEHEPCSMon.Broker;
using BEHEPCSMon.Common;
using BEHEPCSMon.Config;
using IndianHealthService.BMXNet;
using System.Timers;

namespace BEHEPCSMon.CertificateCheck
{
    /// <summary>
    /// Carries the certificates behind a notification. The single-item constructors wrap their
    /// input in a new list, while the sequence constructor stores the sequence as given.
    /// </summary>
    public class NewCertificateEventArgs : EventArgs
    {
        public IEnumerable<CertificateInfo> CertInfos { get; set; }

        /// <summary>
        /// Expects one caret-delimited record in the form CertificateInfo.ParseSingle reads.
        /// </summary>
        public NewCertificateEventArgs(string rpmsEventData)
        {
            CertInfos = new List<CertificateInfo>() {
                CertificateInfo.ParseSingle(rpmsEventData)
            };
        }

        public NewCertificateEventArgs(CertificateInfo certInfo)
        {
            CertInfos = new List<CertificateInfo>() { certInfo };
        }

        public NewCertificateEventArgs(IEnumerable<CertificateInfo> certInfos)
        {
            CertInfos = certInfos;
        }
    }

    public class NewCertificateListener : INewCertificateListener
    {
        /// <summary>
        /// 15 * 60 * 1000 = 900,000 ms, which is fifteen minutes between session rebuilds.
        /// </summary>
        private const double Monitor_IntervalMs = 15 * 60 * 1000;
        private const string NEWCERT = "EPCS.MON.NEWCERT";

        private readonly ILogger Logger;
        private readonly Timer MonitorTimer;
        private readonly ServiceProxy ProxyInfo;
        private IRemoteSession CurrentSession;

        private readonly ICertificateStatusService certificateStatusService;

        public event EventHandler<NewCertificateEventArgs> ReceivedNewCertificate;
        /// <summary>
        /// Prefix that names the tenant as ip:port:namespace in each error logged here.
        /// </summary>
        private string LogHeader { get => $"{nameof(NewCertificateListener)} - {ProxyInfo.Tenant.Ip}:{ProxyInfo.Tenant.Port}:{ProxyInfo.Tenant.Namespace}:"; }


        public NewCertificateListener(Tenant tenant, ILogger logger, ICertificateStatusService certStatusService)
        {
            Logger = logger;
            certificateStatusService = certStatusService;
            ProxyInfo = new ServiceProxy { Job = nameof(NewCertificateListener), Tenant = tenant };

            // A full rebuild runs before the timer starts, so the subscription is tried at once.
            // No handler can be attached yet, so differences found in this first pass notify no
            // one.
            ReInitializeSession();

            MonitorTimer = new Timer(Monitor_IntervalMs);
            // AutoReset keeps the timer firing every interval. Elapsed runs on a thread-pool
            // thread, so later rebuilds run away from the constructing thread.
            MonitorTimer.AutoReset = true;
            MonitorTimer.Elapsed += MonitorTimer_Elapsed;
            MonitorTimer.Start();
        }

        private void MonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // ReInitializeSession handles most of its own errors; this catch logs anything
                // that still escapes it.
                ReInitializeSession();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogHeader + " Error in NewCertificateListener.MonitorTimer_Elapsed");
            }
        }

        private void ReInitializeSession()
        {
            IEnumerable<CertificateInfo> certsBeforeChange = null;
            try
            {
                // If the snapshot fails, certsBeforeChange stays null, and the difference check
                // below is skipped.
                certsBeforeChange = certificateStatusService.GetRegisteredCertificates();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogHeader + " Exception loading certificate list before BMX listener reset");
            }

            try
            {
                // Errors while disposing the old session are ignored, so a broken connection does
                // not block the rebuild.
                CurrentSession?.Dispose();
            }
            catch { }

            try
            {   //re-initialize session
                CurrentSession = new BMXRemoteSession(ProxyInfo);
                // Subscribing opens the connection, and on success NotifyOfNewCertificate is
                // attached as the handler.
                bool success = CurrentSession.SubscribeToEvent(NEWCERT, NotifyOfNewCertificate);
                if (!success)
                {
                    // After a failed subscription the session is disposed and set to null. This
                    // skips the difference check, and the next timer tick tries again.
                    Logger.Error(null, LogHeader + " Unable to subscribe to EPCS.MON.NEWCERT event");
                    CurrentSession.Dispose();
                    CurrentSession = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogHeader + " Unable to connect to BMXNet");

                CurrentSession?.Dispose();
                CurrentSession = null;
            }

            //compare list of certs before & after reconnecting to BMX to identify any certs that may have been created while the listener was down due to communication issues with BMX (remote or local)
            //if there were differences, then fire event to check for status on unmatched certs
            if (certsBeforeChange != null && CurrentSession != null)
            {
                try
                {
                    var certsAfterChange = certificateStatusService.GetRegisteredCertificates();

                    // Certificates are matched by serial only. For example, before {A,B} and after
                    // {A,B,C} raises the event with C alone, and a serial that disappeared raises
                    // nothing.
                    var differences = certsAfterChange.Where(x => !certsBeforeChange.Any(y => y.Serial == x.Serial));
                    if (differences.Any())
                    {
                        ReceivedNewCertificate?.Invoke(this, new NewCertificateEventArgs(differences));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, LogHeader + " Exception loading certificate list after BMX listener reset");
                }
            }
        }

        private void NotifyOfNewCertificate(object sender, RemoteEventArgs e)
        {
            //replace character delimiter here rather than in event class to maintain parallelism with RPC call
            var data = e.Details.Replace('\x1D', '^');
            ReceivedNewCertificate?.Invoke(this, new NewCertificateEventArgs(data));
        }
    }
}
