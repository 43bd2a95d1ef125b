/*
 * Selects one date of a task, numbered 0 through 14: Start and Finish first, then the actual,
 * constraint, early, late, scheduled and calculated dates.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskDateProperty
    {
        Start = 0,
        Finish = 1,
        ActualFinish = 2,
        ActualStart = 3,
        ConstraintDate = 4,
        Deadline = 5,
        EarlyFinish = 6,
        EarlyStart = 7,
        LateFinish = 8,
        LateStart = 9,
        ScheduledFinish = 10,
        ScheduledStart = 11,
        CalculatedStart = 12,
        CalculatedFinish = 13,
        CompleteThrough = 14,
    }
}
