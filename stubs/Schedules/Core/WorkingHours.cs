// Stand-in for the maker's schedules core library: working hours, day settings and the days of the week. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	#region DayOfWeekFlags

	/// <summary>Days of the week as flags; the bit of a day is 1 shifted by its <see cref="DayOfWeek"/> value.</summary>
	[Flags]
	public enum DayOfWeekFlags
	{
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
	}

	#endregion // DayOfWeekFlags

	#region WorkingHoursCollection

	/// <summary>The working times of a day; its listeners hear of every change.</summary>
	public class WorkingHoursCollection : ObservableCollectionExtended<TimeRange>
	{
		public WorkingHoursCollection()
		{
		}

		public WorkingHoursCollection(IEnumerable<TimeRange> ranges)
		{
			this.AddRange(ranges);
		}

		/// <summary>Returns the working times sorted, with each range normalized, empty ones left out and overlapping or touching ones merged.</summary>
		public IList<TimeRange> GetConsolidatedRanges()
		{
			var result = new List<TimeRange>(this.Count);

			foreach (TimeRange item in this.OrderBy(r => r.Start < r.End ? r.Start : r.End))
			{
				TimeRange range = item;
				range.Normalize();

				if (range.Start == range.End)
					continue;

				int last = result.Count - 1;

				if (last >= 0 && range.Start <= result[last].End)
				{
					if (range.End > result[last].End)
						result[last] = new TimeRange(result[last].Start, range.End);
				}
				else
					result.Add(range);
			}

			return result.AsReadOnly();
		}
	}

	#endregion // WorkingHoursCollection

	#region DaySettings

	/// <summary>Whether a day is a workday and its working hours.</summary>
	public class DaySettings : PropertyChangeNotifierExtended
	{
		private bool? _isWorkday;
		private WorkingHoursCollection _workingHours;

		/// <summary>True for a workday, false for a day off, null when not set.</summary>
		public bool? IsWorkday
		{
			get { return _isWorkday; }
			set { this.SetField(ref _isWorkday, value); }
		}

		/// <summary>The working hours of the day, or null when not set.</summary>
		public WorkingHoursCollection WorkingHours
		{
			get { return _workingHours; }
			set
			{
				if (value != _workingHours)
				{
					ScheduleUtilities.ManageListenerHelper(ref _workingHours, value, this, true);
					this.OnPropertyChanged("WorkingHours");
				}
			}
		}
	}

	#endregion // DaySettings

	#region ScheduleDayOfWeek

	/// <summary>The settings of one day of the week.</summary>
	public class ScheduleDayOfWeek : PropertyChangeNotifierExtended
	{
		private DaySettings _daySettings;

		public DaySettings DaySettings
		{
			get { return _daySettings; }
			set
			{
				if (value != _daySettings)
				{
					ScheduleUtilities.ManageListenerHelper(ref _daySettings, value, this, true);
					this.OnPropertyChanged("DaySettings");
				}
			}
		}
	}

	#endregion // ScheduleDayOfWeek

	#region ScheduleDaysOfWeek

	/// <summary>The settings of each day of the week; a day left unset is null.</summary>
	public class ScheduleDaysOfWeek : PropertyChangeNotifierExtended
	{
		private readonly ScheduleDayOfWeek[] _days = new ScheduleDayOfWeek[7];

		public ScheduleDayOfWeek this[DayOfWeek day]
		{
			get { return _days[(int)day]; }
			set
			{
				if (value != _days[(int)day])
				{
					ScheduleUtilities.ManageListenerHelper(ref _days[(int)day], value, this, true);
					this.OnPropertyChanged(day.ToString());
				}
			}
		}

		public ScheduleDayOfWeek Sunday { get { return this[DayOfWeek.Sunday]; } set { this[DayOfWeek.Sunday] = value; } }

		public ScheduleDayOfWeek Monday { get { return this[DayOfWeek.Monday]; } set { this[DayOfWeek.Monday] = value; } }

		public ScheduleDayOfWeek Tuesday { get { return this[DayOfWeek.Tuesday]; } set { this[DayOfWeek.Tuesday] = value; } }

		public ScheduleDayOfWeek Wednesday { get { return this[DayOfWeek.Wednesday]; } set { this[DayOfWeek.Wednesday] = value; } }

		public ScheduleDayOfWeek Thursday { get { return this[DayOfWeek.Thursday]; } set { this[DayOfWeek.Thursday] = value; } }

		public ScheduleDayOfWeek Friday { get { return this[DayOfWeek.Friday]; } set { this[DayOfWeek.Friday] = value; } }

		public ScheduleDayOfWeek Saturday { get { return this[DayOfWeek.Saturday]; } set { this[DayOfWeek.Saturday] = value; } }

		/// <summary>
		/// True when some day has working time: a day whose settings give working hours, a day set to a working day without
		/// hours, or a day from Monday to Friday without settings (both fall back to the standard working hours).
		/// </summary>
		public bool HasWorkingDays
		{
			get
			{
				for (int i = 0; i < 7; i++)
				{
					DaySettings settings = _days[i] != null ? _days[i].DaySettings : null;
					bool weekday = i != (int)DayOfWeek.Saturday && i != (int)DayOfWeek.Sunday;

					if (settings == null)
					{
						if (weekday)
							return true;
					}
					else if (settings.IsWorkday != false)
					{
						if (settings.WorkingHours != null
							? settings.WorkingHours.GetConsolidatedRanges().Count > 0
							: settings.IsWorkday == true)
							return true;
					}
				}

				return false;
			}
		}

		public static ScheduleDaysOfWeek FromXml(string xml)
		{
			if (string.IsNullOrWhiteSpace(xml))
				return null;

			return (ScheduleDaysOfWeek)CreateSerializer().Deserialize(xml, typeof(ScheduleDaysOfWeek));
		}

		public static string ToXml(ScheduleDaysOfWeek daysOfWeek)
		{
			return daysOfWeek == null ? null : CreateSerializer().Serialize(daysOfWeek);
		}

		private static ObjectSerializer CreateSerializer()
		{
			var serializer = new ObjectSerializer(new AttributeValueParser());
			ScheduleUtilities.RegisterSerializerInfos(serializer);
			return serializer;
		}
	}

	#endregion // ScheduleDaysOfWeek
}
