/*
 * Whether the task's start or its finish moved onto a non-working day.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskInNonWorkingDayWarningType
    {
        TaskFinishMovedToNonWorkingDay = 0,
        TaskStartMovedToNonWorkingDay = 1,
    }
}
