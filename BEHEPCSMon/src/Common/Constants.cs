/*
 * Holds the fixed strings the service shares: job names that the registries give their schedules,
 * the single-letter status codes that revocation results map to, and the names of remote calls and
 * audit entries.
 */
namespace BEHEPCSMon.Common
{
    public static class Constants
    {
        public const string TimeCheck = "Time Sync Check";
        public const string CertificateCheck = "Certificate Check";
        public const string ServiceName = "BEHEPCSMon";
        public static string BusaAudit = "BEHOEP7 AUDITSVC";
        public static string AuditCall = "EPCS CREDENTIALING";

        public static class StatusCodes
        {
            public static string Valid = "V";
            public static string Revoked = "R";
            public static string Unknown = "U";
        }

        public static class RPC
        {
            public static string ListCerts = "BEHOEP7 LISTCERT";
            public static string UpdateCert = "BEHOEP7 CERTSTAT";
        }
    }
}
