/*
 * Holds one certificate's serial, CRL endpoints and revocation status, and parses them from RPMS
 * text. A batch is split into records on '\x1E', and empty records are skipped. Each record is
 * caret-delimited, with the serial first and the endpoint list second, and the endpoints are
 * separated by '\x1C'.
 */
using System;
using System.Collections.Generic;
using BEHEPCSMon.RevocationChecking;

namespace BEHEPCSMon.CertificateCheck
{
    public class CertificateInfo
    {
        public string Serial { get; set; }
        public List<string> CrlEndpoints { get; set; } = new List<string>();
        /// <summary>
        /// New instances start as Unkown, which the check code treats as not yet resolved.
        /// </summary>
        public RevocationStatus Status { get; set; } = RevocationStatus.Unkown;

        public static List<CertificateInfo> ParseBatch(string rpmsCertInfoBatch)
        {
            var result = new List<CertificateInfo>();

            var records = rpmsCertInfoBatch.Split(new[] { '\x1E' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var record in records)
            {
                result.Add(CertificateInfo.ParseSingle(record));
            }

            return result;
        }

        public static CertificateInfo ParseSingle(string rpmsCertInfoRecord)
        {
            CertificateInfo result = new CertificateInfo();

            var fields = rpmsCertInfoRecord.Split('^');
            // Each record needs at least one caret, or reading fields[1] throws
            // IndexOutOfRangeException. For example, "S1^u1\x1Cu2" gives serial S1 with endpoints
            // u1 and u2, and an empty second field adds one empty endpoint.
            result.Serial = fields[0];

            result.CrlEndpoints.AddRange(fields[1].Split('\x1C'));

            return result;
        }
    }
}
