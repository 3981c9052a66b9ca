/*
 * Reads and writes certificate data on the RPMS server through remote procedure calls. The list
 * call's single string reply is parsed into certificates. A status update sends the serial and the
 * status converted by ToRpmsValue as two arguments.
 */
using System.Collections.Generic;
using BEHEPCSMon.Broker;
using BEHEPCSMon.RevocationChecking;
using BEHEPCSMon.Common;

namespace BEHEPCSMon.CertificateCheck
{
    public class CertificateStatusService : ICertificateStatusService
    {
        private readonly IRemoteSession remoteSession;

        public CertificateStatusService(IRemoteSession remoteSession)
        {
            this.remoteSession = remoteSession;
        }

        public void UpdateCertificateStatus(string serial, RevocationStatus status)
        {
            remoteSession.CallRemoteProcedure(Constants.RPC.UpdateCert, serial, status.ToRpmsValue());
        }

        public IEnumerable<CertificateInfo> GetRegisteredCertificates()
        {
            var recordList = remoteSession.CallRemoteProcedure(Constants.RPC.ListCerts);
            return CertificateInfo.ParseBatch(recordList);
        }
    }
}
