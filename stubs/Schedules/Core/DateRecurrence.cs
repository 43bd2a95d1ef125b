// Stand-in for the maker's schedules core library: date recurrences (daily, weekly, monthly, yearly, with day, month and set-position rules) and the calculator of their occurrences. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules
{
	#region DateRecurrenceFrequency

	public enum DateRecurrenceFrequency
	{
		Daily,
		Weekly,
		Monthly,
		Yearly,
	}

	#endregion // DateRecurrenceFrequency

	#region Rules

	/// <summary>A rule that expands or limits the dates of a <see cref="DateRecurrence"/>.</summary>
	public abstract class DateRecurrenceRuleBase
	{
	}

	/// <summary>
	/// Dates on a day of the week. A relative position n other than 0 (monthly and yearly recurrences only) keeps the nth such
	/// day of the month (of the year for a yearly recurrence without month rules); a negative n counts from the end.
	/// </summary>
	public class DayOfWeekRecurrenceRule : DateRecurrenceRuleBase
	{
		public DayOfWeekRecurrenceRule()
		{
		}

		public DayOfWeekRecurrenceRule(DayOfWeek day, int relativePosition)
		{
			this.Day = day;
			this.RelativePosition = relativePosition;
		}

		public DayOfWeek Day { get; set; }

		public int RelativePosition { get; set; }
	}

	/// <summary>Dates on a day of the month; a negative day counts from the end of the month (-1 is the last day).</summary>
	public class DayOfMonthRecurrenceRule : DateRecurrenceRuleBase
	{
		public DayOfMonthRecurrenceRule()
		{
		}

		public DayOfMonthRecurrenceRule(int dayOfMonth)
		{
			this.DayOfMonth = dayOfMonth;
		}

		public int DayOfMonth { get; set; }
	}

	/// <summary>Dates in a month of the year (1 to 12).</summary>
	public class MonthOfYearRecurrenceRule : DateRecurrenceRuleBase
	{
		public MonthOfYearRecurrenceRule()
		{
		}

		public MonthOfYearRecurrenceRule(int month)
		{
			this.Month = month;
		}

		public int Month { get; set; }
	}

	/// <summary>Keeps the nth of the dates that the other rules give in each interval; a negative n counts from the end.</summary>
	public class SubsetRecurrenceRule : DateRecurrenceRuleBase
	{
		public SubsetRecurrenceRule()
		{
		}

		public SubsetRecurrenceRule(int occurrenceInstance)
		{
			this.OccurrenceInstance = occurrenceInstance;
		}

		public int OccurrenceInstance { get; set; }
	}

	#endregion // Rules

	#region DateRecurrence

	/// <summary>
	/// A recurrence: every <see cref="Interval"/> days, weeks (starting on Sunday), months or years from its start, on the dates
	/// its <see cref="Rules"/> give (by default the start's day of the week, of the month, or month and day), ending after
	/// <see cref="Count"/> occurrences (when above 0) or at <see cref="Until"/> (inclusive), whichever comes first.
	/// </summary>
	public class DateRecurrence : PropertyChangeNotifierExtended
	{
		private DateRecurrenceFrequency _frequency;
		private int _interval = 1;
		private int _count;
		private DateTime? _until;
		private readonly ObservableCollectionExtended<DateRecurrenceRuleBase> _rules;

		public DateRecurrence()
		{
			_rules = new ObservableCollectionExtended<DateRecurrenceRuleBase>(false, true);
			ScheduleUtilities.AddListener(_rules, this, false);
		}

		public DateRecurrenceFrequency Frequency
		{
			get { return _frequency; }
			set { this.SetField(ref _frequency, value); }
		}

		/// <summary>The number of frequency units between intervals; values below 1 count as 1.</summary>
		public int Interval
		{
			get { return _interval; }
			set { this.SetField(ref _interval, value); }
		}

		/// <summary>The number of occurrences; 0 for no limit.</summary>
		public int Count
		{
			get { return _count; }
			set { this.SetField(ref _count, value); }
		}

		/// <summary>The last time an occurrence can start, in the recurrence's time zone; null for no limit.</summary>
		public DateTime? Until
		{
			get { return _until; }
			set { this.SetField(ref _until, value); }
		}

		public ObservableCollectionExtended<DateRecurrenceRuleBase> Rules
		{
			get { return _rules; }
		}
	}

	#endregion // DateRecurrence

	#region DateRecurrenceSerializationInfo

	/// <summary>Writes a recurrence's values as properties and its rules as items.</summary>
	internal class DateRecurrenceSerializationInfo : ObjectSerializationInfo
	{
		private static readonly PropertySerializationInfo[] _properties = new[]
		{
			new PropertySerializationInfo(typeof(DateRecurrenceFrequency), "Frequency"),
			new PropertySerializationInfo(typeof(int), "Interval"),
			new PropertySerializationInfo(typeof(int), "Count"),
			new PropertySerializationInfo(typeof(DateTime?), "Until"),
		};

		internal static readonly Type[] RuleTypes = new[]
		{
			typeof(DayOfWeekRecurrenceRule), typeof(DayOfMonthRecurrenceRule), typeof(MonthOfYearRecurrenceRule), typeof(SubsetRecurrenceRule),
		};

		public override IEnumerable<PropertySerializationInfo> SerializedProperties
		{
			get { return _properties; }
		}

		public override Dictionary<string, object> Serialize(object obj)
		{
			var recurrence = (DateRecurrence)obj;

			return new Dictionary<string, object>
			{
				{ "Frequency", recurrence.Frequency },
				{ "Interval", recurrence.Interval },
				{ "Count", recurrence.Count },
				{ "Until", recurrence.Until },
			};
		}

		public override object Deserialize(Dictionary<string, object> values)
		{
			var recurrence = new DateRecurrence();
			object value;

			if (values.TryGetValue("Frequency", out value))
				recurrence.Frequency = (DateRecurrenceFrequency)value;

			if (values.TryGetValue("Interval", out value))
				recurrence.Interval = (int)value;

			if (values.TryGetValue("Count", out value))
				recurrence.Count = (int)value;

			if (values.TryGetValue("Until", out value))
				recurrence.Until = (DateTime?)value;

			return recurrence;
		}

		public override Type ItemType
		{
			get { return typeof(DateRecurrenceRuleBase); }
		}

		public override IEnumerable GetItems(object obj)
		{
			return ((DateRecurrence)obj).Rules;
		}

		public override void AddItems(object obj, IList items)
		{
			var rules = ((DateRecurrence)obj).Rules;

			foreach (DateRecurrenceRuleBase rule in items)
				rules.Add(rule);
		}
	}

	#endregion // DateRecurrenceSerializationInfo

	#region RecurrenceInfo

	/// <summary>A recurrence together with its start (a time of the time zone), the duration of each occurrence and the time zone.</summary>
	public class RecurrenceInfo
	{
		public RecurrenceInfo(DateRecurrence recurrence, DateTime start, TimeSpan duration, TimeZoneToken timeZone, object context)
		{
			this.Recurrence = recurrence;
			this.Start = start;
			this.Duration = duration;
			this.TimeZone = timeZone;
			this.Context = context;
		}

		public DateRecurrence Recurrence { get; private set; }

		public DateTime Start { get; private set; }

		public TimeSpan Duration { get; private set; }

		/// <summary>The time zone of the start and of the recurrence's dates; null when they are UTC.</summary>
		public TimeZoneToken TimeZone { get; private set; }

		public object Context { get; private set; }
	}

	#endregion // RecurrenceInfo

	#region DateRecurrenceCalculatorBase

	public abstract class DateRecurrenceCalculatorBase
	{
		/// <summary>Returns, in order, the occurrences (in UTC) that start in or overlap the UTC range (its end excluded, unless the range is a single instant).</summary>
		public abstract IEnumerable<DateRange> GetOccurrences(DateRange range);
	}

	#endregion // DateRecurrenceCalculatorBase

	#region DefaultRecurrenceCalculatorFactory

	public class DefaultRecurrenceCalculatorFactory
	{
		/// <summary>Returns a calculator of the info's occurrences; null when the info has no recurrence.</summary>
		public DateRecurrenceCalculatorBase GetCalculator(RecurrenceInfo info)
		{
			return info == null || info.Recurrence == null ? null : new DateRecurrenceCalculator(info);
		}
	}

	#endregion // DefaultRecurrenceCalculatorFactory

	#region DateRecurrenceCalculator

	internal sealed class DateRecurrenceCalculator : DateRecurrenceCalculatorBase
	{
		// intervals in a row without any date before the recurrence is taken to have no more dates
		private const int MaxEmptyIntervals = 4000;

		private readonly RecurrenceInfo _info;

		internal DateRecurrenceCalculator(RecurrenceInfo info)
		{
			_info = info;
		}

		public override IEnumerable<DateRange> GetOccurrences(DateRange range)
		{
			range.Normalize();

			DateRecurrence recurrence = _info.Recurrence;
			int maxCount = recurrence.Count;
			DateTime? until = recurrence.Until;
			TimeSpan duration = _info.Duration;
			int count = 0;

			foreach (DateTime local in GetStarts(recurrence, _info.Start))
			{
				if ((maxCount > 0 && count++ >= maxCount) || (until.HasValue && local > until.Value))
					yield break;

				DateTime start = _info.TimeZone != null ? _info.TimeZone.ConvertToUtc(local) : local;

				if (start > range.End || (start == range.End && !range.IsEmpty))
					yield break;

				DateTime end = DateTime.MaxValue - start > duration ? start + duration : DateTime.MaxValue;

				if (start >= range.Start || end > range.Start)
					yield return new DateRange(start, end);
			}
		}

		/// <summary>Returns the local start of every occurrence from <paramref name="start"/> on, in order.</summary>
		private static IEnumerable<DateTime> GetStarts(DateRecurrence recurrence, DateTime start)
		{
			DateRecurrenceFrequency frequency = recurrence.Frequency;
			int interval = Math.Max(1, recurrence.Interval);
			var rules = recurrence.Rules.ToList();
			var months = rules.OfType<MonthOfYearRecurrenceRule>().Select(r => r.Month).ToList();
			var monthDays = rules.OfType<DayOfMonthRecurrenceRule>().Select(r => r.DayOfMonth).ToList();
			var weekDays = rules.OfType<DayOfWeekRecurrenceRule>().ToList();
			var positions = rules.OfType<SubsetRecurrenceRule>().Select(r => r.OccurrenceInstance).ToList();
			TimeSpan timeOfDay = start.TimeOfDay;
			DateTime intervalStart;

			switch (frequency)
			{
				case DateRecurrenceFrequency.Weekly:
					intervalStart = start.Date.AddDays(-Math.Min((int)start.DayOfWeek, (start.Date - DateTime.MinValue).Days));
					break;
				case DateRecurrenceFrequency.Monthly:
					intervalStart = new DateTime(start.Year, start.Month, 1);
					break;
				case DateRecurrenceFrequency.Yearly:
					intervalStart = new DateTime(start.Year, 1, 1);
					break;
				default:
					intervalStart = start.Date;
					break;
			}

			for (int empty = 0; empty < MaxEmptyIntervals; )
			{
				List<DateTime> dates = GetDates(frequency, intervalStart, start, months, monthDays, weekDays, positions);

				empty = dates.Count == 0 ? empty + 1 : 0;

				foreach (DateTime date in dates)
				{
					DateTime occurrence = DateTime.SpecifyKind(date + timeOfDay, start.Kind);

					if (occurrence >= start)
						yield return occurrence;
				}

				try
				{
					switch (frequency)
					{
						case DateRecurrenceFrequency.Weekly: intervalStart = intervalStart.AddDays(7.0 * interval); break;
						case DateRecurrenceFrequency.Monthly: intervalStart = intervalStart.AddMonths(interval); break;
						case DateRecurrenceFrequency.Yearly: intervalStart = intervalStart.AddYears(interval); break;
						default: intervalStart = intervalStart.AddDays(interval); break;
					}
				}
				catch (ArgumentOutOfRangeException)
				{
					yield break;
				}
			}
		}

		/// <summary>Returns the sorted dates of the interval starting at <paramref name="intervalStart"/> that the rules give.</summary>
		private static List<DateTime> GetDates(DateRecurrenceFrequency frequency, DateTime intervalStart, DateTime start,
			List<int> months, List<int> monthDays, List<DayOfWeekRecurrenceRule> weekDays, List<int> positions)
		{
			long days;

			switch (frequency)
			{
				case DateRecurrenceFrequency.Weekly: days = 7; break;
				case DateRecurrenceFrequency.Monthly: days = DateTime.DaysInMonth(intervalStart.Year, intervalStart.Month); break;
				case DateRecurrenceFrequency.Yearly: days = DateTime.IsLeapYear(intervalStart.Year) ? 366 : 365; break;
				default: days = 1; break;
			}

			days = Math.Min(days, (DateTime.MaxValue.Date - intervalStart).Days + 1);

			bool useDefaults = monthDays.Count == 0 && weekDays.Count == 0;
			bool positionInYear = frequency == DateRecurrenceFrequency.Yearly && months.Count == 0;
			var dates = new List<DateTime>();

			for (int i = 0; i < days; i++)
			{
				DateTime date = intervalStart.AddDays(i);
				int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);

				if (months.Count > 0 && !months.Contains(date.Month))
					continue;

				if (monthDays.Count > 0 && !monthDays.Any(n => n == date.Day || (n < 0 && daysInMonth + 1 + n == date.Day)))
					continue;

				if (weekDays.Count > 0 && !weekDays.Any(r => r.Day == date.DayOfWeek && IsAtPosition(r.RelativePosition, frequency, positionInYear, date, daysInMonth)))
					continue;

				if (useDefaults)
				{
					bool match;

					switch (frequency)
					{
						case DateRecurrenceFrequency.Weekly: match = date.DayOfWeek == start.DayOfWeek; break;
						case DateRecurrenceFrequency.Monthly: match = date.Day == start.Day; break;
						case DateRecurrenceFrequency.Yearly: match = date.Day == start.Day && (months.Count > 0 || date.Month == start.Month); break;
						default: match = true; break;
					}

					if (!match)
						continue;
				}

				dates.Add(date);
			}

			if (positions.Count == 0 || dates.Count == 0)
				return dates;

			return positions
				.Select(p => p > 0 ? p - 1 : dates.Count + p)
				.Where(index => index >= 0 && index < dates.Count)
				.Distinct()
				.OrderBy(index => index)
				.Select(index => dates[index])
				.ToList();
		}

		/// <summary>Whether the date is the nth (from the end when negative) such day of the week in its month or year; 0 matches all.</summary>
		private static bool IsAtPosition(int position, DateRecurrenceFrequency frequency, bool inYear, DateTime date, int daysInMonth)
		{
			if (position == 0 || frequency == DateRecurrenceFrequency.Daily || frequency == DateRecurrenceFrequency.Weekly)
				return true;

			int day = inYear ? date.DayOfYear : date.Day;
			int length = inYear ? (DateTime.IsLeapYear(date.Year) ? 366 : 365) : daysInMonth;

			return position > 0
				? (day - 1) / 7 + 1 == position
				: (length - day) / 7 + 1 == -position;
		}
	}

	#endregion // DateRecurrenceCalculator
}
