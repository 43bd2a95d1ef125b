namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Determines the type of highlight to use against non-working time in the Task Schedule area of the Gantt control.
	/// </summary>
	public enum NonWorkingTimeHighlightStyle
	{
		/// <summary>
		/// Highlights the timescale intervals that contain no working hours.
		/// </summary>
		TimescaleIntervalsWithoutWorkingHours = 0,

		/// <summary>
		/// Highlights only the actual non-working time.
		/// </summary>
		ActualNonWorkingHours = 1,

		/// <summary>
		/// Doesn't highlight the non-working time. 
		/// </summary>
		None = 2
	}
}
