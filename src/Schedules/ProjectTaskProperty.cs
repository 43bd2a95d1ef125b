/*
 * Identifies task properties by sequential value 0 through 26, with text forms such as StartText
 * next to their typed values.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskProperty
    {
        DataItemId = 0,
        ActualDuration = 1,
        ActualFinish = 2,
        ActualStart = 3,
        ConstraintDate = 4,
        ConstraintType = 5,
        Deadline = 6,
        Duration = 7,
        DurationFormat = 8,
        DurationText = 9,
        IsEstimated = 10,
        /// <summary>
        /// Finish is 11 here but 1 in ProjectTaskDateProperty, so convert between the two enums by
        /// name, never by cast.
        /// </summary>
        Finish = 11,
        FinishText = 12,
        IsActive = 13,
        IsBarHidden = 14,
        IsExpanded = 15,
        IsManual = 16,
        IsMarked = 17,
        IsMilestone = 18,
        Notes = 19,
        PercentComplete = 20,
        Predecessors = 21,
        Resources = 22,
        Start = 23,
        StartText = 24,
        TaskName = 25,
        Tasks = 26,
    }
}
