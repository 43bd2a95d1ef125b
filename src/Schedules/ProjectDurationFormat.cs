namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the format of the task duration
    /// </summary>
    public enum ProjectDurationFormat
    {
        /// <summary>
        /// The null value indicates that the local setting <see cref="Project.Settings"/> is in charge of the task duration format.
        /// </summary>
        Null,

        /// <summary>
        /// Determine the seconds as the element of duration aggregation.
        /// </summary>
        Seconds,

        /// <summary>
        /// Determine the seconds as the element of duration aggregation where every second is elapsed.
        /// </summary>
        ElapsedSeconds,

        /// <summary>
        /// Determine the minutes as the element of duration aggregation.
        /// </summary>
        Minutes,

        /// <summary>
        /// Determine the minutes as the element of duration aggregation where every minute is elapsed.
        /// </summary>
        ElapsedMinutes,

        /// <summary>
        /// Determine the hours as the element of duration aggregation.
        /// </summary>
        Hours,

        /// <summary>
        /// Determine the hours as the element of duration aggregation where every hour is elapsed.
        /// </summary>
        ElapsedHours,

        /// <summary>
        /// Determine the days as the element of duration aggregation.
        /// </summary>
        Days,

        /// <summary>
        /// Determine the days as the element of duration aggregation where every day is elapsed.
        /// </summary>
        ElapsedDays,

        /// <summary>
        /// Determine the weeks as the element of duration aggregation.
        /// </summary>
        Weeks,

        /// <summary>
        /// Determine the weeks as the element of duration aggregation where every week is elapsed.
        /// </summary>
        ElapsedWeeks,

        /// <summary>
        /// Determine the months as the element of duration aggregation.
        /// </summary>
        Months,

        /// <summary>
        /// Determine the months as the element of duration aggregation where every month is elapsed.
        /// </summary>
        ElapsedMonths,

        /// <summary>
        /// Determine the text as percentage of the <see cref="ProjectSettings.DurationStandardValue"/>
        /// </summary>
        Percent = 19,

        /// <summary>
        /// Determine the text as percentage of the <see cref="ProjectSettings.DurationStandardValue"/>,
        /// where the duration is elapsed.
        /// </summary>
        ElapsedPercent = 20,
    }
}
