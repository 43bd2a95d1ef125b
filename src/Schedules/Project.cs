/*
 * Holds a project's scheduling state and recalculates dates as edits arrive. The state is the root
 * task, resources, calendars, settings and the time-zone provider, and each dependency property
 * callback copies its new value into a field and notifies the shared listener list. The project's
 * own listener is the first entry in that list, so those notifications, and changes from its
 * collections, come back into OnSubObjectPropertyChanged. That method decides whether to
 * re-resolve the calendar or time-zone token, rebuild duration converters, or recalculate.
 * Recalculate is held back by a suspend counter (DeferRecalculate), by a load in progress
 * (BeginLoadData/EndLoadData) and by the open Transaction, which batches task edits and ends or
 * cancels them when disposed. Warning events lock the affected tasks while handlers choose an
 * action, starting from the matching default in SettingsResolved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
namespace Infragistics.Controls.Schedules
{
    using Infragistics.Controls.Schedules.Primitives;
    using System.IO;
    using System.Collections;
    using Infragistics.Collections;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Reflection;
    using Infragistics.Controls.Primitives;
    /// <summary>
    /// Represents a project definition and model containing task and resource information.
    /// </summary>
    public partial class Project : FrameworkElement, ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, string>
    {
        /// <summary>
        /// Shared comparer for string keys: case is ignored and the invariant culture is used, so
        /// "Task1" and "TASK1" count as the same key on any machine.
        /// </summary>
        internal static readonly StringComparer KeyCollectionComparer = StringComparer.InvariantCultureIgnoreCase;

        #region Members

        /// <summary>
        /// Both collections come from the virtual factories in the constructor and are registered
        /// with the listener list there, so their changes reach OnSubObjectPropertyChanged.
        /// </summary>
        private ProjectResourceCollection _resourceItems;
        private ProjectCalendarCollection _calendars;

        /// <summary>
        /// The project's own listener; its callback is the static OnSubObjectPropertyChanged
        /// trampoline, which forwards to the instance method.
        /// </summary>
        private PropertyChangeListener<Project> _listener;

        /// <summary>
        /// Receives every change notification the project raises; _listener is added first so the
        /// project reacts to its own property changes, and outside listeners are added through the
        /// interface methods.
        /// </summary>
        private PropertyChangeListenerList _listeners;
        /// <summary>
        /// Created on first use by the DateCalculator property and kept for the project's lifetime.
        /// </summary>
        private DateCalculator _dateCalculator;
        /// <summary>
        /// True only while SetLocalInternal runs with isSetInternally; the previous value is
        /// restored afterwards, so nested sets keep the outer caller's state.
        /// </summary>
        private bool _isPropertyBeingSetInternally;

        /// <summary>
        /// Set when Recalculate is asked for while recalculation is suspended; ResumeRecalculate
        /// runs it once the suspend count returns to zero.
        /// </summary>
        private bool _isRecalculatePending;
        /// <summary>
        /// Re-entrancy guard: while it is true, Recalculate returns false at once and
        /// TryRecalculateOnEdit does nothing.
        /// </summary>
        private bool _isRecalculating;
        /// <summary>
        /// Dependencies whose manual tasks should be realigned with their links on the next
        /// Recalculate; created on demand, duplicates allowed, and set back to null after each
        /// recalculation.
        /// </summary>
        private List<ProjectTaskDependency> _pendingRespectLinksDependency;
        /// <summary>
        /// Nesting depth of SuspendRecalculate/ResumeRecalculate pairs; recalculation only runs
        /// when it is zero.
        /// </summary>
        private int _suspendRecalculateCount;

        /// <summary>
        /// Cache behind SettingsResolved; never null after construction because a null Settings is
        /// replaced by a new default ProjectSettings.
        /// </summary>
        private ProjectSettings _settingsResolved;
        /// <summary>
        /// Built on first access of TaskTableHelper; until then VerifyDurationConverters does
        /// nothing.
        /// </summary>
        private TableHelper _taskTableHelper;
        private TaskCollectionViewManager _taskCollectionViewManager;

        /// <summary>
        /// Non-null exactly while a load is open, from the first BeginLoadData until the matching
        /// EndLoadData; IsInitializingData tests this field.
        /// </summary>
        private SuspendHelper _suspendHelper;

        /// <summary>
        /// Cache of CalendarResolved, kept by its change callback.
        /// </summary>
        private ProjectCalendar _calendarResolved;
        /// <summary>
        /// True while CalendarResolved is the fallback calendar built by VerifyProjectCalendar
        /// rather than one found in Calendars, so repeated checks reuse that fallback instead of
        /// building a new one.
        /// </summary>
        private bool _createdCalendarResolved;

        /// <summary>
        /// Cache of RootTask, written in OnRootTaskChanged.
        /// </summary>
        private ProjectTask _rootTask;

        /// <summary>
        /// Start and Finish caches kept by their change callbacks so the getters avoid GetValue.
        /// </summary>
        private DateTime _finish;
        private DateTime _start;

        private ProjectTaskSettings _taskSettings;
        private bool _isReadOnly;

        /// <summary>
        /// Shared by the duration columns; replaced through the DurationConverter setter, which
        /// pushes the new instance into those columns.
        /// </summary>
        private Infragistics.Controls.Schedules.Primitives.ProjectDurationValueConverter _durationConverter;

        /// <summary>
        /// Cache of TimeZoneInfoProviderResolved; OnSubObjectPropertyChanged compares senders
        /// against it to react to the provider's own changes.
        /// </summary>
        private TimeZoneInfoProvider _timeZoneInfoProviderResolved;
        /// <summary>
        /// Cache of CalculationTimeZoneToken, written only by its change callback.
        /// </summary>
        private TimeZoneToken _timeZoneToken;
        /// <summary>
        /// The outermost open transaction; while it is set, CreateTransaction hands out nested
        /// wrappers around it, and the transaction clears it when it finalizes.
        /// </summary>
        private Transaction _currentTransaction;

        /// <summary>
        /// Errors collected by the last completed load; null when the load produced none.
        /// </summary>
        private ReadOnlyCollection<Infragistics.DataErrorInfo> _loadDataErrors;

        /// <summary>
        /// Resource ids as of the last cache; OnResourcesRemovedImpl subtracts the current ids from
        /// it to find which resources were removed.
        /// </summary>
        private HashSet<string> _previousResourceIds;

        /// <summary>
        /// Per-value answer caches indexed by the enum value as an int; null means every value must
        /// be asked again, and Dirty* methods reset them.
        /// </summary>
        private bool?[] _isTaskEditingAllowedValues;
        private bool?[] _isFeatureSupportedValues;

        /// <summary>
        /// Cache of BlockingError, written by its change callback.
        /// </summary>
        private Infragistics.DataErrorInfo _cachedBlockingError;
        #endregion Members

        #region DependencyProperties

        /// <summary>
        /// One helper per ProjectDateProperty value, indexed by (int)dateProperty in GetLocal and
        /// SetLocalInternal.
        /// </summary>
        private static readonly GetSetDatePropertyHelper<Project>[] _datePropertyHelpers = ProjectUtilities.CreateGetSetDatePropertyHelper<Project, ProjectDateProperty>();

        /// <summary>
        /// Identifies the <see cref="CalculationTimeZoneId"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CalculationTimeZoneIdProperty = Infragistics.DependencyPropertyUtilities.Register("CalculationTimeZoneId",
            typeof(string), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((string)null, OnCalculationTimeZoneIdChanged));
        /// <summary>
        /// Identifies the <b>BlockingError</b> read-only dependency property key.
        /// </summary>
        private static readonly System.Windows.DependencyPropertyKey BlockingErrorPropertyKey = Infragistics.DependencyPropertyUtilities.RegisterReadOnly("BlockingError",
            typeof(Infragistics.DataErrorInfo), typeof(Project),
            null, OnBlockingErrorChanged);

        /// <summary>
        /// Identifies the <b>BlockingError</b> read-only dependency property.
        /// </summary>
        internal static readonly System.Windows.DependencyProperty BlockingErrorProperty = BlockingErrorPropertyKey.DependencyProperty;

        /// <summary>
        /// Read-only key for the calculation token; only VerifyTimeZoneToken sets it, through the
        /// private CalculationTimeZoneToken setter.
        /// </summary>
        private static readonly System.Windows.DependencyPropertyKey CalculationTimeZoneTokenPropertyKey = Infragistics.DependencyPropertyUtilities.RegisterReadOnly("CalculationTimeZoneToken",
            typeof(TimeZoneToken), typeof(Project),
            null, OnCalculationTimeZoneTokenChanged);
        internal static readonly System.Windows.DependencyProperty CalculationTimeZoneTokenProperty = CalculationTimeZoneTokenPropertyKey.DependencyProperty;

        /// <summary>
        /// Keeps _cachedBlockingError in step with the property, including when InvalidateErrors
        /// clears it with ClearValue, then notifies listeners.
        /// </summary>
        private static void OnBlockingErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;
            var newValue = (Infragistics.DataErrorInfo)e.NewValue;
            source._cachedBlockingError = newValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }

        /// <summary>
        /// Reads the cache instead of GetValue; the private setter is used only by
        /// InvalidateErrors.
        /// </summary>
        internal Infragistics.DataErrorInfo BlockingError
        {
            get
            {
                return this._cachedBlockingError;
            }
            private set
            {
                this.SetValue(BlockingErrorPropertyKey, value);
            }
        }
        /// <summary>
        /// Only forwards the change; OnSubObjectPropertyChanged reacts to "CalculationTimeZoneId"
        /// by recomputing CalculationTimeZoneToken through VerifyTimeZoneToken.
        /// </summary>
        private static void OnCalculationTimeZoneIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }


        /// <summary>
        /// Gets/sets the string time zone identifier to use when performing calculations.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Dates that represent times are stored using a combination of a local time and an associated <see cref="TimeZoneToken"/> where
        /// a local time is the time in a particular time zone. By default, the time zone used when doing 
        /// calculations (<see cref="CalculationTimeZoneToken"/>) is the local time zone for the computer running
        /// the calculations but the identifier for the time zone to use can be specified with this property.
        /// For example, if dates work hours are 8AM-12AM, 1PM-5PM (using the current local timezone) and following 
        /// activities need to be performed: 
        /// <list type="bullet">
        /// <item><description>task 1 starts April 3, 2012 10AM EST, finishes 2PM EST</description></item>
        /// <item><description>task 2 starts April 1, 2012 7AM UTC, finishes 11PM UTC - must finish before task 1 ends</description></item>
        /// <item><description>task 3 - starts April 4, 2012 midnight CST, finishes 2:30PM CST</description></item>
        /// </list>
        /// These tasks are respected for the current local time zone then equivalent times for other time zones are:
        /// <list type="bullet">
        /// <item><description>task 1 for MST (Mountain Standard Time): starts April 3, 2012 9AM, finishes 1PM</description></item>
        /// <item><description>task 2 for MST: starts March 31, 2012 8PM, finishes April 1, 2012 4AM</description></item>
        /// <item><description>task 3 for MST: starts April 3, 2012 11PM, finishes April 4, 2012 1:30PM</description></item>
        /// </list>
        /// task 3 finishes on a different date since the calculation is performed using the current local time zone where
        /// work hours for tasks are specified instead of being tied to a particular time zone.
        /// </para>
        /// </remarks>
        public string CalculationTimeZoneId
        {
            get
            {
                // Read from the property store because no field caches this value.
                return (string)this.GetValue(CalculationTimeZoneIdProperty);
            }
            set
            {
                this.SetValue(CalculationTimeZoneIdProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="CalendarId"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CalendarIdProperty = Infragistics.DependencyPropertyUtilities.Register("CalendarId",
            typeof(string), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((string)null, OnCalendarIdChanged));
        /// <summary>
        /// A new id is resolved against Calendars at once, unless a load is in progress, in which
        /// case SuspendHelper.Dispose resolves it when the load ends.
        /// </summary>
        private static void OnCalendarIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;
            source.VerifyProjectCalendar();
        }


        /// <summary>
        /// Gets/sets the unique id of the <see cref="ProjectCalendar"/> to use for default scheduling information.
        /// </summary>
        /// <see cref="CalendarResolved"/>
        public string CalendarId
        {
            get
            {
                return (string)this.GetValue(CalendarIdProperty);
            }
            set
            {
                this.SetValue(CalendarIdProperty, (object)value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CalendarResolved"/> read-only dependency property key.
        /// </summary>
        private static readonly System.Windows.DependencyPropertyKey CalendarResolvedPropertyKey = Infragistics.DependencyPropertyUtilities.RegisterReadOnly("CalendarResolved", typeof(Infragistics.Controls.Schedules.ProjectCalendar), typeof(Project),
            null, OnCalendarResolvedChanged);

        /// <summary>
        /// Caches the new calendar and notifies; OnSubObjectPropertyChanged then recalculates for
        /// "CalendarResolved".
        /// </summary>
        private static void OnCalendarResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;
            source._calendarResolved = (ProjectCalendar)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, true, true);
        }

        /// <summary>
        /// Identifies the <see cref="CalendarResolved"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CalendarResolvedProperty = CalendarResolvedPropertyKey.DependencyProperty;
        /// <summary>
        /// Gets the calendar to use for default scheduling information.
        /// </summary>
        /// <see cref="CalendarId"/>
        public ProjectCalendar CalendarResolved
        {
            get
            {
                // Read from the property store, not from _calendarResolved.
                return (ProjectCalendar)this.GetValue(CalendarResolvedProperty);
            }
            private set
            {
                this.SetValue(CalendarResolvedPropertyKey, value);
            }
        }
        /// <summary>
        /// Returns a collection of all calendars for that project.
        /// </summary>
        public ProjectCalendarCollection Calendars
        {
            get
            {
                // Adding, removing or replacing calendars, or changing a calendar's UniqueId,
                // makes VerifyProjectCalendar run again.
                return this._calendars;
            }
        }

        /// <summary>
        /// Reading this property builds the task table helper if it does not exist yet.
        /// </summary>
        internal Infragistics.Collections.KeyedObservableCollection<ProjectColumnDefinition, string> CustomTaskColumns
        {
            get
            {
                return this.TaskTableHelper.CustomColumns;
            }
        }
        /// <summary>
        /// Identifies the <see cref="Finish"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FinishProperty = Infragistics.DependencyPropertyUtilities.Register("Finish",
            typeof(DateTime), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((DateTime)DateTime.Today.AddHours(8.0).ToUniversalTime(), OnFinishChanged));
        /// <summary>
        /// The default in the metadata is evaluated once, when the static field is initialized:
        /// today 08:00 local converted to UTC, so at UTC-5 it becomes today 13:00 UTC for every
        /// project created in that process.
        /// </summary>
        private static void OnFinishChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;

            // The cache is updated before notifying; OnSubObjectPropertyChanged then tries to
            // recalculate for "Finish".
            source._finish = (DateTime)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }


        /// <summary>
        /// Gets or sets the finish date to use when <see cref="IsScheduledFromStart"/> is false.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// If <see cref="IsScheduledFromStart"/> is false, this property should be set to the most recent
        /// to when the project is allowed to complete. Tasks that do not have other constraints specified
        /// will be scheduled to as late as possible where the project will end on this date.
        /// If <see cref="IsScheduledFromStart"/> is true, this property will be initialized to the date
        /// when the project is scheduled to end and this date can be used as an additional constraint
        /// by setting <see cref="IsScheduledFromStart"/> to false.
        /// </para>
        /// </remarks>
        /// <see cref="IsScheduledFromStart"/>
        /// <see cref="Start"/>
        public DateTime Finish
        {
            get
            {
                return this._finish;
            }
            set
            {
                this.SetValue(FinishProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsReadOnlyProperty = Infragistics.DependencyPropertyUtilities.Register("IsReadOnly",
            typeof(bool), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(false, OnIsReadOnlyChanged));
        /// <summary>
        /// Caches the flag and notifies; the project itself does not react to this property in
        /// OnSubObjectPropertyChanged.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = d as Project;

            source._isReadOnly = (bool)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }


        /// <summary>
        /// Gets or sets if the project can only be viewed but not modified.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this._isReadOnly;
            }
            set
            {
                this.SetValue(IsReadOnlyProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="IsScheduledFromStart"/> dependency property. This property determines how to schedule a project that is not actively being edited.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsScheduledFromStartProperty = Infragistics.DependencyPropertyUtilities.Register("IsScheduledFromStart",
            typeof(bool), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(KnownBoxes.TrueBox, OnIsScheduledFromStartChanged));
        /// <summary>
        /// Starts at true to match the registered default; the constructor also copies the default
        /// in explicitly.
        /// </summary>
        private bool _isScheduledFromStart = true;
        /// <summary>
        /// After caching, the notification reaches OnSubObjectPropertyChanged, which flips
        /// summary-task constraints and recalculates inside one transaction.
        /// </summary>
        private static void OnIsScheduledFromStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;

            source._isScheduledFromStart = (bool)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }
        /// <summary>
        /// Gets or sets whether the calculations for the project are scheduled from the <see cref="Start"/> date or the <see cref="Finish"/> date.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// If <see cref="IsScheduledFromStart"/> is true, tasks that do not have constraints will be scheduled
        /// to the earliest time they are possibly allowed given any other constraints. If <see cref="IsScheduledFromStart"/> is false, tasks that do not have constraints will be scheduled
        /// to the latest time they are possibly allowed (without changing the project <see cref="Start"/> date) given any other constraints.
        /// </para>
        /// </remarks>
        /// <see cref="Finish"/>
        /// <see cref="Start"/>
        public bool IsScheduledFromStart
        {
            get
            {
                return this._isScheduledFromStart;
            }
            set
            {
                this.SetValue(IsScheduledFromStartProperty, value);
            }
        }
        /// <summary>
        /// Returns the collection of resources associated with the project.
        /// </summary>
        public ProjectResourceCollection ResourceItems
        {
            get
            {
                return this._resourceItems;
            }
        }
        /// <summary>
        /// Identifies the <see cref="RootTask"/> read-only dependency property key.
        /// </summary>
        private static readonly System.Windows.DependencyPropertyKey RootTaskPropertyKey = Infragistics.DependencyPropertyUtilities.RegisterReadOnly("RootTask",
            typeof(Infragistics.Controls.Schedules.ProjectTask), typeof(Project),
            null, OnRootTaskChanged);

        /// <summary>
        /// Identifies the <see cref="RootTask"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RootTaskProperty = RootTaskPropertyKey.DependencyProperty;
        /// <summary>
        /// Instance handler below does the work so subclasses can override it.
        /// </summary>
        private static void OnRootTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;
            source.OnRootTaskChanged((ProjectTask)e.OldValue, (ProjectTask)e.NewValue);
        }
        /// <summary>
        /// Throws when the root task is set to null. The new root is bound to this project before
        /// the old root is detached, and is always forced to automatic scheduling.
        /// </summary>
        internal virtual void OnRootTaskChanged(ProjectTask oldValue, ProjectTask newValue)
        {
            Infragistics.CoreUtilities.ValidateNotNull(newValue, "newValue");
            this._rootTask = newValue;
            // The root is never manual, whatever the assigned task carried.
            this._rootTask.IsManual = false;
            this._rootTask.Project = this;
            this._rootTask.VerifySummary();

            if (oldValue != null)
            {
                oldValue.Project = null;
            }

            // The old root travels as extra information on the notification.
            this._listeners.OnPropertyValueChanged(this, DependencyPropertyUtilities.GetName(RootTaskProperty), oldValue);
        }

        /// <summary>
        /// Gets the root task of the tasks view.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// The property value may not be retrievable until after the control has been fully initialized. Before the initialization
        /// is finished, the actual instance returned may change as a result of control's initialization and scheduling.
        /// </para>
        /// </remarks>
        public ProjectTask RootTask
        {
            get
            {
                return this._rootTask;
            }
            // Only this assembly can set it; the change goes through the read-only key so
            // OnRootTaskChanged always runs.
            internal set
            {
                this.SetValue(RootTaskPropertyKey, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="Settings"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SettingsProperty = Infragistics.DependencyPropertyUtilities.Register("Settings",
            typeof(ProjectSettings), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((ProjectSettings)null, OnSettingsChanged));
        /// <summary>
        /// Reference equality check; setting the same instance again does nothing.
        /// </summary>
        private static void OnSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            Project source = (Project)d;
            source.OnSettingsChanged((ProjectSettings)e.OldValue, (ProjectSettings)e.NewValue);
        }
        /// <summary>
        /// Null falls back to a fresh default instance, so SettingsResolved is never null;
        /// listeners get the Settings name with no extra information.
        /// </summary>
        private void OnSettingsChanged(ProjectSettings oldValue, ProjectSettings newValue)
        {
            this.SettingsResolved = newValue ?? new ProjectSettings();
            this._listeners.OnPropertyValueChanged(this, DependencyPropertyUtilities.GetName(SettingsProperty), null);
        }
        /// <summary>
        /// Gets or sets the <see cref="ProjectSettings"/> to use for the project.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// If <b>Project.Settings</b> is not set, it defaults to a <see cref="ProjectSettings"/> instance with default property values.
        /// If this property is set to null, <see cref="SettingsResolved"/> defaults to a <see cref="ProjectSettings"/> instance with default property values.
        /// </para>
        /// </remarks>
        /// <see cref="SettingsResolved"/>
        public ProjectSettings Settings
        {
            get
            {
                // Returns what was assigned, possibly null; code that needs values reads
                // SettingsResolved instead.
                return (ProjectSettings)this.GetValue(SettingsProperty);
            }
            set
            {
                this.SetValue(SettingsProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="SettingsResolved"/> read-only dependency property key.
        /// </summary>
        private static readonly System.Windows.DependencyPropertyKey SettingsResolvedPropertyKey = Infragistics.DependencyPropertyUtilities.RegisterReadOnly("SettingsResolved", typeof(ProjectSettings), typeof(Project),
            null, OnSettingsResolvedChanged);
        /// <summary>
        /// Skips same-instance sets, then caches and notifies; OnSubObjectPropertyChanged then
        /// copies the duration format to the root task, rebuilds converters and tries to
        /// recalculate.
        /// </summary>
        private static void OnSettingsResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            Project source = (Project)d;

            source._settingsResolved = (ProjectSettings)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, true, true);
        }

        /// <summary>
        /// Identifies the <see cref="SettingsResolved"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SettingsResolvedProperty = SettingsResolvedPropertyKey.DependencyProperty;
        /// <summary>
        /// Gets the read-only <see cref="ProjectSettings"/> that is currently in use for the project.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// If <see cref="Settings"/> is not set, <b>SettingsResolved</b> defaults to a <see cref="ProjectSettings"/> instance with default property values.
        /// </para>
        /// </remarks>
        /// <seealso cref="Settings"/>
        public ProjectSettings SettingsResolved
        {
            get
            {
                return this._settingsResolved;
            }
            private set
            {
                this.SetValue(SettingsResolvedPropertyKey, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="Start"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty StartProperty = Infragistics.DependencyPropertyUtilities.Register("Start",
            typeof(DateTime), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((DateTime)DateTime.Today.AddHours(8.0).ToUniversalTime(), OnStartChanged));
        /// <summary>
        /// Like Finish, the default is computed once at static initialization as today 08:00 local
        /// in UTC.
        /// </summary>
        private static void OnStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;

            // The cache is updated before notifying; OnSubObjectPropertyChanged then tries to
            // recalculate for "Start".
            source._start = (DateTime)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }


        /// <summary>
        /// Gets or sets the start date to use when <see cref="IsScheduledFromStart"/> is true.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// If <see cref="IsScheduledFromStart"/> is true, this property should be set to the earliest date that the project is able to
        /// start at. Tasks that do not have other constraints specified will be scheduled to as soon as possible where
        /// the project would begin on this date. If <see cref="IsScheduledFromStart"/> is false, this property will be initialized to
        /// the date when the project is scheduled to begin and this date can be used as an additional constraint by setting
        /// <see cref="IsScheduledFromStart"/> to true.
        /// </para>
        /// </remarks>
        /// <see cref="Finish"/>
        /// <see cref="IsScheduledFromStart"/>
        public DateTime Start
        {
            get
            {
                return this._start;
            }
            set
            {
                this.SetValue(StartProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="TaskSettings"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TaskSettingsProperty = Infragistics.DependencyPropertyUtilities.Register("TaskSettings",
            typeof(ProjectTaskSettings), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((ProjectTaskSettings)null, OnTaskSettingsChanged));
        /// <summary>
        /// Same-instance sets are ignored; the new value is cached before listeners are told.
        /// </summary>
        private static void OnTaskSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            Project source = (Project)d;

            source._taskSettings = (ProjectTaskSettings)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, true, true);
        }

        /// <summary>
        /// Gets or sets the settings to use with the tasks view.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// If you explicitly specify a <see cref="ProjectTaskSettings"/> instance, the <see cref="ProjectTaskSettings.SourceProject"/> 
        /// will be set to the <b>Project</b> and you should not set or modify it. You should set <b>TaskSettings</b>
        /// before initiating the control's data loading sequence.
        /// </para>
        /// </remarks>
        public ProjectTaskSettings TaskSettings
        {
            get
            {
                return this._taskSettings;
            }
            set
            {
                this.SetValue(TaskSettingsProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="TimeZoneInfoProvider"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TimeZoneInfoProviderProperty = Infragistics.DependencyPropertyUtilities.Register("TimeZoneInfoProvider",
            typeof(TimeZoneInfoProvider), typeof(Project),
            Infragistics.DependencyPropertyUtilities.CreateMetadata((TimeZoneInfoProvider)null, OnTimeZoneInfoProviderChanged));
        /// <summary>
        /// A null provider falls back to TimeZoneInfoProvider.DefaultProvider, so the resolved
        /// provider is never null.
        /// </summary>
        private static void OnTimeZoneInfoProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;

            source.TimeZoneInfoProviderResolved = (TimeZoneInfoProvider)e.NewValue ?? TimeZoneInfoProvider.DefaultProvider;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }

        /// <summary>
        /// Gets or sets the object that converts <see cref="DateTime"/> information that represents a local time
        /// back and forth from information that represents a UTC time.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// <see cref="TimeZoneInfoProvider"/> instances are used to convert <see cref="DateTime"/> values that represent
        /// local times in specific time zones into a UTC time value and also convert UTC time values
        /// to dates that represent a local time in a particular time zone. A UTC (Coordinated Universal Time)
        /// represents the date and time with respect to 0 degrees longitude. The property type only
        /// supports converting times back and forth for current local time zone specified by the operating system;
        /// however, this property allows you to provide your own implementation that can be used to convert
        /// times back and forth for any time zone.
        /// </para>
        /// </remarks>
        public TimeZoneInfoProvider TimeZoneInfoProvider
        {
            get
            {
                return (TimeZoneInfoProvider)this.GetValue(TimeZoneInfoProviderProperty);
            }
            set
            {
                this.SetValue(TimeZoneInfoProviderProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="TimeZoneInfoProviderResolved"/> read-only dependency property key.
        /// </summary>
        private static readonly System.Windows.DependencyPropertyKey TimeZoneInfoProviderResolvedPropertyKey = Infragistics.DependencyPropertyUtilities.RegisterReadOnly("TimeZoneInfoProviderResolved", typeof(Infragistics.Controls.Schedules.TimeZoneInfoProvider), typeof(Project),
            null, OnTimeZoneInfoProviderResolvedChanged);
        /// <summary>
        /// Caches the provider so OnSubObjectPropertyChanged can recognise notifications sent by
        /// it; the change itself makes the calculation token be recomputed.
        /// </summary>
        private static void OnTimeZoneInfoProviderResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;
            source._timeZoneInfoProviderResolved = (TimeZoneInfoProvider)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, true, true);
        }

        /// <summary>
        /// Identifies the <see cref="TimeZoneInfoProviderResolved"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TimeZoneInfoProviderResolvedProperty = TimeZoneInfoProviderResolvedPropertyKey.DependencyProperty;
        /// <summary>
        /// Gets the time zone provider that is currently in use with the dates for the control.
        /// </summary>
        public TimeZoneInfoProvider TimeZoneInfoProviderResolved
        {
            get
            {
                // Read from the property store rather than the cached field.
                return (TimeZoneInfoProvider)this.GetValue(TimeZoneInfoProviderResolvedProperty);
            }
            private set
            {
                this.SetValue(TimeZoneInfoProviderResolvedPropertyKey, value);
            }
        }
        #endregion DependencyProperties

        #region Properties

        /// <summary>
        /// Reading this property builds the task table helper if needed.
        /// </summary>
        internal Infragistics.Collections.IKeyedList<ProjectColumnDefinition, string> AllTaskColumns
        {
            get
            {
                return this.TaskTableHelper.AllColumns;
            }
        }
        /// <summary>
        /// Gets the time zone token for <see cref="CalculationTimeZoneId"/> using <see cref="TimeZoneInfoProviderResolved"/>
        /// or <see cref="TimeZoneInfoProvider.LocalToken"/> if <see cref="CalculationTimeZoneId"/> is invalid.
        /// </summary>
        [Browsable(false)]
        internal TimeZoneToken CalculationTimeZoneToken
        {
            // Never null after construction: VerifyTimeZoneToken falls back to a local token when
            // no other token is found.
            get
            {
                return this._timeZoneToken;
            }
            private set
            {
                this.SetValue(CalculationTimeZoneTokenPropertyKey, value);
            }
        }

        /// <summary>
        /// Caches the token and notifies; OnSubObjectPropertyChanged then tries to recalculate for
        /// "CalculationTimeZoneToken".
        /// </summary>
        private static void OnCalculationTimeZoneTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Project source = (Project)d;

            source._timeZoneToken = (TimeZoneToken)e.NewValue;
            ScheduleUtilities.NotifyListenersHelper(d, e, source._listeners, false, false);
        }

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        internal DateCalculator DateCalculator
        {
            get
            {
                if (this._dateCalculator == null)
                {
                    this._dateCalculator = new DateCalculator(this);
                }

                return this._dateCalculator;
            }
        }

        /// <summary>
        /// Gets the default <see cref="ProjectTaskConstraintType"/> that a task without initial
        /// constraint information and is not the first or last task in the schedule-from mode.
        /// </summary>
        internal ProjectTaskConstraintType DefaultTaskConstraintType
        {
            // Schedule-from-start projects default to AsSoonAsPossible, schedule-from-finish
            // projects to AsLateAsPossible.
            get
            {
                return this.IsScheduledFromStart
                    ? ProjectTaskConstraintType.AsSoonAsPossible
                    : ProjectTaskConstraintType.AsLateAsPossible;
            }
        }

        /// <summary>
        /// The dated counterpart of the default: StartNoEarlierThan when scheduling from start,
        /// FinishNoLaterThan when scheduling from finish.
        /// </summary>
        internal ProjectTaskConstraintType DefaultTaskConstraintTypeWithDate
        {
            get
            {
                return this.IsScheduledFromStart
                    ? ProjectTaskConstraintType.StartNoEarlierThan
                    : ProjectTaskConstraintType.FinishNoLaterThan;
            }
        }

        internal Infragistics.Controls.Schedules.Primitives.ProjectDurationValueConverter DurationConverter
        {
            get
            {
                return this._durationConverter;
            }
            // Only a value that compares unequal to the current one is stored and pushed into the
            // duration columns.
            private set
            {
                if (false == EqualityComparer<Infragistics.Controls.Schedules.Primitives.ProjectDurationValueConverter>.Default.Equals(value, this._durationConverter))
                {
                    this._durationConverter = value;
                    OnDurationConverterChanged();
                }
            }
        }

        /// <summary>
        /// Reads false and ignores writes when no load is open, since the flag lives on the suspend
        /// helper and is consumed when the load ends.
        /// </summary>
        internal bool InitializeTasksAfterProjectInitialization
        {
            get
            {
                return this._suspendHelper != null && this._suspendHelper.InitializeTasksAfterProjectInitialization;
            }
            set
            {
                if (null != this._suspendHelper)
                {
                    this._suspendHelper.InitializeTasksAfterProjectInitialization = value;
                }
            }
        }

        /// <summary>
        /// True between the first BeginLoadData and the matching EndLoadData.
        /// </summary>
        internal bool IsInitializingData
        {
            get
            {
                return null != this._suspendHelper;
            }
        }

        /// <summary>
        /// True while a root transaction is open, including while it finalizes.
        /// </summary>
        internal bool IsInTransaction
        {
            get
            {
                return null != this._currentTransaction;
            }
        }

        internal bool IsRecalculating
        {
            get
            {
                return this._isRecalculating;
            }
        }

        internal PropertyChangeListenerList Listeners
        {
            get
            {
                return this._listeners;
            }
        }

        /// <summary>
        /// Created on first access; SuspendHelper touches it to defer refreshes while a load is
        /// open.
        /// </summary>
        [Browsable(false)]
        internal TaskCollectionViewManager TaskCollectionViewManager
        {
            get
            {
                if (null == this._taskCollectionViewManager)
                {
                    this._taskCollectionViewManager = new TaskCollectionViewManager(this);
                }

                return this._taskCollectionViewManager;
            }
        }

        /// <summary>
        /// Same pattern as InitializeTasksAfterProjectInitialization: stored on the suspend helper,
        /// false and ignored outside a load.
        /// </summary>
        internal bool VerifyLinksAfterInitialization
        {
            get
            {
                return this._suspendHelper != null && this._suspendHelper.VerifyLinksAfterInitialization;
            }
            set
            {
                if (null != this._suspendHelper)
                {
                    this._suspendHelper.VerifyLinksAfterInitialization = value;
                }
            }
        }

        /// <summary>
        /// The field is assigned before VerifyDurationConverters runs, because that method returns
        /// early while the field is null and the converter setter reads this property again; with
        /// the field still null it would build a second helper.
        /// </summary>
        private TableHelper TaskTableHelper
        {
            get
            {
                if (null == this._taskTableHelper)
                {
                    this._taskTableHelper = this.CreateTaskTableHelper();
                    this.VerifyDurationConverters();
                    this._taskTableHelper.AddListener(this._listener, false);
                }

                return this._taskTableHelper;
            }

        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Project"/> class.
        /// </summary>
        public Project()
        {
            // The listener holds the project as a typed owner and calls the static trampoline.
            this._listener = new PropertyChangeListener<Project>(this, OnSubObjectPropertyChanged, false);

            // The project's own listener goes first so it sees every change raised through the
            // list.
            this._listeners = new PropertyChangeListenerList();
            this._listeners.Add(this._listener, false);

            this._previousResourceIds = new HashSet<string>();

            // Property callbacks do not run for defaults, so the caches are seeded from the
            // registered defaults here.
            this._start = (DateTime)this.GetValue(StartProperty);
            this._finish = (DateTime)this.GetValue(FinishProperty);
            this._isScheduledFromStart = (bool)this.GetValue(IsScheduledFromStartProperty);
            this._isReadOnly = (bool)this.GetValue(IsReadOnlyProperty);
            this._taskSettings = (ProjectTaskSettings)this.GetValue(TaskSettingsProperty);

            // Collections come from the virtual factories and are attached to the listener list.
            ScheduleUtilities.ManageListenerHelper(ref this._resourceItems, this.CreateResources(), this._listeners, false);
            ScheduleUtilities.ManageListenerHelper(ref this._calendars, this.CreateCalendars(), this._listeners, false);
            // Any recalculation requested by the steps below is held until the using block ends,
            // and then runs at most once.
            using (IDisposable disposable = this.DeferRecalculate())
            {
                // Creates the default settings instance when Settings is unset.
                this.SettingsResolved = this.Settings ?? new ProjectSettings();
                this.TimeZoneInfoProviderResolved = this.TimeZoneInfoProvider ?? TimeZoneInfoProvider.DefaultProvider;

                // Not loading at this point and Calendars is empty, so this builds the
                // Monday-to-Friday fallback calendar.
                this.VerifyProjectCalendar();

                // The root task is created last, and its duration format is taken from the
                // settings resolved above.
                this.RootTask = new ProjectTask
                {
                    DurationFormat = this.SettingsResolved.DurationFormat
                };
            }
        }

        #endregion Constructor

        #region Methods

        #region Public Methods

        /// <summary>
        /// Begin initialization of the object.
        /// </summary>
        public override void BeginInit()
        {
            base.BeginInit();
            // Ties XAML-style initialization to the load bracket, so EndInit closes it.
            this.BeginLoadData();
        }
        /// <summary>
        /// Begin data loading for the project.
        /// </summary>
        public void BeginLoadData()
        {
            // The first call creates the helper, whose constructor sets the count to 1; later
            // calls only increment. For example Begin, Begin, End, End gives counts 1, 2, 1, 0,
            // and only the last End finishes the load.
            if (null == this._suspendHelper)
            {
                this._suspendHelper = new SuspendHelper(this);
            }
            else
            {
                this._suspendHelper.SuspendCount++;
            }
        }
        /// <summary>
        /// Calculates the <see cref="Finish"/> or <see cref="Start"/> date for the <see cref="RootTask"/> 
        /// based on <see cref="IsScheduledFromStart"/>, the items to schedule and the calendar information.
        /// </summary>
        /// <returns>True if the project is successfully calculated; otherwise, false (if calculations cancelled).</returns>
        public bool Calculate()
        {
            // False when a recalculation is already running or the rescheduler asked to cancel;
            // true when it ran or was deferred.
            return Recalculate();
        }
        /// <summary>
        /// End initialization of the object.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            this.EndLoadData();
        }
        /// <summary>
        /// End data loading for the project.
        /// </summary>
        public void EndLoadData()
        {
            // A call without an open load is ignored.
            if (null != this._suspendHelper)
            {
                this._suspendHelper.SuspendCount--;
                if (0 == this._suspendHelper.SuspendCount)
                {
                    // The helper is detached before ProcessEndLoadData and Dispose run, so
                    // IsInitializingData is false and calendar and resource handling run for real
                    // instead of being deferred again.
                    var helper = this._suspendHelper;
                    this._suspendHelper = null;

                    this.ProcessEndLoadData();
                    // Dispose validates the tasks, records load errors, recalculates and lifts the
                    // suspension taken at BeginLoadData.
                    helper.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns the value of the given date value at the given time zone
        /// rather than the token that was used to store the value internally.
        /// </summary>
        /// <param name="dateProperty">Date to get</param>
        /// <param name="token">Time zone token to pass to the methods to convert the value</param>
        /// <returns>The appropriate date in the given time zone</returns>
        /// <remarks>
        /// The dates are stored as a time-zone-agnostic date and time zone token so this method is required
        /// to specify a time zone token if you need the date in particular time zone.
        /// </remarks>
        public System.Nullable<DateTime> GetLocal(ProjectDateProperty dateProperty, TimeZoneToken token)
        {
            // Indexes the helper table by the enum value.
            return _datePropertyHelpers[(int)dateProperty].GetUtcAsLocal(this, token);
        }
        /// <summary>
        /// Loads project information from a passed in stream of Microsoft Project XML data.
        /// </summary>
        /// <param name="stream">Stream containing a Microsoft Project XML representation of a project</param>
        public void LoadFromProjectXml(System.IO.Stream stream)
        {
            // The import uses the current calculation time-zone token; the flat task list is
            // verified afterwards.
            MsProjectXmlHelper.Initialize(this, stream, this.CalculationTimeZoneToken);

            this.TaskCollectionViewManager.FlatTasks.VerifyListInternal();
        }
        /// <summary>
        /// Static so the listener can call back without capturing the instance.
        /// </summary>
        private static void OnSubObjectPropertyChanged(Project owner, object sender, string property, object extraInfo)
        {
            owner.OnSubObjectPropertyChanged(sender, property, extraInfo);
        }
        /// <summary>
        /// Registers an assembly that contains string resources to use with the given name.
        /// </summary>
        public static void RegisterResources(string name, Assembly assembly)
        {
            // Registers the assembly under the given name with SR.
            SR.AddResource(name, assembly);
        }
        /// <summary>
        /// Saves the project information as Microsoft Project XML data to the passed in stream.
        /// </summary>
        /// <param name="stream">Stream to contain a Microsoft Project XML representation of the project</param>
        public void SaveAsProjectXml(System.IO.Stream stream)
        {
            // The flat task list is verified before the export, mirroring the load path, which
            // verifies it after reading.
            this.TaskCollectionViewManager.FlatTasks.VerifyListInternal();

            MsProjectXmlHelper.Save(this, stream, this.CalculationTimeZoneToken);
        }
        /// <summary>
        /// Sets the value of the given date to the passed in date value where the date is it specified at
        /// the given time zone rather than using the token that will be used to store the value internally.
        /// </summary>
        /// <param name="dateProperty">Date to set</param>
        /// <param name="token">Time zone token that was used to create <paramref name="dateTime"/></param>
        /// <param name="dateTime">Date and time to set</param>
        /// <remarks>
        /// The dates are stored as a time-zone-agnostic date and time zone token so this method is required
        /// to specify a time zone token if you need the date in particular time zone.
        /// </remarks>
        public void SetLocal(ProjectDateProperty dateProperty, TimeZoneToken token, DateTime? dateTime)
        {
            // Passes false, so a public set is marked external and never takes the design-mode
            // shortcut that skips unchanged values.
            this.SetLocalInternal(dateProperty, token, dateTime, false);
        }
        /// <summary>
        /// Removes the string resources that were registered with the given name.
        /// </summary>
        public static void UnregisterResources(string name)
        {
            // Removes the entry registered under that name by RegisterResources.
            SR.RemoveResource(name);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Adds the errors associated with the project to the passed in list.
        /// </summary>
        /// <param name="errors">List that receives the errors</param>
        protected virtual void GetErrors(List<Infragistics.DataErrorInfo> errors)
        {
            // The base implementation reports only errors from the last load; overrides can add
            // more before InvalidateErrors combines them.
            if (this._loadDataErrors != null && this._loadDataErrors.Count > 0)
            {
                errors.AddRange(this._loadDataErrors);
            }
        }

        /// <summary>
        /// Re-evaluates the errors of the project and updates the blocking error.
        /// </summary>
        protected internal void InvalidateErrors()
        {
            // No errors clears BlockingError; otherwise the errors are merged into one
            // DataErrorInfo and only the blocking part found in it is stored.
            var errors = new List<Infragistics.DataErrorInfo>();
            this.GetErrors(errors);

            if (errors.Count == 0)
            {
                this.ClearValue(BlockingErrorPropertyKey);
                return;
            }

            Infragistics.DataErrorInfo error = Infragistics.DataErrorInfo.CreateFromList(errors);
            this.BlockingError = ScheduleUtilities.FindBlockingErrors(error);
        }

        #endregion Protected Methods

        #region Internal Methods

        /// <summary>
        /// Only records during a load; outside a load the call does nothing.
        /// </summary>
        internal void AddPendingRemoveLinks(ProjectTask task)
        {
            if (null != this._suspendHelper)
            {
                this._suspendHelper.AddRemovedTask(task);
            }
        }

        /// <summary>
        /// Duplicates are kept; Recalculate processes the list once and then drops it.
        /// </summary>
        internal void AddPendingRespectLinksDependency(ProjectTaskDependency item)
        {
            if (null == this._pendingRespectLinksDependency)
            {
                this._pendingRespectLinksDependency = new List<ProjectTaskDependency>();
            }

            this._pendingRespectLinksDependency.Add(item);
        }

        /// <summary>
        /// The first call creates and registers the root transaction. While it is open, each
        /// further call returns a NestedTransaction wrapping it, so only the root decides commit or
        /// cancel when it is disposed.
        /// </summary>
        internal ITransaction CreateTransaction()
        {
            if (null != this._currentTransaction)
            {
                return new NestedTransaction(this._currentTransaction);
            }

            this._currentTransaction = new Transaction(this);
            return this._currentTransaction;
        }
        internal virtual ProjectCalendarCollection CreateCalendars()
        {
            // Virtual so a subclass can supply its own calendar collection.
            return new ProjectCalendarCollection(this);
        }

        /// <summary>
        /// Creates the default <see cref="ProjectDuration"/> information that takes into account the passed in
        /// format, estimated state and settings. Those parameters default to global settings if not set or specified.
        /// </summary>
        /// <param name="format">Optional format to use when calculating the other information. Defaults to the current global setting if not set or explicitly specified.</param>
        /// <param name="isEstimated">Optional estimated state to use when calculating the other information. Defaults to the current global setting if not set or explicitly specified.</param>
        internal ProjectDuration CreateDefaultDuration(ProjectDurationFormat? format = null, bool? isEstimated = null)
        {
            // Null is treated as no format, so the result falls back to the settings'
            // DurationFormat.
            if (ProjectDurationFormat.Null == format)
            {
                format = null;
            }

            // The length is always one day, converted with the project's day, week and month
            // settings.
            ProjectDuration defaultValue = this.CreateDurationFromFormatUnits(1d, ProjectDurationFormat.Days, isEstimated);

            return new ProjectDuration(defaultValue.Duration, format ?? this.SettingsResolved.DurationFormat, defaultValue.IsEstimated);
        }

        /// <summary>
        /// Creates a new <see cref="ProjectDuration"/> instance where the duration is the passed in <paramref name="count"/>
        /// using the given format optionally passed in or the current project format, unless otherwise specified.
        /// </summary>
        internal ProjectDuration CreateDurationFromFormatUnits(double count, ProjectDurationFormat format, bool? isEstimated = null)
        {
            // A null isEstimated takes the settings' NewTasksAreEstimated.
            ProjectSettings settings = this.SettingsResolved;
            return ProjectDuration.FromFormatUnits(count, format, isEstimated ?? settings.NewTasksAreEstimated, settings.MinutesPerDay, settings.MinutesPerWeek, settings.DaysPerMonth);
        }

        internal virtual ProjectResourceCollection CreateResources()
        {
            return new ProjectResourceCollection(this);
        }

        /// <summary>
        /// Each returned handle must be disposed once to lift its suspension; disposing it twice
        /// decrements only once.
        /// </summary>
        internal IDisposable DeferRecalculate()
        {
            return new DeferRecalculateHelper(this);
        }

        internal void DirtyIsEditingAllowed()
        {
            // Dropping the cache makes the next IsEditingAllowed call ask IsEditingAllowedOverride
            // again for every property.
            this._isTaskEditingAllowedValues = null;
            this._listeners.OnPropertyValueChanged(this, "IsEditingAllowed", null);
        }

        internal void DirtyIsFeatureSupported()
        {
            // Dropping the cache makes the next IsFeatureSupported call ask
            // IsFeatureSupportedOverride again.
            this._isFeatureSupportedValues = null;
            this._listeners.OnPropertyValueChanged(this, "IsFeatureSupported", null);
        }

        internal bool FireActualValuesLostWarning(ProjectTask task)
        {
            // A task with no actual start and a zero actual duration has nothing to lose, so the
            // operation proceeds without raising the event.
            if (task.ActualStart == null && task.ActualDuration.Duration == TimeSpan.Zero)
            {
                return true;
            }

            return FireActualValuesLostWarningHelper(new ReadOnlyCollection<ProjectTask>(new[] { task }));
        }

        internal bool FireActualValuesLostWarning(IList<ProjectTask> tasks)
        {
            // Only tasks that report actual values are passed on; if none do, the operation
            // proceeds without an event.
            var list = new List<ProjectTask>();
            for (int i = 0; i < tasks.Count; i++)
            {
                ProjectTask task = tasks[i];
                if (task.HasActualValues)
                {
                    list.Add(task);
                }
            }

            if (list.Count == 0)
            {
                return true;
            }

            return FireActualValuesLostWarningHelper(new ReadOnlyCollection<ProjectTask>(list));
        }

        private bool FireActualValuesLostWarningHelper(ReadOnlyCollection<ProjectTask> tasks)
        {
            // skip this verification if it's just used to store a snapshot of the schedule
            // since it will be stored as a version that can be undone to anyway
            if (this._currentTransaction != null && this._currentTransaction.IsFinalizingTasks)
            {
                // The edits being finalized are already captured by the transaction and can be
                // undone, so no warning is raised.
                return true;
            }

            int i;
            try
            {
                // Tasks are locked while handlers run and unlocked in the finally block even if a
                // handler throws.
                for (i = 0; i < tasks.Count; i++)
                {
                    tasks[i].IsLocked = true;
                }

                var args = new ActualValuesLostWarningEventArgs(tasks, this.SettingsResolved.ActualValuesLostDefaultAction);
                this.OnActualValuesLostWarning(args);
                // Only Allow lets the operation go on; the settings' default action applies if
                // handlers change nothing.
                return args.Action == ActualValuesLostWarningAction.Allow;
            }
            finally
            {
                for (i = 0; i < tasks.Count; i++)
                {
                    tasks[i].IsLocked = false;
                }
            }
        }

        internal bool FireDependencyCircularityDetectedEvent(ProjectTaskDependency dependencyCausingCircularity,
            DependencyCircularityType type,
            bool isDuringReparenting,
            params ProjectTask[] tasks)
        {
            // The params tasks form the cycle and the single dependency is the only culprit.
            ReadOnlyCollection<ProjectTask> cycle = new ReadOnlyCollection<ProjectTask>(tasks);
            ReadOnlyCollection<ProjectTaskDependency> culprits = new ReadOnlyCollection<ProjectTaskDependency>(new[] { dependencyCausingCircularity });

            return FireDependencyCircularityDetectedEvent(cycle, culprits, type, isDuringReparenting);
        }

        internal bool FireDependencyCircularityDetectedEvent(ReadOnlyCollection<ProjectTask> dependencyCycle,
            ReadOnlyCollection<ProjectTaskDependency> dependenciesCausingCircularity,
            DependencyCircularityType type,
            bool isDuringReparenting)
        {
            // Reparenting and ordinary edits have separate default actions in the settings.
            DependencyCircularityDetectedAction action = isDuringReparenting
                ? this.SettingsResolved.DependencyCircularityDetectedWhenTaskReparentedDefaultAction
                : this.SettingsResolved.DependencyCircularityDetectedDefaultAction;

            var args = new DependencyCircularityDetectedEventArgs(dependencyCycle, dependenciesCausingCircularity, type, action);
            this.OnDependencyCircularityDetected(args);

            // Returns false only when the resulting action is RemoveDependency; any other action
            // keeps the dependency.
            return args.Action != DependencyCircularityDetectedAction.RemoveDependency;
        }

        internal MissingResourceWarningResult FireMissingResourceWarningEvent(ProjectTask task, string resourceName)
        {
            // The task stays locked while handlers run and is unlocked even if a handler throws.
            var args = new MissingResourceWarningEventArgs(this, resourceName, this.SettingsResolved.MissingResourceDefaultAction);
            try
            {
                // lock the assignment grid so that we don't create an deferredEdits
                // in order to synchronize with the resources that have been added in between
                // editing operations
                task.IsLocked = true;
                this.OnMissingResourceWarning(args);
            }
            finally
            {
                task.IsLocked = false;
            }

            ProjectResource resource = null;
            bool useNewResource = false;
            bool shouldRemove = false;
            // AddResource reuses a resource with the same name, ignoring case in the current
            // culture, before creating one; ThrowException returns no resource and no flags, and
            // any unlisted action, such as the default, sets useNewResource.
            switch (args.Action)
            {
                case MissingResourceWarningAction.AddResource:
                    resource = this.ResourceItems.FromName(resourceName, StringComparer.CurrentCultureIgnoreCase);
                    if (resource == null)
                    {
                        resource = new ProjectResource();
                        resource.DisplayName = resourceName;
                        // A newly created resource gets a fresh GUID string as its UniqueId.
                        resource.UniqueId = System.Guid.NewGuid().ToString();
                        this.ResourceItems.Add(resource);
                    }
                    break;
                case MissingResourceWarningAction.UseResource:
                    // Leaving Resource null returns no resource and no flags.
                    if (args.Resource != null)
                    {
                        // verify that the user specified a resource from this project
                        args.VerifyResourceInProject();
                        resource = args.Resource;
                    }
                    break;
                case MissingResourceWarningAction.RemoveResource:
                    shouldRemove = true;
                    break;
                case MissingResourceWarningAction.ThrowException:
                    break;
                default:
                    useNewResource = true;
                    break;
            }

            return new MissingResourceWarningResult(resource, useNewResource, shouldRemove);
        }

        internal bool FireTaskConstraintWarningEvent(ProjectTask task,
            ProjectTaskConstraintWarningType type,
            bool constraintMustBeModified,
            ProjectTaskConstraintType newConstraintType,
            DateTime? newConstraintDateLocal,
            TimeZoneToken token,
            out bool constraintWasModified)
        {
            // Stays false on every path except ModifyConstraint.
            constraintWasModified = false;

            ProjectTaskConstraintWarningAction action;
            // An unknown warning type returns false without raising the event.
            switch (type)
            {
                case ProjectTaskConstraintWarningType.ChangeConstraintType:
                    action = this.SettingsResolved.ChangeConstraintTypeDefaultAction;
                    break;
                case ProjectTaskConstraintWarningType.ConstraintConflictsWithSubtaskConstraint:
                    action = this.SettingsResolved.ConstraintConflictsWithSubtaskConstraintDefaultAction;
                    break;
                case ProjectTaskConstraintWarningType.PossibleFutureConflict:
                    action = this.SettingsResolved.PossibleFutureConflictDefaultAction;
                    break;
                default:
                    return false;
            }

            // When the constraint has to change, a DoNotModifyConstraint action becomes
            // ModifyConstraint before handlers see it.
            if (constraintMustBeModified && action == ProjectTaskConstraintWarningAction.DoNotModifyConstraint)
            {
                action = ProjectTaskConstraintWarningAction.ModifyConstraint;
            }

            ProjectTaskConstraintWarningEventArgs args = new ProjectTaskConstraintWarningEventArgs(task, type, constraintMustBeModified, action, newConstraintType, newConstraintDateLocal);

            try
            {
                task.IsLocked = true;
                this.OnTaskConstraintWarning(args);
            }
            finally
            {
                task.IsLocked = false;
            }

            // DoNotModifyConstraint continues without changes, ModifyConstraint applies the
            // handler's choice, and any other action returns false.
            switch (args.Action)
            {
                case ProjectTaskConstraintWarningAction.DoNotModifyConstraint:
                    return true;
                case ProjectTaskConstraintWarningAction.ModifyConstraint:
                    constraintWasModified = true;

                    ProjectTaskConstraintType updatedConstraintType = args.NewConstraintType;
                    DateTime? updatedConstraintDate = args.NewConstraintDateLocal;

                    // A constraint type outside the enum is replaced by the type proposed by the
                    // caller.
                    if (!Enum.IsDefined(typeof(ProjectTaskConstraintType), updatedConstraintType))
                    {
                        updatedConstraintType = newConstraintType;
                    }

                    // Flexible constraints drop any date. A missing date for a start constraint is
                    // taken from the scheduled start in the given zone, and for a finish
                    // constraint from the scheduled finish; for example MustStartOn with no date
                    // takes the task's ScheduledStart.
                    switch (updatedConstraintType)
                    {
                        case ProjectTaskConstraintType.AsSoonAsPossible:
                        case ProjectTaskConstraintType.AsLateAsPossible:
                            updatedConstraintDate = null;
                            break;
                        case ProjectTaskConstraintType.MustStartOn:
                        case ProjectTaskConstraintType.StartNoEarlierThan:
                        case ProjectTaskConstraintType.StartNoLaterThan:
                            if (null == updatedConstraintDate)
                            {
                                updatedConstraintDate = task.GetLocal(ProjectTaskDateProperty.ScheduledStart, token);
                            }
                            break;
                        case ProjectTaskConstraintType.MustFinishOn:
                        case ProjectTaskConstraintType.FinishNoEarlierThan:
                        case ProjectTaskConstraintType.FinishNoLaterThan:
                            if (null == updatedConstraintDate)
                            {
                                updatedConstraintDate = task.GetLocal(ProjectTaskDateProperty.ScheduledFinish, token);
                            }
                            break;
                    }

                    try
                    {
                        // The type and date are written with value synchronization suppressed, and
                        // suppression is switched off afterwards even if a write throws.
                        task.PreventValueSynchronization = true;
                        task.SetConstraintTypeInternal(updatedConstraintType, true);
                        task.SetLocalInternal(ProjectTaskDateProperty.ConstraintDate, token, updatedConstraintDate, true);
                    }
                    finally
                    {
                        task.PreventValueSynchronization = false;
                    }

                    return true;
                default:
                    return false;
            }
        }

        /// <returns>True to continue otherwise false</returns>
        internal bool FireTaskInNonWorkingDayWarningEvent(ProjectTask task, ProjectTaskInNonWorkingDayWarningType type, ref DateTime nonWorkingTimeLocal, TimeZoneToken token)
        {
            bool isStart;
            ProjectTaskInNonWorkingDayWarningAction action;

            // An unknown warning type returns false without raising the event; isStart records
            // which end of the task moved.
            switch (type)
            {
                case ProjectTaskInNonWorkingDayWarningType.TaskFinishMovedToNonWorkingDay:
                    isStart = false;
                    action = this.SettingsResolved.TaskFinishMovedToNonWorkingDayDefaultAction;
                    break;
                case ProjectTaskInNonWorkingDayWarningType.TaskStartMovedToNonWorkingDay:
                    isStart = true;
                    action = this.SettingsResolved.TaskStartMovedToNonWorkingDayDefaultAction;
                    break;
                default:
                    return false;
            }

            ProjectTaskInNonWorkingDayWarningEventArgs args = new ProjectTaskInNonWorkingDayWarningEventArgs(task, type, nonWorkingTimeLocal, action);

            try
            {
                task.IsLocked = true;
                this.OnTaskInNonWorkingDayWarning(args);
            }
            finally
            {
                task.IsLocked = false;
            }

            switch (args.Action)
            {
                // Adds a one-day exception on the date of the time being checked that makes it a
                // workday with the default working hours; the time passed in is left unchanged.
                case ProjectTaskInNonWorkingDayWarningAction.AddExceptionToCalendar:
                    var exception = new ProjectCalendarException
                    {
                        DisplayName = Project.GetString("DefaultNewCalendarExceptionName"),
                        DateRange = new Infragistics.DateRange(nonWorkingTimeLocal.Date),
                        DaySettings = new DaySettings
                        {
                            WorkingHours = new WorkingHoursCollection(ProjectCalendar.DefaultWorkingTimeRanges),
                            IsWorkday = true
                        },
                        Recurrence = new DateRecurrence
                        {
                            Frequency = DateRecurrenceFrequency.Daily,
                            Count = 1
                        }
                    };
                    this.CalendarResolved.Exceptions.Add(exception);
                    break;
                case ProjectTaskInNonWorkingDayWarningAction.MoveToWorkingDay:
                    // The calculator is given a zero-length duration: it adds for a start and
                    // subtracts for a finish, and the result replaces the caller's time through
                    // the ref parameter.
                    ProjectDuration d = new ProjectDuration(TimeSpan.Zero, ProjectDurationFormat.Days, false);
                    if (isStart)
                    {
                        nonWorkingTimeLocal = this.DateCalculator.Add(nonWorkingTimeLocal, d, task, false, false).Value;
                    }
                    else
                    {
                        nonWorkingTimeLocal = this.DateCalculator.Subtract(nonWorkingTimeLocal, d, task, false, false).Value;
                    }
                    break;
                // Any other action stops the operation.
                default:
                    return false;
            }

            return true;
        }

        /// <returns>true to continue, false to interrupt operation</returns>
        internal bool FireTaskWarningEvent(ProjectTask task, ProjectTaskWarningType type)
        {
            ProjectSettings settings = this.SettingsResolved;
            ProjectTaskWarningAction action = ProjectTaskWarningAction.Continue;
            bool continueOperation;

            // An unknown warning type returns false without raising the event.
            switch (type)
            {
                case ProjectTaskWarningType.ConstraintOrDependencyCannotBeEnforced:
                    action = settings.ConstraintOrDependencyCannotBeEnforcedDefaultAction;
                    break;
                case ProjectTaskWarningType.DeleteRootTask:
                    action = settings.DeleteRootTaskDefaultAction;
                    break;
                case ProjectTaskWarningType.DeleteSummaryTask:
                    action = settings.DeleteSummaryTaskDefaultAction;
                    break;
                case ProjectTaskWarningType.TaskMovedAfterProjectFinish:
                    action = settings.TaskMovedAfterProjectFinishDefaultAction;
                    break;
                case ProjectTaskWarningType.TaskMovedBeforeProjectStart:
                    action = settings.TaskMovedBeforeProjectStartDefaultAction;
                    break;
                default:
                    return false;
            }

            try
            {
                task.IsLocked = true;

                ProjectTaskWarningEventArgs args = new ProjectTaskWarningEventArgs(task, type, action);
                this.OnTaskWarning(args);
                // Only Continue lets the operation go on; Default or any other action stops it.
                continueOperation = args.Action == ProjectTaskWarningAction.Continue;
            }
            finally
            {
                task.IsLocked = false;
            }

            return continueOperation;
        }

        /// <summary>
        /// Returns a <b>String</b> with the specified string resource. For internal use ONLY.
        /// </summary>
        /// <param name="resourceName">The name of the string resource.</param>
        /// <returns>The localized <b>String</b>.</returns>
        internal static string GetString(string resourceName)
        {
            // Looks up the named string through SR.
            return SR.GetString(resourceName);
        }

        /// <summary>
        /// Returns a <b>String</b> with the specified string resource. For internal use ONLY.
        /// </summary>
        /// <param name="name">The name of the string resource.</param>
        /// <param name="args">Optional arguments to use when formatting the string resource.</param>
        /// <returns>The localized <b>String</b>.</returns>
        internal static string GetString(string name, params object[] args)
        {
            // Formatted overload; the arguments are passed on to SR.
            return SR.GetString(name, args);
        }

        /// <summary>
        /// Returns the inserted task, or null if a TaskInserting handler cancels. Throws when the
        /// relative task is not insertable or belongs to another project. A null relative task
        /// means the root.
        /// </summary>
        internal ProjectTask InsertTask(ProjectTask relativeTask, ProjectTaskRelativePosition relativePosition)
        {
            ProjectTask scheduleParent = relativeTask ?? this.RootTask;

            this.VerifyCanInsert(scheduleParent);

            int index;
            // Child positions insert under the relative task; Before/After insert beside it in its
            // parent. For a task at index 3 of parent P, BeforeTask gives P index 3 and AfterTask
            // gives P index 4. Beside the root (no parent), Before means first child and After
            // means last child, and unknown positions act as AfterTask.
            switch (relativePosition)
            {
                case ProjectTaskRelativePosition.FirstChild:
                    index = 0;
                    break;
                case ProjectTaskRelativePosition.LastChild:
                    index = scheduleParent.Tasks.Count;
                    break;
                case ProjectTaskRelativePosition.BeforeTask:
                    if (scheduleParent.Parent == null)
                    {
                        index = 0;
                    }
                    else
                    {
                        index = scheduleParent.Index;
                        scheduleParent = scheduleParent.Parent;
                    }
                    break;
                case ProjectTaskRelativePosition.AfterTask:
                default:
                    if (scheduleParent.Parent == null)
                    {
                        index = scheduleParent.Tasks.Count;
                    }
                    else
                    {
                        index = scheduleParent.Index + 1;
                        scheduleParent = scheduleParent.Parent;
                    }
                    break;
            }

            ProjectSettings settings = this.SettingsResolved;
            // Estimated and manual states are set only when the feature is supported and the
            // setting asks for it; the constraint follows the schedule direction.
            ProjectTask newTask = new ProjectTask
            {
                IsEstimated = this.IsFeatureSupported(ProjectFeature.EstimatedTaskDurations) && settings.NewTasksAreEstimated,
                IsManual = this.IsFeatureSupported(ProjectFeature.ManualTasks) && settings.NewTasksAreManual,
                ConstraintType = this.IsScheduledFromStart ? ProjectTaskConstraintType.AsSoonAsPossible : ProjectTaskConstraintType.AsLateAsPossible,
                TaskName = Project.GetString("DefaultNewTaskName"),
                IsActive = scheduleParent == null || scheduleParent.IsActive
            };

            // No inserting or inserted events are raised while a load is open.
            if (!this.IsInitializingData)
            {
                ProjectTaskInsertingEventArgs insertingArgs = new ProjectTaskInsertingEventArgs(newTask, relativeTask, relativePosition);
                this.OnTaskInserting(insertingArgs);
                if (insertingArgs.Cancel)
                {
                    return null;
                }
            }

            scheduleParent.Tasks.Insert(index, newTask);

            if (!this.IsInitializingData)
            {
                ProjectTaskInsertedEventArgs insertedArgs = new ProjectTaskInsertedEventArgs(newTask, relativeTask, relativePosition);
                this.OnTaskInserted(insertedArgs);
            }

            return newTask;
        }

        internal bool IsEditingAllowed(ProjectTaskProperty property)
        {
            if (null == this._isTaskEditingAllowedValues)
            {
                // Sized to the number of enum values, so indexing by (int)property requires values
                // running from zero without gaps.
                this._isTaskEditingAllowedValues = new bool?[ScheduleUtilities.GetEnumValues<ProjectTaskProperty>().Count];
            }

            // Each property's answer is computed once and cached until DirtyIsEditingAllowed
            // clears the array.
            bool? value = this._isTaskEditingAllowedValues[(int)property];
            if (false == value.HasValue)
            {
                value = this._isTaskEditingAllowedValues[(int)property] = this.IsEditingAllowedOverride(property);
            }

            return value.Value;
        }

        /// <summary>
        /// Base answer allows editing of every property; overrides can restrict it.
        /// </summary>
        internal virtual bool IsEditingAllowedOverride(ProjectTaskProperty property)
        { 
            return true; 
        }

        internal bool IsFeatureSupported(ProjectFeature feature)
        {
            if (null == this._isFeatureSupportedValues)
            {
                // Same per-value caching as IsEditingAllowed, reset by DirtyIsFeatureSupported.
                this._isFeatureSupportedValues = new bool?[ScheduleUtilities.GetEnumValues<ProjectFeature>().Count];
            }

            bool? value = this._isFeatureSupportedValues[(int)feature];
            if (false == value.HasValue)
            {
                value = this._isFeatureSupportedValues[(int)feature] = this.IsFeatureSupportedOverride(feature);
            }

            return value.Value;
        }

        /// <summary>
        /// Base answer supports every feature.
        /// </summary>
        internal virtual bool IsFeatureSupportedOverride(ProjectFeature feature)
        { 
            return true; 
        }

        private void OnResourceNameChanged()
        {
            // During a load only a flag is set; SuspendHelper.Dispose passes it to the task
            // initialization when the load ends.
            if (this.IsInitializingData)
            {
                this._suspendHelper.HasRenamedResources = true;
            }
            else
            {
                if (null != this._rootTask)
                {
                    this._rootTask.OnResourceNameChangedRecursive();
                }
            }
        }

        private void OnResourcesRemoved()
        {
            // During a load only a flag is set; the removal is handled when the load ends.
            if (this.IsInitializingData)
            {
                this._suspendHelper.HasRemovedResources = true;
                return;
            }

            this.OnResourcesRemovedImpl();
        }

        private void OnResourcesRemovedImpl()
        {
            // The removed ids are the old ids minus the current ones. For example, old {A, B, C}
            // and current {A, C} leave {B}; the cache becomes {A, C} and the tasks are told that B
            // is gone.
            if (null != this._rootTask)
            {
                HashSet<string> currentResourceIds = this.GetCurrentResourceIds();
                HashSet<string> previousResourceIds = this._previousResourceIds;

                if (null != previousResourceIds && previousResourceIds.Count > 0)
                {
                    // The old set is changed in place, which is harmless because it has already
                    // been replaced by the current set.
                    previousResourceIds.ExceptWith(currentResourceIds);
                }

                this._previousResourceIds = currentResourceIds;

                if (null != previousResourceIds && previousResourceIds.Count > 0)
                {
                    this._rootTask.OnProjectResourcesRemovedRecursive(previousResourceIds);
                }
            }
        }

        internal virtual void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
        {
            // Notifications from the project's own properties; the property name selects what
            // needs to be rebuilt or recalculated.
            if (sender == this)
            {
                switch (property)
                {
                    case "SettingsResolved":
                        if (null != this._rootTask)
                        {
                            this._rootTask.DurationFormat = this.SettingsResolved.DurationFormat;
                        }
                        this.VerifyDurationConverters();
                        this.TryRecalculateOnEdit();
                        break;
                    case "CalculationTimeZoneId":
                    case "TimeZoneInfoProviderResolved":
                        this.VerifyTimeZoneToken();
                        break;
                    case "CalculationTimeZoneToken":
                    case "CalendarResolved":
                    case "Finish":
                    case "Start":
                        this.TryRecalculateOnEdit();
                        break;
                    case "IsScheduledFromStart":
                        // Constraint flips and the recalculation run in one transaction and are
                        // committed together, so an edit or a cancelled recalculation does not
                        // leave half of them applied.
                        using (ITransaction transaction = this.CreateTransaction())
                        {
                            this.VerifySummaryConstraints(this.RootTask);
                            this.TryRecalculateOnEdit();
                            transaction.Commit();
                        }
                        break;
                }
            }
            else if (sender is ProjectSettings)
            {
                switch (property)
                {
                    case "DaysPerMonth":
                    case "MinutesPerDay":
                    case "MinutesPerWeek":
                    case "WorkFormat":
                    case "DurationStringFormat":
                        this.VerifyDurationConverters();
                        break;
                    case "DurationFormat":
                        this.RootTask.DurationFormat = this.SettingsResolved.DurationFormat;
                        this.VerifyDurationConverters();
                        break;
                    case "AlwaysHonorTaskConstraintDates":
                    case "ShouldCalculateMultipleCriticalPaths":
                    case "CriticalSlackLimit":
                        this.TryRecalculateOnEdit();
                        break;
                }
            }
            else if (sender == this._resourceItems)
            {
                NotifyCollectionChangedEventArgs args = extraInfo as NotifyCollectionChangedEventArgs;
                if (args != null)
                {
                    // Move changes neither ids nor names and is ignored; Replace and Reset may
                    // both drop and rename resources; Add refreshes names and then caches the ids
                    // so later removals are compared against them.
                    switch (args.Action)
                    {
                        case NotifyCollectionChangedAction.Move:
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            this.OnResourcesRemoved();
                            break;
                        case NotifyCollectionChangedAction.Replace:
                        case NotifyCollectionChangedAction.Reset:
                            this.OnResourcesRemoved();
                            this.OnResourceNameChanged();
                            break;
                        case NotifyCollectionChangedAction.Add:
                            this.OnResourceNameChanged();
                            this.CacheResourceIds();
                            break;
                    }
                }
            }
            else if (sender is ProjectResource)
            {
                if (property == "DisplayName")
                {
                    this.OnResourceNameChanged();
                }
            }
            else if (sender == this._timeZoneInfoProviderResolved)
            {
                switch (property)
                {
                    case "LocalTimeZoneId":
                    case "LocalToken":
                    case "Version":
                        this.VerifyTimeZoneToken();
                        break;
                }
            }
            else if (sender == this._calendars)
            {
                // Any change to the calendar collection can make CalendarId resolve differently,
                // so the calendar is resolved again.
                NotifyCollectionChangedEventArgs args = extraInfo as NotifyCollectionChangedEventArgs;
                if (args != null)
                {
                    this.VerifyProjectCalendar();
                }
            }
            else if (sender is ProjectCalendar)
            {
                // CalendarId is matched by UniqueId, so an id change can change which calendar
                // resolves.
                if (property == "UniqueId")
                {
                    this.VerifyProjectCalendar();
                }
            }
        }

        /// <summary>
        /// Hook that runs after the suspend helper is detached and before it finalizes the load;
        /// empty in the base class.
        /// </summary>
        internal virtual void ProcessEndLoadData()
        {
            
        }

        /// <summary>
        /// Returns false if a recalculation is already running or the rescheduler asks to cancel.
        /// While suspended it only marks a pending pass and returns true, and it also returns true
        /// without work while the open transaction is cancelled or finalizing.
        /// </summary>
        internal bool Recalculate()
        {
            if (this._isRecalculating)
            {
                return false;
            }

            if (this._suspendRecalculateCount != 0)
            {
                this._isRecalculatePending = true;
                return true;
            }

            // if we have a transaction and it's cancelled or we're committing the task values
            // to the project don't cause a schedule to occur
            if (null != this._currentTransaction)
            {
                if (this._currentTransaction.IsCancelled || this._currentTransaction.IsFinalizingTasks)
                {
                    return true;
                }
            }

            this._isRecalculatePending = false;

            try
            {
                this._isRecalculating = true;

                // Nested if a transaction is already open; otherwise this becomes the root and
                // commits or cancels the whole pass.
                using (ITransaction transaction = this.CreateTransaction())
                {
                    if (this._pendingRespectLinksDependency != null)
                    {
                        var settings = this.SettingsResolved;
                        // Pending link alignments are applied only when both settings allow it,
                        // and only for dependencies still listed in their predecessor's
                        // successors; the list is dropped either way.
                        if (settings.ShouldCalculateAfterEachEdit && settings.ShouldUpdateManualTasksWhenEditingLinks)
                        {
                            foreach (ProjectTaskDependency dependency in this._pendingRespectLinksDependency)
                            {
                                if (dependency.From.Successors.Contains(dependency))
                                {
                                    this.RespectLinksOnDepenency(dependency);
                                }
                            }
                        }

                        this._pendingRespectLinksDependency = null;
                    }

                    // A fresh rescheduler runs until one pass reports no further pass is needed; a
                    // cancel request cancels the transaction and returns false.
                    while (true)
                    {
                        ProjectRescheduler rescheduler = new ProjectRescheduler(this);
                        rescheduler.Reschedule();
                        if (rescheduler.ShouldCancelTransaction)
                        {
                            transaction.Cancel();
                            return false;
                        }

                        if (false == rescheduler.ShouldCalculateAgain)
                        {
                            break;
                        }
                    }

                    transaction.Commit();
                }
            }
            finally
            {
                this._isRecalculating = false;
            }

            return true;
        }

        /// <summary>
        /// Returns false, changing nothing, when both ends are text-only and creating dates is not
        /// forced. Otherwise it schedules with links respected and copies the scheduled start,
        /// finish and duration into manual values that are not text entries.
        /// </summary>
        internal bool RespectLinksOnTask(ProjectTask task, bool forceCreateDates = false)
        {
            if (!forceCreateDates && task.ManualFinishType == ManualValueType.Text && task.ManualStartType == ManualValueType.Text)
            {
                return false;
            }

            ProjectRescheduler rescheduler = new ProjectRescheduler(this);
            rescheduler.ShouldCalculateForRespectLinks = true;
            rescheduler.Reschedule();

            // The previous synchronization state is restored afterwards, so calls nested inside a
            // suppressed block stay suppressed.
            var oldPreventSync = task.PreventValueSynchronization;
            try
            {
                task.PreventValueSynchronization = true;

                if (forceCreateDates || task.ManualStartType != ManualValueType.Text || string.IsNullOrEmpty(task.StartText))
                {
                    task.ManualStart = task.ScheduledStart;
                }

                if (forceCreateDates || task.ManualFinishType != ManualValueType.Text || string.IsNullOrEmpty(task.FinishText))
                {
                    task.ManualFinish = task.ScheduledFinish;
                }

                var manDuration = task.ManualDuration;
                // The scheduled duration is copied only when the manual duration is not a value
                // and has no text.
                if (manDuration.Type != ManualValueType.Value)
                {
                    if (string.IsNullOrEmpty(task.ManualDuration.Text))
                        task.ManualDuration = task.ScheduledDuration;
                }
            }
            finally
            {
                task.PreventValueSynchronization = oldPreventSync;
            }

            return true;
        }

        /// <summary>
        /// For internal sets in design mode, an unchanged value returns early: both null, or both
        /// set and equal.
        /// </summary>
        internal void SetLocalInternal(ProjectDateProperty dateProperty, TimeZoneToken token, DateTime? dateTime, bool isSetInternally = true)
        {
            if (isSetInternally && DesignerProperties.GetIsInDesignMode(this))
            {
                DateTime? current = this.GetLocal(dateProperty, token);
                if (current.HasValue == dateTime.HasValue && (false == current.HasValue || current.Value == dateTime.Value))
                {
                    return;
                }
            }

            bool wasInternal = this._isPropertyBeingSetInternally;
            try
            {
                // The flag is visible to code run by the set and is restored even if the set
                // throws.
                this._isPropertyBeingSetInternally = isSetInternally;

                _datePropertyHelpers[(int)dateProperty].SetLocalAsUtc(this, token, dateTime, isSetInternally);
            }
            finally
            {
                this._isPropertyBeingSetInternally = wasInternal;
            }
        }

        internal void TryRecalculateOnEdit()
        {
            // Nothing happens while a recalculation is running or when the settings turn off
            // recalculation after each edit.
            if (!this.IsRecalculating && this.SettingsResolved.ShouldCalculateAfterEachEdit)
            {
                this.Recalculate();
            }
        }

        /// <summary>
        /// A null task passes every check; otherwise it must allow insertion and belong to this
        /// project.
        /// </summary>
        internal void VerifyCanInsert(ProjectTask relativeTask)
        {
            if (null != relativeTask && false == relativeTask.AllowInsertResolved)
            {
                throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidOperationBasedOnTaskAndProjectPermissions", "Insert", this));
            }

            if (null != relativeTask && null == relativeTask.Project)
            {
                throw new ProjectInvalidOperationException(Project.GetString("LE_RelativeTaskFromDifferentProject"));
            }

            if (null != relativeTask && relativeTask.Project != this)
            {
                throw new ProjectInvalidOperationException(Project.GetString("LE_RelativeTaskFromDifferentProject"));
            }
        }
        #endregion Internal Methods

        #region Private Methods
        private void CacheResourceIds()
        {
            // Skipped during a load; SuspendHelper.Dispose calls it again after the helper is
            // detached.
            if (!this.IsInitializingData)
            {
                this._previousResourceIds = this.GetCurrentResourceIds();
            }
        }

        /// <summary>
        /// Builds the indicators cell template from XAML text; the namespace prefix is mapped to
        /// the Primitives namespace in the assembly holding TaskIndicatorControl, and the template
        /// binds the control's Task to RowData.
        /// </summary>
        private DataTemplate CreateIndicatorsTemplate()
        {
            Assembly assembly = typeof(TaskIndicatorControl).Assembly;
            const string prefix = "igGantt";

            var xaml = new StringBuilder();
            xaml.Append(@"
				<DataTemplate
					xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
					xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
					");
            xaml.Append(PresentationUtilities.CreateXmlNamespace(prefix, "Infragistics.Controls.Schedules.Primitives", assembly));
            xaml.Append(@"
					>
					<igGantt:TaskIndicatorControl Task=""{Binding RowData}"" />
				</DataTemplate>");

            // The as cast yields null if the loaded XAML is not a DataTemplate.
            return PresentationUtilities.LoadXaml(xaml.ToString()) as DataTemplate;
        }

        /// <summary>
        /// Builds one built-in column per IProjectTask property, skipping properties whose first
        /// Browsable attribute is Browsable(false), and then appends the unbound Indicators column.
        /// </summary>
        private TableHelper CreateTaskTableHelper()
        {
            TableHelper helper = new TableHelper();

            foreach (var prop in typeof(IProjectTask).GetProperties())
            {
                object[] attrs = prop.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true);
                if (attrs == null || attrs.Length <= 0 || !System.ComponentModel.BrowsableAttribute.No.Equals(attrs[0]))
                {
                    string key = prop.Name;
                    // A property without a setter gives a read-only column; otherwise IsReadOnly
                    // is left null.
                    bool? isReadOnly = prop.CanWrite ? null : (bool?)true;
                    // An empty display-name resource becomes null instead of an empty header.
                    string displayName = Project.GetString("TaskColumnDisplayName_" + key);
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = null;
                    }

                    var propType = prop.PropertyType;

                    // Duration and manual date types get their own sort comparers; other types
                    // keep null.
                    object comparer = null;
                    if (propType == typeof(ManualProjectDuration))
                    {
                        comparer = ManualProjectDurationSortComparer.Instance;
                    }
                    else if (propType == typeof(ProjectDuration))
                    {
                        comparer = ProjectDurationSortComparer.Instance;
                    }
                    else if (propType == typeof(ManualDateTime))
                    {
                        comparer = ManualDateTimeSortComparer.Instance;
                    }

                    ProjectColumnDefinition column = new ProjectColumnDefinition
                    {
                        Key = key,
                        DataType = propType,
                        IsReadOnly = isReadOnly,
                        DisplayName = displayName,
                        SortComparer = comparer,
                        IsCustom = false
                    };
                    helper.BuiltInColumns.Add(column);
                }
            }

            // Indicators is read-only, not sortable and unbound; its cells come from the template
            // built above.
            helper.BuiltInColumns.Add(new ProjectColumnDefinition
            {
                Key = "Indicators",
                DisplayName = Project.GetString("TaskColumnDisplayName_Indicators"),
                IsReadOnly = true,
                IsSortable = false,
                IsUnbound = true,
                UnboundItemTemplate = this.CreateIndicatorsTemplate(),
                IsCustom = false
            });

            return helper;
        }

        private HashSet<string> GetCurrentResourceIds()
        {
            // Null or empty ids are skipped and duplicate ids collapse into one entry.
            HashSet<string> ids = new HashSet<string>();
            foreach (ProjectResource resource in this.ResourceItems)
            {
                if (false == string.IsNullOrEmpty(resource.UniqueId))
                    ids.Add(resource.UniqueId);
            }

            return ids;
        }

        private void OnDurationConverterChanged()
        {
            // Only built-in duration columns, including nullable ones, get the new converter;
            // custom columns keep theirs.
            foreach (var column in this.TaskTableHelper.BuiltInColumns)
            {
                Type dataType = column.DataType;
                if (dataType != null)
                {
                    dataType = Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;

                    if (dataType == typeof(ProjectDuration) || dataType == typeof(ManualProjectDuration))
                    {
                        column.InitializeValueConverter(this._durationConverter, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without handlers. Otherwise the handlers run with deferred refresh turned
        /// off through TempDisableDeferRefresh, and that scope is disposed even if a handler
        /// throws.
        /// </summary>
        internal void RaiseEventWithoutDeferRefresh<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (null != handler)
            {
                using ( this.TaskCollectionViewManager.TempDisableDeferRefresh())
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Aligns the linked manual tasks in schedule order: the predecessor first when scheduling
        /// from start, the successor first when scheduling from finish. If the first task is
        /// text-only and could not be aligned, dates are not forced onto the second.
        /// </summary>
        private void RespectLinksOnDepenency(ProjectTaskDependency dependency)
        {
            ProjectTask from = dependency.From;
            ProjectTask to = dependency.To;

            if (this.IsScheduledFromStart)
            {
                bool fromRespected = true;
                if (from.IsManual)
                {
                    fromRespected = this.RespectLinksOnTask(from);
                }

                if (to.IsManual)
                {
                    this.RespectLinksOnTask(to, fromRespected);
                }
            }
            else
            {
                bool toRespected = true;
                if (to.IsManual)
                {
                    toRespected = this.RespectLinksOnTask(to);
                }

                if (from.IsManual)
                {
                    this.RespectLinksOnTask(from, toRespected);
                }
            }
        }

        private void ResumeRecalculate()
        {
            // Only the call that brings the count to zero runs a pending recalculation.
            this._suspendRecalculateCount--;
            if (this._suspendRecalculateCount == 0 && this._isRecalculatePending)
            {
                this.Recalculate();
            }
        }

        private void SuspendRecalculate()
        {
            this._suspendRecalculateCount++;
        }

        /// <summary>
        /// Does nothing until the task table exists. Otherwise it builds a new converter from the
        /// current settings; the setter keeps the old one if they compare equal.
        /// </summary>
        private void VerifyDurationConverters()
        {
            if (null == this._taskTableHelper)
            {
                return;
            }

            var settings = this.SettingsResolved;
            this.DurationConverter = new Infragistics.Controls.Schedules.Primitives.ProjectDurationValueConverter(settings.DaysPerMonth, settings.MinutesPerDay, settings.MinutesPerWeek, settings.DurationFormat, false, settings.DurationStringFormat);
        }

        /// <summary>
        /// Skipped during a load. An unmatched CalendarId keeps the current fallback or builds one
        /// the first time; a match clears the fallback flag. For example, an absent "X" builds the
        /// fallback, a later check reuses it, and adding a calendar with id "X" switches to that
        /// calendar.
        /// </summary>
        private void VerifyProjectCalendar()
        {
            if (this.IsInitializingData)
            {
                return;
            }

            string uniqueId = this.CalendarId;
            ProjectCalendar resolved = this.Calendars.FromUniqueId(uniqueId);

            if (null == resolved)
            {
                if (this._createdCalendarResolved)
                {
                    resolved = this.CalendarResolved;
                }
                else
                {
                    this._createdCalendarResolved = true;

                    resolved = new ProjectCalendar();

                    resolved.DaysOfWeek = new ScheduleDaysOfWeek();

                    DaySettings settings = new DaySettings();
                    settings.IsWorkday = true;
                    settings.WorkingHours = new WorkingHoursCollection(ProjectCalendar.DefaultWorkingTimeRanges);

                    ScheduleDayOfWeek workday = new ScheduleDayOfWeek();
                    workday.DaySettings = settings;

                    // One day instance is shared by the five weekdays, and Saturday and Sunday are
                    // left unset.
                    resolved.DaysOfWeek.Monday = resolved.DaysOfWeek.Tuesday = resolved.DaysOfWeek.Wednesday = resolved.DaysOfWeek.Thursday = resolved.DaysOfWeek.Friday = workday;
                }
            }
            else
            {
                this._createdCalendarResolved = false;
            }

            this.CalendarResolved = resolved;
        }
        private void VerifyTimeZoneToken()
        {
            // The provider is asked for CalculationTimeZoneId first; a null or unknown id falls
            // back to that provider's local token, and a missing provider or token falls back to
            // the default provider's local token.
            TimeZoneToken token = null;

            if (null != this._timeZoneInfoProviderResolved)
            {
                string calculationTimeZoneId = this.CalculationTimeZoneId;
                if (null == calculationTimeZoneId || false == this._timeZoneInfoProviderResolved.TryGetTimeZoneToken(calculationTimeZoneId, out token))
                {
                    token = this._timeZoneInfoProviderResolved.LocalToken;
                }
            }

            if (null == token)
            {
                token = TimeZoneInfoProvider.DefaultProvider.LocalToken;
            }

            this.CalculationTimeZoneToken = token;
        }

        /// <summary>
        /// Walks the whole task tree; only summary tasks holding the other direction's flexible
        /// constraint are switched, and dated constraints are left alone.
        /// </summary>
        private void VerifySummaryConstraints(ProjectTask task)
        {
            if (task.IsSummary)
            {
                if (this.IsScheduledFromStart)
                {
                    if (task.ConstraintType == ProjectTaskConstraintType.AsLateAsPossible)
                    {
                        task.SetConstraintTypeInternal(ProjectTaskConstraintType.AsSoonAsPossible, true);
                    }
                }
                else
                {
                    if (task.ConstraintType == ProjectTaskConstraintType.AsSoonAsPossible)
                    {
                        task.SetConstraintTypeInternal(ProjectTaskConstraintType.AsLateAsPossible, true);
                    }
                }
            }

            foreach (ProjectTask child in task.Tasks)
            {
                this.VerifySummaryConstraints(child);
            }
        }

        #endregion Private Methods

        #endregion Methods

        #region Classes

        #region DeferRecalculateHelper

        /// <summary>
        /// Disposable returned by DeferRecalculate: the constructor suspends and the first Dispose
        /// resumes; later Dispose calls do nothing.
        /// </summary>
        private class DeferRecalculateHelper : IDisposable
        {
            private Project _project;

            internal DeferRecalculateHelper(Project project)
            {
                this._project = project;
                this._project.SuspendRecalculate();
            }

            public void Dispose()
            {
                if (this._project != null)
                {
                    Project project = this._project;
                    this._project = null;
                    project.ResumeRecalculate();
                }

                GC.SuppressFinalize(this);
            }
        }
        #endregion DeferRecalculateHelper

        #region SuspendHelper

        /// <summary>
        /// State for one open load: it holds a recalculation suspension and a deferred refresh of
        /// the task view, and records changes that are handled when the load ends.
        /// </summary>
        private class SuspendHelper
        {
            internal int SuspendCount;
            private Project _project;

            private IDisposable _initializationCvDeferredRefresh;
            private bool _hasRemovedTasks;
            internal bool HasRemovedResources;
            internal bool HasRenamedResources;
            internal bool InitializeTasksAfterProjectInitialization;
            internal bool VerifyLinksAfterInitialization;

            /// <summary>
            /// Starts the count at 1 for the first BeginLoadData and suspends recalculation until
            /// Dispose.
            /// </summary>
            internal SuspendHelper(Project project)
            {
                Infragistics.CoreUtilities.ValidateNotNull(project);

                this._project = project;
                this.SuspendCount++;
                project.SuspendRecalculate();

                this._initializationCvDeferredRefresh = project.TaskCollectionViewManager.DeferRefresh();
            }

            /// <summary>
            /// Only records that tasks were removed; the tasks themselves are handled by the task
            /// initialization when the load ends.
            /// </summary>
            internal void AddRemovedTask(ProjectTask task)
            {
                this._hasRemovedTasks = true;
            }

            /// <summary>
            /// Runs once when the load closes: resolves the calendar, initializes tasks with the
            /// current resource ids, caches those ids and stores any load errors.
            /// </summary>
            public void Dispose()
            {
                this._project.VerifyProjectCalendar();

                // if we've finished loading the grid verify some constraints

                ReadOnlyCollection<Infragistics.DataErrorInfo> errors = null;

                if (this._project.RootTask != null)
                {
                    var helper = new ProjectTask.TaskInitializationHelper(this._project.RootTask, this.HasRemovedResources, this.HasRenamedResources,
                        new HashSet<string>(this._project.ResourceItems.Select(r => r.UniqueId)),
                        this._hasRemovedTasks,
                        this.VerifyLinksAfterInitialization,
                        this.InitializeTasksAfterProjectInitialization);
                    helper.Invoke();

                    this._project.CacheResourceIds();
                    if (helper.Errors.Count > 0)
                    {
                        errors = helper.Errors;
                    }
                }

                this._project._loadDataErrors = errors;
                this._project.InvalidateErrors();
                // Recalculation is still suspended by the constructor, so this only marks a pass
                // as pending. ResumeRecalculate then brings the count to zero, assuming no other
                // suspension is open, and that pending pass actually runs.
                this._project.Recalculate();

                this._project.ResumeRecalculate();
                // The task view refresh is released last, after recalculation.
                this._initializationCvDeferredRefresh.Dispose();
            }
        }
        #endregion SuspendHelper

        #region Transaction

        /// <summary>
        /// Root transaction. It records Start and Finish so a cancel can restore them, holds a
        /// recalculation suspension while open, and tracks each task put in edit mode so all of
        /// them can be ended or cancelled together.
        /// </summary>
        private class Transaction : ITransaction
        {
            private IDisposable _deferRecalc;
            private HashSet<ProjectTask> _editedTasks;
            private bool _isCancelled;
            private bool _isCommitted;
            private bool _isFinalizingTasks;
            private DateTime _originalFinish;
            private DateTime _originalStart;
            private Project _project;
            #region Constructor

            public Transaction(Project project)
            {
                this._project = project;
                this._originalStart = project.Start;
                this._originalFinish = project.Finish;
                this._deferRecalc = this._project.DeferRecalculate();
                this._editedTasks = new HashSet<ProjectTask>();
            }
            #endregion
            /// <summary>
            /// Only the first Dispose does work. Releasing the suspension can run a pending
            /// recalculation; if that throws, the transaction is marked cancelled, the exception is
            /// rethrown and finalization still runs.
            /// </summary>
            void IDisposable.Dispose()
            {
                IDisposable recalcDisposable = this._deferRecalc;
                this._deferRecalc = null;

                if (recalcDisposable == null)
                {
                    return;
                }

                try
                {
                    // it's safe to dispose this without caching in a local since we're not
                    // re-entering this block since Recalculate defers the finalization if
                    // it's doing its own recalculation and resumed
                    if (recalcDisposable != null)
                    {
                        recalcDisposable.Dispose();
                    }
                }
                catch
                {
                    this._isCancelled = true;
                    throw;
                }
                finally
                {
                    // if this disposable is being called while it's being garbage collected
                    // then project will be null but we don't want to do the finalization in 
                    // that scenario ever anyway so verify this is non-null
                    if (null != this._project)
                    {
                        // A transaction that is disposed without Commit counts as cancelled: Start
                        // and Finish are restored and every edited task cancels its edit.
                        bool isCancelled;

                        IDisposable taskCvDeferRefresh = this._project.TaskCollectionViewManager.DeferRefresh();
                        try
                        {
                            // While this is set, Recalculate returns early and actual-values
                            // warnings are skipped, so restoring dates or ending edits does not
                            // start another schedule.
                            this._isFinalizingTasks = true;
                            isCancelled = this.IsCancelledResolved;

                            if (isCancelled)
                            {
                                this._project.Start = this._originalStart;
                                this._project.Finish = this._originalFinish;
                            }

                            foreach (var vm in this._editedTasks)
                            {
                                if (isCancelled)
                                {
                                    vm.CancelEdit();
                                }
                                else
                                {
                                    vm.EndEdit();
                                }
                            }

                            // Cleared before tasks are told the transaction closed, so a
                            // transaction created during that callback becomes a new root.
                            this._project._currentTransaction = null;
                            foreach (ProjectTask item in this._editedTasks)
                                item.OnTransactionClosed();


                            this._project = null;
                            this._isFinalizingTasks = false;
                        }
                        finally
                        {
                            if (taskCvDeferRefresh != null)
                            {
                                taskCvDeferRefresh.Dispose();
                            }
                        }
                    }
                }
            }

            void ITransaction.Cancel()
            {
                // Only flags the transaction; the effect happens at Dispose, and a cancel wins
                // over a commit.
                this._isCancelled = true;
            }

            void ITransaction.Commit()
            {
                // Without this call, Dispose treats the transaction as cancelled.
                this._isCommitted = true;
            }

            /// <summary>
            /// True only the first time a task joins. It is false while finalizing, for a task
            /// already tracked, or when the task refuses BeginEdit.
            /// </summary>
            bool ITransaction.OnTaskChanging(ProjectTask task)
            {
                if (this._isFinalizingTasks || this._editedTasks.Contains(task) || false == task.BeginEdit())
                {
                    return false;
                }
                this._editedTasks.Add(task);
                return true;
            }

            /// <summary>
            /// True only during finalization of a transaction that resolves as cancelled.
            /// </summary>
            bool ITransaction.IsCancelling { get { return this._isFinalizingTasks && this.IsCancelledResolved; } }

            ITransaction ITransaction.RootTransaction
            {
                get { return this; }
            }

            public bool IsCancelled
            {
                get { return this._isCancelled; }
            }

            /// <summary>
            /// Cancel makes it true; otherwise only Commit makes it false. A transaction that was
            /// never committed counts as cancelled.
            /// </summary>
            private bool IsCancelledResolved
            {
                get { return this._isCancelled || false == this._isCommitted; }
            }

            public bool IsFinalizingTasks
            {
                get { return this._isFinalizingTasks; }
            }
        }
        #endregion Transaction

        #endregion Classes
    }
}
