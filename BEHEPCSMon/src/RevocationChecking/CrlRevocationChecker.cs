/*
 * Checks whether a certificate serial is revoked by looking it up in a CRL downloaded from one of
 * a list of distribution points. The CRL is fetched on the first check and kept for the checker's
 * lifetime. Dispose drops it, so the next check downloads it again. Any failure during a check is
 * logged and reported as the unknown status instead of being thrown, including the case where no
 * endpoint yields a CRL.
 */
namespace BEHEPCSMon.RevocationChecking
{
    using Common;
    using Org.BouncyCastle.X509;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Org.BouncyCastle.Utilities.Collections;

    internal class CrlRevocationChecker : IRevocationChecker, IDisposable
    {
        public string Identification { get; private set; }
        public string[] CrlEndpoints;
        private X509Crl CRL;
        private ISet RevokedCertificates;
        private ILogger logger;

        public CrlRevocationChecker(System.Collections.Generic.IEnumerable<string> crlEndpoints, ILogger logger)
        {
            this.CrlEndpoints = crlEndpoints.ToArray();
            this.logger = logger;
            // Equals and GetHashCode compare Identification, which is built from all endpoints in
            // order: two checkers over ["a","b"] both get "CRL:a|b" and are equal.
            this.Identification = "CRL:" + string.Join("|", crlEndpoints.ToArray());
        }

        public RevocationStatus CheckStatus(string serial)
        {
            RevocationStatus status;
            try
            {
                Initialize();

                Org.BouncyCastle.Math.BigInteger serialNumber = serial.GetBigInteger();

                // A linear scan over the revoked entries that compares numeric serials, so
                // "008F3C" and "8F3C" both match an entry with serial 36668. No match means the
                // serial is valid.
                X509CrlEntry foundCert = RevokedCertificates.Cast<X509CrlEntry>().FirstOrDefault(x => x.SerialNumber.Equals(serialNumber));

                status = foundCert == null ? RevocationStatus.Valid : RevocationStatus.Revoked;
            }
            catch (Exception e)
            {
                //set to unknown when critical err happens
                logger.Error(e, $"CrlRevocationChecker - Could not check serial number {serial}: {e.Message}");
                status = RevocationStatus.Unkown;
            }

            return status;
        }

        public void Initialize()
        {
            if (CRL != null) return;

            // Endpoints are tried in order. A null result or an exception moves on to the next
            // endpoint, and the first CRL stored ends the search.
            foreach (string endpoint in CrlEndpoints)
            {
                try
                {
                    X509Crl aCrl = endpoint.DownloadCrl();
                    if (aCrl == null)
                    {
                        continue;
                    }

                    // CRL is assigned last because the early return relies on it. A failure
                    // between the two assignments leaves CRL null, so the next call retries.
                    // A CRL that revokes nothing gives no set: an empty one stands for it.
                    RevokedCertificates = aCrl.GetRevokedCertificates() ?? new HashSet();
                    CRL = aCrl;
                }
                catch (Exception e)
                {
                    logger.Error(e, $"Error retrieving CRL from remote server '{endpoint}'");
                    continue;
                }

                return;
            }

            // Reached only when no endpoint gave a CRL; CheckStatus turns this into the unknown
            // status.
            throw new InvalidOperationException($"Could not initialize CRL. No valid CRL distribution points were found: {string.Join(",", CrlEndpoints)}");
        }

        public void Dispose()
        {
            this.RevokedCertificates = null;
            this.CRL = null;
        }

        public override bool Equals(object obj)
        {
            var p = obj as CrlRevocationChecker;
            return Equals(p?.Identification, this?.Identification);
        }

        public override int GetHashCode()
        {
            return -1687189325 + EqualityComparer<string>.Default.GetHashCode(Identification);
        }
    }
}
