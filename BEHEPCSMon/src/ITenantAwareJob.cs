/*
 * Contract for a job that runs through one parameterless Execute call.
 */
namespace BEHEPCSMon
{
    public interface ITenantAwareJob
    {
        void Execute();
    }
}
