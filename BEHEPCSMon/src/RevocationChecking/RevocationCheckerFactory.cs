/*
 * Hands out CRL revocation checkers for a certificate and caches them, so a CRL already downloaded
 * is reused across certificates. Startup registers the factory as a singleton, so the cache lasts
 * until ClearCache is called. An extension maps revocation results to the single-letter status
 * codes.
 */
using BEHEPCSMon.CertificateCheck;
using BEHEPCSMon.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BEHEPCSMon.RevocationChecking
{
    public class RevocationCheckerFactory : IRevocationCheckerFactory
    {
        private readonly List<IRevocationChecker> _cachedCheckers = new List<IRevocationChecker>();

       public IEnumerable<IRevocationChecker> GetCheckers(CertificateInfo certInfo, ILogger logger)
        {
            if (certInfo.CrlEndpoints.Count == 0)
                throw new InvalidOperationException(
                    $"There are no CRL endpoints defined for the certificate with serial '{certInfo.Serial}'");

            // A cached checker matches when it shares at least one endpoint with the certificate:
            // a certificate listing A and B reuses a checker built for B and C.
            var cachedCheckers = _cachedCheckers.Where(cached => cached is CrlRevocationChecker)
                .Select(cached => (CrlRevocationChecker) cached)
                .Where(checker => checker.CrlEndpoints.Any(x => certInfo.CrlEndpoints.Any(y => x == y)));

            if (cachedCheckers.Any()) return cachedCheckers;

            //there is no checker matching the current certificate - create new

            var createdChecker = new CrlRevocationChecker(certInfo.CrlEndpoints, logger);
            _cachedCheckers.Add(createdChecker);
            return new [] {createdChecker};
        }

        public void ClearCache()
        {
            _cachedCheckers.Clear();
        }
    }

    public static class RevocationStatusExtensions
    {
        /// <summary>
        /// Valid, unknown and revoked map to V, U and R; any other value throws.
        /// </summary>
        public static string ToRpmsValue(this RevocationStatus status)
        {
            if (status == RevocationStatus.Valid) return Constants.StatusCodes.Valid;
            if (status == RevocationStatus.Unkown) return Constants.StatusCodes.Unknown;
            if (status == RevocationStatus.Revoked) return Constants.StatusCodes.Revoked;
            else throw new NotImplementedException($"Unrecognized {nameof(RevocationStatus)} value: {status}");
        }
    }
}
