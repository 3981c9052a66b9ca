/*
 * Sets the revocation status of certificates by asking the checkers the factory supplies for each
 * one, in order, until one returns something other than Unkown. The single path clears the factory
 * cache once per call, and the batch path clears it once after the whole batch. Errors are logged
 * per certificate and not passed on. The status stays as the last checker set it, or unchanged if
 * no checker ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BEHEPCSMon.Common;
using BEHEPCSMon.RevocationChecking;

namespace BEHEPCSMon.CertificateCheck
{

    internal class CertificateCheckManager
    {
        private readonly IRevocationCheckerFactory RevocationFactory;
        private readonly ILogger Logger;

        public CertificateCheckManager(IRevocationCheckerFactory revocationFactory, ILogger logger)
        {
            Logger = logger;
            RevocationFactory = revocationFactory;
        }

        public void UpdateStatus(CertificateInfo cert)
        {
            try
            {
                var checkers = RevocationFactory.GetCheckers(cert, Logger);
                foreach (var checker in checkers)
                {
                    cert.Status = checker.CheckStatus(cert.Serial);
                    // The first definite answer wins. For example, checkers answering Unkown,
                    // Revoked and Valid leave Revoked, and the third checker is never asked.
                    if (cert.Status != RevocationStatus.Unkown)
                        return;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error in UpdateStatus: {ex.Message}");
            }
            finally
            {
                // Runs even after the early return or a caught exception, so the cache is cleared
                // on every path.
                RevocationFactory.ClearCache();
            }
        }

        public void UpdateStatusMany(IEnumerable<CertificateInfo> certs)
        {
            // A null or empty sequence returns before ClearCache is reached. Otherwise the
            // sequence is enumerated twice, once by Any and once by the loop.
            if (certs == null || !certs.Any()) return;
            foreach (var cert in certs)
            {
                try
                {
                    var checkers = RevocationFactory.GetCheckers(cert, Logger);

                    foreach (var checker in checkers)
                    {
                        cert.Status = checker.CheckStatus(cert.Serial);
                        if (cert.Status != RevocationStatus.Unkown)
                        {
                            // Only the checker loop is left, so the outer loop goes on to the next
                            // certificate.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Exception in inner loop of UpdateStatusMany: {ex.Message}");
                }
            }
            // Reached after every certificate has been tried, because the per-certificate catch
            // keeps the loop going.
            RevocationFactory.ClearCache();
        }
    }
}
