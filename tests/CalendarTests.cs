/*
 * Round-trips a ScheduleDaysOfWeek through ProjectCalendar's XML form and checks that a
 * non-workday and custom working hours survive, and that unset days stay unset.
 */
using System;
using Infragistics;
using Infragistics.Controls.Schedules;
using Xunit;

namespace XamGantt.Tests
{
	// P4 Calendars
	public class CalendarTests
	{
		[Fact]
		public void DaysOfWeekSurviveTheirXmlForm()
		{
			var days = new ScheduleDaysOfWeek();
			days.Monday = new ScheduleDayOfWeek { DaySettings = new DaySettings { IsWorkday = false } };
			days.Saturday = new ScheduleDayOfWeek { DaySettings = new DaySettings { WorkingHours = new WorkingHoursCollection { new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(13)) } } };

			var copy = ProjectCalendar.FromDaysOfWeekXml(ProjectCalendar.ToDaysOfWeekXml(days));

			Assert.False(copy.Monday.DaySettings.IsWorkday.Value);
			Assert.Equal(new[] { new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(13)) }, copy.Saturday.DaySettings.WorkingHours);
			// Sunday was never set, so the copy must leave it null rather than fill in a default;
			// a null set of days likewise comes back null.
			Assert.Null(copy.Sunday);
			Assert.Null(ProjectCalendar.FromDaysOfWeekXml(ProjectCalendar.ToDaysOfWeekXml(null)));
		}
	}
}
