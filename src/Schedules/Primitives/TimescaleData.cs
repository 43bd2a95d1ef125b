// What a timescale area shows of its timescale: for each visible band, the intervals that overlap the visible date
// range, kept up to date as the range, the anchor date, the calendar settings and the bands change. Written from
// its callers in src/ (TimescaleAreaBase.cs, TimescaleIntervalBasedGenerator.cs, TimescaleIntervalPanel.cs,
// GanttGenerators.cs, TimescaleBandPresenterAutomationPeer.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules.Primitives
{
	#region TimescaleData

	/// <summary>
	/// The band data of the visible bands of a timescale, for one timescale manager.
	/// </summary>
	internal class TimescaleData : IPropertyChangeListener
	{
		#region Member Variables

		private readonly TimescaleBase _timescale;
		private readonly TimescaleManager _manager;
		private readonly ObservableCollectionExtended<TimescaleBandData> _visibleBands;

		#endregion //Member Variables

		#region Constructor

		internal TimescaleData(TimescaleBase timescale, TimescaleManager manager)
		{
			CoreUtilities.ValidateNotNull(timescale, "timescale");
			CoreUtilities.ValidateNotNull(manager, "manager");

			_timescale = timescale;
			_manager = manager;
			_visibleBands = new ObservableCollectionExtended<TimescaleBandData>(false, true);

			timescale.VisibleBands.AddListener(this, true);
			this.VerifyVisibleBands();
		}

		#endregion //Constructor

		#region Properties

		internal TimescaleManager Manager
		{
			get { return _manager; }
		}

		internal TimescaleBase Timescale
		{
			get { return _timescale; }
		}

		/// <summary>
		/// Returns the data of the visible bands, in the order of the timescale's bands.
		/// </summary>
		internal IList<TimescaleBandData> VisibleBands
		{
			get { return _visibleBands; }
		}

		#endregion //Properties

		#region Methods

		private void VerifyVisibleBands()
		{
			IList<TimescaleBandBase> bands = _timescale.VisibleBands;

			if (_visibleBands.Select(d => d.Band).SequenceEqual(bands))
				return;

			var existing = _visibleBands.ToDictionary(d => d.Band);

			_visibleBands.BeginUpdate();

			try
			{
				_visibleBands.Clear();

				foreach (TimescaleBandBase band in bands)
				{
					TimescaleBandData data;

					if (!existing.TryGetValue(band, out data))
						data = new TimescaleBandData(band, _manager);

					_visibleBands.Add(data);
				}
			}
			finally
			{
				_visibleBands.EndUpdate();
			}
		}

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			if (dataItem == _timescale.VisibleBands && extraInfo is NotifyCollectionChangedEventArgs)
				this.VerifyVisibleBands();
		}

		#endregion //Methods
	}

	#endregion //TimescaleData

	#region TimescaleBandData

	/// <summary>
	/// A visible band of a timescale and its intervals within the visible date range of the manager.
	/// </summary>
	internal class TimescaleBandData : IPropertyChangeListener
	{
		#region Member Variables

		private readonly TimescaleBandBase _band;
		private readonly TimescaleManager _manager;
		private readonly TimescaleIntervalCollection _intervals;

		#endregion //Member Variables

		#region Constructor

		internal TimescaleBandData(TimescaleBandBase band, TimescaleManager manager)
		{
			_band = band;
			_manager = manager;
			_intervals = new TimescaleIntervalCollection();

			// the manager passes on the changes of the timescale's bands too
			manager.AddListener(this, true);
			this.VerifyIntervals();
		}

		#endregion //Constructor

		#region Properties

		internal TimescaleBandBase Band
		{
			get { return _band; }
		}

		/// <summary>
		/// Returns the intervals of the band that overlap the visible date range.
		/// </summary>
		internal TimescaleIntervalCollection Intervals
		{
			get { return _intervals; }
		}

		internal TimescaleManager Manager
		{
			get { return _manager; }
		}

		#endregion //Properties

		#region Methods

		// reset even when the intervals stay the same, so that the interval panels lay them out (and label them) again
		private void VerifyIntervals()
		{
			_intervals.Reset(_manager.GetIntervals(_band), TimescaleManager.GetAnchorDate(_manager, _band));
		}

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			if (dataItem == _manager)
			{
				switch (property)
				{
					case "VisibleDateRange":
					case "AnchorDate":
					case "TimescaleInfo":
						this.VerifyIntervals();
						break;
				}
			}
			else if (dataItem == _band && property == "IntervalsVersion")
			{
				this.VerifyIntervals();
			}
		}

		#endregion //Methods
	}

	#endregion //TimescaleBandData

	#region TimescaleIntervalCollection

	/// <summary>
	/// The intervals of a band, with the anchor date they were counted from; each reset is raised as one notification.
	/// </summary>
	internal class TimescaleIntervalCollection : ObservableCollectionExtended<DateRange>
	{
		internal TimescaleIntervalCollection()
			: base(false, true)
		{
		}

		internal DateTime AnchorDate { get; private set; }

		internal void Reset(IList<DateRange> intervals, DateTime anchorDate)
		{
			this.AnchorDate = anchorDate;
			this.BeginUpdate();

			try
			{
				this.Clear();

				foreach (DateRange interval in intervals)
					this.Add(interval);
			}
			finally
			{
				this.EndUpdate();
			}
		}
	}

	#endregion //TimescaleIntervalCollection
}
