/*
 * Message categories that add Question to the usual severity levels.
 */
namespace FENLEVEL.VC.Common.Service.Message
{
    public enum MessageType
    {
        Info,
        Warning,
        Error,
        Debug,
        Question
    }
}
