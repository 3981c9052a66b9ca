/*
 * Scoped holder of the current tenant and job name for one tenant's run.
 */
namespace BEHEPCSMon.Config
{
    class ServiceProxy : IServiceProxy
    {
        public Tenant Tenant { get; set; }
        public string Job { get; set; }
    }
}
