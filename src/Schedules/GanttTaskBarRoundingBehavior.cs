namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the when the task bars should use <see cref="ProjectSettings.StepUnits"/> and <see cref="ProjectSettings.StepValue"/> to round the task times while dragging.
    /// </summary>
    public enum GanttTaskBarRoundingBehavior
    {
        /// <summary>
        /// Round task start and finish times during mouse drag to adjust for <see cref="ProjectSettings.StepValue"/> and <see cref="ProjectSettings.StepUnits"/> only if <see cref="ProjectSettings.TimeZone"/> matches the local time zone.
        /// </summary>
        WhenProjectTimeZoneMatchesLocal,

        /// <summary>
        /// Never rounds task start and finish times during mouse drag to adjust for <see cref="ProjectSettings.StepValue"/> and <see cref="ProjectSettings.StepUnits"/>.
        /// </summary>
        Never,
    }
}
