// Stand-in for the maker's schedules core library: date arithmetic over a System.Globalization calendar. Written from its callers in src/.
using System;
using System.Globalization;

namespace Infragistics
{
	/// <summary>Date arithmetic and date parts (weeks, months, years) over a <see cref="System.Globalization.Calendar"/>.</summary>
	public class CalendarHelper
	{
		#region DateTimeOffsetType

		public enum DateTimeOffsetType
		{
			Seconds,
			Minutes,
			Hours,
			Days,
			Weeks,
			Months,
			Years,
		}

		#endregion // DateTimeOffsetType

		private readonly Calendar _calendar;
		private readonly DateTimeFormatInfo _dateTimeFormat;

		public CalendarHelper(Calendar calendar, DateTimeFormatInfo dateTimeFormat)
		{
			_dateTimeFormat = dateTimeFormat ?? CultureInfo.CurrentCulture.DateTimeFormat;
			_calendar = calendar ?? _dateTimeFormat.Calendar;
		}

		public Calendar Calendar
		{
			get { return _calendar; }
		}

		public DateTimeFormatInfo DateTimeFormat
		{
			get { return _dateTimeFormat; }
		}

		public int GetDayOfMonth(DateTime date)
		{
			return _calendar.GetDayOfMonth(date);
		}

		public int GetMonthNumber(DateTime date)
		{
			return _calendar.GetMonth(date);
		}

		public int GetYear(DateTime date)
		{
			return _calendar.GetYear(date);
		}

		/// <summary>Returns the week of the year of <paramref name="date"/>; <paramref name="weekYear"/> is the year that week belongs to.</summary>
		public int GetWeekNumberForDate(DateTime date, CalendarWeekRule? weekRule, DayOfWeek? firstDayOfWeek, out int weekYear)
		{
			int week = _calendar.GetWeekOfYear(date, weekRule ?? _dateTimeFormat.CalendarWeekRule, firstDayOfWeek ?? _dateTimeFormat.FirstDayOfWeek);

			weekYear = _calendar.GetYear(date);

			// the first days of a year can belong to the last week of the year before
			if (week > 50 && _calendar.GetMonth(date) == 1)
				weekYear--;

			return week;
		}

		/// <summary>Returns the first day of the week holding <paramref name="date"/> (see the static overload).</summary>
		public DateTime GetFirstDayOfWeekForDate(DateTime date, DayOfWeek? firstDayOfWeek, out int dayOffset)
		{
			return GetFirstDayOfWeekForDate(date, firstDayOfWeek ?? _dateTimeFormat.FirstDayOfWeek, _calendar, out dayOffset);
		}

		/// <summary>
		/// Returns the start (midnight) of the first day of the week holding <paramref name="date"/>. <paramref name="dayOffset"/>
		/// is the number of days to add to the result to reach that day: 0, or negative when that day comes before the calendar's
		/// first supported date (which is then returned).
		/// </summary>
		public static DateTime GetFirstDayOfWeekForDate(DateTime date, DayOfWeek firstDayOfWeek, Calendar calendar, out int dayOffset)
		{
			int back = ((int)calendar.GetDayOfWeek(date) - (int)firstDayOfWeek + 7) % 7;
			int available = (int)(date.Date - calendar.MinSupportedDateTime.Date).TotalDays;

			dayOffset = Math.Min(0, available - back);

			return date.Date.AddDays(-(back + dayOffset));
		}

		/// <summary>Adds <paramref name="offset"/> units to <paramref name="date"/>; returns false (and the date unchanged) when the result is out of the calendar's range.</summary>
		public bool TryAddOffset(DateTime date, int offset, DateTimeOffsetType offsetType, out DateTime result)
		{
			try
			{
				switch (offsetType)
				{
					case DateTimeOffsetType.Seconds: result = _calendar.AddSeconds(date, offset); break;
					case DateTimeOffsetType.Minutes: result = _calendar.AddMinutes(date, offset); break;
					case DateTimeOffsetType.Hours: result = _calendar.AddHours(date, offset); break;
					case DateTimeOffsetType.Days: result = _calendar.AddDays(date, offset); break;
					case DateTimeOffsetType.Weeks: result = _calendar.AddWeeks(date, offset); break;
					case DateTimeOffsetType.Months: result = _calendar.AddMonths(date, offset); break;
					default: result = _calendar.AddYears(date, offset); break;
				}

				if (result >= _calendar.MinSupportedDateTime && result <= _calendar.MaxSupportedDateTime)
					return true;
			}
			catch (ArgumentException)
			{
				// out of the calendar's range
			}

			result = date;
			return false;
		}
	}
}
