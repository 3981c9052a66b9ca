/*
 * Severity levels for debug output, numbered zero to three in order.
 */
namespace FENLEVEL.VC.Common.Debugging
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
        Debug
    }
}
