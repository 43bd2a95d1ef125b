/*
 * Shades the stretches of the timeline that fall outside working time. On each measure, the base
 * generator finds the visible band that matches the timescale's smallest interval band. It then
 * asks a subclass either for the exact non-working ranges or, interval by interval, whether any
 * working time exists, and maps the answers onto a pool of NonWorkingTimeArea children that is
 * reused by index and trimmed afterwards. Arrange turns each element's date range into a pixel
 * position through the timescale area. The Gantt subclass answers both questions from the
 * project's day calendar cache, converting between the area's time zone and the project's time
 * zone when they differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Schedules;
using System.Windows;
using Infragistics.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Specialized;
using Infragistics.Collections;
using System.Collections;
using Infragistics.Controls.Schedules.Primitives;


namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Subclasses decide what counts as working time. This class owns the element pool, the clip
    /// and the listeners on the smallest band, and picks between exact-hours shading and
    /// whole-interval shading from the highlight style.
    /// </summary>
    internal abstract class NonWorkingTimeGenerator : TimescaleIntervalBasedGenerator
    {
        #region Member Variables

        /// <summary>
        /// Band data whose intervals drive the shading; replace it only through SmallestBand so the
        /// listeners move with it.
        /// </summary>
        private TimescaleBandData _smallestBand;
        /// <summary>
        /// Every entry is also a child of the view. MeasureOverride reuses entries by index and
        /// removes those past the count it used, so after a measure every entry holds a current
        /// range.
        /// </summary>
        private List<NonWorkingTimeArea> _elements;
        /// <summary>
        /// Created lazily on the first measure and assigned to the view's Clip. ArrangeOverride
        /// sets its Rect, so arrange must not run before the first measure.
        /// </summary>
        private RectangleGeometry _clipGeometry;
        /// <summary>
        /// None turns shading off and ActualNonWorkingHours asks for exact ranges. Any other value
        /// shades whole band intervals that contain no working time.
        /// </summary>
        private NonWorkingTimeHighlightStyle _nonWorkingTimeHighlightStyle;
        /// <summary>
        /// The area's time zone, mirrored here so that a change starts a new measure.
        /// </summary>
        private TimeZoneToken _localTimeZoneToken;

        #endregion //Member Variables

        #region Constructor

        public NonWorkingTimeGenerator( TimescaleAreaBase timescaleArea, ElementLayerInfo layerInfo )
            : base( timescaleArea, layerInfo )
        {
            _elements = new List<NonWorkingTimeArea>();
            // Set through the property, so measure is invalidated only when the area's token
            // differs from the initial null.
            this.LocalToken = timescaleArea.LocalTimeZoneToken;
        }
        #endregion //Constructor

        #region Abstract methods

        /// <summary>
        /// Receives the band intervals after DateRange.CombineRanges and returns the non-working
        /// ranges in the area's time zone; a null result produces no elements.
        /// </summary>
        protected abstract IList<DateRange> GetNonWorkingTimes( IList<DateRange> ranges );

        /// <summary>
        /// A false result makes the whole interval shaded, merged with adjacent shaded intervals.
        /// </summary>
        protected abstract bool HasWorkingTime( DateRange interval );

        #endregion //Abstract methods

        #region Base class overrides

            #region ArrangeOverride
        /// <summary>
        /// Places each element from its date range alone, so a change that only moves positions
        /// needs arrange and not a new measure. The returned rect is the full final size unioned
        /// with every placed element.
        /// </summary>
        protected internal override Rect ArrangeOverride( Size finalSize )
        {
            TimescaleAreaBase area = this.ViewModel;
            Rect clipRect = new Rect( 0d, 0d, finalSize.Width, finalSize.Height );
            Rect arrangedRect = clipRect;
            Rect elementRect = new Rect( 0d, 0d, 0d, finalSize.Height );

            for ( int i = _elements.Count - 1; i >= 0; i-- )
            {
                NonWorkingTimeArea element = _elements[i];
                DateRange range = element.DateRange;
                // When no position is available for the range, the element is moved out of view
                // instead of keeping a stale placement.
                ItemPosition? position = area.GetPosition( range, 0d, true );

                if ( !position.HasValue )
                {
                    PanelHelper.ArrangeOutOfView( element );
                }
                else
                {
                    // Only X and Width vary per element; every element spans the full final
                    // height.
                    elementRect.X = position.Value.Start;
                    elementRect.Width = position.Value.Extent;
                    element.Arrange( elementRect );
                    // Elements can reach past the final size, so the union can be larger; the clip
                    // geometry set below hides anything outside the final size.
                    arrangedRect.Union( elementRect );
                }
            }

            _clipGeometry.Rect = clipRect;
            PanelHelper.ArrangeReleasedElements( this.ToView() );

            return arrangedRect;
        }
            #endregion //ArrangeOverride

            #region MeasureOverride
        /// <summary>
        /// Rebuilds the element pool from the smallest band's intervals and returns an empty size,
        /// so the generator itself asks for no space. Each element is measured at its own pixel
        /// width.
        /// </summary>
        protected internal override Size MeasureOverride( Size availableSize )
        {
            // The clip is created once here, and ArrangeOverride depends on it already existing.
            if ( _clipGeometry == null )
                this.ToView().Clip = _clipGeometry = new RectangleGeometry();

            // Resolving the band on every measure also moves the listeners when the visible bands
            // have changed.
            this.VerifySmallestBand();

            Size measureSize = availableSize;
            TimescaleBandData band = this.SmallestBand;
            TimescaleAreaBase area = this.ViewModel;
            int elementCount = 0;
            NonWorkingTimeHighlightStyle style = _nonWorkingTimeHighlightStyle;

            // With no matching band, or with style None, elementCount stays 0 and the cleanup loop
            // below removes every element.
            if ( band != null && style != NonWorkingTimeHighlightStyle.None )
            {
                if ( style == NonWorkingTimeHighlightStyle.ActualNonWorkingHours )
                {
                    DateRange[] combinedRanges = DateRange.CombineRanges( new ICollection<DateRange>[] { band.Intervals } );
                    // Each returned range gets its own element, in the order the subclass returns
                    // them.
                    IList<DateRange> nonWorkingTimes = this.GetNonWorkingTimes( combinedRanges );

                    if ( nonWorkingTimes != null )
                    {
                        foreach ( DateRange range in nonWorkingTimes )
                        {
                            NonWorkingTimeArea element = this.GetNextElement( elementCount );
                            element.DateRange = range;
                            elementCount++;
                        }
                    }
                }
                else
                {
                    // adjacent intervals without working time share one element
                    DateRange? previousRange = null;

                    // Example: Saturday and Sunday intervals with no working time, then a Monday
                    // interval with working time. Saturday takes a new element, Sunday reuses it
                    // and moves its start back to Saturday's start, and Monday clears
                    // previousRange so the next gap starts a new element.
                    foreach ( DateRange interval in band.Intervals )
                    {
                        if ( this.HasWorkingTime( interval ) )
                        {
                            previousRange = null;
                            continue;
                        }

                        DateRange range = interval;
                        NonWorkingTimeArea element;

                        // Merging needs exact adjacency: a gap between the intervals, or a working
                        // interval between them, starts a new element.
                        if ( previousRange.HasValue && previousRange.Value.End == interval.Start )
                        {
                            // elementCount is at least 1 here, because previousRange is set only
                            // after an element has been taken.
                            element = _elements[elementCount - 1];
                            range.Start = previousRange.Value.Start;
                        }
                        else
                        {
                            element = this.GetNextElement( elementCount );
                            elementCount++;
                        }

                        previousRange = range;
                        element.DateRange = range;
                    }
                }

                for ( int i = 0; i < elementCount; i++ )
                {
                    NonWorkingTimeArea element = _elements[i];
                    DateRange range = element.DateRange;
                    // Each element is measured at its current pixel extent and at the full
                    // available height; a range with no position is measured at zero width.
                    ItemPosition? position = area.GetPosition( range, 0d, true );

                    if ( position.HasValue )
                        measureSize.Width = position.Value.Extent;
                    else
                        measureSize.Width = 0d;

                    element.Measure( measureSize );
                }
            }

            // remove the elements that are no longer used
            for ( int i = _elements.Count - 1; i >= elementCount; i-- )
            {
                NonWorkingTimeArea element = _elements[i];
                // Walking from the end keeps RemoveAt from shifting indices that are still to be
                // visited; each unused entry leaves both the pool and the view's children.
                _elements.RemoveAt( i );
                this.ToView().Children.Remove( element );
            }

            return new Size();
        }
            #endregion //MeasureOverride

            #region OnSubObjectPropertyChanged
        protected override void OnSubObjectPropertyChanged( object dataItem, string propertyName, object extraInfo )
        {
            base.OnSubObjectPropertyChanged( dataItem, propertyName, extraInfo );

            // A structural change to the band list, or a new intervals version on the band, can
            // change which ranges are shaded, so both start a measure. A change reported by a date
            // range list only needs positions recomputed.
            if ( dataItem is IList<TimescaleBandData> )
            {
                if ( extraInfo is NotifyCollectionChangedEventArgs )
                    this.InvalidateMeasure();
            }
            else if ( dataItem is TimescaleBand )
            {
                if ( propertyName == "IntervalsVersion" )
                    this.InvalidateMeasure();
            }
            else if ( dataItem is IList<DateRange> )
            {
                this.InvalidateArrange();
            }
            else if ( dataItem is TimescaleAreaBase && propertyName == "LocalTimeZoneToken" )
            {
                // Routed through LocalToken so that only a real change invalidates measure.
                this.LocalToken = ( (TimescaleAreaBase)dataItem ).LocalTimeZoneToken;
            }
        }
            #endregion //OnSubObjectPropertyChanged

            #region Dispose
        public override void Dispose()
        {
            base.Dispose();

            // Setting null detaches the listeners on the band and on its intervals.
            this.SmallestBand = null;
        }
            #endregion //Dispose

        #endregion //Base class overrides

        #region Properties

            #region Protected

        protected TimeZoneToken LocalToken
        {
            get { return _localTimeZoneToken; }
            set
            {
                if ( value != _localTimeZoneToken )
                {
                    _localTimeZoneToken = value;
                    this.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// A new style invalidates measure, because the modes build different element sets.
        /// </summary>
        protected NonWorkingTimeHighlightStyle NonWorkingTimeHighlightStyle
        {
            get { return _nonWorkingTimeHighlightStyle; }
            set
            {
                if ( value != _nonWorkingTimeHighlightStyle )
                {
                    _nonWorkingTimeHighlightStyle = value;
                    this.InvalidateMeasure();
                }
            }
        }

            #endregion //Protected

            #region Private

        /// <summary>
        /// The setter removes the listener from the old band and its intervals before attaching it
        /// to the new ones, so at most one band is listened to at a time.
        /// </summary>
        private TimescaleBandData SmallestBand
        {
            get { return _smallestBand; }
            set
            {
                if ( value != _smallestBand )
                {
                    if ( _smallestBand != null )
                    {
                        ScheduleUtilities.RemoveListener( (ISupportPropertyChangeNotifications)_smallestBand.Band, this.SubObjectListener );
                        ScheduleUtilities.RemoveListener( (ISupportPropertyChangeNotifications)_smallestBand.Intervals, this.SubObjectListener );
                    }

                    _smallestBand = value;

                    if ( _smallestBand != null )
                    {
                        ScheduleUtilities.AddListener( (ISupportPropertyChangeNotifications)_smallestBand.Band, this.SubObjectListener, true );
                        ScheduleUtilities.AddListener( (ISupportPropertyChangeNotifications)_smallestBand.Intervals, this.SubObjectListener, true );
                    }
                }
            }
        }

            #endregion //Private

        #endregion //Properties

        #region Methods

            #region GetNextElement
        /// <summary>
        /// Callers pass consecutive indices starting at 0, so a new element is always appended at
        /// the end and pool positions match the measure's running count.
        /// </summary>
        private NonWorkingTimeArea GetNextElement( int elementIndex )
        {
            NonWorkingTimeArea element;

            if ( elementIndex < _elements.Count )
            {
                element = _elements[elementIndex];
            }
            else
            {
                element = new NonWorkingTimeArea();
                _elements.Add( element );
                this.ToView().Children.Add( element );
            }

            return element;
        }
            #endregion //GetNextElement

            #region VerifySmallestBand
        /// <summary>
        /// Picks the visible band data whose Band is the timescale's smallest interval band. When
        /// there are no bands, no timescale or no match, the smallest band becomes null and nothing
        /// is shaded.
        /// </summary>
        private void VerifySmallestBand()
        {
            TimescaleBandData smallestBand = null;
            IList<TimescaleBandData> bands = this.VisibleBands;
            TimescaleBase timescale = this.ViewModel.Timescale;

            if ( bands != null && timescale != null )
            {
                TimescaleBandBase smallestIntervalBand = timescale.SmallestIntervalBand;

                foreach ( TimescaleBandData bandData in bands )
                {
                    if ( bandData.Band == smallestIntervalBand )
                    {
                        smallestBand = bandData;
                        break;
                    }
                }
            }

            this.SmallestBand = smallestBand;
        }
            #endregion //VerifySmallestBand

        #endregion //Methods
    }

    /// <summary>
    /// Answers the working-time questions from the project calendar cache exposed by the Gantt
    /// timescale area.
    /// </summary>
    internal class GanttNonWorkingTimeGenerator : NonWorkingTimeGenerator
    {
        #region Member Variables

        /// <summary>
        /// Kept so that a listener stays attached to the cache and CalendarVersion changes reach
        /// OnSubObjectPropertyChanged; the queries below read the area's current cache instead.
        /// </summary>
        private DayCalendarWorkingTimeCache _projectWorkingTimeCache;

        #endregion //Member Variables

        #region Constructor

        public GanttNonWorkingTimeGenerator( GanttTimescaleArea ganttArea, ElementLayerInfo layerInfo )
            : base( ganttArea, layerInfo )
        {
            // Starting values only; later changes arrive through OnSubObjectPropertyChanged.
            this.NonWorkingTimeHighlightStyle = ganttArea.NonWorkingTimeHighlightStyle;
            this.ProjectWorkingTimeCache = ganttArea.ProjectWorkingTimeCache;
        }
        #endregion //Constructor

        #region Base class overrides

            #region GetNonWorkingTimes
        /// <summary>
        /// For each range, walks the project-calendar days from the start date and emits the gaps
        /// before, between and after that day's working times. Each gap is clipped to the range,
        /// converted back to the area's zone and merged by the aggregate. Example: working times of
        /// 8:00–12:00 and 13:00–17:00 give gaps of 0:00–8:00, 12:00–13:00 and 17:00–24:00. Returns
        /// null when there is no cache or no ranges.
        /// </summary>
        protected override IList<DateRange> GetNonWorkingTimes( IList<DateRange> ranges )
        {
            DayCalendarWorkingTimeCache cache = this.Gantt.ProjectWorkingTimeCache;
            if ( cache != null && ranges != null )
            {
                TimeZoneToken projectToken = this.Gantt.ProjectLocalToken;
                // Conversion is skipped when either token is null or both tokens are the same, so
                // ranges stay in the area's zone.
                bool useTokens = this.LocalToken != projectToken &&
                    projectToken != null && this.LocalToken != null;

                // keep track of the merged time ranges (multiple cons days,
                // could have adjacent working times)
                AggregateTimeRange aggregate = new AggregateTimeRange();
                foreach ( DateRange timescaleRange in ranges )
                {
                    // we need to get the non-working times relative
                    // to the project working times. if those are different
                    // than the scheduler timezone, convert to project
                    // first and then convert the ranges back
                    DateRange projectInterval = timescaleRange;

                    if (useTokens)
                    {
                        projectInterval = ScheduleUtilities.ConvertToUtc(this.LocalToken, projectInterval);
                        projectInterval = ScheduleUtilities.ConvertFromUtc(projectToken, projectInterval);
                    }                    

                    // Starting at midnight of the first date also handles a range that begins
                    // mid-day, because the gaps are clipped to the range later.
                    DateTime curDate = projectInterval.Start.Date;

                    do
                    {
                        IList<Infragistics.TimeRange> projectDayWorkingTimes = cache.GetWorkingTimes( curDate );

                        // No working times for the day should mean the entire day
                        // is a non-working time.
                        if (projectDayWorkingTimes == null ||
                            projectDayWorkingTimes.Count == 0)
                        {
                            DateRange dayRange = new DateRange(curDate, curDate.AddDays(1));
                            this.AddProjectRangeToAggregate(useTokens, aggregate, ref projectInterval, ref dayRange);
                        }
                        else
                        {
                            // lastEndTime starts at midnight, so the first gap runs from the start
                            // of the day to the first working start.
                            DateTime lastEndTime = curDate;
                            foreach ( Infragistics.TimeRange temp in projectDayWorkingTimes )
                            {
                                // Normalize the timespan
                                temp.Normalize();
                                DateRange dayRange = new DateRange( lastEndTime, curDate.Add( temp.Start ) );
                                                                
                                this.AddProjectRangeToAggregate(useTokens, aggregate, ref projectInterval, ref dayRange);
                                lastEndTime = curDate.Add( temp.End );
                            }

                            // A trailing gap is added only when the last working time ends on the
                            // same date. A working time that ends at 24:00 moves lastEndTime to
                            // the next date, so that day gets no gap after it.
                            if (lastEndTime.Date == curDate)
                            {
                                DateRange dayRange = new DateRange(lastEndTime, curDate.AddDays(1));
                                
                                this.AddProjectRangeToAggregate(useTokens, aggregate, ref projectInterval, ref dayRange);
                            }
                        }

                        // The do-while visits the start day even for an empty range. It stops once
                        // the next midnight reaches the range end, so a range ending exactly at
                        // midnight does not visit the following day.
                        curDate = curDate.AddDays( 1 );
                    }
                    while ( curDate < projectInterval.End);
                }

                return aggregate.CombinedRanges;
            }

            return null;
        }
        #endregion //GetNonWorkingTimes

        #region HasWorkingTime
        /// <summary>
        /// Returns true as soon as any working time on a project-calendar day overlaps the
        /// interval, checking each day from the interval's start date. Without a cache, every
        /// interval counts as working, so nothing is shaded in this mode.
        /// </summary>
        protected override bool HasWorkingTime( DateRange interval )
        {
            DayCalendarWorkingTimeCache cache = this.Gantt.ProjectWorkingTimeCache;
            if ( cache == null )
                return true;

            // we need to get the non-working times relative
            // to the project working times. if those are different
            // than the scheduler timezone, convert to project
            // first and then convert the ranges back
            TimeZoneToken projectToken = this.Gantt.ProjectLocalToken;
            bool useTokens = this.LocalToken != projectToken &&
                projectToken != null && this.LocalToken != null;

            DateRange projectInterval = interval;

            if (useTokens)
            {
                projectInterval = ScheduleUtilities.ConvertToUtc(this.LocalToken, projectInterval);
                projectInterval = ScheduleUtilities.ConvertFromUtc(projectToken, projectInterval);
            }

            DateTime curDate = projectInterval.Start.Date;

            do
            {
                IList<Infragistics.TimeRange> projectDayWorkingTimes = cache.GetWorkingTimes( curDate );

                // A null list means the day has no working time, so that day cannot make the
                // result true.
                if ( projectDayWorkingTimes != null )
                {
                    foreach ( Infragistics.TimeRange temp in projectDayWorkingTimes )
                    {
                        // Normalize the timespan
                        temp.Normalize(); 
                        DateRange dayRange = new DateRange( curDate.Add( temp.Start ), curDate.Add( temp.End ) );
                        if ( dayRange.IntersectsWithExclusive( projectInterval ) )
                            return true;
                    }
                }

                curDate = curDate.AddDays( 1 );
            }
            // evaluate through the period that overlaps the end of the range
            while (curDate < projectInterval.End);

            return false;
        }

        #endregion //HasWorkingTime

        #region OnSubObjectPropertyChange
        /// <summary>
        /// Style and cache changes go through the property setters, which invalidate measure only
        /// on a real change. A new project time zone moves every converted range, and a new
        /// CalendarVersion on the cache means the working times changed, so both start a new
        /// measure.
        /// </summary>
        protected override void OnSubObjectPropertyChanged( object dataItem, string propertyName, object extraInfo )
        {
            base.OnSubObjectPropertyChanged( dataItem, propertyName, extraInfo );

            if (dataItem is GanttTimescaleArea)
            {
                GanttTimescaleArea gantt = dataItem as GanttTimescaleArea;

                switch (propertyName)
                {
                    case "NonWorkingTimeHighlightStyle":
                        this.NonWorkingTimeHighlightStyle = gantt.NonWorkingTimeHighlightStyle;
                        break;
                    case "ProjectWorkingTimeCache":
                        this.ProjectWorkingTimeCache = gantt.ProjectWorkingTimeCache;
                        break;
                    case "ProjectLocalToken":
                        this.InvalidateMeasure();
                        break;
                }
            }
            else if ( dataItem is DayCalendarWorkingTimeCache )
            {
                switch ( propertyName )
                {
                    case "CalendarVersion":
                        this.InvalidateMeasure();
                        break;
                }
            }
        }
        #endregion //OnSubObjectPropertyChange
        

        #endregion //Base class overrides


        #region Properties

            #region Private

        private GanttTimescaleArea Gantt
        {
            // Null when the view model is not a GanttTimescaleArea.
            get { return this.ViewModel as GanttTimescaleArea; }
        }

        private DayCalendarWorkingTimeCache ProjectWorkingTimeCache
        {
            get { return _projectWorkingTimeCache; }
            set
            {
                if ( value != _projectWorkingTimeCache )
                {
                    // Moves the listener from the old cache to the new one and stores the new
                    // value in the field.
                    ScheduleUtilities.ManageListenerHelper<DayCalendarWorkingTimeCache>( ref _projectWorkingTimeCache, value, this.SubObjectListener, true );
                    this.InvalidateMeasure();
                }
            }
        }

            #endregion //Private

        #endregion //Properties

        #region Methods

        #region AddProjectRangeToAggregate
        // We need to avoid extraneous allocations here as since this is
        // called as we're measuring a timeline in all likelihood.
        //
        private void AddProjectRangeToAggregate(bool useTokens, AggregateTimeRange aggregate, ref DateRange projectInterval, ref DateRange tempRange)
        {
            // Intersect changes tempRange in place, which is why it is passed by ref;
            // projectInterval is never modified. Gaps are clipped in the project zone, and only
            // non-empty pieces are converted back, so the aggregate receives ranges in the area's
            // zone.
            tempRange.Intersect(projectInterval);

            if (!tempRange.IsEmpty)
            {
                if (useTokens)
                {
                    tempRange = ScheduleUtilities.ConvertToUtc(this.Gantt.ProjectLocalToken, tempRange);
                    tempRange = ScheduleUtilities.ConvertFromUtc(this.LocalToken, tempRange);
                }

                aggregate.Add(tempRange);
            }
        }
        #endregion //AddProjectRangeToAggregate

        #endregion //Methods
    }
}
