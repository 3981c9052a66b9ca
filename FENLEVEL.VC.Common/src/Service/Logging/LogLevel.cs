/*
 * Severities for the logging service, separate from the Debugging LogLevel enum.
 */
namespace FENLEVEL.VC.Common.Service.Logging
{
    public enum LogLevel
    {
        Info,
        Warn,
        Error,
        Debug,
        DebugError,
        DebugCustom
    }
}
