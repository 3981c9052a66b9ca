/*
 * Stand-in RPCs for the EHR host session (stubs/VueCentric): the lookups the session makes when
 * the host sets its context, answered from the "patient", "encounter", "site" and "esig" records
 * and the "user" records of the data, and the server's time. Replies are '^'-pieces; a number that
 * the data doesn't hold is refused with an error. CIA HOST EVENT raises an event for the other
 * connections that subscribed to it (the session's EventFireRemote).
 */
using System;
using System.Linq;

namespace RpmsServer
{
    public partial class Server
    {
        private string[] HostRecord(string table, string key) =>
            Data.Find(table, key) ?? throw new InvalidOperationException($"No {table} {key}.");

        /// <summary>DFN -> name^sex^date of birth (FileMan date).</summary>
        [Rpc("CIA HOST PATIENT")]
        private string HostPatient(Connection c, string[] p) => string.Join("^", HostRecord("patient", p[0]).Skip(1));

        /// <summary>DUZ (empty: the signed-on user) -> DUZ^name^electronic signature code.</summary>
        [Rpc("CIA HOST USER")]
        private string HostUser(Connection c, string[] p)
        {
            var duz = p.Length > 0 && p[0] != "" ? p[0] : c.Duz;
            var user = Data.Rows("user").FirstOrDefault(u => u[3] == duz) ?? throw new InvalidOperationException($"No user {duz}.");
            return $"{duz}^{user[4]}^{Data.Find("esig", duz)?[1]}";
        }

        /// <summary>Visit id -> patient DFN^provider DUZ^provider name^locked (1/0).</summary>
        [Rpc("CIA HOST ENCOUNTER")]
        private string HostEncounter(Connection c, string[] p) => string.Join("^", HostRecord("encounter", p[0]).Skip(1));

        /// <summary>Site number -> long name.</summary>
        [Rpc("CIA HOST SITE")]
        private string HostSite(Connection c, string[] p) => HostRecord("site", p[0])[1];

        /// <summary>The server's time as a FileMan date/time (YYYMMDD.HHMMSS).</summary>
        [Rpc("CIA HOST TIME")]
        private string HostTime(Connection c, string[] p)
        {
            var now = DateTime.Now;
            return $"{now.Year - 1700}{now:MMdd}.{now:HHmmss}";
        }

        /// <summary>Event name, details: raised for the connections subscribed to the name.</summary>
        [Rpc("CIA HOST EVENT")]
        private string HostEvent(Connection c, string[] p)
        {
            RaiseEvent(p[0], p.Length > 1 ? p[1] : "");
            return "1";
        }
    }
}
