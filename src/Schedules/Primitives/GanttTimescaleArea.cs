using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Infragistics;
using Infragistics.Controls.Primitives;
using System.Windows.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Input;


namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Displayed as the timescale portion of the gantt view.
	/// </summary>
    /// <remarks>
    /// <para class="body">
    /// This class is marked as a template part. It's not intended to be used directly in your application.
    /// Rather this class gets used (implicitly) as part of its encapsulating control.
    /// </para>
    /// <para class="body">
    /// Elements marked as template parts are identified by having the <see cref="TemplatePartAttribute"/> applied to it.
    /// Elements marked as template parts are the <b>elements</b> that get created within a <see cref="ControlTemplate"/>.
    /// These are not elements that you can manipulate directly, but which you can manipulate through their owning control.
    /// </para>
    /// <para class="body">
    /// Template elements have to be named according to their specified template part names.  This is case sensitive.
    /// Table 1 lists the different parts:
    /// </para>
    /// 
    /// <table class="superTable">
    /// <tr>
    /// <th>Name</th>
    /// <th>Type</th>
    /// </tr>
    /// <tr>
    /// <td>DragLayer</td>
    /// <td><see cref="DragLayer"/></td>
    /// </tr>
    /// <tr>
    /// <td>NonWorkingTime</td>
    /// <td><see cref="NonWorkingTimeLayer"/></td>
    /// </tr>
    /// <tr>
    /// <td>Bars</td>
    /// <td><see cref="BarLayer"/></td>
    /// </tr>
    /// </table>
    /// </remarks>
    [TemplatePart(Name = PredefinedTimescaleLayers.DragLayerName, Type = typeof(ElementLayer))]
    [TemplatePart(Name = PredefinedTimescaleLayers.NonWorkingTimeName, Type = typeof(ElementLayer))]
    [TemplatePart(Name = PredefinedTimescaleLayers.BarsName, Type = typeof(ElementLayer))]
    public class GanttTimescaleArea : TimescaleAreaBase
    {
        #region Member Variables

		ExtentTracker<IProjectTask> _gridRowDesiredExtents;
        ExtentTracker<IProjectTask> _taskRowDesiredExtents;

		VisibleRowsManager _visibleRowsManager;
		bool _areCriticalTasksHighlighted;
		bool _isSlackVisible;
		bool _areSummaryTasksVisible;
		NonWorkingTimeHighlightStyle _nonWorkingTimeHighlightStyle;
		DayCalendarWorkingTimeCache _projectWorkingTimeCache;
        TimeZoneToken _projectLocalToken;
        Project _project;
		GanttTaskBarRoundingBehavior _taskBarRoundingBehavior;
        TimeSpan _defaultStartTime;
        TimeSpan _defaultFinishTime;


		GanttTaskBarDragManager _dragManager;
		MouseMoveHelper _mouseMoveHelper;
		IProjectTask _taskRowUnderMouse;
		ProjectTaskDependencyLineType _taskDependencyLineType;

        #endregion // Member Variables

        #region Static Constructor
        static GanttTimescaleArea()
        {
			GanttPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Gantt", typeof(XamGantt), typeof(GanttTimescaleArea), null, new PropertyChangedCallback(OnGanttChanged));
			GanttProperty = GanttPropertyKey.DependencyProperty;

			ItemsPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Items",
				typeof(IList<IProjectTask>),
				typeof(GanttTimescaleArea),
				null,
				new PropertyChangedCallback(OnItemsChanged));
			ItemsProperty = ItemsPropertyKey.DependencyProperty;

			ProjectPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Project", typeof(Project), typeof(GanttTimescaleArea), null, new PropertyChangedCallback(OnProjectChanged));
			ProjectProperty = ProjectPropertyKey.DependencyProperty;

			TaskBarHeightProperty = DependencyPropertyUtilities.Register("TaskBarHeight",
				typeof(double),
				typeof(GanttTimescaleArea),
				DependencyPropertyUtilities.CreateMetadata(12.0, new PropertyChangedCallback(OnTaskBarHeightChanged)));
			
			TaskDependencyLineTypeProperty = DependencyPropertyUtilities.Register("TaskDependencyLineType",

				typeof(ProjectTaskDependencyLineType),
				typeof(GanttTimescaleArea),
				DependencyPropertyUtilities.CreateMetadata(ProjectTaskDependencyLineType.Direct, new PropertyChangedCallback(OnTaskDependencyLineTypeChanged)));

			VerticalScrollOffsetPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("VerticalScrollOffset",
				typeof(double),
				typeof(GanttTimescaleArea),
				0.0,
				new PropertyChangedCallback(OnVerticalScrollOffsetChanged));
			VerticalScrollOffsetProperty	= VerticalScrollOffsetPropertyKey.DependencyProperty;

			ViewPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("View", typeof(ProjectView), typeof(GanttTimescaleArea), null, new PropertyChangedCallback(OnViewChanged));
			ViewProperty = ViewPropertyKey.DependencyProperty;

			ViewSettingsPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ViewSettings", typeof(ProjectViewSettings), typeof(GanttTimescaleArea), null, new PropertyChangedCallback(OnViewSettingsChanged));
			ViewSettingsProperty = ViewSettingsPropertyKey.DependencyProperty;
            
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTimescaleArea), new FrameworkPropertyMetadata(typeof(GanttTimescaleArea)));
        }
        #endregion // Static Constructor

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GanttTimescaleArea"/>.
        /// </summary>
        public GanttTimescaleArea()
        {
            _taskRowDesiredExtents = new ExtentTracker<IProjectTask>();
			_visibleRowsManager = new VisibleRowsManager(this);
            _dragManager = new GanttTaskBarDragManager(this);
            _mouseMoveHelper = new MouseMoveHelper(this, this.VerifyTaskRowUnderMouse, this.ClearTaskRowUnderMouse);
			_taskDependencyLineType = (ProjectTaskDependencyLineType)this.GetValue(TaskDependencyLineTypeProperty);
        }
        #endregion // Constructor

        #region Base Class Overrides

        #region CreateLayers
        internal override List<ElementLayer<TimescaleAreaBase>> CreateLayers()
        {
            return new List<ElementLayer<TimescaleAreaBase>> { 
                new GanttRowTaskGenerator(this, PredefinedTimescaleLayers.Bars), 
				new GanttRowBackgroundGenerator(this, PredefinedGanttLayers.GanttRows),
				new TaskDependencyLineGenerator(this, PredefinedGanttLayers.TaskDependencyLines),
                new GanttNonWorkingTimeGenerator(this, PredefinedTimescaleLayers.NonWorkingTime),
                new GanttDragLayerGenerator(this, PredefinedTimescaleLayers.DragLayer) };
        }
        #endregion //CreateLayers

		#region MeasureOverride
		/// <summary>
		/// Returns the desired size for the <see cref="GanttTimescaleArea"/>.
		/// </summary>
		/// <param name="availableSize">The available size that has been given by the layout system.</param>
		/// <returns>The desired size.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (null != _project)
            {
                _defaultStartTime = _project.SettingsResolved.DefaultStartTime;
                _defaultFinishTime = _project.SettingsResolved.DefaultFinishTime;
            }

			return base.MeasureOverride(availableSize);
		}
		#endregion //MeasureOverride

		#region OnSubObjectPropertyChanged

        internal override void OnSubObjectPropertyChanged(object dataItem, string property, object extraInfo)
        {
            base.OnSubObjectPropertyChanged(dataItem, property, extraInfo);

            if (dataItem == this)
            {
                switch (property)
                {
                    case "View":
					case "ViewSettings":
						this.VerifyViewSettingsProperties();
                        break;
                    case "Project":
						this.VerifyProjectCalendarCache();

						this.ProjectLocalToken = _project != null ? _project.CalculationTimeZoneToken : null;

						this.InvalidateIfRoundingToDays();

						break;
                }
            }
            else if (dataItem is ProjectView)
            {
                if (property == "Settings")
                    this.VerifyViewSettingsProperties();
            }
			else if (dataItem is TimescaleBandBase)
			{
				switch (property)
				{
					case "IntervalsVersion":
						this.InvalidateIfRoundingToDays();
						break;
				}
			}
			else if (dataItem is ProjectViewSettings)
			{
				switch (property)
				{
					case "AreCriticalTasksHighlighted":
					case "IsSlackVisible":
					case "AreSummaryTasksVisible":
					case "NonWorkingTimeHighlightStyle":
						this.VerifyViewSettingsProperties();
						break;
				}
			}
			else if (dataItem is Project)
			{
				switch (property)
				{
					case "CalculationTimeZoneToken":
						this.ProjectLocalToken = ((Project)dataItem).CalculationTimeZoneToken;
						break;
					case "CalendarResolved":
						this.VerifyProjectCalendarCache();
						break;
					case "SettingsResolved":
						this.InvalidateIfRoundingToDays();
						break;
				}
			}
			else if (dataItem is ProjectSettings)
			{
				switch (property)
				{
					case "DefaultStartTime":
                    case "DefaultFinishTime":
						this.InvalidateIfRoundingToDays();
						break;
				}
			}
        }
        #endregion //OnSubObjectPropertyChanged

        #endregion // Base Class Overrides

        #region Properties
        
        #region Public Properties

        #region Gantt

		private static readonly DependencyPropertyKey GanttPropertyKey;

        /// <summary>
        /// Identifies the <see cref="Gantt"/> dependency property
        /// </summary>
        public static readonly DependencyProperty GanttProperty;

		private static void OnGanttChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timescaleArea = d as GanttTimescaleArea;
            timescaleArea.NotifyListenersHelper(e);
        }

		/// <summary>
		/// The <see cref="XamGantt"/> that owns the <see cref="Gantt"/>.
		/// </summary>
		public XamGantt Gantt
		{
			get
			{
				return (XamGantt)this.GetValue(GanttProperty);
			}
			internal set
			{
				this.SetValue(GanttPropertyKey, value);
			}
		} 
		#endregion //Gantt

		#region Items

		private static readonly DependencyPropertyKey ItemsPropertyKey;


		/// <summary>
		/// Identifies the <see cref="Items"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty;

		private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GanttTimescaleArea area = d as GanttTimescaleArea;
			area.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Gets the list of items that are displayed within the associated <see cref="Grid"/>.
		/// </summary>
		public IList<IProjectTask> Items
		{
			get
			{
				return (IList<IProjectTask>)this.GetValue(ItemsProperty);
			}
			internal set
			{
				this.SetValue(ItemsPropertyKey, value);
			}
		}
		#endregion //Items

		#region Project

		private static readonly DependencyPropertyKey ProjectPropertyKey;

		/// <summary>
		/// Identifies the <see cref="Project"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ProjectProperty;

		private static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var area = d as GanttTimescaleArea;
			area._project = e.NewValue as Project;

			ScheduleUtilities.NotifyListenersHelper(d, e, area.SubObjectListener, true, true);
			area.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Returns the <see cref="Project"/> that is displayed in the associated <see cref="Grid"/>.
		/// </summary>
		public Project Project
		{
			get 
			{ 
				return _project; 
			}
			internal set
			{
				this.SetValue(ProjectPropertyKey, value);
			}
		}
		#endregion // Project

		#region TaskBarHeight
		/// <summary>
		/// Identifies the <see cref="TaskBarHeight"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TaskBarHeightProperty;

		private static void OnTaskBarHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var timescaleArea = d as GanttTimescaleArea;
			timescaleArea.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Returns or sets the height of the task bar
		/// </summary>
		public double TaskBarHeight
		{
			get
			{
				return (double)this.GetValue(TaskBarHeightProperty);
			}
			set
			{
				this.SetValue(TaskBarHeightProperty, value);
			}
		}

		#endregion //TaskBarHeight

		#region TaskDependencyLineType
		/// <summary>
		/// Identifies the <see cref="TaskDependencyLineType"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TaskDependencyLineTypeProperty;

		private static void OnTaskDependencyLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var timescaleArea = d as GanttTimescaleArea;
			timescaleArea._taskDependencyLineType = (ProjectTaskDependencyLineType)e.NewValue;
			timescaleArea.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Returns or sets the type of lines displayed to indicate task dependencies.
		/// </summary>
		public ProjectTaskDependencyLineType TaskDependencyLineType
		{
			get
			{
				return _taskDependencyLineType;
			}
			set
			{
				this.SetValue(TaskDependencyLineTypeProperty, value);
			}
		}

		#endregion //TaskDependencyLineType

		#region VerticalScrollOffset

		private static readonly DependencyPropertyKey VerticalScrollOffsetPropertyKey;
		
		/// <summary>
		/// Identifies the <see cref="VerticalScrollOffset"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollOffsetProperty;

		private static void OnVerticalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var area = d as GanttTimescaleArea;
			area.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Returns the vertical scroll offset within the area.
		/// </summary>
		/// <remarks>
		/// <p class="body">The associated <see cref="GanttArea"/> will verify that this value always reflects the current scroll offset of the owning <see cref="XamGantt"/>'s <see cref="XamGantt.GraphArea"/>.</p>
		/// </remarks>
		public double VerticalScrollOffset
		{
			get
			{
				return (double)this.GetValue(VerticalScrollOffsetProperty);
			}
			internal set
			{
				this.SetValue(VerticalScrollOffsetPropertyKey, value);
			}
		}

		#endregion //VerticalScrollOffset

		#region View

		private static readonly DependencyPropertyKey ViewPropertyKey;

		/// <summary>
		/// Identifies the <see cref="View"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ViewProperty;

		private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var area = d as GanttTimescaleArea;
			ScheduleUtilities.NotifyListenersHelper(d, e, area.SubObjectListener, true, true);
			area.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Returns the <see cref="ProjectView"/> defining the timescales being displayed within the area.
		/// </summary>
		public ProjectView View
		{
			get
			{ 
				return (ProjectView)this.GetValue(ViewProperty); 
			}
			internal set
			{
				this.SetValue(ViewPropertyKey, value);
			}
		}
		#endregion //View

		#region ViewSettings

		private static readonly DependencyPropertyKey ViewSettingsPropertyKey;
        

		/// <summary>
		/// Identifies the <see cref="ViewSettings"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ViewSettingsProperty;

		private static void OnViewSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue == e.NewValue)
				return;

			var area = d as GanttTimescaleArea;
			ScheduleUtilities.NotifyListenersHelper(d, e, area.SubObjectListener, true, true);
			area.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Returns the <see cref="ProjectViewSettings"/> object defining settings for the area.
		/// </summary>
		/// <remarks>
		/// <para class="body">This is a helper property that allows an instance of ProjectViewSettings to be set on the area. This portion is applied prior to the <see cref="View"/> settings.</para>
		/// </remarks>
		/// <seealso cref="ViewSettingsProperty"/>
		public ProjectViewSettings ViewSettings
		{
			get 
			{ 
				return (ProjectViewSettings)this.GetValue(ViewSettingsProperty); 
			}
			internal set
			{
				this.SetValue(ViewSettingsPropertyKey, value);
			}
		}
		#endregion //ViewSettings

		#endregion //Public Properties

		#region Internal Properties

		#region AreCriticalTasksHighlighted

		internal bool AreCriticalTasksHighlighted
		{
			get
			{
				return _areCriticalTasksHighlighted;
			}
			set
			{
				if (value != _areCriticalTasksHighlighted)
				{
					_areCriticalTasksHighlighted = value;
					this.NotifyListenersHelper("AreCriticalTasksHighlighted");
				}
			}
		} 
		#endregion //AreCriticalTasksHighlighted

		#region AreSummaryTasksVisible

		internal bool AreSummaryTasksVisible
		{
			get
			{
				return _areSummaryTasksVisible;
			}
			set
			{
				if (value != _areSummaryTasksVisible)
				{
					_areSummaryTasksVisible = value;
					this.NotifyListenersHelper("AreSummaryTasksVisible");
				}
			}
		} 
		#endregion //AreSummaryTasksVisible

		#region DragManager

		internal GanttTaskBarDragManager DragManager
		{
			get { return _dragManager; }
		}
		#endregion //DragManager

		#region GridRowDesiredExtents

		internal ExtentTracker<IProjectTask> GridRowDesiredExtents
		{
			get
			{
				return _gridRowDesiredExtents;
			}
			set
			{
				if (value != _gridRowDesiredExtents)
				{
					_gridRowDesiredExtents = value;
					this.NotifyListenersHelper("GridRowDesiredExtents");
				}	
			}
		}
		#endregion //GridRowDesiredExtents

		#region IsSlackVisible

		internal bool IsSlackVisible
		{
			get
			{
				return _isSlackVisible;
			}
			set
			{
				if (value != _isSlackVisible)
				{
					_isSlackVisible = value;
					this.NotifyListenersHelper("IsSlackVisible");
				}
			}
		} 
		#endregion //IsSlackVisible

		#region NonWorkingTimeHighlightStyle

		internal NonWorkingTimeHighlightStyle NonWorkingTimeHighlightStyle
		{
			get
			{
				return _nonWorkingTimeHighlightStyle;
			}
			set
			{
				if (value != _nonWorkingTimeHighlightStyle)
				{
					_nonWorkingTimeHighlightStyle = value;
					this.NotifyListenersHelper("NonWorkingTimeHighlightStyle");
				}
			}
		} 
		#endregion //NonWorkingTimeHighlightStyle

		#region ProjectLocalToken

		internal TimeZoneToken ProjectLocalToken
		{
			get
			{
				return _projectLocalToken;
			}
			private set
			{
				if (value != _projectLocalToken)
				{
					_projectLocalToken = value;

					if (null != _projectWorkingTimeCache)
						_projectWorkingTimeCache.LocalToken = value;

					this.NotifyListenersHelper("ProjectLocalToken");
				}
			}
		} 
		#endregion //ProjectLocalToken

		#region ProjectWorkingTimeCache

		internal DayCalendarWorkingTimeCache ProjectWorkingTimeCache
		{
			get
			{
				return _projectWorkingTimeCache;
			}
			private set
			{
				if (value != _projectWorkingTimeCache)
				{
					ScheduleUtilities.ManageListenerHelper(ref _projectWorkingTimeCache, value, this.SubObjectListener, false);
					this.NotifyListenersHelper("ProjectWorkingTimeCache");
				}
			}
		} 
		#endregion //ProjectWorkingTimeCache

		#region TaskBarRoundingBehavior

		internal GanttTaskBarRoundingBehavior TaskBarRoundingBehavior
		{
			get
			{
				return _taskBarRoundingBehavior;
			}
			set
			{
				if (value != _taskBarRoundingBehavior)
				{
					_taskBarRoundingBehavior = value;
					this.NotifyListenersHelper("TaskBarRoundingBehavior");
				}
			}
		}
		#endregion //TaskBarRoundingBehavior

		#region TaskRowDesiredExtents

		internal ExtentTracker<IProjectTask> TaskRowDesiredExtents
		{
			get
			{
				return _taskRowDesiredExtents;
			}
		}
		#endregion //TaskRowDesiredExtents

		#region TaskRowUnderMouse

		internal IProjectTask TaskRowUnderMouse
		{
			get
			{
				return _taskRowUnderMouse;
			}
			set
			{
				if (value != _taskRowUnderMouse)
				{
					_taskRowUnderMouse = value;
					this.NotifyListenersHelper("TaskRowUnderMouse");
				}
			}
		} 
		#endregion //TaskRowUnderMouse

		#region VisibleRowsManager

		internal VisibleRowsManager VisibleRowsManager
		{
			get
			{
				return _visibleRowsManager;
			}
		}
		#endregion //VisibleRowsManager

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		#region Internal Methods

		#region RoundToDays
		internal DateTime? RoundToDays(DateTime? utcDate, bool isFinish)
		{
			if (utcDate.HasValue && 
				null != _projectWorkingTimeCache &&
				this._taskBarRoundingBehavior != GanttTaskBarRoundingBehavior.Never &&
				this._taskBarRoundingBehavior == GanttTaskBarRoundingBehavior.WhenProjectTimeZoneMatchesLocal &&
				// can't do this really in another time zone
				this._projectLocalToken == this.LocalTimeZoneToken)
			{
				DateTime projectLocalTime = ScheduleUtilities.ConvertFromUtc(_projectLocalToken, utcDate.Value);
				TimeSpan projectLocalTimeOfDay = projectLocalTime.TimeOfDay;
				DateRange? range = null;

				if (projectLocalTimeOfDay >= this._defaultFinishTime)
				{
					// if the item's finish is later  than the project day's end then round to the start of the next day
					range = this.TimescaleManager.GetSmallestRange(ScheduleUtilities.ConvertFromUtc(this.LocalTimeZoneToken, ScheduleUtilities.GetNonInclusiveEnd(utcDate.Value)));

					if (projectLocalTimeOfDay.Ticks != 0)
						utcDate = ScheduleUtilities.ConvertToUtc(_projectLocalToken, projectLocalTime.Date.AddDays(1));

					if (range != null)
					{
						var newFinish = ScheduleUtilities.ConvertToUtc(this.LocalTimeZoneToken, range.Value.End);

						// also round to the end of the day that is currently being exposed
						// but only if the day is 10 days or fewer
						var duration = ProjectUtilities.GetDuration(range.Value);

						if (duration.Ticks < TimeSpan.TicksPerDay * 10)
							utcDate = newFinish;
						else
							utcDate = ScheduleUtilities.Min(utcDate.Value, newFinish);
					}
				}
				else if (projectLocalTimeOfDay <= this._defaultStartTime)
				{
					// round it to the start of the day per our calendar
					range = this.TimescaleManager.GetSmallestRange(ScheduleUtilities.ConvertFromUtc(this.LocalTimeZoneToken, utcDate.Value));

					if (projectLocalTimeOfDay.Ticks != 0)
						utcDate = ScheduleUtilities.ConvertToUtc(_projectLocalToken, projectLocalTime.Date);

					if (range != null)
					{
						var newStart = ScheduleUtilities.ConvertToUtc(this.LocalTimeZoneToken, range.Value.Start);

						// also round to the start of the day that is currently being exposed
						// but only if the day is 10 days or fewer
						var duration = ProjectUtilities.GetDuration(range.Value);

						if (duration.Ticks < TimeSpan.TicksPerDay * 10)
							utcDate = newStart;
						else
							utcDate = ScheduleUtilities.Max(utcDate.Value, newStart);
					}
				}
			}

			return utcDate;
		} 
		#endregion //RoundToDays

		#endregion //Internal Methods

		#region Private Methods

		#region ClearTaskRowUnderMouse
		private void ClearTaskRowUnderMouse()
		{
			this.TaskRowUnderMouse = null;
		}
		#endregion //ClearTaskRowUnderMouse

		#region InvalidateIfRoundingToDays
		private void InvalidateIfRoundingToDays()
		{
			if (_taskBarRoundingBehavior != GanttTaskBarRoundingBehavior.Never)
			{
				this.InvalidateMeasure();
				this.NotifyListenersHelper("TaskBarRoundingBehavior");
			}
		}
		#endregion //InvalidateIfRoundingToDays

		#region IsTaskRowRelatedElement
		private bool IsTaskRowRelatedElement(FrameworkElement fe)
		{
			if (fe is GanttTaskPresenterBase || fe is GanttRowPresenter)
				return true;

			if (fe is ElementLayerContainer<TimescaleAreaBase> && object.ReferenceEquals(fe, this.ContentLayerManager.Container))
				return true;

			return false;
		} 
		#endregion //IsTaskRowRelatedElement

		#region OnMouseMoveInternal

		private void OnMouseMoveInternal(object sender, MouseEventArgs e)
		{
			if (_dragManager.DragInfo != null)
				return;

			this.VerifyTaskRowUnderMouse(e);
		}
		#endregion //OnMouseMoveInternal

		#region VerifyProjectCalendarCache

		private void VerifyProjectCalendarCache()
		{
			var project = this.Project;
			var newCalendar = project != null ? project.CalendarResolved : null;
			var curCalendar = _projectWorkingTimeCache != null ? _projectWorkingTimeCache.Calendar : null;

			if (curCalendar != newCalendar)
			{
				if (null == newCalendar)
				{
					this.ProjectWorkingTimeCache = null;
				}
				else
                    this.ProjectWorkingTimeCache = new DayCalendarWorkingTimeCache(newCalendar) { LocalToken = project.CalculationTimeZoneToken };
			}
		} 
		#endregion //VerifyProjectCalendarCache

		#region VerifyTaskRowUnderMouse

		private void VerifyTaskRowUnderMouse(MouseEventArgs e)
		{
			IProjectTask newValue = null;

			if (null != _dragManager.DragInfo as GanttTaskBarDragManager.TaskBarDragOperationInfo)
			{
				newValue = _dragManager.DragInfo.SourceTask;
			}
			else
			{
				DependencyObject originalSource = e.OriginalSource as DependencyObject;

				// walk up the visual tree to find out what we're actually on
				var ancestor = originalSource != null ?
					Infragistics.Controls.PresentationUtilities.GetVisualAncestor<FrameworkElement>(originalSource, IsTaskRowRelatedElement, this) :
					null;

				if (ancestor is GanttRowPresenter)
				{
					// allow dependencies to work regardless of the notion that we're only displaying within the row
					newValue = ((GanttRowPresenter)ancestor).Row.Task;
				}
				else if (ancestor is GanttTaskPresenterBase)
				{
					newValue = ((GanttTaskPresenterBase)ancestor).Task;
				}
				else if (ancestor is ElementLayerContainer<TimescaleAreaBase> || (null != _dragManager.DragInfo))
				{
					var timescaleAreaLayer = this.ContentLayerManager.GetLayer(PredefinedGanttLayers.GanttRows);

					if (null != timescaleAreaLayer)
					{
						var point = e.GetPosition(timescaleAreaLayer.ToView());
						var row = this.VisibleRowsManager.GetRowFromPosition(point.Y);

						if (null != row)
						{
							newValue = row.Task;
						}
					}
				}
			}

			this.TaskRowUnderMouse = newValue;
		} 
		#endregion //VerifyTaskRowUnderMouse

		#region VerifyViewSettingsProperties
		private void VerifyViewSettingsProperties()
		{
			var view = this.View;
			var viewSettings = view != null ? view.Settings : null;
			var areaSettings = this.ViewSettings;

			this.AreCriticalTasksHighlighted = ProjectViewSettings.ResolveProperty(viewSettings, areaSettings, ProjectViewSettings.AreCriticalTasksHighlightedProperty, (bool?)false).Value;
			this.IsSlackVisible = ProjectViewSettings.ResolveProperty(viewSettings, areaSettings, ProjectViewSettings.IsSlackVisibleProperty, (bool?)false).Value;
			this.AreSummaryTasksVisible = ProjectViewSettings.ResolveProperty(viewSettings, areaSettings, ProjectViewSettings.AreSummaryTasksVisibleProperty, (bool?)true).Value;
			this.NonWorkingTimeHighlightStyle = ProjectViewSettings.ResolveProperty(viewSettings, areaSettings, ProjectViewSettings.NonWorkingTimeHighlightStyleProperty, (NonWorkingTimeHighlightStyle?)NonWorkingTimeHighlightStyle.TimescaleIntervalsWithoutWorkingHours).Value;
		} 
		#endregion //VerifyViewSettingsProperties

		#endregion //Private Methods

		#endregion //Methods
    }

	#region MouseMoveHelper
	internal class MouseMoveHelper
	{
		#region Member Variables

		Action<MouseEventArgs> _moveAction;
		Action _leaveAction;
		UIElement _source;

		#endregion //Member Variables

		#region Constructor
		internal MouseMoveHelper(UIElement sourceElement, Action<MouseEventArgs> moveAction, Action leaveAction)
		{
			_source = sourceElement;
			_moveAction = moveAction;
			_leaveAction = leaveAction;

			sourceElement.AddHandler(UIElement.MouseEnterEvent, new MouseEventHandler(this.OnMouseEnter), true); // even if handled
			sourceElement.AddHandler(UIElement.MouseLeaveEvent, new MouseEventHandler(this.OnMouseLeave), true); // even if handled
			sourceElement.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(this.OnMouseMove), true); // even if handled
		} 
		#endregion //Constructor	

		#region Methods

		#region OnMouseEnter

		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			_moveAction(e);
		}
		#endregion //OnMouseEnter

		#region OnMouseLeave
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			_leaveAction();
		}
		#endregion //OnMouseLeave

		#region MouseMove

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			_moveAction(e);
		}
		#endregion //OnMouseMove

		#endregion //Methods
	}
	#endregion //MouseMoveHelper
}
