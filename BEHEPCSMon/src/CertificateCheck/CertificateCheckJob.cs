/*
 * Runs one revocation check of every registered certificate through the check service, logging any
 * failure instead of rethrowing it.
 */
using System;
using System.Net.Sockets;
using BEHEPCSMon.Common;
using IndianHealthService.BMXNet;

namespace BEHEPCSMon.CertificateCheck
{
    public class CertificateCheckJob : ITenantAwareJob
    {
        private readonly ILogger Logger;
        private readonly ICertificateCheckService CertCheckService;

        public CertificateCheckJob(ICertificateCheckService certCheckService, ILogger logger)
        {
            Logger = logger;
            CertCheckService = certCheckService;
        }

        public void Execute()
        {
            Logger.Info("Beginning certificate revocation check for all registered certificates.");
            try
            {
                CertCheckService.CheckAll();
            }
            catch (BMXNetException bmxException) when (bmxException.InnerException is SocketException sockEx)
            {
                var message = bmxException.Message;
                // A refused socket connection inside a BMXNet exception gets a prefix saying the
                // broker is not running; other socket errors keep the original message.
                if (sockEx.SocketErrorCode == SocketError.ConnectionRefused)
                    message = "BMXRPC Broker is not running. " + bmxException.Message;

                Logger.Error(bmxException, message ?? "");
            }
            catch (Exception ex)
            {
                // Any other exception is logged here, so it does not escape Execute.
                Logger.Error(ex, ex.Message);
            }
        }
    }
}
