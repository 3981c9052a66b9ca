/*
 * Contract for a disposable checker that initializes, identifies itself and returns a serial's
 * revocation status.
 */
using System;
using BEHEPCSMon.CertificateCheck;
using BEHEPCSMon.Common;

namespace BEHEPCSMon.RevocationChecking
{
    public interface IRevocationChecker : IDisposable
    {
        string Identification { get; }

        RevocationStatus CheckStatus(string serial);

        void Initialize();
    }
}
