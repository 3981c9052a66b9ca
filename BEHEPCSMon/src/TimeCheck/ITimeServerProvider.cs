/*
 * Contract returning the available time servers as a list of strings.
 */
using System.Collections.Generic;

namespace BEHEPCSMon.TimeCheck
{
    public interface ITimeServerProvider
    {
        List<string> GetAvailableServers();
    }
}
