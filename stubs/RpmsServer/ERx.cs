/*
 * The RPMS stand-in's eRx support RPCs (called by 004 DaltaRix through the host session), working
 * on these tables of the data file:
 *   apsp-field   file  IEN  field  value                  FileMan values read by APSPESG GETVAL
 *   apsp-consent DFN  1|0                                  med-history consent on file
 *   apsp-mhreq   number  patient  provider  start  end  request XML (lines joined by line breaks)
 *   apsp-elig    number  change flag (1|0)  X12 270 text  X12 271 text (empty: no response yet)
 * Console command "mhreq" lists the stored med-history requests.
 */
using System;
using System.Linq;

namespace RpmsServer
{
    public partial class Server
    {
        /// <summary>Params: file, IEN, field, format ("I": internal). The stored value, or "" when there is none.</summary>
        [Rpc("APSPESG GETVAL")]
        string ErxGetValue(Connection c, string[] p)
        {
            var row = Data.Rows("apsp-field").FirstOrDefault(r => r[0] == p[0] && r[1] == p[1] && r[2] == p[2]);
            return row?[3] ?? "";
        }

        /// <summary>
        /// Params: patient, provider, start and end (FileMan dates), then the request XML's lines.
        /// Stores the request and returns its number; "-1^reason" for a patient without consent on file.
        /// </summary>
        [Rpc("APSPESMH REQMH")]
        string ErxRequestMedHistory(Connection c, string[] p)
        {
            if (Data.Find("apsp-consent", p[0])?[1] != "1")
                return "-1^Med history consent is not on file for patient " + p[0] + ".";
            string lines = string.Join("\n", p.Skip(4));
            int number = Data.Rows("apsp-mhreq").Select(r => int.Parse(r[0])).DefaultIfEmpty(0).Max() + 1;
            Data.Add("apsp-mhreq", number.ToString(), p[0], p[1], p[2], p[3], lines);
            Log.WriteLine($"Med history request {number} stored for patient {p[0]}");
            return number.ToString();
        }

        [Rpc("APSPESMH HASCNSNT")]
        string ErxHasConsent(Connection c, string[] p)
        {
            return Data.Find("apsp-consent", p[0])?[1] == "1" ? "1" : "0";
        }

        [Rpc("APSPESMH HASCHFLG")]
        string ErxHasChangeFlag(Connection c, string[] p)
        {
            return Data.Find("apsp-elig", p[0])?[1] == "1" ? "1" : "0";
        }

        [Rpc("APSPESMH G270SCBR")]
        string ErxGet270(Connection c, string[] p)
        {
            return Data.Find("apsp-elig", p[0])?[2] ?? "";
        }

        [Rpc("APSPESMH G271RSP")]
        string ErxGet271(Connection c, string[] p)
        {
            var row = Data.Find("apsp-elig", p[0]);
            return row != null && row.Length > 3 ? row[3] : "";
        }

        [Command("mhreq")]
        string ErxListRequests(string[] args)
        {
            var rows = Data.Rows("apsp-mhreq").ToList();
            if (rows.Count == 0)
                return "No med history requests stored.";
            return string.Join(Environment.NewLine, rows.Select(r =>
                $"Request {r[0]}: patient {r[1]}, provider {r[2]}, {r[3]}-{r[4]}, {r[5].Split('\n').Length} lines"));
        }
    }
}
