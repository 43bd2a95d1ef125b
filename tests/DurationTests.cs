/*
 * Tests ProjectDuration and its converter. They cover conversion between a count of a format's
 * units and minutes, given minutes per day, minutes per week and days per month, and the trip
 * back. They also cover rejection of bad counts and settings, and equality. A duration keeps its
 * format and estimated flag, and both take part in equality.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Infragistics.Controls.Schedules;
using Xunit;

namespace XamGantt.Tests
{
	// P6 Durations
	public class DurationTests
	{
		[Fact]
		public void DurationKeepsItsUnitAndConvertsWithTheProjectSettings()
		{
			// 1.5 days of a 7.5 hour day
			var duration = ProjectDuration.FromFormatUnits(1.5, ProjectDurationFormat.Days, true, 450, 2250, 20);

			// 1.5 days of 450 minutes each give 675 minutes.
			Assert.Equal(TimeSpan.FromMinutes(675), duration.Duration);
			Assert.Equal(ProjectDurationFormat.Days, duration.Format);
			Assert.True(duration.IsEstimated);
			Assert.Equal(1.5, ProjectDuration.ToFormatUnits(duration.Duration, duration.Format, 450, 2250, 20));
			// 675 minutes over a 2250-minute week give 0.3 weeks, compared to 10 decimal places.
			Assert.Equal(0.3, ProjectDuration.ToFormatUnits(duration.Duration, ProjectDurationFormat.Weeks, 450, 2250, 20), 10);

			// a bare number is a count of 8 hour days
			Assert.Equal(ProjectDuration.FromFormatUnits(2, ProjectDurationFormat.Days), TypeDescriptor.GetConverter(typeof(ProjectDuration)).ConvertFrom(null, CultureInfo.InvariantCulture, 2.0));

			// empty text parses as the empty duration without looking at any unit
			ProjectDuration parsed;
			// Blank text parses successfully and yields the empty duration.
			Assert.True(ProjectDurationConverter.TryParse("  ", CultureInfo.InvariantCulture, out parsed));
			Assert.True(parsed.IsEmpty);
		}

		/// <summary>
		/// Working units scale by the settings, elapsed units by whole days: 2 Days at 450 give
		/// 900, 2 ElapsedDays give 2 × 1440 = 2880, 1 Month of 22 days at 450 gives 9900, while 1
		/// ElapsedMonth gives 30 × 1440 = 43200.
		/// </summary>
		[Theory]
		[InlineData(7, ProjectDurationFormat.Null, 480, 2400, 20, 7)]
		[InlineData(90, ProjectDurationFormat.Seconds, 480, 2400, 20, 1.5)]
		[InlineData(90, ProjectDurationFormat.ElapsedSeconds, 480, 2400, 20, 1.5)]
		[InlineData(3, ProjectDurationFormat.Hours, 480, 2400, 20, 180)]
		[InlineData(3, ProjectDurationFormat.ElapsedHours, 480, 2400, 20, 180)]
		[InlineData(2, ProjectDurationFormat.Days, 480, 2400, 20, 960)]
		[InlineData(2, ProjectDurationFormat.Days, 450, 2400, 20, 900)]
		[InlineData(2, ProjectDurationFormat.ElapsedDays, 450, 2400, 20, 2880)]
		[InlineData(1, ProjectDurationFormat.Weeks, 480, 2000, 20, 2000)]
		[InlineData(1, ProjectDurationFormat.ElapsedWeeks, 480, 2000, 20, 10080)]
		[InlineData(1, ProjectDurationFormat.Months, 450, 2400, 22, 9900)]
		[InlineData(1, ProjectDurationFormat.ElapsedMonths, 450, 2400, 22, 43200)]
		[InlineData(50, ProjectDurationFormat.Percent, 480, 2400, 20, 5)]
		public void UnitsConvertToMinutesAndBack(double count, ProjectDurationFormat format, int minutesPerDay, int minutesPerWeek, int daysPerMonth, double minutes)
		{
			var duration = ProjectDuration.FromFormatUnits(count, format, false, minutesPerDay, minutesPerWeek, daysPerMonth);

			Assert.Equal(minutes, duration.Duration.TotalMinutes, 6);
			// The count must come back from the minutes, within 6 places, for every row.
			Assert.Equal(count, ProjectDuration.ToFormatUnits(duration.Duration, format, minutesPerDay, minutesPerWeek, daysPerMonth), 6);
		}

		[Fact]
		public void InvalidCountsAndSettingsAreRejected()
		{
			// A NaN count and a negative minutes-per-day, minutes-per-week or days-per-month
			// setting each throw.
			Assert.Throws<ArgumentException>(() => ProjectDuration.FromFormatUnits(double.NaN, ProjectDurationFormat.Days));
			Assert.Throws<ArgumentException>(() => ProjectDuration.FromFormatUnits(1, ProjectDurationFormat.Days, false, -1));
			Assert.Throws<ArgumentException>(() => ProjectDuration.FromFormatUnits(1, ProjectDurationFormat.Weeks, false, 480, -1));
			Assert.Throws<ArgumentException>(() => ProjectDuration.FromFormatUnits(1, ProjectDurationFormat.Months, false, 480, 2400, -1));
			// An undefined format is not rejected; it gives a zero duration.
			Assert.Equal(TimeSpan.Zero, ProjectDuration.FromFormatUnits(5, (ProjectDurationFormat)99).Duration);
		}

		[Fact]
		public void EqualityComparesDurationUnitAndEstimate()
		{
			var days = ProjectDuration.FromFormatUnits(1, ProjectDurationFormat.Days);

			// Both are 480 minutes in Days, so they are equal; without UpdateFormat the Hours
			// format alone makes them differ.
			Assert.True(days == ProjectDuration.FromFormatUnits(8, ProjectDurationFormat.Hours).UpdateFormat(ProjectDurationFormat.Days));
			Assert.True(days != ProjectDuration.FromFormatUnits(8, ProjectDurationFormat.Hours));
			Assert.True(days != days.ToggleEstimated());
			// The estimated flag counts in equality, and toggling it twice restores the original
			// value.
			Assert.Equal(days, days.ToggleEstimated().ToggleEstimated());
			// UpdateValues keeps the 480 minutes and replaces only format and estimate;
			// UpdateDuration keeps the Days format.
			Assert.Equal(new ProjectDuration(TimeSpan.FromMinutes(480), ProjectDurationFormat.Weeks, true), days.UpdateValues(ProjectDurationFormat.Weeks, true));
			Assert.Equal(new ProjectDuration(TimeSpan.FromMinutes(60), ProjectDurationFormat.Days), days.UpdateDuration(TimeSpan.FromMinutes(60)));
			Assert.True(ProjectDuration.NullEstimated.IsEmpty);
			// Zero days is a real duration and not empty, unlike NullEstimated.
			Assert.False(ProjectDuration.FromFormatUnits(0, ProjectDurationFormat.Days).IsEmpty);
		}
	}
}
