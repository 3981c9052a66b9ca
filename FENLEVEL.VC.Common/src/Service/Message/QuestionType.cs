/*
 * Button sets that Ask can offer the user, passed as qType.
 */
namespace FENLEVEL.VC.Common.Service.Message
{
    public enum QuestionType
    {
        YesNo,
        OkCancel,
        RetryCancel
    }
}
