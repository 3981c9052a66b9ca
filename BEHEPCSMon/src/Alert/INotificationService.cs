/*
 * Contract for sending an alert that has a subject and a body.
 */
namespace BEHEPCSMon.Alert
{
    public interface INotificationService
    {
        void Notify(string subject, string body);
    }
}
