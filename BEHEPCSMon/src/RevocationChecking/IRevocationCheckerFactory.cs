/*
 * Supplies the revocation checkers to try for a certificate, in the order CertificateCheckManager
 * asks them, and clears the factory's cache.
 */
using System.Collections.Generic;
using BEHEPCSMon.CertificateCheck;
using BEHEPCSMon.Common;

namespace BEHEPCSMon.RevocationChecking
{
    public interface IRevocationCheckerFactory
    {
        IEnumerable<IRevocationChecker> GetCheckers(CertificateInfo certInfo, ILogger logger);
        void ClearCache();
    }

    public enum RevocationStatus
    {
        /// <summary>
        /// Zero, so a default RevocationStatus value is Unkown, the unresolved state.
        /// </summary>
        Unkown = 0,
        Valid = 1,
        Revoked = 2
    }
}
