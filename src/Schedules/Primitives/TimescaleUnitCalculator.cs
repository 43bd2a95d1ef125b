/*
 * Works out where timescale units (seconds through years, plus thirds of months) begin on a given
 * Calendar, and steps dates forward or back by those units. Initialize stores a CalendarHelper and
 * the unit. InitializeImpl binds _addUnitMethod either to AddMonthThirds or to a
 * SimpleOffsetHelper that scales one fixed offset type, and both AddUnits and GetUnitStartAnchored
 * step through that delegate. GetUnitStart first aligns a date to a multi-unit group counted from
 * an anchor, then snaps it to a single unit's start. Steps that leave the calendar's range clamp
 * to MinSupportedDateTime or MaxSupportedDateTime by direction.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Infragistics;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Schedules.Primitives; 
using System.Resources;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Calendar = System.Globalization.Calendar;
using Infragistics.Controls.Menus;
using Infragistics.Collections;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives; 
#endregion // Using directives

namespace Infragistics.Controls.Schedules.Primitives
{
	#region TimescaleUnitCalculator Class

	/// <summary>
	/// A class used to determine the boundaries of units based on dates.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Though this is mostly intended to be private class, this is necessary at times.
	/// Namely, when serializing information about available groups and units
	/// for a TimescaleLevelPropertySet, we need to store some information about the relationship of
	/// levels versus other levels or the entire timeframe, and the simplest way to do that is to
	/// use a TimescaleUnitCalculator as the large-unit.
	/// </para>
	/// </remarks>
	internal class TimescaleUnitCalculator
	{
		#region Private Members

		/// <summary>
		/// Wraps the calendar and format info. InitializeImpl and every SimpleOffsetHelper depend
		/// on it, so it must be set before a unit is assigned.
		/// </summary>
		private CalendarHelper _helper;
		private TimescaleUnit _unit;
		private int _unitCount;
		/// <summary>
		/// Takes a date and a signed number of units, already multiplied by _unitCount. It returns
		/// the shifted date, clamped to the calendar's supported range.
		/// </summary>
		private Func<DateTime, int, DateTime> _addUnitMethod;

		/// <summary>
		/// When null, GetDiff falls back to DateTimeFormat.FirstDayOfWeek.
		/// </summary>
		private System.Nullable<DayOfWeek> FirstDayOfWeek;
		private System.Nullable<CalendarWeekRule> WeekRule;

		#endregion // Private Members

		#region Constructor

		/// <summary>
		/// The calendar must be initialized first, because InitializeImpl, reached through the
		/// second call, reads _helper.Calendar.
		/// </summary>
		internal TimescaleUnitCalculator(TimescaleUnit unit, int unitCount, Calendar calendar, DateTimeFormatInfo formatInfo)
		{
			this.Initialize(calendar, formatInfo, null, null);
			this.Initialize(unit, unitCount);
		}
		#endregion // Constructor

		#region Public Properties

		/// <summary>
		/// Gets the <see cref="Calendar"/> that should be used when calculating <see cref="TimescaleLevel"/> intervals for this schedule.
		/// </summary>
		internal Calendar Calendar { get { return _helper.Calendar; } }

		/// <summary>
		/// Gets the <see cref="DateTimeFormatInfo"/> that should be used for determining culture-specific aspects of how this schedule is to manage dates and times.
		/// </summary>
		internal DateTimeFormatInfo DateTimeFormat { get { return _helper.DateTimeFormat; } }

		/// <summary>
		/// Gets the <see cref="TimescaleUnit"/> for this calculator that the time interval to be udpated is incremented by.
		/// </summary>
		internal TimescaleUnit Unit { get { return _unit; } }

		#endregion // Public Properties

		#region Private Methods

		#region AddMonthThirds

		/// <summary>
		/// Moves whole months for unitCount / 3, then walks the remaining thirds and snaps to day
		/// 1, 11 or 21 at midnight. For example, Jan 15 with unitCount 4 gives Feb 15, then third
		/// 1+1=2, so Feb 21. Jan 5 with unitCount -2 moves no months; third 0-2=-2 drops back to
		/// December, and (-2+3)%3=1 gives Dec 11.
		/// </summary>
		private DateTime AddMonthThirds(DateTime date, int unitCount)
		{
			int monthUnitCount = unitCount / 3;
			bool addOffset = _helper.TryAddOffset(date, monthUnitCount, CalendarHelper.DateTimeOffsetType.Months, out date);
			// Out of range: clamp toward the direction of travel.
			if (!addOffset) return unitCount < 0 ? _helper.Calendar.MinSupportedDateTime : _helper.Calendar.MaxSupportedDateTime;

			var remaining = unitCount % 3;
			if (remaining != 0)
			{
				var calendar = _helper.Calendar;
				int third = GetThirdOfMonth(calendar, date) + remaining;
				if (third < 0 || third > 2)
				{
					if (false == _helper.TryAddOffset(date, remaining < 0 ? -1 : 1, CalendarHelper.DateTimeOffsetType.Months, out date))
						return unitCount < 0 ? _helper.Calendar.MinSupportedDateTime : _helper.Calendar.MaxSupportedDateTime;

					// third ranges from -2 to 4 here. Adding 3 before the modulo keeps the result
					// in 0..2 after the month change, so 3 becomes 0 and 4 becomes 1.
					third = (third + 3) % 3;
				}

				// Only reached when thirds remain. With a remainder of zero, the date keeps its
				// day and time of day.
				date = calendar.ToDateTime(calendar.GetYear(date), calendar.GetMonth(date), 1 + (third * 10), 0, 0, 0, 0);
			}

			return date;
		}

		#endregion // AddMonthThirds

		#region AlwaysHasTwelveMonths

		/// <summary>
		/// Lunisolar, Hebrew and Persian calendars are reported as possibly having a month count
		/// other than twelve.
		/// </summary>
		private static bool AlwaysHasTwelveMonths(Calendar calendar)
		{
			if (calendar is HebrewCalendar ||
				calendar is EastAsianLunisolarCalendar ||
				calendar is PersianCalendar)
				return false;

			return true;
		}

		#endregion // AlwaysHasTwelveMonths

		#region GetDiff

		private long GetDiff(DateTime date, DateTime anchorDate, TimescaleUnit unit)
		{
			return GetDiff(date, anchorDate, FirstDayOfWeek ?? _helper.DateTimeFormat.FirstDayOfWeek, unit, _helper.Calendar);
		}

		/// <summary>
		/// Maps both dates to a running count of the unit and subtracts, so the result counts
		/// boundaries crossed rather than elapsed full units. For example, Jan 31 against Feb 1
		/// gives 1 month, and 10:59 against 09:01 gives 1 hour.
		/// </summary>
		internal static long GetDiff(DateTime date, DateTime anchorDate, DayOfWeek firstDayOfWeek, TimescaleUnit unit, Calendar calendar)
		{
			switch (unit)
			{
				case TimescaleUnit.Years:
					return calendar.GetYear(date) - calendar.GetYear(anchorDate);
				case TimescaleUnit.HalfYears:
					{
						// Each year counts as two halves: months 1–6 add 1, later months add 2.
						long yearHalfDate = calendar.GetYear(date) * 2 + (calendar.GetMonth(date) < 7 ? 1 : 2);
						long yearHalfAnchor = calendar.GetYear(anchorDate) * 2 + (calendar.GetMonth(anchorDate) < 7 ? 1 : 2);
						return yearHalfDate - yearHalfAnchor;
					}
				case TimescaleUnit.Quarters:
					{
						// Math.Min puts a 13th month into the last quarter (index 3).
						long yearQuarterDate = calendar.GetYear(date) * 4 + Math.Min(calendar.GetMonth(date) - 1, 11) / 3;
						long yearQuarterAnchor = calendar.GetYear(anchorDate) * 4 + Math.Min(calendar.GetMonth(anchorDate) - 1, 11) / 3;
						return yearQuarterDate - yearQuarterAnchor;
					}
				case TimescaleUnit.Months:
					{
						long monthDate = calendar.GetYear(date) * 12 + calendar.GetMonth(date);
						long monthAnchor = calendar.GetYear(anchorDate) * 12 + calendar.GetMonth(anchorDate);
						return monthDate - monthAnchor;
					}
				case TimescaleUnit.ThirdsOfMonths:
					{
						// Thirds are counted as 36 per year-month grid step: (year*12+month)*3
						// plus 1..3.
						long thirdDate = (calendar.GetYear(date) * 12 + calendar.GetMonth(date)) * 3 + GetThirdOfMonth(calendar, date) + 1;
						long thirdAnchor = (calendar.GetYear(anchorDate) * 12 + calendar.GetMonth(anchorDate)) * 3 + GetThirdOfMonth(calendar, anchorDate) + 1;
						return thirdDate - thirdAnchor;
					}
				case TimescaleUnit.Weeks:
					{
						int weekNumDate, weekNumAnchor;

						// Both dates move back to the start of their week, and the out values feed
						// into the day difference below.
						date = CalendarHelper.GetFirstDayOfWeekForDate(date, firstDayOfWeek, calendar, out weekNumDate);
						anchorDate = CalendarHelper.GetFirstDayOfWeekForDate(anchorDate, firstDayOfWeek, calendar, out weekNumAnchor);

						// normalize to the start of the day in case we encounted a DST change
						var diff = (long)date.Date.Subtract(anchorDate.Date).TotalDays;
						diff += weekNumDate;
						diff -= weekNumAnchor;

						// Integer division truncates toward zero.
						return diff / 7;
					}
				case TimescaleUnit.Days:
					{
						// normalize to the start of the day in case we encounted a DST change
						return (long)date.Date.Subtract(anchorDate.Date).TotalDays;
					}
				case TimescaleUnit.Hours:
					{
						// Drops minutes and smaller parts so that only hour boundaries count. The
						// minute and second cases below do the same at their own scale.
						date = date.Subtract(TimeSpan.FromTicks(date.TimeOfDay.Ticks % TimeSpan.TicksPerHour));
						anchorDate = anchorDate.Subtract(TimeSpan.FromTicks(anchorDate.TimeOfDay.Ticks % TimeSpan.TicksPerHour));

						TimeSpan timespan = date.Subtract(anchorDate);
						return (long)timespan.TotalHours;
					}
				case TimescaleUnit.Minutes:
					{
						date = date.Subtract(TimeSpan.FromTicks(date.TimeOfDay.Ticks % TimeSpan.TicksPerMinute));
						anchorDate = anchorDate.Subtract(TimeSpan.FromTicks(anchorDate.TimeOfDay.Ticks % TimeSpan.TicksPerMinute));

						TimeSpan timespan = date.Subtract(anchorDate);
						return (long)timespan.TotalMinutes;
					}
				case TimescaleUnit.Seconds:
					{
						date = date.Subtract(TimeSpan.FromTicks(date.TimeOfDay.Ticks % TimeSpan.TicksPerSecond));
						anchorDate = anchorDate.Subtract(TimeSpan.FromTicks(anchorDate.TimeOfDay.Ticks % TimeSpan.TicksPerSecond));

						TimeSpan timespan = date.Subtract(anchorDate);
						return (long)timespan.TotalSeconds;
					}
			}

			// Debug.Fail only reports in debug builds, so an unknown unit yields a difference of
			// 0.
			Debug.Fail("Unexpected unit");
			return 0;
		}

		#endregion // GetDiff

		#region GetMinMaxBasedOnUnitCount

		private DateTime GetMinMaxBasedOnUnitCount()
		{
			// NOTE the similar method in CalendarHelper uses the minvalue for 
			// offsets... this makes no sense because it works on different scales
			// so for example adding 1 millisecond to DateTime.MinValue gives us a
			// valid date but it is only 100 nanoseconds different
			if (_unitCount < 0)
			{
				Debug.Assert(_unitCount < 0, "Supposed to be decrementing?");
				return _helper.Calendar.MinSupportedDateTime;
			}

			Debug.Assert(_unitCount >= 0, "Supposed to be incrementing?");
			return _helper.Calendar.MaxSupportedDateTime;
		}

		#endregion // GetMinMaxBasedOnUnitCount

		#region GetQuarter

		/// <summary>
		/// Returns 0–3. A 13th month ((13-1)/3 = 4) is clamped to 3.
		/// </summary>
		internal static int GetQuarter(Calendar calendar, DateTime date)
		{
			int month = calendar.GetMonth(date);

			return Math.Min((month - 1) / 3, 3);
		}
		#endregion // GetQuarter

		#region GetThirdOfMonth

		/// <summary>
		/// Days 1–10 give 0, days 11–20 give 1, and every later day, including 31, gives 2.
		/// </summary>
		internal static int GetThirdOfMonth(Calendar calendar, DateTime date)
		{
			int day = calendar.GetDayOfMonth(date);
			if (day > 20)
				return 2;
			if (day > 10)
				return 1;
			return 0;
		}

		#endregion // GetThirdOfMonth

		#region GetUnitMod

		/// <summary>
		/// Returns a non-negative remainder, so groups line up before the anchor too. For example,
		/// -5 with 3 gives -2 and then 1. A unitCount of zero throws DivideByZeroException.
		/// </summary>
		private static int GetUnitMod(int diff, int unitCount)
		{
			diff %= unitCount;
			if (diff < 0)
				diff += unitCount;

			return diff;
		}

		#endregion // GetUnitMod

		#region GetUnitStartAnchored
		/// <summary>
		/// Snaps date back to the start of its _unitCount-sized group, counted from anchorDate's
		/// unit start. For example, Days with count 3, anchor Jan 1 10:00 and date Jan 6 15:00:
		/// diff 5 loses 5 mod 3 = 2, so the result is Jan 1 plus 3 days, which is Jan 4.
		/// </summary>
		private DateTime GetUnitStartAnchored(DateTime date, DateTime anchorDate)
		{
			var calendar = _helper.Calendar;
			var unit = _unit;

			TimeSpan offset;
			var diff = this.GetDiff(date, anchorDate, unit);

			anchorDate = this.GetUnitStartImpl(anchorDate, out offset);

			// The long difference is cast to int before both the modulo and the step.
			diff -= GetUnitMod((int)diff, _unitCount);

			date = _addUnitMethod(anchorDate, (int)diff).Add(offset);

			return date;
		}

		#endregion // GetUnitStartAnchored

		#region GetUnitStartImpl
		/// <summary>
		/// Returns the start of the single unit that holds date. Every case sets extraOffset to
		/// zero.
		/// </summary>
		private DateTime GetUnitStartImpl(DateTime date, out TimeSpan extraOffset)
		{
			Calendar calendar = _helper.Calendar;
			TimescaleUnit unit = _unit;

			extraOffset = TimeSpan.Zero;
			switch (unit)
			{
				case TimescaleUnit.Seconds:
					// Adds whole seconds to midnight, dropping fractions of a second. Minutes and
					// hours follow the same pattern.
					return calendar.AddSeconds(date.Date, (int)date.TimeOfDay.TotalSeconds);

				case TimescaleUnit.Minutes:
					return calendar.AddMinutes(date.Date, (int)date.TimeOfDay.TotalMinutes);

				case TimescaleUnit.Hours:
					return calendar.AddHours(date.Date, (int)date.TimeOfDay.TotalHours);

				case TimescaleUnit.Days:
					return date.Date;

				default:
					{
						int day = 1;
						int month = calendar.GetMonth(date);
						int year = calendar.GetYear(date);

						int weekNum = 0;
						switch (unit)
						{
							case TimescaleUnit.Weeks:
								// Returns the week start, as chosen by CalendarHelper for
								// FirstDayOfWeek, at midnight.
								return _helper.GetFirstDayOfWeekForDate(date, FirstDayOfWeek, out weekNum).Date;

							case TimescaleUnit.ThirdsOfMonths:
								day = 1 + GetThirdOfMonth(calendar, date) * 10;
								break;

							case TimescaleUnit.Months:
								// For a count that is a multiple of 12, months reset to January.
								// For a count that divides 12 (2, 3, 4, 6), months align to groups
								// from month 1: count 4 and July give 7-(6%4)=5, so May 1. Any
								// other count keeps the date's own month.
								if (_unitCount > 1)
								{
									if (_unitCount >= 12 && (_unitCount % 12) == 0)
										month = 1;
									else if ((12 % _unitCount) == 0)
										month -= (month - 1) % _unitCount;
									else
									{
										// adding quarters in hebrew calendars will add a leapmonth. so, when adding
										// when the unit count was greater than 1, we would get too many months.
										break;
									}
								}
								break;

							case TimescaleUnit.Quarters:
								month = GetQuarter(calendar, date) * 3 + 1;
								break;

							case TimescaleUnit.HalfYears:
								month = month < 7 ? 1 : 7;
								break;

							case TimescaleUnit.Years:
								month = 1;
								break;
						}

						// Every non-time unit apart from weeks ends here. The day is 1, or 11 or
						// 21 for thirds.
						return calendar.ToDateTime(year, month, day, 0, 0, 0, 0);
					}
			}
		}
		#endregion // GetUnitStartImpl
		#endregion // Private Methods

		#region Internal Methods

		#region AddUnits

		/// <summary>
		/// The delegate applies its own multiplier on top of this. For example, Quarters with count
		/// 2 going backward passes -2, and SimpleOffsetHelper turns that into -6 months.
		/// </summary>
		internal DateTime AddUnits(DateTime date, bool forward)
		{
			return _addUnitMethod(date, _unitCount * (forward ? 1 : -1));
		}

		#endregion // AddUnits

		#region GetIndex

		internal int GetIndex(DateTime date)
		{
			return this.GetIndex(date, _unit);
		}

		/// <summary>
		/// Time units return 0-based clock components. Thirds, quarters and halves return 1-based
		/// positions (1–3, 1–4, 1–2). Days and any unlisted unit return the day of the month.
		/// </summary>
		internal int GetIndex(DateTime date, TimescaleUnit unit)
		{
			switch (unit)
			{
				case TimescaleUnit.Seconds:
					return date.TimeOfDay.Seconds;
				case TimescaleUnit.Minutes:
					return date.TimeOfDay.Minutes;
				case TimescaleUnit.Hours:
					return date.TimeOfDay.Hours;
				default:
				case TimescaleUnit.Days:
					return _helper.GetDayOfMonth(date);
				case TimescaleUnit.Weeks:
					int unused;
					return _helper.GetWeekNumberForDate(date, WeekRule, FirstDayOfWeek, out unused);
				case TimescaleUnit.ThirdsOfMonths:
					return (GetThirdOfMonth(_helper.Calendar, date) + 1);
				case TimescaleUnit.Months:
					return _helper.GetMonthNumber(date);
				case TimescaleUnit.Quarters:
					return (GetQuarter(_helper.Calendar, date) + 1);
				case TimescaleUnit.HalfYears:
					return (_helper.GetMonthNumber(date) < 7 ? 1 : 2);
				case TimescaleUnit.Years:
					return _helper.GetYear(date);
			}
		}
		#endregion // GetIndex

		#region GetUnitStart
		/// <summary>
		/// With a count of 1 or less the anchor is ignored, and the date just snaps to its own unit
		/// start.
		/// </summary>
		internal DateTime GetUnitStart(DateTime date, DateTime anchorDate, out TimeSpan extraOffset)
		{
			if (_unitCount > 1)
			{
				date = this.GetUnitStartAnchored(date, anchorDate);
			}
			return this.GetUnitStartImpl(date, out extraOffset);
		} 
		#endregion // GetUnitStart

		#region Initialize
		/// <summary>
		/// The helper is rebuilt only when the calendar or format info differs, and the delegate is
		/// rebuilt only if a unit was already assigned. Each SimpleOffsetHelper holds the old
		/// helper, so it has to be replaced too. The week settings are overwritten on every call.
		/// </summary>
		internal void Initialize(Calendar calendar, DateTimeFormatInfo formatInfo, DayOfWeek? firstDayOfWeek, CalendarWeekRule? weekRule)
		{
			if (_helper == null || _helper.Calendar != calendar || _helper.DateTimeFormat != formatInfo)
			{
				_helper = new CalendarHelper(calendar, formatInfo);

				if (_addUnitMethod != null)
					this.InitializeImpl(_unit, _unitCount);
			}

			this.FirstDayOfWeek = firstDayOfWeek;
			this.WeekRule = weekRule;
		}

		internal void Initialize(TimescaleUnit unit, int unitCount)
		{
			// Nothing is rebuilt when neither the unit nor the count changed.
			if (_unit == unit && unitCount == _unitCount)
				return;

			this.InitializeImpl(unit, unitCount);
		}

		/// <summary>
		/// Picks an offset type and a per-unit multiplier. Quarters and half years become 3 or 6
		/// months, and unlisted units fall back to days.
		/// </summary>
		private void InitializeImpl(TimescaleUnit unit, int unitCount)
		{
			_unit = unit;
			_unitCount = unitCount;

			bool alwaysHasTwelveMonths = AlwaysHasTwelveMonths(_helper.Calendar);

			CalendarHelper.DateTimeOffsetType? offsetType = null;
			int count = 1;


			switch (unit)
			{
				case TimescaleUnit.Hours:
					offsetType = CalendarHelper.DateTimeOffsetType.Hours;
					break;
				case TimescaleUnit.Minutes:
					offsetType = CalendarHelper.DateTimeOffsetType.Minutes;
					break;
				case TimescaleUnit.Seconds:
					offsetType = CalendarHelper.DateTimeOffsetType.Seconds;
					break;
				default:
				case TimescaleUnit.Days:
					offsetType = CalendarHelper.DateTimeOffsetType.Days;
					break;
				case TimescaleUnit.Weeks:
					offsetType = CalendarHelper.DateTimeOffsetType.Weeks;
					break;
				case TimescaleUnit.Years:
					offsetType = CalendarHelper.DateTimeOffsetType.Years;
					break;
				case TimescaleUnit.Months:
					// Some calendars have more than twelve months.
					//
					if (alwaysHasTwelveMonths)
						offsetType = CalendarHelper.DateTimeOffsetType.Months;
					else
					{
						offsetType = CalendarHelper.DateTimeOffsetType.Months;
					}
					break;
				case TimescaleUnit.ThirdsOfMonths:
					// offsetType stays null here, so this delegate is not replaced below.
					_addUnitMethod = this.AddMonthThirds;
					break;
				case TimescaleUnit.Quarters:
					if (alwaysHasTwelveMonths)
					{
						offsetType = CalendarHelper.DateTimeOffsetType.Months;
						count = 3;
					}
					else
					{
						offsetType = CalendarHelper.DateTimeOffsetType.Months;
						count = 3;
					}
					break;
				case TimescaleUnit.HalfYears:
					if (alwaysHasTwelveMonths)
					{
						offsetType = CalendarHelper.DateTimeOffsetType.Months;
						count = 6;
					}
					else
					{
						offsetType = CalendarHelper.DateTimeOffsetType.Months;
						count = 6;
					}
					break;
			}

			if (offsetType != null)
			{
				// The new SimpleOffsetHelper captures the current _helper.
				SimpleOffsetHelper helper = new SimpleOffsetHelper(_helper, offsetType.GetValueOrDefault(), count);
				_addUnitMethod = helper.AddUnits;
			}
		}
		#endregion // Initialize
		#endregion // Internal Methods

		#region SimpleOffsetHelper

		/// <summary>
		/// Adds a fixed offset type times a fixed multiplier. It is used by every unit except
		/// thirds of months.
		/// </summary>
		private class SimpleOffsetHelper
		{
			private CalendarHelper _helper;
			private CalendarHelper.DateTimeOffsetType _offsetType;
			private int _offsetCount;

			internal SimpleOffsetHelper(CalendarHelper helper, CalendarHelper.DateTimeOffsetType offsetType, int offsetCount)
			{
				_helper = helper;
				_offsetType = offsetType;
				_offsetCount = offsetCount;
			}

			internal DateTime AddUnits(DateTime date, int factor)
			{
				// factor already holds the direction and the calculator's unit count. For example,
				// HalfYears with factor 2 adds 12 months.
				int count = _offsetCount * factor;
				// If the offset cannot be applied, the result clamps to the calendar's limit in
				// the direction of travel.
				if (!_helper.TryAddOffset(date, count, _offsetType, out date))
				{
					if (count < 0)
					{
						Debug.Assert(count < 0, "Supposed to be decrementing?");
						date = _helper.Calendar.MinSupportedDateTime;
					}
					else
					{
						Debug.Assert(count >= 0, "Supposed to be incrementing?");
						date = _helper.Calendar.MaxSupportedDateTime;
					}
				}

				return date;
			}
		}
		#endregion //SimpleOffsetHelper
	}

	#endregion // TimescaleUnitCalculator Class
}
