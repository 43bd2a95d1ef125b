// The bands of a timescale: each divides time into intervals of a unit (times a count) and labels them with a
// format. Written from its callers in src/ (XamGantt.EventHandlersAndEvents.cs, TimescaleAreaBase.cs, GanttTaskBarDragManager.cs, ...).
using System;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	#region TimescaleBandBase

	/// <summary>
	/// A row of a <see cref="TimescaleBase"/>, dividing time into intervals of <see cref="UnitResolved"/> times
	/// <see cref="UnitCountResolved"/>.
	/// </summary>
	public abstract class TimescaleBandBase : PropertyChangeNotifier
	{
		#region Member Variables

		private int _intervalsVersion;

		#endregion //Member Variables

		#region Constructor

		internal TimescaleBandBase()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns a number that changes each time the intervals or their labels change.
		/// </summary>
		public int IntervalsVersion
		{
			get { return _intervalsVersion; }
		}

		/// <summary>
		/// Returns the unit of the intervals.
		/// </summary>
		public abstract TimescaleUnit UnitResolved { get; }

		/// <summary>
		/// Returns the number of units in an interval.
		/// </summary>
		public abstract int UnitCountResolved { get; }

		// composite format of an interval's label: {0} its start, {1} its last moment, {2} the unit's index
		internal abstract string FormatResolved { get; }

		// the approximate length of an interval, used to compare bands
		internal long NominalTicks
		{
			get { return GetNominalTicks(this.UnitResolved) * this.UnitCountResolved; }
		}

		#endregion //Properties

		#region Methods

		#region GetStart
		/// <summary>
		/// Returns the interval of this band that holds <paramref name="date"/>; intervals of several units are
		/// counted from <paramref name="anchorDate"/>.
		/// </summary>
		internal DateRange GetStart(DateTime date, DateTime anchorDate, TimescaleInfo timescaleInfo)
		{
			TimescaleUnitCalculator calculator = (timescaleInfo ?? TimescaleInfo.CurrentCulture).GetCalculator(this.UnitResolved, this.UnitCountResolved);
			TimeSpan offset;
			DateTime start = calculator.GetUnitStart(date, anchorDate, out offset).Add(offset);

			return new DateRange(start, calculator.AddUnits(start, true));
		}
		#endregion //GetStart

		#region GetNominalTicks
		internal static long GetNominalTicks(TimescaleUnit unit)
		{
			switch (unit)
			{
				case TimescaleUnit.Years: return TimeSpan.TicksPerDay * 365;
				case TimescaleUnit.HalfYears: return TimeSpan.TicksPerDay * 182;
				case TimescaleUnit.Quarters: return TimeSpan.TicksPerDay * 91;
				case TimescaleUnit.Months: return TimeSpan.TicksPerDay * 30;
				case TimescaleUnit.ThirdsOfMonths: return TimeSpan.TicksPerDay * 10;
				case TimescaleUnit.Weeks: return TimeSpan.TicksPerDay * 7;
				case TimescaleUnit.Days: return TimeSpan.TicksPerDay;
				case TimescaleUnit.Hours: return TimeSpan.TicksPerHour;
				case TimescaleUnit.Minutes: return TimeSpan.TicksPerMinute;
				default: return TimeSpan.TicksPerSecond;
			}
		}
		#endregion //GetNominalTicks

		#region OnIntervalsChanged
		/// <summary>
		/// Raises the change of <paramref name="propertyName"/> and of <see cref="IntervalsVersion"/>.
		/// </summary>
		protected void OnIntervalsChanged(string propertyName)
		{
			this.RaisePropertyChangedEvent(propertyName);
			_intervalsVersion++;
			this.RaisePropertyChangedEvent("IntervalsVersion");
		}
		#endregion //OnIntervalsChanged

		#endregion //Methods
	}

	#endregion //TimescaleBandBase

	#region TimescaleBand

	/// <summary>
	/// A band of a <see cref="Timescale"/> with a fixed <see cref="Unit"/>, <see cref="UnitCount"/> and label
	/// <see cref="Format"/>.
	/// </summary>
	public class TimescaleBand : TimescaleBandBase
	{
		#region Member Variables

		private TimescaleUnit _unit = TimescaleUnit.Days;
		private int _unitCount = 1;
		private string _format;

		#endregion //Member Variables

		#region Properties

		/// <summary>
		/// Gets or sets a composite format for the labels of the intervals: {0} is the start of the interval,
		/// {1} its last moment and {2} the index of the unit (e.g. the quarter or the week number). Null uses a
		/// default for the unit.
		/// </summary>
		public string Format
		{
			get { return _format; }
			set
			{
				if (value != _format)
				{
					_format = value;
					this.OnIntervalsChanged("Format");
				}
			}
		}

		/// <summary>
		/// Gets or sets the unit of the intervals. The default is Days.
		/// </summary>
		public TimescaleUnit Unit
		{
			get { return _unit; }
			set
			{
				if (value != _unit)
				{
					_unit = value;
					this.OnIntervalsChanged("Unit");
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of units in each interval. The default is 1.
		/// </summary>
		public int UnitCount
		{
			get { return _unitCount; }
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("value");

				if (value != _unitCount)
				{
					_unitCount = value;
					this.OnIntervalsChanged("UnitCount");
				}
			}
		}

		/// <summary>
		/// Returns <see cref="Unit"/>.
		/// </summary>
		public override TimescaleUnit UnitResolved
		{
			get { return _unit; }
		}

		/// <summary>
		/// Returns <see cref="UnitCount"/>.
		/// </summary>
		public override int UnitCountResolved
		{
			get { return _unitCount; }
		}

		internal override string FormatResolved
		{
			get
			{
				if (!string.IsNullOrEmpty(_format))
					return _format;

				switch (_unit)
				{
					case TimescaleUnit.Years: return "{0:yyyy}";
					case TimescaleUnit.HalfYears: return "H{2}";
					case TimescaleUnit.Quarters: return "Q{2}";
					case TimescaleUnit.Months: return "{0:MMM}";
					case TimescaleUnit.ThirdsOfMonths: return "{0:%d}";
					case TimescaleUnit.Weeks: return "{0:d}";
					case TimescaleUnit.Days: return "{0:ddd d}";
					case TimescaleUnit.Hours: return "{0:%H}";
					case TimescaleUnit.Minutes: return "{0:mm}";
					default: return "{0:ss}";
				}
			}
		}

		#endregion //Properties

		#region ToString
		/// <summary>
		/// Returns the unit and, when more than one, the unit count.
		/// </summary>
		public override string ToString()
		{
			return _unitCount == 1 ? _unit.ToString() : _unitCount.ToString(System.Globalization.CultureInfo.CurrentCulture) + " " + _unit.ToString();
		}
		#endregion //ToString
	}

	#endregion //TimescaleBand
}
