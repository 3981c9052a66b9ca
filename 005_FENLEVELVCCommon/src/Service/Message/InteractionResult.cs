/*
 * Possible answers returned by IMessageService.Ask, numbered zero to four in order.
 */
namespace FENLEVEL.VC.Common.Service.Message
{
    public enum InteractionResult
    {
        Yes,
        No,
        Ok,
        Cancel,
        NoResponse
    }
}
