/*
 * Builds and lays out the visual elements of a single project task's Gantt bar for a
 * GanttRowTaskGenerator. The generator supplies the panel that holds the elements, layout
 * invalidation and a global task-state version. Each bar caches that version and rebuilds its
 * ProjectTaskStates flags only when the version no longer matches. Measure and Arrange wrap
 * abstract overrides, recording the desired size and last final rect so that MinHeight changes can
 * decide whether a new arrange pass is needed. The bar listens for property changes on its task
 * and on the elements it adds, and Dispose detaches from the task, calls RemoveElements and clears
 * the task's relative bar position.
 */
using System.Collections.Generic;
using Infragistics.Controls.Schedules;
using System.Windows.Automation.Peers;
using Infragistics.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;

using System;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Subclasses supply MeasureOverride, ArrangeOverride and RemoveElements. The constructor
	/// registers this object as a listener on the task, and Dispose is the only place that
	/// unregisters it.
	/// </summary>
	internal abstract class GanttTaskBarGeneratorBase : IPropertyChangeListener, ITypedPropertyChangeListener<object, string>, IDisposable
    {
		#region Member Variables

		private GanttRowTaskGenerator _generator;
		private IProjectTask _task;
		private ProjectTaskStates _state;
        private double _minHeight;
        /// <summary>
        /// Written only by Measure; MinHeight compares its height with the last arranged height.
        /// </summary>
        private Size _desiredSize;
        /// <summary>
        /// Written by Arrange; until the first arrange it is the default Rect, whose height is 0.
        /// </summary>
        private Rect _previousFinalRect;

        // cached version (obtained via getter when state is updated)
        private int _cachedGlobalTaskStateVersion = -1;

		#endregion Member Variables

		#region Constructor

        /// <summary>
        /// Both arguments go through ValidateNotNull before they are stored, so _task and
        /// _generator are non-null for the rest of the object's life.
        /// </summary>
        internal GanttTaskBarGeneratorBase(GanttRowTaskGenerator generator, IProjectTask task)
		{
			CoreUtilities.ValidateNotNull(task);
            CoreUtilities.ValidateNotNull(generator);
            _task = task;
            _generator = generator;
            ISupportPropertyChangeNotifications supportsPropertyChange = task as ISupportPropertyChangeNotifications;
            if (null != supportsPropertyChange)
                supportsPropertyChange.AddListener(this, true);
		}

		#endregion //Constructor

		#region Properties

		#region CanEditLinks

		internal bool CanEditLinks
		{
			get 
			{ 
                return _generator.CanEditLinks; 
            }
		} 
		#endregion //CanEditLinks	

		#region Control
		internal GanttTimescaleArea Control
		{
			// Null when the generator's ViewModel is not a GanttTimescaleArea.
			get { return _generator.ViewModel as GanttTimescaleArea; }
		} 
        #endregion //Control

        #region DesiredSize
        /// <summary>
        /// Gets the value of the DesiredSize property which may have changed during a measure pass.
        /// </summary>
        public Size DesiredSize
        {
            get { return _desiredSize; }
        } 
        #endregion //DesiredSize

        #region MinHeight
        
        /// <summary>
        /// Gets the minimum height of the bar.
        /// </summary>
        public double MinHeight
        {
            get { return _minHeight; }
            // Example: with a last arranged height of 20, raising the minimum to 25 passes the
            // first test and invalidates arrange. Lowering it from 30 to 18, with height 30 and
            // desired height 22, fails the first test but 30 > 22 passes the second, so the bar
            // can shrink. Values within AreClose of the current one change nothing.
            internal set
            {
                // if the min height is going down and our previous height value is
                // greater than the new min height we need to call InvalidateArrange.
                if (!CoreUtilities.AreClose(_minHeight, value))
                {
                    _minHeight = value;

                    if (CoreUtilities.GreaterThan(value, _previousFinalRect.Height))
                    {
                        _generator.InvalidateArrange();
                    }
                    else
                    if (CoreUtilities.GreaterThan(_previousFinalRect.Height, _desiredSize.Height))
                    {
                        _generator.InvalidateArrange();
                    }
                }
            }
        } 
        #endregion //MinHeight

        #region Task
        
        public IProjectTask Task
		{
			get { return _task; }
		} 
        #endregion //Task

        #region TaskState

        internal ProjectTaskStates TaskStates
		{
			get 
			{
                // The flags are refreshed first, so callers always get flags for the generator's
                // current version.
                VerifyState();
				return _state;
			}
		}

		#endregion //TaskState	

		#region View

        internal ProjectView View
        {
            get { return _generator.ProjectView; }
        }
        #endregion //View
        #endregion //Properties

        #region Methods

        #region Public Methods

        #region Arrange
        internal Rect Arrange(Rect finalRect)
        {
            // Stored before delegating so that a later MinHeight change compares against the
            // height this bar was actually given.
            _previousFinalRect = finalRect;

            return this.ArrangeOverride(finalRect);
        }
        #endregion // Arrange

        #region GetPrimaryBarDates

        /// <summary>
        /// Picks each date by precedence: the calculated value first, then the CPM value, then the
        /// manual value. The CPM value is Early when the project is null or scheduled from start,
        /// and Late otherwise.
        /// </summary>
        internal static void GetPrimaryBarDates(IProjectTask task, GanttTimescaleArea timescaleArea, out DateTime? start, out DateTime? finish, out bool hadDurationBeforeRounding)
        {
            if (task != null)
            {
                Project project = task.Project;

                DateTime? earlyDate;

                // calculated values always take precedence so start with them
                start = task.CalculatedStart;
                if (start == null)
                {
                    // next use CPM values
                    earlyDate = ((project == null) || project.IsScheduledFromStart) ?
                        task.EarlyStart :
                        task.LateStart;

                    if (earlyDate == null)
                    {
                        // last resort use manual values. if null then NA will be displayed
                        start = task.ManualStart.Value;
                    }
                    else
                    {
                        start = earlyDate.Value;
                    }
                }

                finish = task.CalculatedFinish;
                if (finish == null)
                {
                    // next use CPM values
                    earlyDate = ((project == null) || project.IsScheduledFromStart) ?
                        task.EarlyFinish :
                        task.LateFinish;

                    // use Early Finish else Late Finish
                    if (earlyDate == null)
                    {
                        // last resort use manual values. if null then NA will be displayed
                        finish = task.ManualFinish.Value;
                    }
                    else
                    {
                        finish = earlyDate.Value;
                    }
                }

                // Evaluated before rounding, so a milestone with start equal to finish gives
                // false. A task whose start and finish differ gives true even if rounding later
                // changes them.
                hadDurationBeforeRounding = (start != finish) &&
                    start != null &&
                    finish != null;

                if (timescaleArea != null)
                {
                    // round the start and finish dates to the minor day units. This will only
                    // have an affect in 'Days' mode. Round both of them based on the 
                    // true start/finishness. Otherwise a task with same-day start/finish
                    // could actually have taken up one or two days.
                    start = timescaleArea.RoundToDays(start, false);
                    finish = timescaleArea.RoundToDays(finish, true);
                }
            }
            else
            {
                // With no task, both dates are null and the flag is false.
                hadDurationBeforeRounding = false;
                start = finish = null;
            }
        }
        #endregion //GetPrimaryBarDates	

        #region GetPrimaryBarRange
        internal static DateRange? GetPrimaryBarRange(IProjectTask task, TimeZoneToken localToken, GanttTimescaleArea timescaleArea)
        {
            // hadDurationBeforeRounding is unused in this method
            bool hadDurationBeforeRounding;
            // Delegates to the overload below and discards the out flag.
            return GanttTaskBarGeneratorBase.GetPrimaryBarRange(task, localToken, timescaleArea, out hadDurationBeforeRounding);
        }
        internal static DateRange? GetPrimaryBarRange(IProjectTask task, TimeZoneToken localToken, GanttTimescaleArea timescaleArea, out bool hadDurationBeforeRounding)
        {
            DateTime? start, finish;
            GetPrimaryBarDates(task, timescaleArea, out start, out finish, out hadDurationBeforeRounding);

            // utc values need to be converted to local when creating the date range
            DateRange range;
            // Both dates are in UTC and are converted with localToken. Both null gives null, one
            // null gives a single-point range from the other, and two values give a
            // start-to-finish range.
            if (start == null)
            {
                if (finish == null)
                    return null;

                range = new DateRange(ScheduleUtilities.ConvertFromUtc(localToken, finish.Value));
            }
            else
            if (finish == null)
            {
                range = new DateRange(ScheduleUtilities.ConvertFromUtc(localToken, start.Value));
            }
            else
            {
                range = new DateRange(ScheduleUtilities.ConvertFromUtc(localToken, start.Value), ScheduleUtilities.ConvertFromUtc(localToken, finish.Value));
            }

            return range;
        }
        #endregion //GetPrimaryBarRange

        #region InvalidateMeasure
        internal void InvalidateMeasure()
        {
            _generator.InvalidateMeasure();
        } 
        #endregion //InvalidateMeasure

        #region Measure
        internal Size Measure(Size availableSize)
        {
            // The flags are verified before MeasureOverride runs, so the subclass measures against
            // current task state. The result is cached for DesiredSize and MinHeight.
            this.VerifyState();

            // measure the desired size
            _desiredSize = this.MeasureOverride(availableSize);

            return _desiredSize;
        } 
        #endregion // Measure

        #region OnSubObjectPropertyChanged

        internal virtual void OnSubObjectPropertyChanged(object dataItem, string property, object extraInfo)
        {
            // This listener is also registered on elements added through AddElement, so their
            // notifications arrive here and are ignored.
            if (dataItem != _task)
                return;

            switch (property)
            {
                // Properties in this first group reset the cached version to -1. The next
                // VerifyState then sees a mismatch and rebuilds the flags, unless the generator's
                // version is itself -1. The generator is notified either way.
                case "IsSummary":
                case "IsMilestone":
                case "IsMarked":
                case "PercentComplete":
                case "ActualStart":
                case "ActualFinish":
                case "IsCritical":
                case "IsManual":
                case "IsActive":
                case "ManualDuration":
                case "ManualFinish":
                case "ManualStart":
                    // reset the version number since the underlying data for the task
                    // has changed
                    _cachedGlobalTaskStateVersion = -1;
                    _generator.OnBarInfoChanged();
                    break;

                // Properties in this group only notify the generator and leave the cached state
                // version alone. Any property not listed is ignored.
                case "Deadline":
                case "ActualDuration":
                case "CompleteThrough":
                case "IsBarHidden":
                case "FreeSlack":
                case "CalculatedFinish":
                case "CalculatedStart":
                    _generator.OnBarInfoChanged();
                    break;
            }
        }

        #endregion //OnSubObjectPropertyChanged	

        #region VerifyState
        internal void VerifyState()
        {
            // The version is stored before UpdateState runs. UpdateState compares flags and
            // invalidates measure only when they change, so a new version with unchanged flags
            // costs no layout.
            int currentVersion = _generator.GlobalTaskStateVersion;
            if (_cachedGlobalTaskStateVersion != currentVersion)
            {
                _cachedGlobalTaskStateVersion = currentVersion;
                this.UpdateState(); 
            }
        } 
        #endregion //VerifyState	
    
        #endregion //Public Methods

        #region Protected methods

        #region AddElement

        /// <summary>
        /// Elements are registered for change notifications and placed in the generator's view.
        /// RemoveElement undoes both steps.
        /// </summary>
        protected virtual void AddElement(UIElement element)
        {
            // sync up for change tracking
            ISupportPropertyChangeNotifications supportsPropertyChange = element as ISupportPropertyChangeNotifications;
            if (null != supportsPropertyChange)
                supportsPropertyChange.AddListener(this, true);

            _generator.ToView().Children.Add(element);
        }
        #endregion // AddElement

        #region ArrangeOverride
        protected abstract Rect ArrangeOverride(Rect finalRect);
        #endregion // ArrangeOverride

        #region MeasureOverride
        protected abstract Size MeasureOverride(Size availableSize);
        #endregion // MeasureOverride	

        #region RemoveElement
        /// <summary>
        /// The caller's field is cleared through ref before the old element is unhooked and
        /// removed, so the field never refers to a detached element. A field that is already at its
        /// default is left alone.
        /// </summary>
        protected virtual void RemoveElement<T>(ref T element) where T : UIElement
        {
            if ( default(T) != element )
            {
                T oldElement = element;
                element = default(T);

                ISupportPropertyChangeNotifications supportsPropertyChange = oldElement as ISupportPropertyChangeNotifications;
                if (null != supportsPropertyChange)
                    supportsPropertyChange.RemoveListener(this);

                _generator.ToView().Children.Remove(oldElement);
            }
        }
        #endregion //RemoveElement	

		#region RemoveElements
		protected abstract void RemoveElements(); 
		#endregion //RemoveElements

		#region UpdateState
		/// <summary>
		/// The flags are rebuilt from None each time instead of being patched. Milestone and Normal
		/// exclude each other. Exactly one of Finished, InProgress and NotStarted is set, and
		/// ActualFinish wins over ActualStart.
		/// </summary>
		private void UpdateState()
		{
			// Note: we don't need to check for Project's root task because in that case it would be summary
			ProjectTaskStates state = ProjectTaskStates.None;

			IProjectTask task = _task;

			Project project = task.Project;
			if ( null != project && task == project.RootTask )
				state |= ProjectTaskStates.ProjectSummary;
			if ( task.IsSummary )
				state |= ProjectTaskStates.Summary;

			if ( task.IsMilestone )
				state |= ProjectTaskStates.Milestone;
			else
				state |= ProjectTaskStates.Normal;
			
			if ( task.IsMarked )
				state |= ProjectTaskStates.Marked;

            DateTime? actualFinish = task.ActualFinish;
			if ( actualFinish.HasValue )
				state |= ProjectTaskStates.Finished;
			else if ( null != task.ActualStart )
				state |= ProjectTaskStates.InProgress;
			else
				state |= ProjectTaskStates.NotStarted;

            if ( task.IsCritical )
            {
                state |= ProjectTaskStates.Critical;

                // Critical always reflects the task. DisplayAsCritical is added only when the
                // Gantt area is highlighting critical tasks.
                if (_generator.GanttArea.AreCriticalTasksHighlighted)
                    state |= ProjectTaskStates.DisplayAsCritical;
            }

            if (task.IsManual)
				state |= ProjectTaskStates.ManuallyScheduled;
			if ( task.IsActive )
				state |= ProjectTaskStates.Active;

            // check for placeholders
            state |= task.GetPlaceholderState();

            // Measure is invalidated only when the combined flags differ. For example, toggling
            // IsMarked flips the Marked bit and triggers a remeasure.
            if ( _state != state )
			{
				_state = state;
				_generator.InvalidateMeasure();
			}
		} 
		#endregion //UpdateState

        #endregion //Protected methods

        #endregion //Methods

        #region Infragistics.IPropertyChangeListener Members

        void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
        {
            // Forwards to the virtual method so that subclasses can extend the handling.
            this.OnSubObjectPropertyChanged(dataItem, property, extraInfo);
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Order of teardown: stop listening to the task, let the subclass remove its elements,
        /// then clear the task's relative primary bar position. The last step happens only when the
        /// view model is a GanttTimescaleArea.
        /// </summary>
        public void Dispose()
        {
            ISupportPropertyChangeNotifications supportsPropertyChange = _task as ISupportPropertyChangeNotifications;
            if (null != supportsPropertyChange)
                supportsPropertyChange.RemoveListener(this);

            this.RemoveElements();

            GanttTimescaleArea timescaleArea = _generator.ViewModel as GanttTimescaleArea;

            if (timescaleArea != null)
            {
                timescaleArea.VisibleRowsManager.SetRelativePrimaryBarPosition(_task, null);
            }
        } 
        #endregion //IDisposable Members
    } 
}
