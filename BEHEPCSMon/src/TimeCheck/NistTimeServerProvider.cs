using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace BEHEPCSMon.TimeCheck
{
    /// <summary>
    /// Fixed list of NIST hostnames, tried in this order. TimeCheckJob stops at the first one that
    /// answers.
    /// </summary>
    public class NistTimeServerProvider : ITimeServerProvider
    {
        private static readonly string[] NIST_SERVERS =
        {
            "time-a-g.nist.gov",
            "time-b-g.nist.gov",
            "time-c-g.nist.gov",
            "time-d-g.nist.gov",
            "time-e-g.nist.gov",
            "time-a-b.nist.gov",
            "time-b-b.nist.gov",
            "time-c-b.nist.gov",
            "time-d-b.nist.gov",
            "time-e-b.nist.gov",
            "time-a-www.nist.gov",
            "time-b-www.nist.gov",
            "time-c-www.nist.gov",
            "time-d-www.nist.gov",
            "time-e-www.nist.gov"
        };

        /// <summary>
        /// A new list on every call, so callers may change it without touching the shared array.
        /// The appSettings key TimeServers (a comma-separated list), when present, replaces the list.
        /// </summary>
        public List<string> GetAvailableServers() =>
            (ConfigurationManager.AppSettings["TimeServers"]?.Split(',') ?? NIST_SERVERS).ToList();
    }
}
