/*
 * Checks the two manual value types, which hold a typed value, free text or nothing. The checks
 * cover how their type converters map them to and from dates, durations and strings, and how
 * equality and casts treat the three kinds. They also check that each update rebuilds a value but
 * gives text back unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Infragistics.Controls.Schedules;
using Xunit;

namespace XamGantt.Tests
{
	// P2 Manual tasks
	public class ManualValuesTests
	{
		/// <summary>
		/// Every conversion uses the invariant culture, so the expected date text does not depend
		/// on the machine's settings.
		/// </summary>
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		[Fact]
		public void ManualValuesConvertThroughTheirTypeConverters()
		{
			var date = new DateTime(2024, 1, 2, 8, 0, 0);
			TypeConverter dates = TypeDescriptor.GetConverter(typeof(ManualDateTime));

			Assert.Equal(new ManualDateTime(date), dates.ConvertFrom(null, Invariant, date));
			Assert.Equal(new ManualDateTime(), dates.ConvertFrom(null, Invariant, null));
			// A date value is written in the invariant general form, month first, so January 2 at
			// 8:00 becomes 01/02/2024 08:00:00, while text comes back exactly as typed.
			Assert.Equal("01/02/2024 08:00:00", dates.ConvertTo(null, Invariant, new ManualDateTime(date), typeof(string)));
			Assert.Equal("next week", dates.ConvertTo(null, Invariant, new ManualDateTime("next week"), typeof(string)));
			// Text holds no date, so asking for a nullable DateTime gives null rather than a
			// value.
			Assert.Null(dates.ConvertTo(null, Invariant, new ManualDateTime("next week"), typeof(DateTime?)));
			// An empty string converts to the empty value, not to text, unlike the duration's
			// string constructor, which keeps "" as text.
			Assert.Equal(new ManualDateTime(), dates.ConvertFrom(null, Invariant, ""));

			var days = ProjectDuration.FromFormatUnits(2, ProjectDurationFormat.Days);
			TypeConverter durations = TypeDescriptor.GetConverter(typeof(ManualProjectDuration));

			Assert.Equal(days, durations.ConvertTo(null, Invariant, new ManualProjectDuration(days), typeof(ProjectDuration?)));
			// Unparsed text such as "2 dayz" gives null when a ProjectDuration is asked for, yet
			// still converts back to its own string.
			Assert.Null(durations.ConvertTo(null, Invariant, new ManualProjectDuration("2 dayz"), typeof(ProjectDuration)));
			Assert.Equal("2 dayz", durations.ConvertTo(null, Invariant, new ManualProjectDuration("2 dayz"), typeof(string)));
			Assert.Equal(ManualValueType.Null, ((ManualProjectDuration)durations.ConvertFrom(null, Invariant, "")).Type);
		}

		[Fact]
		public void TextWinsOverValueAndBothTakePartInEquality()
		{
			var days = ProjectDuration.FromFormatUnits(2, ProjectDurationFormat.Days);
			ManualProjectDuration value = days;

			Assert.Equal(ManualValueType.Value, value.Type);
			// Only a null string gives the Null kind; an empty string stays text.
			Assert.Equal(ManualValueType.Text, new ManualProjectDuration("").Type);
			Assert.Equal(ManualValueType.Null, new ManualProjectDuration((string)null).Type);
			Assert.Equal(new ManualProjectDuration(), (ManualProjectDuration)(ProjectDuration?)null);
			// A value never equals a text, even one that reads as the same duration, and two texts
			// are equal only with matching case.
			Assert.True(value != new ManualProjectDuration("2 days"));
			Assert.True(new ManualProjectDuration("abc") != new ManualProjectDuration("ABC"));
			// The estimated flag is part of equality, so toggling it yields a different value.
			Assert.True(value != days.ToggleEstimated());
			Assert.Equal(value.GetHashCode(), new ManualProjectDuration(days).GetHashCode());
			Assert.Null(new ManualProjectDuration("2 days").Duration);
			// Two days come out as 16 hours, so a day counts as 8 hours in these durations.
			Assert.Equal(TimeSpan.FromHours(16), value.Duration);

			Assert.Equal(ManualValueType.Value, new ManualDateTime(DateTime.Today).Type);
			Assert.Equal(ManualValueType.Text, new ManualDateTime("soon").Type);
			Assert.True(new ManualDateTime(new DateTime(2024, 1, 2)) != new ManualDateTime("01/02/2024"));
			Assert.Null((DateTime?)new ManualDateTime("soon"));
			Assert.Equal(new ManualDateTime(), (ManualDateTime)(DateTime?)null);
		}

		[Fact]
		public void UpdatesChangeValuesAndLeaveTextAlone()
		{
			ManualProjectDuration value = ProjectDuration.FromFormatUnits(2, ProjectDurationFormat.Days);
			var text = new ManualProjectDuration("2 dayz");

			// Each update keeps what it is not given: a new format keeps the 16 hours, and a new
			// duration keeps the Days format.
			Assert.Equal(new ProjectDuration(TimeSpan.FromHours(16), ProjectDurationFormat.Hours), value.UpdateFormat(ProjectDurationFormat.Hours).Value);
			Assert.Equal(new ProjectDuration(TimeSpan.FromHours(4), ProjectDurationFormat.Days), value.UpdateDuration(TimeSpan.FromHours(4)).Value);
			Assert.Equal(new ProjectDuration(TimeSpan.FromHours(16), ProjectDurationFormat.Weeks, true), value.UpdateValues(ProjectDurationFormat.Weeks, true).Value);
			Assert.True(value.ToggleEstimated().IsEstimated);
			// Text has no duration, format or flag to change, so every update returns an equal
			// text, and text never reads as estimated.
			Assert.Equal(text, text.ToggleEstimated());
			Assert.Equal(text, text.UpdateFormat(ProjectDurationFormat.Hours));
			Assert.Equal(text, text.UpdateDuration(TimeSpan.FromHours(4)));
			Assert.Equal(text, text.UpdateValues(ProjectDurationFormat.Weeks, true));
			Assert.False(text.IsEstimated);
		}
	}
}
