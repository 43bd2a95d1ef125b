/*
 * Lays out one task bar generator per task, starting at the row given by the whole part of the
 * vertical scroll offset. Measure walks the items from that row, reuses generators keyed by task
 * or creates new ones, writes each bar height into the desired-extents tracker, and stops once the
 * visible height exceeds the space available; generators not reused have their extent cleared and
 * are disposed. Arrange then stacks the measured generators top to bottom, shifting the first one
 * up by the fractional scroll part. One listener watches the timescale area, drag manager, item
 * list, minimum extents, project and view, and most changes end in OnBarInfoChanged, which marks
 * the layer dirty, invalidates measure and bumps the visible rows manager's task bar version.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Infragistics;
using Infragistics.Collections;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{

internal class GanttRowTaskGenerator : Infragistics.Controls.Primitives.ElementLayer<TimescaleAreaBase>
{
	#region Member Variables

    /// <summary>
    /// Row-based offset: the whole part is the index of the first task laid out, the fraction is
    /// how much of that row is scrolled off the top.
    /// </summary>
    private double                                                              _scrollPosition;
    /// <summary>
    /// Replaced on every measure pass by a dictionary holding only the tasks measured in that pass,
    /// and arrange walks it to know how far to lay out.
    /// </summary>
    private Dictionary<Infragistics.Controls.Schedules.IProjectTask, GanttTaskBarGeneratorBase>       _generators;
    private IList<Infragistics.Controls.Schedules.IProjectTask>                                       _items;
	/// <summary>
	/// Starts true so that property setters called from the constructor do not invalidate before
	/// the first measure; measure resets it to false.
	/// </summary>
	private bool																_isBarInfoDirty = true;
	private PropertyChangeListener<GanttRowTaskGenerator>						_itemsListener;
	/// <summary>
	/// Shared with the timescale area as its task row extents; receives each measured bar height
	/// and a null for each released task.
	/// </summary>
	private ExtentTracker<Infragistics.Controls.Schedules.IProjectTask>                               _desiredExtents;
	/// <summary>
	/// Per-task minimum heights taken from the grid rows; a missing or null entry counts as zero.
	/// </summary>
	private ExtentTracker<Infragistics.Controls.Schedules.IProjectTask>                               _minExtents;
    /// <summary>
    /// Created on the first measure and set as the view's clip; arrange sizes it to the layer.
    /// </summary>
    private RectangleGeometry                                                   _clipGeometry;
    private Infragistics.Controls.Schedules.ProjectView                                               _view;
	/// <summary>
	/// Incremented when the view or an area-wide display flag changes, so readers can tell that
	/// every bar's state may be stale.
	/// </summary>
	private int																	_globalTaskStateVersion;

    private Infragistics.Controls.Schedules.Project                                                   _project;
    /// <summary>
    /// Null until a measure pass runs with items; CanEditLinks reads null as false.
    /// </summary>
    private bool?                                                               _canEditLinks;
	#endregion //Member Variables	


	#region Constructor
	public GanttRowTaskGenerator( GanttTimescaleArea ganttArea, Infragistics.Controls.Primitives.ElementLayerInfo layerInfo )
		: base( ganttArea, new Infragistics.Controls.Primitives.XamlElementLayerView<TimescaleAreaBase>(), layerInfo )
	{ 
		// The static overload of OnSubObjectPropertyChanged forwards every notification to the
		// instance handler below.
		_itemsListener = new PropertyChangeListener<GanttRowTaskGenerator>( this, OnSubObjectPropertyChanged, false );
		_generators  = new Dictionary<Infragistics.Controls.Schedules.IProjectTask, GanttTaskBarGeneratorBase>();

		// These go through the property setters, which attach the listener; their OnBarInfoChanged
		// calls do nothing yet because the dirty flag starts true.
		this.DesiredExtents	= ganttArea.TaskRowDesiredExtents;
		this.MinExtents		= ganttArea.GridRowDesiredExtents;
		this.Items			= ganttArea.Items;
		this.ScrollPosition = ganttArea.VerticalScrollOffset;

		// Property changes of the area and of its drag manager reach OnSubObjectPropertyChanged
		// through this one listener.
		ganttArea.AddListener (_itemsListener, true);
        ganttArea.DragManager.AddListener(_itemsListener, true);
		VerifyView();
		VerifyProject();
	}
	#endregion

	#region Base class overrides

	#region ArrangeOverride

	/// <summary>
	/// Positions the child elements of the element layer based on the specified size.
	/// </summary>
	/// <param name="finalSize">Specifies the size available to this element</param>
	/// <returns>Describes the size given to the element layer.</returns>
	protected internal override Rect ArrangeOverride( Size finalSize )
	{
		// The full layer rectangle becomes the clip, while testRect grows to cover every bar
		// actually arranged and is what is returned.
		Rect resultRect = new Rect( 0, 0, finalSize.Width, finalSize.Height );
		Rect testRect = resultRect;

		Rect arrangeRect  = new Rect( 0, 0, finalSize.Width, 0 );

		if (null != _items)
		{
            // For an offset of 3.25, arranging starts at task 3 and that first row is pushed up by
            // a quarter of its height.
            int scrollPosition = (int)_scrollPosition;
            double fractionOffset = _scrollPosition % 1;

            HashSet<GanttTaskBarGeneratorBase> unvisitedGenerators = new HashSet<GanttTaskBarGeneratorBase>(_generators.Values);

            // The loop ends at the first task without a generator, which is the first task past
            // where the last measure stopped.
            for( int i = scrollPosition, count = _items.Count; i < count; ++i )
			{
				Infragistics.Controls.Schedules.IProjectTask task = _items[i];
				GanttTaskBarGeneratorBase generator;
				
				// if we don't have an element for an item which isn't measured then its
				// probably one which we are working on removing
				if ( !_generators.TryGetValue( task, out generator ) )
					break;

				unvisitedGenerators.Remove(generator);

				// Uses the same larger-of-minimum-and-desired height that measure adds to its
				// result, so rows line up with the grid rows.
				arrangeRect.Height = Math.Max( generator.MinHeight, generator.DesiredSize.Height ); 

                // With a first row 20 high and a fraction of 0.25, Y becomes -5 and the next row
                // starts at 15.
                if (i == scrollPosition)
                    arrangeRect.Y -= arrangeRect.Height * fractionOffset;

                Rect r = generator.Arrange( arrangeRect );
				testRect.Union( r );

				arrangeRect.Y += arrangeRect.Height;
			}

            // Generators that the loop did not reach are still arranged, but far above the layer,
            // where the clip keeps them from being seen.
            arrangeRect.Y = -10000;

            foreach(GanttTaskBarGeneratorBase generator in unvisitedGenerators)
            {
                arrangeRect.Height = Math.Max(generator.MinHeight, generator.DesiredSize.Height);

                generator.Arrange(arrangeRect);
            }
		}

        // Clipping to the layer hides the partly scrolled first row and the bars parked above it.
        _clipGeometry.Rect = resultRect;

        PanelHelper.ArrangeReleasedElements(this.ToView());

		return testRect;
	}

	#endregion //ArrangeOverride

	#region MeasureOverride

	/// <summary>
	/// Provides the behavior for the Measure pass of layout
	/// </summary>
	/// <param name="availableSize">The available size that this item should use to determine its desired size.</param>
	/// <returns>Size that component wishes to be based on the provided <paramref name="availableSize"/></returns>
	/// <remarks>
	/// <p class="body">
	/// The MeasureOverride method gets called so components can determine their DesiredSize as part of the layout cycle.
	/// </p>
	/// </remarks>
	/// <seealso cref="ArrangeOverride"/>
	/// <seealso cref="System.Windows.UIElement.Measure"/>
	/// <seealso cref="System.Windows.UIElement.Arrange"/>
	protected internal override Size MeasureOverride( Size availableSize )
	{
        // The clip is created here rather than in the constructor and is reused on later passes.
        if (null == _clipGeometry)
        {
            this.ToView().Clip = _clipGeometry = new RectangleGeometry();
        }

		// Unbounded height lets each bar report its natural height.
		Size availableSizeBar = new Size( availableSize.Width, Double.PositiveInfinity );

        Size resultSize = new Size();

        // The pass is skipped only when there are neither items nor generators; with no items but
        // old generators, all of them are released below.
        if (_generators.Count > 0 || null != _items)
        {
            // The old dictionary is the pool for reuse: whatever is still in it at the end was not
            // measured this pass.
            Dictionary<Infragistics.Controls.Schedules.IProjectTask, GanttTaskBarGeneratorBase> oldGenerators = _generators;
            _generators = new Dictionary<Infragistics.Controls.Schedules.IProjectTask, GanttTaskBarGeneratorBase>();

            if (null != _items)
            {
                int scrollPosition = (int)_scrollPosition;
                double fractionOffset = _scrollPosition % 1;

                // Tracks height actually on screen, so the first row counts only its unscrolled
                // part. With 100 available, rows 40 high and offset 2.5, rows 2 to 4 give 20, 60
                // and 100, and row 5 reaches 140 and ends the loop.
                double repeatHeight = 0.0;

                XamGantt gantt = this.GanttArea.Gantt;
                Project project = null != gantt ? gantt.Project : null;

                // Determine once whether the PredecessorsIdText and SuccessorsIdText columns
                // support editing so that the dependency links can be edited, instead of
                // checking it for every task below
                _canEditLinks = project != null 
                    && ProjectUtilities.CanEditColumn(project, gantt.Grid, gantt.ViewProviderResolved, project.AllTaskColumns["PredecessorsIdText"], null)
                    && ProjectUtilities.CanEditColumn(project, gantt.Grid, gantt.ViewProviderResolved, project.AllTaskColumns["SuccessorsIdText"], null);
                
                for (int i = scrollPosition, count = _items.Count; i < count; ++i)
                {
                    Infragistics.Controls.Schedules.IProjectTask task = _items[i];

                    GanttTaskBarGeneratorBase generator;

                    // Removing a reused generator from the old pool keeps it from being disposed
                    // at the end of the pass.
                    if (!oldGenerators.TryGetValue(task, out generator))
                    {
                        generator = new Infragistics.Controls.Schedules.Primitives.TypeSpecificTaskBarGenerator(this, task);
                    }
                    else
                    {
                        oldGenerators.Remove(task);
                    }

                    // The task is recorded before measuring so arrange can find it even if the
                    // loop breaks right after this row.
                    _generators[task] = generator;

                    double minHeight = 0.0;

                    if (null != _minExtents)
                    {
                        double? d = _minExtents[task];

                        minHeight = d != null ? (double)d : 0.0;
                    }

                    generator.MinHeight = minHeight;

                    // MinHeight is set first, so the generator knows its row's minimum while it
                    // measures.
                    Size taskBarSize = generator.Measure(availableSizeBar);

                    repeatHeight += taskBarSize.Height;

                    if (i == scrollPosition)
                        repeatHeight -= taskBarSize.Height * fractionOffset;


                    // Stores the bar's own height, not the larger value with the minimum, so the
                    // tracker reflects what the bar needs.
                    _desiredExtents[task] = taskBarSize.Height;

                    resultSize.Width = Math.Max(taskBarSize.Width, resultSize.Width);
                    resultSize.Height += Math.Max(taskBarSize.Height, minHeight);

                    // The row that crosses the bottom is still measured, so a partly visible last
                    // row gets a generator.
                    if (repeatHeight > availableSize.Height)
                        break;
                }
            }

            // release the generators of the items that are no longer measured
            foreach (GanttTaskBarGeneratorBase generator in oldGenerators.Values)
            {
                // Clearing the extent means the tracker stops reporting a height for a task that
                // no longer has a bar.
                _desiredExtents[generator.Task] = null;
                generator.Dispose();
            }
        }

		// From here on the next OnBarInfoChanged invalidates measure again.
		_isBarInfoDirty = false;

		// Clamped to the available size, even though arrange may still place bars beyond it.
		if (resultSize.Width > availableSize.Width)
			resultSize.Width = availableSize.Width;

		if (resultSize.Height > availableSize.Height)
			resultSize.Height = availableSize.Height;

		return resultSize;
	}

	#endregion //MeasureOverride

	#region OnDisposing

	/// <summary>
	/// Called when the item has been removed from its corresponding container.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();

        GanttTimescaleArea view = this.GanttArea;

		// Listeners are taken off every source they were added to; the project and view helpers
		// get null as the new value, which clears those fields.
		view.RemoveListener( _itemsListener );
        view.DragManager.RemoveListener(_itemsListener);

        ScheduleUtilities.ManageListenerHelper<Project>(ref _project, null, _itemsListener, true);
        ScheduleUtilities.ManageListenerHelper<ProjectView>(ref _view, null, _itemsListener, true);

        // Every live generator is disposed and the map emptied, so a later arrange lays out
        // nothing.
        foreach (GanttTaskBarGeneratorBase generator in _generators.Values)
            generator.Dispose();
        _generators.Clear();

		// Going through the setters detaches the listener from the item list.
		this.DesiredExtents	= null;
		this.MinExtents		= null;
		this.Items			= null;
	}

	#endregion //OnDisposing

	#endregion

    #region Properties


    #region CanEditLinks
    /// <summary>
    /// Gets a boolean indicating if the task links can be edited
    /// </summary>
    internal bool CanEditLinks
    {
        get
        {
            return _canEditLinks == true;
        }
    }
    #endregion //CanEditLinks

    #region ScrollPosition
    public double ScrollPosition
    {
        get
        {
            return _scrollPosition;
        }

        private set
        {
            // Tiny differences are ignored so that rounding in the scroll offset does not trigger
            // another layout.
            if (!CoreUtilities.AreClose(value, _scrollPosition))
            {
                _scrollPosition = value;

                this.OnBarInfoChanged();
            }
        }

    }
    #endregion //ScrollPosition

    #region GanttArea
    /// <summary>
    /// Returns the associated timescale area.
    /// </summary>
    internal GanttTimescaleArea GanttArea
    {
        // Null when the view model is not a GanttTimescaleArea.
        get { return this.ViewModel as GanttTimescaleArea; }
    }
    #endregion //GanttArea

    #region GlobalTaskStateVersion
    internal int GlobalTaskStateVersion
    {
        get { return _globalTaskStateVersion; }
    }
    #endregion //GlobalTaskStateVersion	

	#region Items
	public IList<Infragistics.Controls.Schedules.IProjectTask> Items
	{
		get { return _items; }
		private set
		{
			// The listener moves from the old list to the new one only when the list supports
			// change notifications; a list that doesn't is read at measure time only.
			if ( _items != value)
			{
				if ( _items is ISupportPropertyChangeNotifications )
					((ISupportPropertyChangeNotifications)_items).RemoveListener( _itemsListener );

				_items = value;

				if ( _items is ISupportPropertyChangeNotifications )
					((ISupportPropertyChangeNotifications)_items).AddListener( _itemsListener, true );

				this.OnBarInfoChanged();
			}
		}
	}
	#endregion //Items
	
	#region DesiredExtents
	private ExtentTracker<Infragistics.Controls.Schedules.IProjectTask> DesiredExtents
	{
		get { return _desiredExtents; }
		set
		{
			// No listener is attached here, because this tracker is only written to, never
			// watched.
			if ( value != _desiredExtents )
			{
				_desiredExtents = value;
			}
		}
    }
	#endregion //DesiredExtents	
	
    #region MinExtents
    private ExtentTracker<Infragistics.Controls.Schedules.IProjectTask> MinExtents
    {
        get { return _minExtents; }
        set
        {
            if (value != _minExtents)
            {
                // The helper moves the listener from the old tracker to the new one and stores the
                // new value, so changes to minimum heights trigger OnBarInfoChanged.
                ScheduleUtilities.ManageListenerHelper(ref _minExtents, value, _itemsListener, true);

                this.OnBarInfoChanged();
            }
        }
    }
    #endregion //MinExtents

    #region ProjectView
    public Infragistics.Controls.Schedules.ProjectView ProjectView
    {
        get{return _view;}
    }
    #endregion //ProjectView

    #endregion //Properties

	#region Methods

	#region BumpGlobalTaskStateVersion


    /// <summary>
    /// Used when a change may alter the look of every bar, not just one.
    /// </summary>
    private void BumpGlobalTaskStateVersion()
	{
		_globalTaskStateVersion++;

        // since this would cause a visual change we should invalidate
        this.OnBarInfoChanged();
	}
	#endregion //BumpGlobalTaskStateVersion	
	
	#region OnBarInfoChanged
	internal void OnBarInfoChanged()
	{
		// Only the first change after a measure does work; later calls are merged until
		// MeasureOverride clears the flag. That first call also bumps the visible rows manager's
		// task bar version so dependent layers can react.
		if ( !_isBarInfoDirty )
		{
			_isBarInfoDirty = true;
			this.InvalidateMeasure();

            ((GanttTimescaleArea)this.ViewModel).VisibleRowsManager.BumpTaskBarVersion();
		}
	}
	#endregion //OnBarInfoChanged	
	
	#region OnSubObjectPropertyChanged
	private void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
	{
		// Only collection changes of the current item list count here; other notifications from
		// the list fall through.
		if ( extraInfo is System.Collections.Specialized.NotifyCollectionChangedEventArgs && dataItem == _items)
		{
			this.OnBarInfoChanged();
		}
		else if ( dataItem == _minExtents )
		{
			this.OnBarInfoChanged();
		}
		else if ( dataItem == (object)this.ViewModel )
		{
			GanttTimescaleArea view = this.ViewModel as GanttTimescaleArea;

			switch( propertyName )
			{
				case "Project":
                    VerifyProject();
					break;
                // These need a new measure but do not set the dirty flag or bump the task bar
                // version.
                case "TaskBarRoundingBehavior":
                case "TaskBarHeight":
                case "LocalTimeZoneToken":
                case "TaskRowUnderMouse":
                case "TaskDependencyLineType":
                    InvalidateMeasure();
                    break;
				// Assigning through the setters re-attaches the listener and marks the bars dirty.
				case "GridRowDesiredExtents":
					this.MinExtents = view.GridRowDesiredExtents;
					break;
				case "Items":
					this.Items = view.Items;
					break;
				case "VerticalScrollOffset":
					this.ScrollPosition = view.VerticalScrollOffset;
					break;
				case "View":
					this.VerifyView();
					break;
				// Area-wide highlighting and visibility flags can change every bar, so the version
				// is bumped.
				case "AreCriticalTasksHighlighted":
				case "IsSlackVisible":
				case "AreSummaryTasksVisible":
					this.BumpGlobalTaskStateVersion();
					break;
            }
        }
        else if (dataItem is Project)
        {
            // A read-only or settings change can alter what each bar lets the user edit, so bars
            // are measured again.
            switch (propertyName)
            {
                case "TaskSettings":
                case "IsReadOnly":
                    InvalidateMeasure();
                    break;
            }
        }
        else if ( dataItem is ProjectTaskSettings )
        {
            switch (propertyName)
            {
                case "AllowDragTask":
                case "AllowDragMilestone":
                case "AllowDragSummary":
                case "AllowDragPercentComplete":
                case "AllowDragDeadline":
                case "AllowResizeTask":
                case "AllowResizeSummary":
                    InvalidateMeasure();
                    break;
            }
        }
        else if (dataItem is GanttTaskBarDragManager && propertyName == "DragInfo")
        {
            this.InvalidateMeasure();
        }
	}

	/// <summary>
	/// Matches the callback shape the listener expects and forwards to the instance method.
	/// </summary>
	private static void OnSubObjectPropertyChanged(GanttRowTaskGenerator owner, object dataItem, string propertyName, object extraInfo)
	{
		owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
	}

	#endregion //OnSubObjectPropertyChanged	
	
	#region VerifyProject

	private void VerifyProject()
	{
		GanttTimescaleArea view = this.ViewModel as GanttTimescaleArea;
        var project = view != null ? view.Project : null;

        // The helper moves the listener from the old project to the new one before measure is
        // invalidated.
        if (_project != project)
        {
            ScheduleUtilities.ManageListenerHelper<Project>(ref _project, project, _itemsListener, true);
            this.InvalidateMeasure();
        }
	}

    #endregion //VerifyProject	
    
    #region VerifyView
    private void VerifyView()
    {
		GanttTimescaleArea view = this.ViewModel as GanttTimescaleArea;
		ProjectView newView = view != null ? view.View : null;

        // A new view bumps the global version, unlike a new project, which only invalidates
        // measure.
        if (_view != newView)
        {
			ScheduleUtilities.ManageListenerHelper<ProjectView>( ref _view, newView, _itemsListener, true );

			this.BumpGlobalTaskStateVersion();
        }
    }
	#endregion //VerifyView	
    	#endregion //Methods
}

}
