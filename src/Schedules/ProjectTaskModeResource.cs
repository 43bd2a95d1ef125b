/*
 * Display and edit text variants for a task's scheduling mode, where each inactive member equals
 * its active counterpart plus five; for example, DisplayAutomaticallyScheduled 2 maps to
 * DisplayInactiveAutomaticallyScheduled 7.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskModeResource
    {
        DisplayManuallyScheduled = 0,
        DisplayManuallyScheduledPlaceholder = 1,
        DisplayAutomaticallyScheduled = 2,
        EditManuallyScheduled = 3,
        EditAutomaticallyScheduled = 4,
        DisplayInactiveManuallyScheduled = 5,
        DisplayInactiveManuallyScheduledPlaceholder = 6,
        DisplayInactiveAutomaticallyScheduled = 7,
        EditInactiveManuallyScheduled = 8,
        EditInactiveAutomaticallyScheduled = 9,
        ToolTip = 10,
    }
}
