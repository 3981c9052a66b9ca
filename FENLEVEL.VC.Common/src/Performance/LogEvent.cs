/*
 * Names two completion events, each labelled by a short Description attribute.
 */
namespace FENLEVEL.VC.Common.Performance
{
    public enum LogEvent
    {
        [System.ComponentModel.Description("Point")]
        PointCompleted,
        [System.ComponentModel.Description("Graph")]
        GraphCompleted
    }
}
