/*
 * Contract for listing the certificates registered on the server and storing a revocation status
 * for one of them by its key.
 */
using System.Collections.Generic;
using BEHEPCSMon.RevocationChecking;

namespace BEHEPCSMon.CertificateCheck
{
    public interface ICertificateStatusService
    {
        void UpdateCertificateStatus(string key, RevocationStatus revocationStatus);
        IEnumerable<CertificateInfo> GetRegisteredCertificates();
    }
}
