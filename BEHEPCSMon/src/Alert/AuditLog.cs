using BEHEPCSMon.Broker;
using BEHEPCSMon.Common;

namespace BEHEPCSMon.Alert
{
    /// <summary>
    /// BHS.BUSA.AUDIT
    ///Audit process for access to RPMS.
    ///rec       = ptr to record inside fm file
    ///fileno    = fm file number
    ///oper      = operation(ie: object tried to access when operation was attempted)
    ///Result    = successful or unsuccessful(based on whether operation was succesful or not)
    ///ServerName= rpms server name or ip number
    ///user      = person requesting access
    ///outResult = FM API return code
    /// </summary>
    class AuditLog : IAuditLog
    {
        private readonly IRemoteSession session;

        public AuditLog(IRemoteSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Parameters are sent as-is, joined with '^' by the session. The response is not checked.
        /// </summary>
        public void Audit(params object[] parameters)
        {
            session.CallRemoteProcedure(Constants.BusaAudit, parameters);
        }
    }
}
