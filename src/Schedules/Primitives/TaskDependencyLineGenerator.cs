using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics;
using Infragistics.Collections;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{

    /// <summary>
    /// Role: Displays Task dependencies for an XamGantt. Responsible for measuring the location of
    /// task dependency lines and delegates the arrangement of the dependency lines to its Link Objects.
    /// </summary>
internal class TaskDependencyLineGenerator : Infragistics.Controls.Primitives.ElementLayer<TimescaleAreaBase>
{
	#region Member Variables

	private PropertyChangeListener<TaskDependencyLineGenerator>						_itemsListener;
	private Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator>		_dependencies;
	private Infragistics.Controls.Schedules.ProjectTaskDependencyLineType                             _lineType;

    private Infragistics.Controls.Schedules.Project                                                   _project;
    private IList<Infragistics.Controls.Schedules.IProjectTask>                                       _items;

    private LinkCache                                                           _linkCache;
    #endregion //Member Variables


    #region Constructor
    public TaskDependencyLineGenerator(GanttTimescaleArea ganttArea, Infragistics.Controls.Primitives.ElementLayerInfo layerInfo)
        : base(ganttArea, new Infragistics.Controls.Primitives.XamlElementLayerView<TimescaleAreaBase>(), layerInfo)
    {
        _linkCache = new LinkCache(this);
        _itemsListener = new PropertyChangeListener<TaskDependencyLineGenerator>(this, OnSubObjectPropertyChanged, false);
        ganttArea.AddListener(_itemsListener, true);
        ganttArea.VisibleRowsManager.AddListener(_itemsListener, true);

        _dependencies = new Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator>();
        VerifyProject();
        this.Items = ganttArea.Items;
    }
    #endregion // Constructor

    #region Base class overrides

    #region ArrangeOverride

    /// <summary>
    /// Positions the child elements of the element layer based on the specified size.
    /// </summary>
    /// <param name="finalSize">Specifies the size available to this element</param>
    /// <returns>Describes the size given to the element layer.</returns>
    protected internal override Rect ArrangeOverride(Size finalSize)
    {
        Rect taskRect = new Rect(0, 0, finalSize.Width, finalSize.Height);
        Rect testRect = taskRect;

        foreach (KeyValuePair<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator> kvp in _dependencies)
        {
            // arrange the the task dependency lines for the task
            var r = kvp.Value.Arrange(taskRect);

            // expand the measured size base on the new
            // arrangement
            testRect.Union(r);
        }

        return testRect;
    }

    # endregion // ArrangeOverride

    # region MeasureOverride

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
    protected internal override Size MeasureOverride(Size availableSize)
    {
        Size resultSize;
        resultSize = new Size();

            GanttTimescaleArea timescaleArea = (GanttTimescaleArea)this.ViewModel;

        // create a mapping of all the connectors we need
        Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator> previousDependendencies = _dependencies;
        Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator> newDependencies = new Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator>();

        _lineType = null != timescaleArea ? timescaleArea.TaskDependencyLineType : ProjectTaskDependencyLineType.None;

        if (_lineType != ProjectTaskDependencyLineType.None)
        {
            foreach (var row in timescaleArea.VisibleRowsManager.VisibleRows)
            {
                var task = row.Task;

                // We need to do this for both predecessors and successors
                for (int i = 0; i < 2; i++)
                {
                    var isPredecessor = i == 0;

                    var links = ProjectUtilities.GetDependenciesIfAllocated(task, isPredecessor);

                    if (links != null)
                    {
                        foreach (var link in links)
                        {
                            MeasureLinkHelper(availableSize, previousDependendencies, newDependencies, link);
                        }
                    }
                }
            }

            // we need to also measure links that are not visible but span across the visible rows. We
            // we get these links from a collection view of the links collection
            foreach (var link in this._linkCache.GetOverlappingLinks())
            {
                MeasureLinkHelper(availableSize, previousDependendencies, newDependencies, link);
            }
        }

        _dependencies = newDependencies;
        _isBarInfoDirty = false;

        // the previous generators are only released after the new ones have been
        // collected so the ones that are still in use are kept
        foreach (var kvp in previousDependendencies)
        {
            kvp.Value.OnRemoved();
        }

        return resultSize;
    }

    # endregion // MeasureOverride

    #region OnDisposing

    /// <summary>
    /// Called when the item has been removed from its corresponding container.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        var ganttArea = this.ViewModel as GanttTimescaleArea;

        ganttArea.RemoveListener(_itemsListener);
        ganttArea.VisibleRowsManager.RemoveListener(_itemsListener);

        this.Items = null;

        this.VerifyProject(true);
    }
    #endregion //OnDisposing

    #endregion

    #region Properties

    #region Items
    public IList<Infragistics.Controls.Schedules.IProjectTask> Items
    {
        get { return _items; }
        private set
        {
            if (_items != value)
            {
                if (_items is ISupportPropertyChangeNotifications)
                    ((ISupportPropertyChangeNotifications)_items).RemoveListener(_itemsListener);

                _items = value;

                if (_items is ISupportPropertyChangeNotifications)
                    ((ISupportPropertyChangeNotifications)_items).AddListener(_itemsListener, true);

                _linkCache.DirtyLinkCache();

                this.OnBarInfoChanged();
            }
        }
    }
    #endregion //Items

    #region LineType
    /// <summary>
    /// Returns the last measured <see cref="ProjectTaskDependencyLineType"/>.
    /// </summary>
    internal Infragistics.Controls.Schedules.ProjectTaskDependencyLineType LineType
    {
        get { return _lineType; }
    }
    #endregion //LineType

    #endregion // Properties

    #region Methods




    private bool _isBarInfoDirty = true;




    #region MeasureLinkHelper

    private void MeasureLinkHelper(Size availableSize, Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator> oldDependencies, Dictionary<Infragistics.Controls.Schedules.ProjectTaskDependency, TaskLinkGenerator> newDependencies, Infragistics.Controls.Schedules.ProjectTaskDependency link)
    {
        // Since we are visiting each row and measuring the links twice this method exists to
        // avoid having the links measured twice
        if (newDependencies.ContainsKey(link))
            return;

        TaskLinkGenerator linkGenerator;

        //create a new connector or retrieved a cached connector
        if (oldDependencies.TryGetValue(link, out linkGenerator))
        {
            oldDependencies.Remove(link);
        }
        else
        {
            linkGenerator = new TaskLinkGenerator(this);
        }

        // cache the dependency
        newDependencies[link] = linkGenerator;

        //measure the task line
        linkGenerator.Measure(availableSize, this._lineType, link);
    }
    #endregion //MeasureLinkHelper	
        
    #region OnBarInfoChanged
    internal void OnBarInfoChanged(Infragistics.Controls.Schedules.IProjectTask task = null)
    {
        if (!_isBarInfoDirty)
        {
            // Since a bar could change for a number of reasons - e.g RelativePrimaryPosition or date - we need to
            // filter when it affects the positioning of the links.
            if (task != null &&
                // It doesn't matter if a link is to the left or right of a task - i.e. a predecessor
                // or successor - that task could still be connected by another link that is affected
                // by the change
                !ProjectUtilities.HasDependencies(task, true) && !ProjectUtilities.HasDependencies(task, false))
                    return;

            _isBarInfoDirty = true;
            this.InvalidateMeasure();
        }
    }
    #endregion //OnBarInfoChanged	
	
	#region OnSubObjectPropertyChanged
	private void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
	{
	    if (dataItem == (object)this.ViewModel)
	    {
	        switch (propertyName)
	        {
	            case "Project":
	                VerifyProject();
	                break;
	            case "TaskDependencyLineType":
	                this.OnBarInfoChanged();
	                break;
                case "TaskBarRoundingBehavior":
                    InvalidateMeasure();
                    break;
	            case "Items":
	                this.Items = ((GanttTimescaleArea)dataItem).Items;
	                break;
	        }
	    }
    else if (extraInfo is System.Collections.Specialized.NotifyCollectionChangedEventArgs)
		{
			if ( dataItem is IList<GanttRow> )
			{
				_linkCache.DirtyVisibleRowCache();
				this.OnBarInfoChanged();
			}
            else if (dataItem == _items)
			{
				_linkCache.DirtyLinkCache();
				this.OnBarInfoChanged();
			}
            else if (dataItem is ProjectTaskDependencyCollection)
            {
                _linkCache.DirtyLinkCache();
                this.OnBarInfoChanged();
            }
        }
        else if (dataItem is VisibleRowsManager)
        {
            if (propertyName == "TaskBarVersion")
                OnBarInfoChanged();
            else if (propertyName == "RelativePrimaryBarPositions")
                OnBarInfoChanged(extraInfo as IProjectTask);
        }
        // track the position of the GanttRows since the dependency links are drawn
        // differently for 'no allocation' areas
        else if (dataItem is GanttRow)
        {
            if(propertyName == "Position")
                OnBarInfoChanged((dataItem as GanttRow).Task);
        }
        else if (dataItem is FlatProjectTaskCollection)
        {
            // track when the LinkVersion changes
            if (propertyName == "LinkVersion")
            {
                _linkCache.DirtyLinkCache();
				this.OnBarInfoChanged();
            }
        }
        else if (dataItem == _project)
        {
            switch (propertyName)
            {
                // need to re-measure when the TimeZone or SettingsResolved changes
                case nameof(Project.SettingsResolved):
                case nameof(Project.TimeZoneInfoProviderResolved):
                    InvalidateMeasure();
                    break;
            }
        }
        else if (dataItem is TimeZoneInfoProvider && propertyName == nameof(TimeZoneInfoProvider.Version))
        {
            InvalidateMeasure();
        }
	}

    private static void OnSubObjectPropertyChanged(TaskDependencyLineGenerator owner, object dataItem, string propertyName, object extraInfo)
    {
        owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
    }
    #endregion //OnSubObjectPropertyChanged	
    
    #region VerifyProject

    private void VerifyProject(bool clearProject = false)
    {
        var view = this.ViewModel as GanttTimescaleArea;
        var project = view != null && !clearProject ? view.Project : null;

        if (_project != project)
        {
            if (_project != null)
            {
                ScheduleUtilities.RemoveListener(_project.TaskCollectionViewManager.FlatTasks, _itemsListener);
            }

            if (project != null)
            {
                ScheduleUtilities.AddListener(project.TaskCollectionViewManager.FlatTasks, _itemsListener, true);
            }

            ScheduleUtilities.ManageListenerHelper<Project>(ref _project, project, _itemsListener, true);

            this.InvalidateMeasure();
        }
    }

    #endregion //VerifyProject	
    	#endregion //Methods





    class LinkCache
    {
        // we need to also measure links that are not visible but span across the visible rows. We
        // we get these links from a collection view of the links collection
        TaskDependencyLineGenerator _generator;
        Infragistics.Collections.WeakList<ProjectTaskDependency> _cachedList;

        internal LinkCache(TaskDependencyLineGenerator generator)
        {
            _generator = generator;
        }

        internal void DirtyLinkCache()
        {
            _cachedList = null;
        }


 
        internal void DirtyVisibleRowCache()
        {
            _cachedList = null;
        }

        /// <summary>
        /// Returns links that connect two tasks but have at least one task that is not visible
        /// </summary>
        internal IEnumerable<ProjectTaskDependency> GetOverlappingLinks()
        {
            if(_cachedList == null)
                _cachedList = this.CreateOverlappingLinksList();

            return _cachedList;
        }
 
        private WeakList<ProjectTaskDependency> CreateOverlappingLinksList()
        {
            var tasks = _generator._items;
            var weakList = new WeakList<ProjectTaskDependency>();

            if (tasks != null && tasks.Count > 0)
            {
                var ganttArea = (GanttTimescaleArea)_generator.ViewModel;

                var visibleRows = ganttArea.VisibleRowsManager.VisibleRows;

                if (visibleRows.Count > 0)
                {
                    var firstVisibleRow = visibleRows.First<GanttRow>();
                    var lastVisibleRow = visibleRows.Last<GanttRow>();
                    var firstVisibleTask = firstVisibleRow.Task;
                    var lastVisibleTask = lastVisibleRow.Task;

                    var firstVisibleTaskIndex = tasks.IndexOf(firstVisibleTask);
                    var lastVisibleTaskIndex = tasks.IndexOf(lastVisibleTask);

                    bool backwards = firstVisibleTaskIndex < tasks.Count - lastVisibleTaskIndex;
                    int startIndex, endIndex;

                    if (backwards)
                    {
                        startIndex = 0;
                        endIndex = firstVisibleTaskIndex;
                    }
                    else
                    {
                        startIndex = lastVisibleTaskIndex + 1;
                        endIndex = tasks.Count;
                    }

                    HashSet<ProjectTaskDependency> visitedLinks = new HashSet<ProjectTaskDependency>();

                    for (var j = startIndex; j < endIndex; j++)
                    {
                        var task = tasks[j] as ProjectTask;

                        if (task != null)
                        {
                            // We need to do this for both predecessors and successors
                            for (int i = 0; i < 2; i++)
                            {
                                var isPredecessor = i == 0;

                                var links = task.GetDependenciesIfAllocated(isPredecessor);

                                if (links == null)
                                    continue;

                                foreach (var link in links)
                                {
                                    if (visitedLinks.Add(link))
                                    {
                                        var otherTask = isPredecessor ? link.From : link.To;
                                        var otherTaskIndex = tasks.IndexOf(otherTask);

                                        if (otherTaskIndex >= 0)
                                        {
                                            if (!backwards ||
                                                otherTaskIndex > lastVisibleTaskIndex)
                                            {
                                                if (backwards ||
                                                    otherTaskIndex < firstVisibleTaskIndex)
                                                {
                                                    weakList.Add(link);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return weakList;
        }

    }
}

}
