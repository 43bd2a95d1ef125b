/*
 * Four dependency link kinds, numbered 0–3 in alphabetical name order.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskLinkType
    {
        FinishToFinish = 0,
        FinishToStart = 1,
        StartToFinish = 2,
        StartToStart = 3,
    }
}
