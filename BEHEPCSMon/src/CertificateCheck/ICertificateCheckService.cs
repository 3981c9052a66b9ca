/*
 * Contract for checking revocation of all registered certificates, a given group, or one
 * certificate.
 */
using System.Collections.Generic;

namespace BEHEPCSMon.CertificateCheck
{
    public interface ICertificateCheckService
    {
        void CheckAll();
        void CheckSingle(CertificateInfo cert);
        void CheckGroup(IEnumerable<CertificateInfo> certs);
    }
}
