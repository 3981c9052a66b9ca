/*
 * Stand-in RPCs for the EPCS monitor (BEHEPCSMon): the registered certificates ("cert" records:
 * serial, status, CRL endpoints), their status, the server's clock (UTC shifted by the "clock"
 * record's offset in seconds, to show drift), and the audit and MailMan logs ("audit" and "mail"
 * records). The client joins an RPC's parameters with '^' into one parameter; they are split here.
 * Console commands: "newcert SERIAL ENDPOINT..." registers a certificate and raises
 * EPCS.MON.NEWCERT; "clock SECONDS" sets the clock offset.
 */
using System;
using System.Globalization;
using System.Linq;

namespace RpmsServer
{
    public partial class Server
    {
        private const string NewCertEvent = "EPCS.MON.NEWCERT";

        private static string[] Pieces(string[] p) => (p.Length > 0 ? p[0] : "").Split('^');

        /// <summary>serial^endpoint\x1Cendpoint... records separated by \x1E.</summary>
        [Rpc("BEHOEP7 LISTCERT")]
        private string ListCert(Connection c, string[] p) =>
            string.Join("\x1E", Data.Rows("cert").Select(r => r[0] + "^" + string.Join("\x1C", r.Skip(2))));

        /// <summary>serial^status (V, R or U): stores the status on that certificate.</summary>
        [Rpc("BEHOEP7 CERTSTAT")]
        private string CertStat(Connection c, string[] p)
        {
            var args = Pieces(p);
            var cert = Data.Find("cert", args[0]) ?? throw new InvalidOperationException($"No certificate {args[0]}.");
            if (args.Length < 2 || !new[] { "V", "R", "U" }.Contains(args[1]))
                throw new InvalidOperationException("The status must be V, R or U.");
            cert[1] = args[1];
            Data.Set("cert", cert);
            Log.WriteLine($"CERTSTAT certificate {cert[0]} is now {cert[1]}");
            return "1";
        }

        /// <summary>The server's UTC time plus the clock offset, as text DateTime.Parse reads.</summary>
        [Rpc("BEHOEP7 UTC")]
        private string Utc(Connection c, string[] p) =>
            DateTime.UtcNow.AddSeconds(ClockOffset).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        private double ClockOffset => double.Parse(Data.Find("clock", "offset")?[1] ?? "0", CultureInfo.InvariantCulture);

        /// <summary>Appends the parameters (code^detail^...) to the audit log.</summary>
        [Rpc("BEHOEP7 AUDITSVC")]
        private string AuditSvc(Connection c, string[] p)
        {
            var record = new[] { DateTime.Now.ToString("s"), c.Duz }.Concat(Pieces(p)).ToArray();
            Data.Add("audit", record);
            Log.WriteLine("AUDIT " + string.Join(" | ", record));
            return "1";
        }

        /// <summary>body^subject^recipients (a '^' in the body starts a new line): appended to the mail log.</summary>
        [Rpc("BEHOEP7 MAILMAN")]
        private string MailMan(Connection c, string[] p)
        {
            var args = Pieces(p);
            if (args.Length < 3)
                return "Failed!";
            var body = string.Join("\n", args.Take(args.Length - 2));
            Data.Add("mail", DateTime.Now.ToString("s"), c.Duz, args[args.Length - 1], args[args.Length - 2], body);
            Log.WriteLine($"MAIL to {args[args.Length - 1]}: {args[args.Length - 2]}\n{body}");
            return "Sent!";
        }

        [Command("newcert")]
        private string NewCert(string[] args)
        {
            if (args.Length < 2)
                return "Usage: newcert SERIAL ENDPOINT...";
            lock (Data)
                Data.Set("cert", new[] { args[0], "-" }.Concat(args.Skip(1)).ToArray());
            RaiseEvent(NewCertEvent, args[0] + "\x1D" + string.Join("\x1C", args.Skip(1)));
            return $"Certificate {args[0]} registered";
        }

        [Command("clock")]
        private string Clock(string[] args)
        {
            if (args.Length != 1 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return "Usage: clock SECONDS (the offset of the server's clock from UTC)";
            lock (Data)
                Data.Set("clock", "offset", args[0]);
            return $"Clock offset is now {args[0]} seconds";
        }
    }
}
