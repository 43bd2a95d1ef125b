/*
 * Builds a project from three bound enumerables (tasks, resources and calendars), each read
 * through its own list manager. Every items-source and mapping dependency property passes its new
 * value to the matching manager before notifying the project's listeners. The managers report back
 * through one shared listener, whose handler invalidates errors, logs binding errors or dirties
 * the editing and feature checks. When a task list is bound, editing and feature support are
 * narrowed to what the task mappings cover. The constructor creates the listener first, then the
 * managers, and only then assigns the mapping collections, because the mapping callbacks write
 * into the managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A project whose object model is stored within a central list data structure.
	/// </summary>
	/// <seealso cref="ProjectTask"/>
	/// <seealso cref="ProjectResource"/>
	/// <seealso cref="ProjectCalendar"/>
	/// <seealso cref="ProjectTaskDependency"/>
	/// <seealso cref="ProjectTaskResource"/>
	public class ListBackedProject : Project
	{
		#region ListBackedProject

		/// <summary>
		/// Manager for the task list; the two fields below hold the resource and calendar managers.
		/// All three are readonly and filled in the constructor, and later code reads them without
		/// a null check.
		/// </summary>
		internal readonly ProjectTaskListManager _taskListManager;
		internal readonly ProjectResourceListManager _resourceListManager;
		internal readonly ProjectCalendarListManager _calendarListManager;
		/// <summary>
		/// One listener is shared by all three managers. Its callback is the static
		/// OnListManagerSubObjPropChanged, which receives this project as its first argument.
		/// </summary>
		private Infragistics.IPropertyChangeListener _listManagerListener;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListBackedProject"/> class.
		/// </summary>
		public ListBackedProject()
		{
			// Created before the managers because each ManageListenerHelper call below is handed
			// this listener.
			_listManagerListener = new PropertyChangeListener<ListBackedProject>(
				this, OnListManagerSubObjPropChanged, false);

			// The readonly field is passed by reference along with the new manager and the shared
			// listener. This is legal only inside the constructor.
			ScheduleUtilities.ManageListenerHelper(ref this._taskListManager,
				new ProjectTaskListManager(this), this._listManagerListener, false);

			ScheduleUtilities.ManageListenerHelper(ref this._resourceListManager,
				new ProjectResourceListManager(this), this._listManagerListener, false);

			ScheduleUtilities.ManageListenerHelper(ref this._calendarListManager,
				new ProjectCalendarListManager(this), this._listManagerListener, false);

			// These must come after the managers exist. Each assignment changes the property from
			// its null default and fires its changed callback, which casts and writes into the
			// manager field.
			this.CalendarPropertyMappings = new ProjectCalendarPropertyMappingCollection();
			this.ResourcePropertyMappings = new ProjectResourcePropertyMappingCollection();
			this.TaskPropertyMappings = new ProjectTaskPropertyMappingCollection();

			((ListBackedProjectResourceCollection)this.ResourceItems).Initialize();
			((ListBackedProjectCalendarCollection)this.Calendars).Initialize();
		}

		internal override ProjectCalendarCollection CreateCalendars()
		{
			// The constructor casts Calendars to ListBackedProjectCalendarCollection and calls
			// Initialize, so it depends on this override returning that type.
			return new ListBackedProjectCalendarCollection(this);
		}

		internal override ProjectResourceCollection CreateResources()
		{
			// Likewise, the constructor casts ResourceItems to the type returned here.
			return new ListBackedProjectResourceCollection(this);
		}

		/// <summary>
		/// Adds the base project's errors first, then appends the errors of the task, resource and
		/// calendar managers in that order into the same list.
		/// </summary>
		protected override void GetErrors(List<Infragistics.DataErrorInfo> errors)
		{
			base.GetErrors(errors);
			ProjectUtilities.GetListManagerErrors<ProjectTask, ProjectTaskProperty>(this._taskListManager, errors);
			ProjectUtilities.GetListManagerErrors<ProjectResource, ProjectResourceProperty>(this._resourceListManager, errors);
			ProjectUtilities.GetListManagerErrors<ProjectCalendar, ProjectCalendarProperty>(this._calendarListManager, errors);
		}

		/// <summary>
		/// Restricts editing only while a task list is bound: a property with no mapped field is
		/// not editable. Otherwise, or when no list is bound, the base class decides. For example,
		/// with TaskItemsSource set and no mapping for a property, this returns false whatever the
		/// base would say.
		/// </summary>
		internal override bool IsEditingAllowedOverride(ProjectTaskProperty property)
		{
			ListManager<ProjectTask, ProjectTaskProperty> taskListManager = this._taskListManager;

			if (taskListManager.List != null)
			{
				if (!taskListManager.HasMappedField(property, true, false))
					return false;
			}
			return base.IsEditingAllowedOverride(property);
		}

		/// <summary>
		/// Like the editing check, this applies only while a task list is bound. It can turn a
		/// feature off but never on, since passing cases still defer to the base class. Features
		/// not named in the switch go straight to the base.
		/// </summary>
		internal override bool IsFeatureSupportedOverride(ProjectFeature feature)
		{
			ListManager<ProjectTask, ProjectTaskProperty> taskListManager = this._taskListManager;

			if (taskListManager.List != null)
			{
				switch (feature)
				{
					case ProjectFeature.ManualTasks:
						if (!taskListManager.HasMappedField(ProjectTaskProperty.IsManual, true, false))
							return false;
						break;
					case ProjectFeature.EstimatedTaskDurations:
						if (!taskListManager.HasMappedField(ProjectTaskProperty.IsEstimated, true, false))
							return false;
						break;
					// Percent complete needs ActualStart plus at least one of PercentComplete or
					// ActualDuration. For example, ActualStart and ActualDuration mapped without
					// PercentComplete passes to the base; ActualStart alone returns false.
					case ProjectFeature.PercentComplete:
						if (!taskListManager.HasMappedField(ProjectTaskProperty.ActualStart, true, false))
							return false;
						if (!taskListManager.HasMappedField(ProjectTaskProperty.PercentComplete, true, false) &&
								!taskListManager.HasMappedField(ProjectTaskProperty.ActualDuration, true, false))
							return false;
						break;
					case ProjectFeature.Predecessors:
						if (!taskListManager.HasMappedField(ProjectTaskProperty.Predecessors, true, false))
							return false;
						break;
					case ProjectFeature.Resources:
						if (!taskListManager.HasMappedField(ProjectTaskProperty.Resources, true, false))
							return false;
						break;
				}
			}
			return base.IsFeatureSupportedOverride(feature);
		}

		/// <summary>
		/// Calls MarkCleanPendingDirtyResults on each manager in turn: calendars, then resources,
		/// then tasks.
		/// </summary>
		internal override void ProcessEndLoadData()
		{
			((ListManager<ProjectCalendar, ProjectCalendarProperty>)this._calendarListManager).MarkCleanPendingDirtyResults();
			((ListManager<ProjectResource, ProjectResourceProperty>)this._resourceListManager).MarkCleanPendingDirtyResults();
			((ListManager<ProjectTask, ProjectTaskProperty>)this._taskListManager).MarkCleanPendingDirtyResults();
		}

		#region TaskDataItemIdInitializing

		/// <summary>
		/// Event that is raised before a new data ID needs to be initialized
		/// for a task.
		/// </summary>
		public event EventHandler<TaskDataItemIdInitializingEventArgs> TaskDataItemIdInitializing;

		/// <summary>
		/// Method to raise <see cref="TaskDataItemIdInitializing"/>.
		/// </summary>
		/// <param name="e"><see cref="TaskDataItemIdInitializingEventArgs"/> instance containing the event data.</param>
		protected virtual void OnTaskDataItemIdInitializing(TaskDataItemIdInitializingEventArgs e)
		{
			this.RaiseEventWithoutDeferRefresh(this.TaskDataItemIdInitializing, e);
		}

		/// <summary>
		/// Wraps the task, its data item and the createNewId factory in event args. Handlers
		/// receive these through the event, and the method returns whatever DataItemIdInternal
		/// holds once the handlers have run.
		/// </summary>
		internal object RaiseTaskDataItemIdInitializing(ProjectTask task, object dataItem, Func<object> createNewId)
		{
			TaskDataItemIdInitializingEventArgs args = new TaskDataItemIdInitializingEventArgs(task, dataItem, createNewId);

			this.OnTaskDataItemIdInitializing(args);

			return args.DataItemIdInternal;
		}

		#endregion // TaskDataItemIdInitializing

		#endregion // ListBackedProject

		#region RootTaskDataItemId

		/// <summary>
		/// Identifies the <see cref="RootTaskDataItemId"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RootTaskDataItemIdProperty = DependencyPropertyUtilities.Register(
			"RootTaskDataItemId", typeof(string), typeof(ListBackedProject),
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnRootTaskDataItemIdChanged)));

		/// <summary>
		/// Unlike the other property callbacks, this one forwards nothing to a list manager; it
		/// only notifies the project's listeners.
		/// </summary>
		private static void OnRootTaskDataItemIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
		}

		/// <summary>
		/// Gets or sets the data item ID of the root task.
		/// </summary>
		public string RootTaskDataItemId
		{
			get { return (string)this.GetValue(RootTaskDataItemIdProperty); }
			set { this.SetValue(RootTaskDataItemIdProperty, value); }
		}

		#endregion // RootTaskDataItemId

		#region CalendarItemsSource

		/// <summary>
		/// Identifies the <see cref="CalendarItemsSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CalendarItemsSourceProperty = DependencyPropertyUtilities.Register(
			"CalendarItemsSource", typeof(IEnumerable), typeof(ListBackedProject),
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnCalendarItemsSourceChanged)));

		/// <summary>
		/// The new enumerable, which may be null, goes to the calendar manager before listeners are
		/// told, so anything reacting to the notification sees the manager already updated.
		/// </summary>
		private static void OnCalendarItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			// Pass down the notification to the ListManager
			((ListManager<ProjectCalendar, ProjectCalendarProperty>)instance._calendarListManager).List = (IEnumerable)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
		}

		/// <summary>
		/// Gets or sets the enumerable containing the project calendar data.
		/// </summary>
		public IEnumerable CalendarItemsSource
		{
			get { return (IEnumerable)this.GetValue(CalendarItemsSourceProperty); }
			set { this.SetValue(CalendarItemsSourceProperty, value); }
		}

		#endregion // CalendarItemsSource

		#region CalendarPropertyMappings

		/// <summary>
		/// Identifies the <see cref="CalendarPropertyMappings"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CalendarPropertyMappingsProperty = DependencyPropertyUtilities.Register(
			"CalendarPropertyMappings", typeof(ProjectCalendarPropertyMappingCollection), typeof(ListBackedProject), 
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnCalendarPropertyMappingsChanged)));

		/// <summary>
		/// Passes the new mapping collection, null included, to the calendar manager as-is, then
		/// notifies listeners.
		/// </summary>
		private static void OnCalendarPropertyMappingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			// Pass down the notification to the ListManager
			((ListManager<ProjectCalendar, ProjectCalendarProperty>)instance._calendarListManager).Mappings = (ProjectCalendarPropertyMappingCollection)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
            }

		/// <summary>
		/// Gets or sets the collection of calendar property mappings.
		/// </summary>
		public ProjectCalendarPropertyMappingCollection CalendarPropertyMappings
		{
			get { return (ProjectCalendarPropertyMappingCollection)this.GetValue(CalendarPropertyMappingsProperty); }
			set { this.SetValue(CalendarPropertyMappingsProperty, value); }
			}

		#endregion // CalendarPropertyMappings

		#region ResourceItemsSource

		/// <summary>
		/// Identifies the <see cref="ResourceItemsSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ResourceItemsSourceProperty = DependencyPropertyUtilities.Register(
			"ResourceItemsSource", typeof(IEnumerable), typeof(ListBackedProject), 
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnResourceItemsSourceChanged)));

		/// <summary>
		/// Same pattern as the calendar source, but for the resource manager.
		/// </summary>
		private static void OnResourceItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			// Pass down the notification to the ListManager
			((ListManager<ProjectResource, ProjectResourceProperty>)instance._resourceListManager).List = (IEnumerable)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
            }

		/// <summary>
		/// Gets or sets the enumerable containing the project resource data.
		/// </summary>
		public IEnumerable ResourceItemsSource
		{
			get { return (IEnumerable)this.GetValue(ResourceItemsSourceProperty); }
			set { this.SetValue(ResourceItemsSourceProperty, value); }
			}

		#endregion // ResourceItemsSource

		#region ResourcePropertyMappings

		/// <summary>
		/// Identifies the <see cref="ResourcePropertyMappings"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ResourcePropertyMappingsProperty = DependencyPropertyUtilities.Register(
			"ResourcePropertyMappings", typeof(ProjectResourcePropertyMappingCollection), typeof(ListBackedProject), 
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnResourcePropertyMappingsChanged)));

		/// <summary>
		/// Passes the new resource mapping collection, null included, to the resource manager
		/// before notifying listeners.
		/// </summary>
		private static void OnResourcePropertyMappingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			// Pass down the notification to the ListManager
			((ListManager<ProjectResource, ProjectResourceProperty>)instance._resourceListManager).Mappings = (ProjectResourcePropertyMappingCollection)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
            }

		/// <summary>
		/// Gets or sets the collection of resource property mappings.
		/// </summary>
		public ProjectResourcePropertyMappingCollection ResourcePropertyMappings
		{
			get { return (ProjectResourcePropertyMappingCollection)this.GetValue(ResourcePropertyMappingsProperty); }
			set { this.SetValue(ResourcePropertyMappingsProperty, value); }
			}

		#endregion // ResourcePropertyMappings

		#region TaskItemsSource

		/// <summary>
		/// Identifies the <see cref="TaskItemsSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TaskItemsSourceProperty = DependencyPropertyUtilities.Register(
			"TaskItemsSource", typeof(IEnumerable), typeof(ListBackedProject), 
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnTaskItemsSourceChanged)));

		/// <summary>
		/// Setting a non-null task list here is what activates the mapping-based restrictions in
		/// IsEditingAllowedOverride and IsFeatureSupportedOverride. Setting it back to null lifts
		/// them.
		/// </summary>
		private static void OnTaskItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			// Pass down the notification to the ListManager
			((ListManager<ProjectTask, ProjectTaskProperty>)instance._taskListManager).List = (IEnumerable)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
            }

		/// <summary>
		/// Gets or sets the enumerable containing the project task data.
		/// </summary>
		public IEnumerable TaskItemsSource
		{
			get { return (IEnumerable)this.GetValue(TaskItemsSourceProperty); }
			set { this.SetValue(TaskItemsSourceProperty, value); }
			}

		#endregion // TaskItemsSource

		#region TaskPropertyMappings

		/// <summary>
		/// Identifies the <see cref="TaskPropertyMappings"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TaskPropertyMappingsProperty = DependencyPropertyUtilities.Register(
			"TaskPropertyMappings", typeof(ProjectTaskPropertyMappingCollection), typeof(ListBackedProject),
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnTaskPropertyMappingsChanged)));

		/// <summary>
		/// Task mappings decide which fields HasMappedField reports, so changing them affects the
		/// editing and feature checks once the manager signals FieldValueAccessors.
		/// </summary>
		private static void OnTaskPropertyMappingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProject instance = (ListBackedProject)d;
			// Pass down the notification to the ListManager
			((ListManager<ProjectTask, ProjectTaskProperty>)instance._taskListManager).Mappings = (ProjectTaskPropertyMappingCollection)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, instance.Listeners, false, false);
		}

		/// <summary>
		/// Gets or sets the collection of task property mappings.
		/// </summary>
		public ProjectTaskPropertyMappingCollection TaskPropertyMappings
		{
			get { return (ProjectTaskPropertyMappingCollection)this.GetValue(TaskPropertyMappingsProperty); }
			set { this.SetValue(TaskPropertyMappingsProperty, value); }
		}

		#endregion // TaskPropertyMappings

		#region OnListManagerSubObjPropChanged

		/// <summary>
		/// Ignores any sender that is not a list manager, and any property name outside the three
		/// handled here.
		/// </summary>
		private static void OnListManagerSubObjPropChanged(ListBackedProject project, object sender, string property, object extraInfo)
		{
			if (sender is IListManager)
			{
				switch (property)
				{
					// Marks the project's errors stale so GetErrors collects them again, including
					// the managers' errors.
					case "InvalidateErrors":
						project.InvalidateErrors();
						break;
					case "Error":
						// Only a DataErrorInfo in extraInfo is logged; anything else is silently
						// dropped.
						DataErrorInfo error = extraInfo as DataErrorInfo;
						if (error != null)
							ScheduleUtilities.LogDebuggerError("Data Binding", error);
						break;
					case "FieldValueAccessors":
						// Only the task manager's field accessors feed the editing and feature
						// checks, so only its changes dirty those cached results. The same
						// notification from the resource or calendar manager is ignored.
						if (sender is ProjectTaskListManager)
						{
							project.DirtyIsEditingAllowed();
							project.DirtyIsFeatureSupported();
						}
						break;
				}
			}
		}

		#endregion // OnListManagerSubObjPropChanged
	}
}
