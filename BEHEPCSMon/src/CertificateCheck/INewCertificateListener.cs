/*
 * Contract for a source that raises an event when new certificates appear.
 */
using System;

namespace BEHEPCSMon.CertificateCheck
{
    public interface INewCertificateListener
    {
        event EventHandler<NewCertificateEventArgs> ReceivedNewCertificate;
    }
}
