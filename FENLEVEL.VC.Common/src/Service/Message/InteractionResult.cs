/*
 * Possible answers returned by IMessageService.Ask, numbered zero to five in order.
 */
namespace FENLEVEL.VC.Common.Service.Message
{
    public enum InteractionResult
    {
        Yes,
        No,
        Ok,
        Cancel,
        NoResponse,
        Retry
    }
}
