/*
 * Schedules the tenant-aware certificate check to run once at once and then every given number of
 * milliseconds.
 */
using FluentScheduler;
namespace BEHEPCSMon.CertificateCheck
{
    public class CertificateCheckJobRegistry : Registry
    {
        public CertificateCheckJobRegistry(int schedule)
        {
            Schedule<TenantAwareCertificateCheckJob>().WithName("Certificate Check").ToRunNow().AndEvery(schedule).Milliseconds();
        }
    }
}
