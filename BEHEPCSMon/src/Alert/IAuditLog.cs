/*
 * Contract for recording an audit entry from any number of values.
 */
namespace BEHEPCSMon.Alert
{
    public interface IAuditLog
    {
        void Audit(params object[] parameters);
    }
}
