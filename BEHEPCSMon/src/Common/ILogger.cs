/*
 * Contract for leveled logging with an optional exception and a job name.
 */
using System;
namespace BEHEPCSMon.Common
{
    public interface ILogger
    {
        string JobName { get; set; }
        void Info(string message);
        void Debug(string message);
        void Error(Exception ex, string message = null);
        void Fatal(string message);
    }
}
