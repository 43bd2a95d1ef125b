/*
 * Conditions that raise a task warning, such as deleting tasks or moving a task past the project
 * bounds.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskWarningType
    {
        ConstraintOrDependencyCannotBeEnforced = 0,
        DeleteRootTask = 1,
        DeleteSummaryTask = 2,
        TaskMovedAfterProjectFinish = 3,
        TaskMovedBeforeProjectStart = 4,
    }
}
