/*
 * Schedules the tenant-aware time check under the name Constants.TimeCheck to run at once and then
 * every schedule milliseconds.
 */
using BEHEPCSMon.Common;
using FluentScheduler;

namespace BEHEPCSMon.TimeCheck
{
    public class TimeCheckJobRegistry : Registry
    {
        public TimeCheckJobRegistry(int schedule)
        {
            Schedule<TenantAwareJob<TimeCheckJob>>().WithName(Constants.TimeCheck).ToRunNow()
                .AndEvery(schedule).Milliseconds();
        }
    }
}
