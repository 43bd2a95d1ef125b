// The calendar settings that timescale intervals are computed and labelled with, and the description of one
// interval as an interval presenter shows it. Written from its callers in src/ (XamGantt.InvalidationAndProperties.cs, TimescaleAreaBase.cs,
// TimescaleIntervalPanel.cs, GanttTaskBarDragManager.cs, TimescaleIntervalPresenterAutomationPeer.cs).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Infragistics.Controls.Schedules.Primitives
{
	#region TimescaleInfo

	/// <summary>
	/// The culture, calendar and first day of the week of a timescale, and the date range of the project shown.
	/// </summary>
	internal class TimescaleInfo
	{
		#region Member Variables

		[ThreadStatic]
		private static TimescaleInfo _currentCulture;

		private readonly CultureInfo _culture;
		private readonly Calendar _calendar;
		private readonly DayOfWeek? _firstDayOfWeek;
		private readonly Dictionary<int, TimescaleUnitCalculator> _calculators = new Dictionary<int, TimescaleUnitCalculator>();

		#endregion //Member Variables

		#region Constructor

		/// <param name="firstDayOfWeek">The first day of a week; null for the culture's.</param>
		/// <param name="calendar">The calendar; null for the culture's.</param>
		/// <param name="culture">The culture; null for the current culture.</param>
		internal TimescaleInfo(DayOfWeek? firstDayOfWeek, Calendar calendar, CultureInfo culture)
		{
			_culture = culture ?? CultureInfo.CurrentCulture;
			_calendar = calendar ?? _culture.DateTimeFormat.Calendar;
			_firstDayOfWeek = firstDayOfWeek;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns an info for the current culture.
		/// </summary>
		internal static TimescaleInfo CurrentCulture
		{
			get
			{
				if (_currentCulture == null || _currentCulture._culture != CultureInfo.CurrentCulture)
					_currentCulture = new TimescaleInfo(null, null, CultureInfo.CurrentCulture);

				return _currentCulture;
			}
		}

		internal Calendar Calendar
		{
			get { return _calendar; }
		}

		internal CultureInfo Culture
		{
			get { return _culture; }
		}

		/// <summary>
		/// Gets or sets the finish of the project shown, in local time.
		/// </summary>
		internal DateTime Finish { get; set; }

		internal DayOfWeek? FirstDayOfWeek
		{
			get { return _firstDayOfWeek; }
		}

		/// <summary>
		/// Gets or sets the start of the project shown, in local time.
		/// </summary>
		internal DateTime Start { get; set; }

		#endregion //Properties

		#region Methods

		#region GetCalculator
		internal TimescaleUnitCalculator GetCalculator(TimescaleUnit unit, int unitCount)
		{
			int key = unitCount * 16 + (int)unit;
			TimescaleUnitCalculator calculator;

			if (!_calculators.TryGetValue(key, out calculator))
			{
				DateTimeFormatInfo format = _culture.DateTimeFormat;
				calculator = new TimescaleUnitCalculator(unit, unitCount, _calendar, format);
				calculator.Initialize(_calendar, format, _firstDayOfWeek, format.CalendarWeekRule);
				_calculators[key] = calculator;
			}

			return calculator;
		}
		#endregion //GetCalculator

		#endregion //Methods
	}

	#endregion //TimescaleInfo

	#region TimescaleIntervalInfo

	/// <summary>
	/// Describes the interval of a timescale band shown by a <see cref="TimescaleIntervalPresenter"/>.
	/// </summary>
	public class TimescaleIntervalInfo : PropertyChangeNotifier
	{
		#region Member Variables

		private TimescaleBandBase _band;
		private DateRange _interval;
		private DateTime _anchorDate;
		private string _text;
		private string _toolTipText;

		#endregion //Member Variables

		#region Constructor

		internal TimescaleIntervalInfo()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the date from which intervals of several units are counted.
		/// </summary>
		public DateTime AnchorDate
		{
			get { return _anchorDate; }
		}

		/// <summary>
		/// Returns the band of the interval.
		/// </summary>
		public TimescaleBandBase Band
		{
			get { return _band; }
		}

		/// <summary>
		/// Returns the dates of the interval.
		/// </summary>
		public DateRange Interval
		{
			get { return _interval; }
		}

		/// <summary>
		/// Returns the label of the interval.
		/// </summary>
		public string Text
		{
			get { return _text; }
		}

		/// <summary>
		/// Returns the full description of the interval's dates.
		/// </summary>
		public string ToolTipText
		{
			get { return _toolTipText; }
		}

		#endregion //Properties

		#region Methods

		#region Initialize
		internal void Initialize(TimescaleBandBase band, DateRange interval, DateTime anchorDate, TimescaleInfo timescaleInfo)
		{
			string text = null, toolTipText = null;

			if (band != null)
			{
				TimescaleInfo info = timescaleInfo ?? TimescaleInfo.CurrentCulture;
				CultureInfo culture = info.Culture;
				TimescaleUnit unit = band.UnitResolved;
				DateTime start = interval.Start;
				DateTime last = interval.End > start ? interval.End.AddTicks(-1) : start;
				int index = info.GetCalculator(unit, band.UnitCountResolved).GetIndex(start);

				text = string.Format(culture, band.FormatResolved, start, last, index);

				if (unit > TimescaleUnit.Days)
					toolTipText = string.Format(culture, "{0:g} - {1:t}", start, interval.End);
				else if (start.Date == last.Date)
					toolTipText = start.ToString("D", culture);
				else
					toolTipText = string.Format(culture, "{0:D} - {1:D}", start, last);
			}

			this.Set(ref _band, band, "Band");
			this.Set(ref _interval, interval, "Interval");
			this.Set(ref _anchorDate, anchorDate, "AnchorDate");
			this.Set(ref _text, text, "Text");
			this.Set(ref _toolTipText, toolTipText, "ToolTipText");
		}
		#endregion //Initialize

		#region Set
		private void Set<T>(ref T field, T value, string propertyName)
		{
			if (!EqualityComparer<T>.Default.Equals(field, value))
			{
				field = value;
				this.RaisePropertyChangedEvent(propertyName);
			}
		}
		#endregion //Set

		#endregion //Methods
	}

	#endregion //TimescaleIntervalInfo
}
