/*
 * Drives revocation checks over registered certificates. It fetches them from the status service,
 * has the manager set each status, then writes back only the certificates whose status is no
 * longer Unkown. CheckAll sends the full registered list through CheckGroup. CheckSingle does the
 * same for one certificate and logs when no checker gave an answer. Write-back errors are logged
 * per certificate, so one failed update does not stop the rest. Refused broker connections are
 * logged with a hint that the broker is not running.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using BEHEPCSMon.Common;
using BEHEPCSMon.RevocationChecking;
using IndianHealthService.BMXNet;

namespace BEHEPCSMon.CertificateCheck
{
    public class CertificateCheckService : ICertificateCheckService
    {
        private readonly ICertificateStatusService certificateStatusService;
        private readonly ILogger logger;
        private readonly CertificateCheckManager checkManager;

        public CertificateCheckService(ICertificateStatusService certificateStatusService, ILogger logger, IRevocationCheckerFactory checkerFactory)
        {
            this.certificateStatusService = certificateStatusService;
            this.logger = logger;

            checkManager = new CertificateCheckManager(checkerFactory, logger);
        }

        public void CheckAll()
        {
            logger.Info("checking status");
            // The list is fetched outside CheckGroup's error handling, so a failure here reaches
            // the caller.
            var certInfos = certificateStatusService.GetRegisteredCertificates();

            CheckGroup(certInfos);
        }

        public void CheckGroup(System.Collections.Generic.IEnumerable<CertificateInfo> certInfos)
        {
            try
            {
                checkManager.UpdateStatusMany(certInfos);
                // This Where is lazy and certInfos is enumerated again. The statuses set by
                // UpdateStatusMany are only seen if certInfos yields the same objects each time,
                // as a List does.
                var updatedCerts = certInfos.Where(x => x.Status != RevocationStatus.Unkown);

                foreach (var cert in updatedCerts)
                {
                    PushStatus(cert);
                }

                string message = $"Status check completed. {updatedCerts.Count()} certificates updated.";
                // For example, 10 certificates with 7 resolved log "7 certificates updated. Could
                // not check 3 certificates."
                if (updatedCerts.Count() != certInfos.Count())
                {
                    message += $" Could not check {certInfos.Count() - updatedCerts.Count()} certificates. See above for error messages.";
                }

                logger.Info(message);
            }
            catch (BMXNetException bmxException) when (bmxException.InnerException is SocketException sockEx)
            {
                var message = bmxException.Message;
                if (sockEx.SocketErrorCode == SocketError.ConnectionRefused)
                    message = "BMXRPC Broker is not running. " + bmxException.Message;

                logger.Error(bmxException, message ?? "");
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
            }
        }

        public void CheckSingle(CertificateInfo certInfo)
        {
            try
            {
                logger.Info($"Checking revocation status for single certificate {certInfo.Serial}");
                checkManager.UpdateStatus(certInfo);

                // Unkown here means no checker gave a definite answer or an error was logged, and
                // nothing is written back.
                if (certInfo.Status == RevocationStatus.Unkown)
                    logger.Info("Status check failed. See above for error message.");
                else
                    PushStatus(certInfo);
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
            }
        }

        private void PushStatus(CertificateInfo certInfo)
        {
            logger.Info($"Updating status for certificate serial '{certInfo.Serial}': {certInfo.Status}");
            try
            {
                certificateStatusService.UpdateCertificateStatus(certInfo.Serial, certInfo.Status);
            }
            catch (Exception ex)
            {
                // The error is caught here so CheckGroup goes on to push the remaining
                // certificates.
                logger.Error(ex, $"Error pushing certificate status update: {ex.Message}");
            }
        }
    }
}
