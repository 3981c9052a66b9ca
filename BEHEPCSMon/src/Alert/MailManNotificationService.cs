using System.Collections.Generic;
using BEHEPCSMon.Broker;
using BEHEPCSMon.Common;

namespace BEHEPCSMon.Alert
{
    /// <summary>
    /// Send mail message through MailMan
    /// input format: body^subject^recipients
    /// output format: Sent! - OR - Failed!
    /// 
    /// Body - The body of the message. Multiple lines must be identified by ^, so 2 lines of text would have 1 ^
    /// Subject - One to Three lines of Subject data.
    /// Recipients - Multiple types allowed:
    ///    Individual Mail Codes:  130,FMAN;156,OSIT..mail codes would be 156 and 130.  User names would be FMAN and OSIT
    ///    Mail Groups: G.POSTMASTER;G.ADPAC.  Mail group names are preceeded by a G.
    ///    Distribution List - One to Five distribution lists may be sent messages.  The format for distribution lists is:  GONE 10,GONE 8
    /// </summary>
    public class MailManNotificationService : INotificationService
    {
        private readonly IRemoteSession remoteSession;
        public const string RpcName = "BEHOEP7 MAILMAN";
        public const string MailManGroup = "EPCS CREDENTIALING";

        public MailManNotificationService(IRemoteSession remoteSession)
        {
            this.remoteSession = remoteSession;
        }

        public void Notify(string subject, string body)
        {
            // Sends "body^subject^group" with the fixed group as recipient. A '^' in the body
            // starts a new line, as the summary above describes. The response is not checked.
            remoteSession.CallRemoteProcedure(RpcName, body + "^" + subject + "^" + MailManGroup);  
        }
    }
}
