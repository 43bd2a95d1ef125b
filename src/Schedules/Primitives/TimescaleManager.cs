// Keeps the part of the time line that a timescale area shows: the visible date range, the horizontal scroll info
// over it and the timescale with its calendar settings. Written from its callers in src/ (TimescaleAreaBase.cs,
// XamGantt.*.cs and its GanttTimescaleManager, GanttTimescaleArea.cs, GanttTaskBarDragManager.cs, ...).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// The visible date range of a timescale area. Its left edge is the date at horizontal offset 0; the extent comes
	/// from the width of the area and the ticks per pixel that the area measured. The scroll info spans the visible
	/// range and the minimum range, with a viewport of room on each side, so that scrolling can go on past either end.
	/// Changes of the timescale, of its bands and of this object's properties are passed on to the listeners.
	/// </summary>
	internal class TimescaleManager : PropertyChangeNotifierExtended
	{
		#region Member Variables

		private const int MaxIntervals = 5000;

		private TimescaleBase _timescale;
		private TimescaleInfo _timescaleInfo;
		private DateTime _anchorDate = DateTime.Today;
		private DateRange? _minimumRange;
		private DateRange? _visibleDateRange;
		private readonly List<DateRange> _visibleRanges = new List<DateRange>();
		private readonly ReadOnlyCollection<DateRange> _visibleRangesReadOnly;
		private readonly ScrollInfo _scrollInfo;

		// the left edge asked for (scrolling, SetVisibleDateRange, ScrollTo); null to follow the anchor date
		private DateTime? _visibleStart;
		private long _requestedTicks;
		private double _viewportExtent;
		private double _ticksPerPixel;
		private DateTime _scrollStart;
		private bool _isSyncingScrollInfo;

		#endregion //Member Variables

		#region Constructor

		internal TimescaleManager()
		{
			_visibleRangesReadOnly = new ReadOnlyCollection<DateRange>(_visibleRanges);
			_scrollInfo = new ScrollInfo();
			_scrollInfo.AddListener(new PropertyChangeListener<TimescaleManager>(this, (owner, item, property, extra) => owner.OnScrollInfoChanged(property)), false);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the date from which intervals of several units are counted; until the view is scrolled, the
		/// visible range starts just before it.
		/// </summary>
		internal DateTime AnchorDate
		{
			get { return _anchorDate; }
			set
			{
				if (value != _anchorDate)
				{
					_anchorDate = value;
					this.OnPropertyChanged("AnchorDate");
					this.VerifyVisibleDateRange();
				}
			}
		}

		/// <summary>
		/// Gets or sets the dates that the scroll range always includes.
		/// </summary>
		internal DateRange? MinimumRange
		{
			get { return _minimumRange; }
			set
			{
				_minimumRange = value;
				this.VerifyScrollRange();
			}
		}

		/// <summary>
		/// Returns the horizontal scroll info, in pixels.
		/// </summary>
		internal ScrollInfo ScrollInfo
		{
			get { return _scrollInfo; }
		}

		internal TimescaleBase Timescale
		{
			get { return _timescale; }
			set
			{
				if (value != _timescale)
				{
					PropertyChangeListenerList.ManageListenerHelper(ref _timescale, value, this, true);
					this.OnPropertyChanged("Timescale");
					this.VerifyVisibleDateRange();
				}
			}
		}

		/// <summary>
		/// Gets or sets the calendar settings; null for those of the current culture.
		/// </summary>
		internal TimescaleInfo TimescaleInfo
		{
			get { return _timescaleInfo; }
			set
			{
				if (value != _timescaleInfo)
				{
					_timescaleInfo = value;
					this.OnPropertyChanged("TimescaleInfo");
					this.VerifyVisibleDateRange();
				}
			}
		}

		internal TimescaleInfo TimescaleInfoResolved
		{
			get { return _timescaleInfo ?? TimescaleInfo.CurrentCulture; }
		}

		/// <summary>
		/// Returns the dates shown, or null before the area was measured.
		/// </summary>
		internal DateRange? VisibleDateRange
		{
			get { return _visibleDateRange; }
		}

		/// <summary>
		/// Returns the visible range as a list (empty before the area was measured).
		/// </summary>
		internal IList<DateRange> VisibleRanges
		{
			get { return _visibleRangesReadOnly; }
		}

		#endregion //Properties

		#region Methods

		#region GetAnchorDate
		/// <summary>
		/// Returns the start of the interval of <paramref name="band"/> that holds the anchor date of the manager (or of
		/// today without a manager).
		/// </summary>
		internal static DateTime GetAnchorDate(TimescaleManager manager, TimescaleBandBase band)
		{
			DateTime anchor = manager != null ? manager._anchorDate : DateTime.Today;

			if (band == null)
				return anchor;

			return band.GetStart(anchor, anchor, manager != null ? manager.TimescaleInfoResolved : TimescaleInfo.CurrentCulture).Start;
		}
		#endregion //GetAnchorDate

		#region GetIntervals
		/// <summary>
		/// Returns the intervals of <paramref name="band"/> that overlap the visible range.
		/// </summary>
		internal List<DateRange> GetIntervals(TimescaleBandBase band)
		{
			var intervals = new List<DateRange>();

			if (band == null || _visibleDateRange == null)
				return intervals;

			DateRange visible = _visibleDateRange.Value;
			DateTime anchor = GetAnchorDate(this, band);
			TimescaleInfo info = this.TimescaleInfoResolved;
			DateRange interval = band.GetStart(visible.Start, anchor, info);

			while (intervals.Count < MaxIntervals)
			{
				intervals.Add(interval);

				if (interval.End >= visible.End)
					break;

				DateRange next = band.GetStart(interval.End, anchor, info);

				// stop at the end of the calendar
				if (next.End <= interval.End)
					break;

				interval = next.Start < interval.End ? new DateRange(interval.End, next.End) : next;
			}

			return intervals;
		}
		#endregion //GetIntervals

		#region GetSmallestRange
		/// <summary>
		/// Returns the interval of the timescale's smallest band that holds <paramref name="date"/>.
		/// </summary>
		internal DateRange? GetSmallestRange(DateTime date)
		{
			TimescaleBandBase band = _timescale != null ? _timescale.SmallestIntervalBand : null;

			if (band == null)
				return null;

			return band.GetStart(date, GetAnchorDate(this, band), this.TimescaleInfoResolved);
		}
		#endregion //GetSmallestRange

		#region GetTouchFirstIntervalWidth
		/// <summary>
		/// Returns the width, in pixels, of the first visible interval of the smallest band.
		/// </summary>
		internal double GetTouchFirstIntervalWidth()
		{
			if (_visibleDateRange == null || _ticksPerPixel <= 0)
				return 0;

			DateRange? range = this.GetSmallestRange(_visibleDateRange.Value.Start);

			return range == null ? 0 : (range.Value.End - range.Value.Start).Ticks / _ticksPerPixel;
		}
		#endregion //GetTouchFirstIntervalWidth

		#region InitializeExtents
		/// <summary>
		/// Takes the width of the area and its ticks per pixel. An infinite width keeps the extent of the range last
		/// asked for, or the current one.
		/// </summary>
		internal void InitializeExtents(double availableExtent, double ticksPerPixel)
		{
			if (double.IsInfinity(availableExtent) || double.IsNaN(availableExtent))
				availableExtent = _requestedTicks > 0 && ticksPerPixel > 0 ? _requestedTicks / ticksPerPixel : _viewportExtent;

			if (_visibleDateRange != null && _viewportExtent == availableExtent && _ticksPerPixel == ticksPerPixel)
				return;

			_viewportExtent = Math.Max(availableExtent, 0);
			_ticksPerPixel = ticksPerPixel;
			this.VerifyVisibleDateRange();
		}
		#endregion //InitializeExtents

		#region OnSubObjectPropertyChanged
		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			base.OnSubObjectPropertyChanged(sender, property, extraInfo);

			// a change of the bands changes the intervals that the scroll steps are taken from
			if (sender != this && property == "IntervalsVersion")
				this.VerifyScrollRange();
		}
		#endregion //OnSubObjectPropertyChanged

		#region ScrollTo
		/// <summary>
		/// Scrolls so that the interval holding <paramref name="date"/> is the first visible one
		/// (<paramref name="isStart"/>) or the last one.
		/// </summary>
		internal void ScrollTo(DateTime? date, bool isStart)
		{
			if (date == null)
				return;

			DateRange interval = this.GetSmallestRange(date.Value) ?? new DateRange(date.Value);

			_visibleStart = isStart
				? interval.Start
				: ProjectUtilities.DateFromTicks(interval.End.Ticks - (long)(_viewportExtent * _ticksPerPixel));

			this.VerifyVisibleDateRange();
		}
		#endregion //ScrollTo

		#region SetVisibleDateRange
		/// <summary>
		/// Scrolls so that the visible range starts at the start of <paramref name="range"/>; its length is used while
		/// the area has an infinite width. Null keeps the current range.
		/// </summary>
		internal void SetVisibleDateRange(DateRange? range)
		{
			if (range == null || range == _visibleDateRange)
				return;

			DateRange value = range.Value;
			value.Normalize();

			_visibleStart = value.Start;
			_requestedTicks = (value.End - value.Start).Ticks;
			this.VerifyVisibleDateRange();
		}
		#endregion //SetVisibleDateRange

		#region VerifyScrollRange
		/// <summary>
		/// Sets the scroll info from the visible range, the minimum range and the anchor date.
		/// </summary>
		internal void VerifyScrollRange()
		{
			if (_visibleDateRange == null || _ticksPerPixel <= 0)
				return;

			DateRange visible = _visibleDateRange.Value;
			DateRange bounds = _minimumRange ?? new DateRange(_anchorDate);
			long room = Math.Max((visible.End - visible.Start).Ticks, TimeSpan.TicksPerDay);

			_scrollStart = ProjectUtilities.DateFromTicks(ProjectUtilities.Min(visible.Start, bounds.Start).Ticks - room);
			DateTime scrollEnd = ProjectUtilities.DateFromTicks(ProjectUtilities.Max(visible.End, bounds.End).Ticks + room);

			double smallChange = this.GetTouchFirstIntervalWidth();
			double largeChange = 0;

			if (_timescale != null && _timescale.VisibleBands.Count > 0)
			{
				DateRange first = _timescale.VisibleBands[0].GetStart(visible.Start, GetAnchorDate(this, _timescale.VisibleBands[0]), this.TimescaleInfoResolved);
				largeChange = (first.End - first.Start).Ticks / _ticksPerPixel;
			}

			_isSyncingScrollInfo = true;

			try
			{
				_scrollInfo.Extent = (scrollEnd - _scrollStart).Ticks / _ticksPerPixel;
				_scrollInfo.Viewport = _viewportExtent;
				_scrollInfo.Offset = (visible.Start - _scrollStart).Ticks / _ticksPerPixel;

				if (smallChange > 0)
					_scrollInfo.SmallChange = smallChange;

				if (largeChange > 0)
					_scrollInfo.LargeChange = largeChange;
			}
			finally
			{
				_isSyncingScrollInfo = false;
			}
		}
		#endregion //VerifyScrollRange

		#region Private Methods

		// the interval of the smallest band before the one holding the anchor date
		private DateTime GetDefaultVisibleStart()
		{
			TimescaleBandBase band = _timescale != null ? _timescale.SmallestIntervalBand : null;

			if (band == null)
				return _anchorDate.Date;

			DateTime anchor = GetAnchorDate(this, band);
			DateTime start = band.GetStart(_anchorDate, anchor, this.TimescaleInfoResolved).Start;

			return start > DateTime.MinValue ? band.GetStart(start.AddTicks(-1), anchor, this.TimescaleInfoResolved).Start : start;
		}

		private void OnScrollInfoChanged(string property)
		{
			if (_isSyncingScrollInfo || property != "Offset" || _ticksPerPixel <= 0)
				return;

			_visibleStart = ProjectUtilities.DateFromTicks(_scrollStart.Ticks + (long)(_scrollInfo.Offset * _ticksPerPixel));
			this.VerifyVisibleDateRange();
		}

		private void VerifyVisibleDateRange()
		{
			DateRange? range = null;

			if (_ticksPerPixel > 0)
			{
				DateTime start = _visibleStart ?? this.GetDefaultVisibleStart();
				range = new DateRange(start, ProjectUtilities.DateFromTicks(start.Ticks + (long)Math.Round(_viewportExtent * _ticksPerPixel)));
			}

			if (range == _visibleDateRange)
			{
				this.VerifyScrollRange();
				return;
			}

			_visibleDateRange = range;
			_visibleRanges.Clear();

			if (range != null)
				_visibleRanges.Add(range.Value);

			this.VerifyScrollRange();
			this.OnPropertyChanged("VisibleDateRange");
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
