// Working-time date arithmetic for the scheduler: adds and subtracts durations over the working periods of
// the project's calendar (dates are local to the project's calculation time zone); elapsed durations use
// wall-clock time. Written from its callers in src/.
using System;
using System.Collections.Generic;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Adds and subtracts <see cref="ProjectDuration"/> values to and from dates in working time.
	/// </summary>
	/// <remarks>
	/// The flag <c>isSpan</c> of <see cref="Add"/> and <see cref="Subtract(DateTime?, ProjectDuration?, IProjectTask, bool, bool)"/>
	/// says that the date and the result are the two ends of one span (a task's start and finish): the result of
	/// Add is then a finish and the result of Subtract a start, which stay next to the working time consumed.
	/// Otherwise the result is a date on the other side of a gap (Add gives a start, Subtract a finish) and is
	/// placed in working time: working time is consumed in the direction of travel. In both cases the end of an
	/// elapsed duration (wall-clock time, of either sign) is moved forward to working time for a start, back for a finish.
	/// A zero duration resolves the date to working time the same way. The dates of an elapsed task (the project's
	/// duration format when there is no task) may lie in non-working time, so an elapsed duration is not moved for
	/// them. Whether the date is a fixed one (a constraint or a manual value) does not change the arithmetic.
	/// </remarks>
	internal class DateCalculator
	{
		#region Member Variables

		// consecutive days without working time searched before the calendar is taken as having none
		private const int MaxDaysWithoutWork = 1830;

		private readonly Project _project;
		private DayCalendarWorkingTimeCache _cache;

		#endregion //Member Variables

		#region Constructor

		internal DateCalculator(Project project)
		{
			CoreUtilities.ValidateNotNull(project);
			_project = project;
		}

		#endregion //Constructor

		#region Public Methods

		#region Add

		/// <summary>
		/// Returns the date that lies <paramref name="duration"/> after <paramref name="date"/>, or null when either is null.
		/// </summary>
		/// <param name="date">The local date to start from.</param>
		/// <param name="duration">Working time, or wall-clock time for an elapsed format. A negative value subtracts.</param>
		/// <param name="task">The task the date belongs to (tasks have no calendar of their own: the project's applies).</param>
		/// <param name="isSpan">True when the result is the finish of a span starting at the date; false when it is a start.</param>
		/// <param name="isFixedDate">True when the date is a constraint or manual date rather than a calculated one.</param>
		public DateTime? Add(DateTime? date, ProjectDuration? duration, IProjectTask task, bool isSpan, bool isFixedDate)
		{
			if (date == null || duration == null)
				return null;

			TimeSpan span = duration.Value.Duration;

			if (duration.Value.Format.IsElapsed())
			{
				DateTime end = AddTicks(date.Value, span.Ticks);
				return this.IsElapsed(task) ? end : isSpan ? this.SnapBackward(end) : this.SnapForward(end);
			}

			if (span < TimeSpan.Zero)
				return this.Subtract(date, new ProjectDuration(span.Negate(), duration.Value.Format, duration.Value.IsEstimated), task, !isSpan, isFixedDate);

			return this.Move(date.Value, span.Ticks, true, isSpan);
		}

		#endregion //Add

		#region Subtract

		/// <summary>
		/// Returns the date that lies <paramref name="duration"/> before <paramref name="date"/>, or null when either is null.
		/// </summary>
		/// <param name="date">The local date to start from.</param>
		/// <param name="duration">Working time, or wall-clock time for an elapsed format. A negative value adds.</param>
		/// <param name="task">The task the date belongs to (tasks have no calendar of their own: the project's applies).</param>
		/// <param name="isSpan">True when the result is the start of a span finishing at the date; false when it is a finish.</param>
		/// <param name="isFixedDate">True when the date is a constraint or manual date rather than a calculated one.</param>
		public DateTime? Subtract(DateTime? date, ProjectDuration? duration, IProjectTask task, bool isSpan, bool isFixedDate)
		{
			if (date == null || duration == null)
				return null;

			TimeSpan span = duration.Value.Duration;

			if (duration.Value.Format.IsElapsed())
			{
				DateTime end = AddTicks(date.Value, -span.Ticks);
				return this.IsElapsed(task) ? end : isSpan ? this.SnapForward(end) : this.SnapBackward(end);
			}

			if (span < TimeSpan.Zero)
				return this.Add(date, new ProjectDuration(span.Negate(), duration.Value.Format, duration.Value.IsEstimated), task, !isSpan, isFixedDate);

			return this.Move(date.Value, span.Ticks, false, !isSpan);
		}

		/// <summary>
		/// Returns the duration from <paramref name="start"/> to <paramref name="end"/> (negative when end is earlier), in the
		/// task's duration format and estimated state (the project's format when there is no task): working time, or
		/// wall-clock time for an elapsed format. Null when either date is null.
		/// </summary>
		/// <param name="end">The later date.</param>
		/// <param name="start">The earlier date.</param>
		/// <param name="task">The task whose format and calendar apply.</param>
		/// <param name="startIsStart">Whether <paramref name="start"/> is a start (else a finish) date.</param>
		/// <param name="endIsFinish">Whether <paramref name="end"/> is a finish (else a start) date.</param>
		/// <remarks>The working time between two instants does not depend on what the dates stand for; the two
		/// flags name them for the callers.</remarks>
		public ProjectDuration? Subtract(DateTime? end, DateTime? start, IProjectTask task, bool startIsStart, bool endIsFinish)
		{
			if (end == null || start == null)
				return null;

			ProjectDurationFormat format = task != null ? task.DurationFormat : _project.SettingsResolved.DurationFormat;
			bool isEstimated = task != null && task.IsEstimated;

			TimeSpan span;

			if (format.IsElapsed())
				span = end.Value - start.Value;
			else if (end.Value >= start.Value)
				span = this.GetWorkingTimeBetween(start.Value, end.Value);
			else
				span = this.GetWorkingTimeBetween(end.Value, start.Value).Negate();

			return new ProjectDuration(span, format, isEstimated);
		}

		#endregion //Subtract

		#region IsWorkingTime

		/// <summary>
		/// Returns whether the local date lies within a working period of the project's calendar (start included, end excluded).
		/// </summary>
		public bool IsWorkingTime(DateTime date)
		{
			return this.IsWithinPeriod(date, true);
		}

		#endregion //IsWorkingTime

		#region GetWorkingTimes

		/// <summary>
		/// Returns the working periods (times of day) of the given day in the calendar of the cache.
		/// </summary>
		/// <param name="date">The day.</param>
		/// <param name="cache">The calendar's cache; without one the default work week applies.</param>
		/// <param name="allowNull">True to return null for a day without working time, false to return an empty list.</param>
		public static IList<TimeRange> GetWorkingTimes(DateTime date, DayCalendarWorkingTimeCache cache, bool allowNull)
		{
			var ranges = GetRanges(cache, date.Date);

			if (ranges == null && allowNull == false)
				return new TimeRange[0];

			return ranges;
		}

		#endregion //GetWorkingTimes

		#endregion //Public Methods

		#region Private Methods

		#region AddTicks

		private static DateTime AddTicks(DateTime date, long ticks)
		{
			return DateTime.SpecifyKind(ProjectUtilities.DateFromTicks(date.Ticks + ticks), date.Kind);
		}

		#endregion //AddTicks

		#region GetPeriods

		// Working periods (absolute local start and end) from the day of the date onwards (or backwards), in order.
		// Stops after MaxDaysWithoutWork days in a row without working time.
		private IEnumerable<KeyValuePair<DateTime, DateTime>> GetPeriods(DateTime date, bool forward)
		{
			var cache = this.Cache;
			DateTime day = date.Date;
			int emptyDays = 0;

			while (emptyDays < MaxDaysWithoutWork)
			{
				var ranges = GetRanges(cache, day);

				if (ranges == null || ranges.Count == 0)
					emptyDays++;
				else
				{
					emptyDays = 0;

					for (int i = 0, count = ranges.Count; i < count; i++)
					{
						TimeRange range = ranges[forward ? i : count - 1 - i];

						if (range.End > range.Start)
							yield return new KeyValuePair<DateTime, DateTime>(day + range.Start, day + range.End);
					}
				}

				if (forward ? day >= DateTime.MaxValue.Date.AddDays(-2) : day <= DateTime.MinValue.AddDays(2))
					yield break;

				day = day.AddDays(forward ? 1 : -1);
			}
		}

		#endregion //GetPeriods

		#region GetRanges

		private static IList<TimeRange> GetRanges(DayCalendarWorkingTimeCache cache, DateTime day)
		{
			if (cache != null)
				return cache.GetWorkingTimes(day);

			if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
				return null;

			return ProjectCalendar.DefaultWorkingTimeRanges;
		}

		#endregion //GetRanges

		#region GetWorkingTimeBetween

		private TimeSpan GetWorkingTimeBetween(DateTime start, DateTime end)
		{
			var cache = this.Cache;
			long ticks = 0;

			for (DateTime day = start.Date; day <= end; day = day.AddDays(1))
			{
				var ranges = GetRanges(cache, day);

				if (ranges != null)
				{
					foreach (TimeRange range in ranges)
					{
						DateTime s = day + range.Start;
						DateTime e = day + range.End;

						if (s < start)
							s = start;

						if (e > end)
							e = end;

						if (e > s)
							ticks += (e - s).Ticks;
					}
				}

				if (day >= DateTime.MaxValue.Date)
					break;
			}

			return TimeSpan.FromTicks(ticks);
		}

		#endregion //GetWorkingTimeBetween

		#region IsElapsed

		// whether the task (the project when there is none) has an elapsed duration format
		private bool IsElapsed(IProjectTask task)
		{
			return (task != null ? task.DurationFormat : _project.SettingsResolved.DurationFormat).IsElapsed();
		}

		#endregion //IsElapsed

		#region IsWithinPeriod

		// whether the date lies in a working period, with the period's start (else its end) included
		private bool IsWithinPeriod(DateTime date, bool includeStart)
		{
			var cache = this.Cache;

			// a period of the day before may end at midnight
			for (DateTime day = date.Date > DateTime.MinValue ? date.Date.AddDays(-1) : date.Date; day <= date; day = day.AddDays(1))
			{
				var ranges = GetRanges(cache, day);

				if (ranges == null)
					continue;

				foreach (TimeRange range in ranges)
				{
					DateTime s = day + range.Start;
					DateTime e = day + range.End;

					if (includeStart ? (s <= date && date < e) : (s < date && date <= e))
						return true;
				}
			}

			return false;
		}

		#endregion //IsWithinPeriod

		#region Move

		// Consumes the working ticks from the date forward or backward and places the result: a start is never at
		// the end of a working period, a finish never at the start of one.
		private DateTime Move(DateTime date, long ticks, bool forward, bool resultIsFinish)
		{
			DateTime result = date;

			if (ticks > 0)
			{
				bool found = false;

				foreach (var period in this.GetPeriods(date, forward))
				{
					DateTime from, to;

					if (forward)
					{
						if (period.Value <= date)
							continue;

						from = period.Key > date ? period.Key : date;
						to = period.Value;
					}
					else
					{
						if (period.Key >= date)
							continue;

						from = period.Key;
						to = period.Value < date ? period.Value : date;
					}

					long available = (to - from).Ticks;

					if (ticks <= available)
					{
						result = forward ? from.AddTicks(ticks) : to.AddTicks(-ticks);
						found = true;
						break;
					}

					ticks -= available;
				}

				// a calendar without working time: fall back on wall-clock time
				if (found == false)
					return AddTicks(date, forward ? ticks : -ticks);
			}

			// a result that already suits what it stands for stays where it is
			if (forward && resultIsFinish && (ticks > 0 || this.IsWithinPeriod(result, false)))
				return result;

			if (!forward && !resultIsFinish && (ticks > 0 || this.IsWithinPeriod(result, true)))
				return result;

			return forward ? this.SnapForward(result) : this.SnapBackward(result);
		}

		#endregion //Move

		#region SnapBackward

		// the date when it lies in (start, end] of a working period, else the end of the previous period
		private DateTime SnapBackward(DateTime date)
		{
			foreach (var period in this.GetPeriods(date, false))
			{
				if (period.Key < date)
					return period.Value < date ? period.Value : date;
			}

			return date;
		}

		#endregion //SnapBackward

		#region SnapForward

		// the date when it lies in [start, end) of a working period, else the start of the next period
		private DateTime SnapForward(DateTime date)
		{
			foreach (var period in this.GetPeriods(date, true))
			{
				if (period.Value > date)
					return period.Key > date ? period.Key : date;
			}

			return date;
		}

		#endregion //SnapForward

		#endregion //Private Methods

		#region Properties

		#region Cache

		// the working time cache of the project's calendar, kept in the project's calculation time zone
		private DayCalendarWorkingTimeCache Cache
		{
			get
			{
				ProjectCalendar calendar = _project.CalendarResolved;

				if (calendar == null)
					return null;

				if (_cache == null || _cache.Calendar != calendar)
					_cache = new DayCalendarWorkingTimeCache(calendar);

				_cache.LocalToken = _project.CalculationTimeZoneToken;
				return _cache;
			}
		}

		#endregion //Cache

		#endregion //Properties
	}
}
