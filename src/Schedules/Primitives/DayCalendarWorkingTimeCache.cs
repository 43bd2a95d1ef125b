using System;
using System.Collections.Generic;
using Infragistics;

namespace Infragistics.Controls.Schedules.Primitives
{
	// Calculates the working hours for right-here-and-now
	// The working hours will depend on the calendar (and its exceptions) of the task
	// (since tasks can have their own calendars).
	internal class DayCalendarWorkingTimeCache : CalendarWorkingTimeCacheBase
	{
		private Dictionary<DateTime, IList<Infragistics.TimeRange>> _dates;
		private Dictionary<Tuple<int, int>, Tuple<System.TimeSpan, System.DateTime, System.DateTime>> _workingTimeInfoByMonth;

		public DayCalendarWorkingTimeCache( ProjectCalendar calendar )
			: base(calendar)
		{
			_dates = new Dictionary<DateTime, IList<Infragistics.TimeRange>>();
			_workingTimeInfoByMonth = new Dictionary<Tuple<int, int>, Tuple<TimeSpan, DateTime, DateTime>>();
		}

		/// <summary>
		/// Resets the date information cached in this instance.  This method should not be called by groups
		/// that derive from this class.  The base class will call this as required.
		/// </summary>
		protected override void ResetOverride()
		{
			base.ResetOverride();
			_dates.Clear();
			_workingTimeInfoByMonth.Clear();
		}

		/// <summary>
		/// Returns the amount of working time in the specified calendar month as well as the first and last working times of the month.
		/// </summary>
		public TimeSpan GetWorkingTimeInMonth( int year, int month, out DateTime firstWorkingTimeOfMonth, out DateTime lastWorkingTimeOfMonth )
		{
			Tuple<int, int> monthAndYear = new Tuple<int, int>( year, month );

			Tuple<TimeSpan, DateTime, DateTime> workingTimeInfo;
			if ( !_workingTimeInfoByMonth.TryGetValue( monthAndYear, out workingTimeInfo ) )
			{
				TimeSpan totalWorkingTime = TimeSpan.Zero;

				DateTime currentDay = new DateTime( year, month, 1 );

				DateTime? firstWorkingTimeOfMonthNullable = null;
				DateTime lastWorkingTimeOfMonthTemp = currentDay.AddMonths( 1 );

				int daysInMonth = DateTime.DaysInMonth( year, month );
				for ( int i = 0; i < daysInMonth; i++ )
				{
					var workingTimes = this.GetWorkingTimes( currentDay );

					// The check for null shouldn't normally be needed, but certianly is if the settings
					// on the weekly calendar are not configured properly. However in Project these
					// settings are not validated so we will just have to address the fact that there 
					// are no working hours for an entire month in the calculations. Generally we do not
					// create a month when the properties are set, but when the scrolldown or scrollup 
					// methods are called. We need to watch out for this all over the place.
					if ( workingTimes != null )
					{
						for (int j = 0, count = workingTimes.Count; j < count; j++)
						{
							var workingTime = workingTimes[j];

							if ( !firstWorkingTimeOfMonthNullable.HasValue )
							{
								firstWorkingTimeOfMonthNullable = currentDay + workingTime.Start;
							}

							lastWorkingTimeOfMonthTemp = currentDay + workingTime.End;

							totalWorkingTime += workingTime.End - workingTime.Start;
						}
					}

					currentDay = currentDay.AddDays( 1 );
				}

				if ( firstWorkingTimeOfMonthNullable == null )
				{
					firstWorkingTimeOfMonthNullable = new DateTime( year, month, 1 );
				}

				workingTimeInfo = new Tuple<TimeSpan, DateTime, DateTime>( totalWorkingTime, firstWorkingTimeOfMonthNullable.Value, lastWorkingTimeOfMonthTemp );

				_workingTimeInfoByMonth.Add( monthAndYear, workingTimeInfo );
			}

			firstWorkingTimeOfMonth = workingTimeInfo.Item2;
			lastWorkingTimeOfMonth = workingTimeInfo.Item3;

			return workingTimeInfo.Item1;
		}

		/// <summary>
		/// Returns a list of working times for the given day.
		/// </summary>
		/// <param name="localDate">The 'local' day of interest</param>
		/// <returns></returns>
		public IList<Infragistics.TimeRange> GetWorkingTimes( DateTime localDate )
		{
			// Always use the day value
			localDate = localDate.Date;

			IList<Infragistics.TimeRange> date;
			if ( !_dates.TryGetValue( localDate, out date ) )
			{
				_dates[localDate] = date = this.GetWorkingHours( localDate );
			}

			return date;
		}
	}
}
