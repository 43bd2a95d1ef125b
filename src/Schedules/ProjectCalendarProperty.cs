namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Identifies a property of <see cref="ProjectCalendar"/>, whose value has changed.
    /// </summary>
    public enum ProjectCalendarProperty
    {
        /// <summary>
        /// Specifies that the <see cref="ProjectCalendar.UniqueId"/> property changed.
        /// </summary>
        UniqueId,

        /// <summary>
        /// Specifies that the <see cref="ProjectCalendar.DisplayName"/> property changed.
        /// </summary>
        DisplayName,

        /// <summary>
        /// Specifies that the <see cref="ProjectCalendar.BaseCalendarId"/> property changed.
        /// </summary>
        BaseCalendarId,

        /// <summary>
        /// Specifies that the <see cref="ProjectCalendar.IsBaseCalendar"/> property changed.
        /// </summary>
        IsBaseCalendar,

        /// <summary>
        /// Meaning that the <see cref="ProjectCalendar.DaysOfWeek"/> property changed.
        /// </summary>
        DaysOfWeek,

        /// <summary>
        /// Specifies that the <see cref="ProjectCalendar.Exceptions"/> property changed or one of the exceptions in the exception collections changed.
        /// </summary>
        Exceptions,

        /// <summary>
        /// Specifies that the <see cref="ProjectCalendar.WorkWeeks"/> property changed or one of the Work Week objects in the Work Week collections changed.
        /// </summary>
        WorkWeeks
    }
}
