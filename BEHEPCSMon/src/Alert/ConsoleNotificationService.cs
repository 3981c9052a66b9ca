/*
 * Writes alerts to the console, printing only the body and ignoring the subject.
 */
using System;

namespace BEHEPCSMon.Alert
{
    public class ConsoleNotificationService : INotificationService
    {
        public void Notify(string subject, string body)
        {
            Console.WriteLine("ALERT: " + body);
        }
    }


}
