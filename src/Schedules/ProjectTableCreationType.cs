/*
 * Kinds of predefined task table to create, numbered 0 through 2.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTableCreationType
    {
        EntryTaskTable = 0,
        ConstraintDatesTaskTable = 1,
        ScheduleTaskTable = 2,
    }
}
