/*
 * Responses when a task lands on a non-working day, including cancel.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskInNonWorkingDayWarningAction
    {
        MoveToWorkingDay = 0,
        AddExceptionToCalendar = 1,
        Cancel = 2,
    }
}
