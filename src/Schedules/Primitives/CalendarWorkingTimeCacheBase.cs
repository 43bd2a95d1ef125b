/*
 * Works out the working hours of a project calendar for a given day and caches the results that
 * are costly to recompute. GetWorkingHours resolves a date in priority order. First comes a
 * calendar exception whose recurrence has an occurrence on that day. Next comes the first work
 * week whose date range contains the date, and last the calendar's own days of week, which fall
 * back to default hours on weekdays and none on weekends. Exception date spans are computed once
 * through the recurrence calculator and kept in a dictionary keyed by exception. A listener on the
 * calendar and its sub-items, and any change of LocalToken, call Reset, which clears these caches,
 * lets derived classes clear theirs through ResetOverride and raises CalendarVersion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Infragistics.Controls.Schedules.Primitives
{
	// Common base for the calendar working time caches.
	// It handles the logic for calculating the working hours.
	// Derived classes cache the results to help performance.
	internal class CalendarWorkingTimeCacheBase : PropertyChangeNotifierExtended
	{
		/// <summary>
		/// Assigned only through ManageListenerHelper in the constructor, which also attaches
		/// _calendarListener to it; it is not replaced afterward.
		/// </summary>
		private ProjectCalendar _calendar;
        /// <summary>
        /// Time zone used to build recurrence info and to convert the exception and one-day windows
        /// to and from UTC; changing it through LocalToken resets all caches.
        /// </summary>
        private TimeZoneToken _token;
		private DefaultRecurrenceCalculatorFactory _recurrenceFactory;
		/// <summary>
		/// Cached span per exception, filled lazily by GetWorkingHours; a null value records that
		/// the exception has no usable span, so later calls skip it without recomputing. The
		/// dictionary itself being null means nothing has been resolved since the last Reset.
		/// </summary>
		private Dictionary<ProjectCalendarException, DateRange?> _resolvedExceptionRanges;
		/// <summary>
		/// Created with listenSubItems true so edits to work weeks, exceptions and other nested
		/// items also reach OnCalendarPropertyChanged.
		/// </summary>
		private PropertyChangeListener<CalendarWorkingTimeCacheBase> _calendarListener;
        /// <summary>
        /// Null until HasWorkingDays first evaluates; cleared again by Reset.
        /// </summary>
        private bool? _hasWorkingDaysCached;
        private Infragistics.Controls.Schedules.DateRecurrence _emptyRecurrenceInstance;

		public CalendarWorkingTimeCacheBase( ProjectCalendar calendar )
		{
            CoreUtilities.ValidateNotNull( calendar );

			_calendarListener = new PropertyChangeListener<CalendarWorkingTimeCacheBase>( this, OnCalendarPropertyChanged, /* listenSubItems = */ true );
            ScheduleUtilities.ManageListenerHelper(ref _calendar, calendar, _calendarListener, /* wasActive = */true );

			_recurrenceFactory = new DefaultRecurrenceCalculatorFactory();
		}

		public ProjectCalendar Calendar
		{
			get { return _calendar; }
		}

        /// <summary>
        /// Daily rule substituted when an exception has no Recurrence, so a plain exception counts
        /// as occurring on every day of its DateRange; created once and shared by all such
        /// exceptions.
        /// </summary>
        private Infragistics.Controls.Schedules.DateRecurrence EmptyRecurrenceInstance
        {
            get
            {
                if(_emptyRecurrenceInstance == null)
                {
                    _emptyRecurrenceInstance = new Infragistics.Controls.Schedules.DateRecurrence()
                        {
                            Frequency = Infragistics.Controls.Schedules.DateRecurrenceFrequency.Daily,
                        };
                }

                return _emptyRecurrenceInstance;
            }
        }

        internal bool? HasWorkingDays
        {
            get
            {
                if(_hasWorkingDaysCached == null)
                {
                    // A calendar with no DaysOfWeek counts as having no working days, which sends
                    // lookups to the weekday fallback.
                    if (_calendar.DaysOfWeek == null)
                    {
                        _hasWorkingDaysCached = false;
                    }
                    else
                    {
                        _hasWorkingDaysCached = _calendar.DaysOfWeek.HasWorkingDays;
                    }
                }

                // Declared nullable but never returns null, since the cache is filled just above.
                return _hasWorkingDaysCached.Value;
            }
        }

        public TimeZoneToken LocalToken
        {
            get { return _token; }
            set
            {
                // Only an actual change resets, because exception spans and cached day results
                // were computed in the previous time zone.
                if ( value != _token )
                {
                    _token = value;
                    this.Reset();
                }
            }
        }

        #region GetDefaultWorkWeekWorkingHours

        private IList< Infragistics.TimeRange > GetDefaultWorkWeekWorkingHours( DayOfWeek dayOfWeek )
        {
            // With no working days on the calendar its per-day settings are ignored, so weekdays
            // get the default ranges and weekends get none.
            if(this.HasWorkingDays == false)
            {
                return GetFallbackWorkingHours(dayOfWeek);
            }

            ScheduleDayOfWeek scheduleDayOfWeek = _calendar.DaysOfWeek[ dayOfWeek ];

            // A missing day entry or missing DaySettings ends in the same weekday fallback through
            // GetWorkWeekWorkingHours.
            return GetWorkWeekWorkingHours( null != scheduleDayOfWeek ? scheduleDayOfWeek.DaySettings : null, dayOfWeek );
        } 

        #endregion //GetDefaultWorkWeekWorkingHours	

	    #region GetExceptionWorkingHours
		
        /// <summary>
        /// Null means the exception day has no working time. Unlike GetWorkWeekWorkingHours,
        /// missing DaySettings gives null rather than the weekday fallback. IsWorkday false wins
        /// over any listed hours; explicit WorkingHours are consolidated; IsWorkday null with no
        /// hours gives null; IsWorkday true with no hours gives the default ranges.
        /// </summary>
        private static IList<TimeRange> GetExceptionWorkingHours(ProjectCalendarException exception)
        {
            DaySettings daySettings = exception.DaySettings;

            if(null == daySettings)
            {
                return null;
            }

            bool? isWorkingDay = daySettings.IsWorkday;

            if (isWorkingDay == false)
            {
                return null;
            }

            var workingHours = daySettings.WorkingHours;

            if(null != workingHours)
            {
                return workingHours.GetConsolidatedRanges();
            }

            if (isWorkingDay == null)
            {
                return null;
            }

            return ProjectCalendar.DefaultWorkingTimeRanges;
        }

        #endregion //GetExceptionWorkingHours

        #region GetFallbackWorkingHours

        /// <summary>
        /// Saturday and Sunday get null, meaning no working time; every other day gets
        /// ProjectCalendar.DefaultWorkingTimeRanges.
        /// </summary>
        private static IList<TimeRange> GetFallbackWorkingHours(DayOfWeek dayOfWeek)
        {
            if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday)
            {
                return null;
            }

            return ProjectCalendar.DefaultWorkingTimeRanges;
        } 

        #endregion //GetFallbackWorkingHours	

        #region GetWorkWeekWorkingHours

        /// <summary>
        /// Same decision order as GetExceptionWorkingHours except that null DaySettings falls back
        /// by day of week. For example, IsWorkday true with no WorkingHours yields the default
        /// ranges, while IsWorkday null with no WorkingHours yields null.
        /// </summary>
        private static IList< Infragistics.TimeRange> GetWorkWeekWorkingHours( DaySettings daySettings, DayOfWeek dayOfWeek )
        {
            if (null == daySettings)
            {
                return GetFallbackWorkingHours(dayOfWeek);
            }

            bool? isWorkingDay = daySettings.IsWorkday;

            if (isWorkingDay == false)
            {
                return null;
            }

            var workingHours = daySettings.WorkingHours;

            if (null != workingHours)
            {
                return workingHours.GetConsolidatedRanges();
            }

            if (isWorkingDay == null)
            {
                return null;
            }

            return ProjectCalendar.DefaultWorkingTimeRanges;

        } 

        #endregion //GetWorkWeekWorkingHours	

        #region OnCalendarPropertyChanged
        
        /// <summary>
        /// Static callback handed to the listener; it forwards to the instance overload of the
        /// owning cache.
        /// </summary>
        private static void OnCalendarPropertyChanged( CalendarWorkingTimeCacheBase owner, object dataItem, string property, object extraInfo )
		{
			owner.OnCalendarPropertyChanged( dataItem, property, extraInfo );
		}

        private void OnCalendarPropertyChanged(object dataItem, string property, object extraInfo)
        {
            // Changes are acted on only after GetWorkingHours has built the exception dictionary
            // since the last Reset.
            if (_resolvedExceptionRanges != null)
            {
                if (dataItem is ProjectCalendar)
                {
                    Debug.Assert((object)dataItem == this.Calendar);

                    // An empty property name is treated as a change to the whole calendar.
                    if (string.IsNullOrEmpty(property))
                    {
                        this.Reset();
                        return;
                    }

                    // Only these three calendar properties lead to a reset; any other calendar
                    // property is ignored.
                    switch (property)
                    {
                        case "DaysOfWeek":
                        case "Exceptions":
                        case "WorkWeeks":
                            this.Reset();
                            return;
                    }
                    return;
                }

                if (dataItem is ProjectCalendarWorkWeek || dataItem is ProjectCalendarException)
                {
                    // Any work week or exception property other than DisplayName can change the
                    // hours, so it resets.
                    if (property != "DisplayName")
                    {
                        this.Reset();
                        return;
                    }
                    return;
                }

                // A change from any other nested item resets unconditionally.
                this.Reset();
            }
        } 
        #endregion // OnCalendarPropertyChanged

        /// <summary>
        /// Null means no working time on that day. The first matching exception wins and its hours
        /// are returned, even when they are null and a work week also covers the date.
        /// </summary>
        protected IList<Infragistics.TimeRange> GetWorkingHours(DateTime date)
        {
            if (_resolvedExceptionRanges == null)
            {
                _resolvedExceptionRanges = new Dictionary<ProjectCalendarException, DateRange?>();
            }

            foreach (ProjectCalendarException exception in this._calendar.Exceptions)
            {
                DateRecurrenceCalculatorBase calculator = null;
                DateRange? rangeStored;

                if (_resolvedExceptionRanges.TryGetValue(exception, out rangeStored) == false)
                {
                    // get (once) the range and output a calculator that was created to calculate the range
                    rangeStored = this.GetExceptionDateRange(exception, out calculator);
                    _resolvedExceptionRanges[exception] = rangeStored;
                }

                // A null span, from a missing calculator or a rejected first occurrence, skips the
                // exception.
                if (rangeStored != null)
                {
                    DateRange rangeResolved = rangeStored.Value;

                    // The span only narrows candidates: with a weekly rule, for example, the span
                    // can contain the date without an occurrence on it, so the occurrence check
                    // below decides.
                    if (rangeResolved.Contains(date))
                    {
                        if (null == calculator)  // happens when was in dictionary but evaluated to null
                        {
                            // Rebuilds the calculator the same way GetExceptionDateRange does,
                            // since only the span was cached.
                            DateRecurrence rule = exception.Recurrence ?? this.EmptyRecurrenceInstance;

                            RecurrenceInfo recurrencesInfo = new RecurrenceInfo(rule, exception.DateRange.Start, TimeSpan.Zero, _token, this);
                            calculator = _recurrenceFactory.GetCalculator(recurrencesInfo);
                        }

                        if (null != calculator)
                        {
                            // Window from the date to the end of that day, converted to UTC to
                            // match the calculator's dates.
                            DateRange reccBound = new DateRange(date, ScheduleUtilities.GetNonInclusiveEnd(date.AddDays(1)));

                            var occurrences = calculator.GetOccurrences(ScheduleUtilities.ConvertToUtc(_token, reccBound));

                            if (occurrences.Any())
                            {
                                return GetExceptionWorkingHours(exception);
                            }
                        }
                    }
                }
            }

            foreach (ProjectCalendarWorkWeek workWeek in this._calendar.WorkWeeks)
            {
                // Work weeks are checked in collection order, and the first with DaysOfWeek whose
                // range contains the date is used.
                if (workWeek.DaysOfWeek != null && workWeek.DateRange.Contains(date))
                {
                    ScheduleDayOfWeek scheduleDayOfWeek = workWeek.DaysOfWeek[date.DayOfWeek];
                    DaySettings daySettings = scheduleDayOfWeek != null ? scheduleDayOfWeek.DaySettings : null;

                    if (null == daySettings)
                    {
                        // When that work week has no settings for this weekday the loop stops, so
                        // later work weeks are not consulted and the calendar's own days of week
                        // decide.
                        break;
                    }

                    return GetWorkWeekWorkingHours(daySettings, date.DayOfWeek);
                }
            }

            return GetDefaultWorkWeekWorkingHours(date.DayOfWeek);
        }

        /// <summary>
		/// Resets the date information cached in this instance.  This method should not be called by groups
		/// that derive from this class.  The base class will call this as required.
		/// </summary>
		protected virtual void ResetOverride()
		{
			// The base class has nothing extra to clear; overrides clear their own caches and are
			// run by Reset after the base fields are cleared.
			return;
		}

		/// <summary>
		/// Convenience overload that discards the calculator.
		/// </summary>
		public DateRange? GetExceptionDateRange(ProjectCalendarException exception)
		{
			DateRecurrenceCalculatorBase calculator;
			return this.GetExceptionDateRange(exception, out calculator);
		}

		/// <summary>
		/// Returns the local date span from the first to the last occurrence of the exception's
		/// rule, or null when the factory gives no calculator or the first occurrence starts before
		/// the search window. The calculator is passed out so GetWorkingHours can reuse it on first
		/// resolution.
		/// </summary>
		public DateRange? GetExceptionDateRange(ProjectCalendarException exception, out DateRecurrenceCalculatorBase calculator)
		{
			DateRecurrence rule = exception.Recurrence ?? this.EmptyRecurrenceInstance;

			DateRange range = exception.DateRange;

			var recurrencesInfo = new RecurrenceInfo(rule, range.Start, TimeSpan.Zero, _token, this);

			calculator = _recurrenceFactory.GetCalculator(recurrencesInfo);

			if (null != calculator )
			{
				// Count and Until replace the search end; otherwise the exception's own
				// DateRange.End bounds it. For example, a daily exception whose DateRange runs
				// from day 3 to day 5 with neither set has occurrences starting on days 3, 4 and
				// 5, so the span is day 3 to day 5.
				if (rule.Count>0 )
				{
					range.End = DateTime.MaxValue;  // if recurrence uses Count rule, we need to calculate till the end of the recc range
				}
				else if (rule.Until != null)
				{
					range.End = rule.Until.Value;
				}

                // convert the range into UTC to be in unison with the dates from the recurrence calculator,
                // we'll convert back dates from the resulting occurences
                DateRange reccBoundInUtc = ScheduleUtilities.ConvertToUtc(_token, range);

                var occurrences = calculator.GetOccurrences(reccBoundInUtc);

				var firstOccurrence = occurrences.FirstOrDefault();

				// first occurence contains the earliest date
				DateTime rangeStartInUtc = firstOccurrence.Start;

				// last occurence contains the most recent date
				DateTime rangeEndInUtc = occurrences.LastOrDefault().Start;

				// Rejects a first occurrence that starts before the UTC window start.
				if (rangeStartInUtc >= reccBoundInUtc.Start)
				{
                    DateTime rangeStart = ScheduleUtilities.ConvertFromUtc(_token, rangeStartInUtc);
                    DateTime rangeEnd = ScheduleUtilities.ConvertFromUtc(_token, rangeEndInUtc);
                    // Only date parts are kept, so the span ends at midnight on the day of the
                    // last occurrence.
                    return new DateRange(rangeStart.Date, rangeEnd.Date);
				}
			}

			return null;
		}

		/// <summary>
		/// Resets the cached information
		/// </summary>
		public void Reset()
		{
			// Base caches are cleared before ResetOverride so derived caches are emptied in the
			// same pass; CalendarVersion is then raised so dependents know the working time may
			// have changed.
			_resolvedExceptionRanges = null;
            _hasWorkingDaysCached = null;
			this.ResetOverride();
            this.OnPropertyChanged("CalendarVersion");
		}
	}
}
