/*
 * Mutable tenant and job name, read by BMXRemoteSession and TenantLogger.
 */
namespace BEHEPCSMon.Config
{
    public interface IServiceProxy
    {
        Tenant Tenant { get; set; }
        string Job { get; set; }
    }
}
