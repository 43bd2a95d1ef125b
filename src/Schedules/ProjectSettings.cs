/*
 * Holds project scheduling options as dependency properties registered through
 * DependencyPropertyUtilities. Options such as flags, limits, formats and default times have a
 * change callback. The callback validates where needed, copies the new value into a private field
 * and passes the change arguments to NotifyPropertyChanged. Their getters read that field, and
 * their setters go through SetValue, so only the callback writes the field. The warning
 * default-action options have no callback or field and read GetValue on every access. The
 * constructor copies every cached field from GetValue because metadata defaults never run the
 * callbacks.
 */
using System;
using System.Windows;

namespace Infragistics.Controls.Schedules
{
    public class ProjectSettings : ProjectSettingsBase
    {
        #region Private Members
        /// <summary>
        /// Cached copies of the callback-backed options. Each one must also be seeded in the
        /// constructor and written only by its own change callback. A cached option that misses
        /// either step makes its getter return the C# default or a stale value instead of the
        /// dependency property's value.
        /// </summary>
        private bool _alwaysHonorTaskConstraintDates;
		private bool _autoAddNewResources;
		private int _criticalSlackLimit;
		private string _dateStringFormat;
		private int _daysPerMonth;
		private TimeSpan _defaultStartTime;
		private TimeSpan _defaultFinishTime;
        private ProjectDurationFormat _durationFormat;
		private string _durationStringFormat;
		private bool _isRootTaskVisible;
		private DayOfWeek? _firstDayOfWeek;
		private int _minutesPerWeek;
		private int _minutesPerDay;
		private bool _newTasksAreEstimated;
		private bool _newTasksAreManual;
		private bool _shouldCalculateAfterEachEdit;
		private bool _shouldCalculateMultipleCriticalPaths;
		private bool _shouldUpdateManualTasksWhenEditingLinks;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Change callbacks run only when a value changes, not for registered defaults, so each
        /// field is seeded here after base() has run. Without this step,
        /// AlwaysHonorTaskConstraintDates would read false although its registered default is true,
        /// and DateStringFormat would read null instead of "g".
        /// </summary>
        public ProjectSettings()
            : base()
        {
            // Each cast must match the type passed to Register below; a mismatch throws
            // InvalidCastException when the settings object is constructed.
            this._alwaysHonorTaskConstraintDates = (bool)GetValue(ProjectSettings.AlwaysHonorTaskConstraintDatesProperty);
            this._autoAddNewResources = (bool)GetValue(ProjectSettings.AutoAddNewResourcesProperty);
            this._shouldCalculateMultipleCriticalPaths = (bool)GetValue(ProjectSettings.ShouldCalculateMultipleCriticalPathsProperty);
            this._shouldCalculateAfterEachEdit = (bool)GetValue(ProjectSettings.ShouldCalculateAfterEachEditProperty);
            this._criticalSlackLimit = (int)GetValue(ProjectSettings.CriticalSlackLimitProperty);
            this._dateStringFormat = (string)GetValue(ProjectSettings.DateStringFormatProperty);
            this._daysPerMonth = (int)GetValue(ProjectSettings.DaysPerMonthProperty);
            this._defaultFinishTime = (TimeSpan)GetValue(ProjectSettings.DefaultFinishTimeProperty);
            this._defaultStartTime = (TimeSpan)GetValue(ProjectSettings.DefaultStartTimeProperty);
            this._durationFormat = (ProjectDurationFormat)GetValue(ProjectSettings.DurationFormatProperty);
            this._durationStringFormat = (string)GetValue(ProjectSettings.DurationStringFormatProperty);
            // FirstDayOfWeek is registered as DayOfWeek? with a null default, so it must be
            // unboxed as nullable; unboxing that null to plain DayOfWeek would throw.
            this._firstDayOfWeek = (DayOfWeek?)GetValue(ProjectSettings.FirstDayOfWeekProperty);
            this._minutesPerDay = (int)GetValue(ProjectSettings.MinutesPerDayProperty);
            this._minutesPerWeek = (int)GetValue(ProjectSettings.MinutesPerWeekProperty);
            this._newTasksAreEstimated = (bool)GetValue(ProjectSettings.NewTasksAreEstimatedProperty);
            this._newTasksAreManual = (bool)GetValue(ProjectSettings.NewTasksAreManualProperty);
            this._isRootTaskVisible = (bool)GetValue(ProjectSettings.IsRootTaskVisibleProperty);
            this._shouldUpdateManualTasksWhenEditingLinks = (bool)GetValue(ProjectSettings.ShouldUpdateManualTasksWhenEditingLinksProperty);
        }
        #endregion Constructor

        #region Properties
        #region ActualValuesLostDefaultAction
        /// <summary>
        /// No callback and no cached field: the getter asks GetValue each time, and this class
        /// forwards nothing to NotifyPropertyChanged when it changes. The default is Allow.
        /// </summary>
        public static readonly DependencyProperty ActualValuesLostDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("ActualValuesLostDefaultAction",
            typeof(ActualValuesLostWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ActualValuesLostWarningAction.Allow));

        public ActualValuesLostWarningAction ActualValuesLostDefaultAction
        {
            get { return (ActualValuesLostWarningAction)this.GetValue(ActualValuesLostDefaultActionProperty); }
            set { this.SetValue(ActualValuesLostDefaultActionProperty, value); }
        }
        #endregion //ActualValuesLostDefaultAction

        #region AlwaysHonorTaskConstraintDates
        /// <summary>
        /// Defaults to true through KnownBoxes.TrueBox; the callback below keeps
        /// _alwaysHonorTaskConstraintDates in step with the stored value.
        /// </summary>
        public static readonly DependencyProperty AlwaysHonorTaskConstraintDatesProperty = Infragistics.DependencyPropertyUtilities.Register("AlwaysHonorTaskConstraintDates",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.TrueBox, new PropertyChangedCallback(OnAlwaysHonorTaskConstraintDatesChanged)));

        /// <summary>
        /// The field is assigned before NotifyPropertyChanged, so anything reacting to the
        /// notification through the getter already sees the new value. Reversing the two lines
        /// would expose the old value to those listeners.
        /// </summary>
        private static void OnAlwaysHonorTaskConstraintDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._alwaysHonorTaskConstraintDates = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// The getter reads the cached field, not GetValue. The setter goes through SetValue so the
        /// dependency property store, the callback and the notification all take part. Writing the
        /// field directly here would leave the store and listeners unaware of the change.
        /// </summary>
        public bool AlwaysHonorTaskConstraintDates
        {
            get { return this._alwaysHonorTaskConstraintDates; }
            set { this.SetValue(ProjectSettings.AlwaysHonorTaskConstraintDatesProperty, value); }
        }
        #endregion //AlwaysHonorTaskConstraintDates

        #region AutoAddNewResources
        /// <summary>
        /// Defaults to true through KnownBoxes.TrueBox. The callback is passed as a method group,
        /// which converts to PropertyChangedCallback just like the explicit constructor form used
        /// elsewhere.
        /// </summary>
        public static readonly DependencyProperty AutoAddNewResourcesProperty = Infragistics.DependencyPropertyUtilities.Register("AutoAddNewResources",
        typeof(bool), typeof(ProjectSettings),
        Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.TrueBox, OnAutoAddNewResourcesChanged));

        /// <summary>
        /// Caches the new flag and then notifies, in the same order as the other callbacks.
        /// </summary>
        private static void OnAutoAddNewResourcesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._autoAddNewResources = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Read from the cached field, which the constructor seeds and OnAutoAddNewResourcesChanged
        /// updates.
        /// </summary>
        public bool AutoAddNewResources
        {
            get { return this._autoAddNewResources; }
            set { this.SetValue(ProjectSettings.AutoAddNewResourcesProperty, value); }
        }
        #endregion //AutoAddNewResources

        #region ChangeConstraintTypeDefaultAction
        /// <summary>
        /// Read straight from the dependency property store with no callback; the default is
        /// ModifyConstraint.
        /// </summary>
        public static readonly DependencyProperty ChangeConstraintTypeDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("ChangeConstraintTypeDefaultAction",
            typeof(ProjectTaskConstraintWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskConstraintWarningAction.ModifyConstraint));

        public ProjectTaskConstraintWarningAction ChangeConstraintTypeDefaultAction
        {
            get { return (ProjectTaskConstraintWarningAction)this.GetValue(ChangeConstraintTypeDefaultActionProperty); }
            set { this.SetValue(ChangeConstraintTypeDefaultActionProperty, value); }
        }
        #endregion //ChangeConstraintTypeDefaultAction

        #region ConstraintConflictsWithSubtaskConstraintDefaultAction
        /// <summary>
        /// Like ChangeConstraintTypeDefaultAction, it has no cached field and defaults to
        /// ModifyConstraint.
        /// </summary>
        public static readonly DependencyProperty ConstraintConflictsWithSubtaskConstraintDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("ConstraintConflictsWithSubtaskConstraintDefaultAction",
            typeof(ProjectTaskConstraintWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskConstraintWarningAction.ModifyConstraint));

        public ProjectTaskConstraintWarningAction ConstraintConflictsWithSubtaskConstraintDefaultAction
        {
            get { return (ProjectTaskConstraintWarningAction)this.GetValue(ConstraintConflictsWithSubtaskConstraintDefaultActionProperty); }
            set { this.SetValue(ConstraintConflictsWithSubtaskConstraintDefaultActionProperty, value); }
        }
        #endregion //ConstraintConflictsWithSubtaskConstraintDefaultAction

        #region ConstraintOrDependencyCannotBeEnforcedDefaultAction
        /// <summary>
        /// Stored only in the dependency property store; the default is Continue.
        /// </summary>
        public static readonly DependencyProperty ConstraintOrDependencyCannotBeEnforcedDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("ConstraintOrDependencyCannotBeEnforcedDefaultAction",
            typeof(ProjectTaskWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskWarningAction.Continue));

        public ProjectTaskWarningAction ConstraintOrDependencyCannotBeEnforcedDefaultAction
        {
            get { return (ProjectTaskWarningAction)this.GetValue(ConstraintOrDependencyCannotBeEnforcedDefaultActionProperty); }
            set { this.SetValue(ConstraintOrDependencyCannotBeEnforcedDefaultActionProperty, value); }
        }
        #endregion //ConstraintOrDependencyCannotBeEnforcedDefaultAction

        #region CriticalSlackLimit
        /// <summary>
        /// Defaults to 0 and is cached in _criticalSlackLimit by the callback below.
        /// </summary>
        public static readonly DependencyProperty CriticalSlackLimitProperty = Infragistics.DependencyPropertyUtilities.Register("CriticalSlackLimit",
            typeof(int), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(0, new PropertyChangedCallback(OnCriticalSlackLimitChanged)));

        /// <summary>
        /// Only negative values are rejected. For example, -1 throws ArgumentOutOfRangeException
        /// before the field is written or NotifyPropertyChanged runs, so the getter still returns
        /// the previous value. 0 and any positive value are cached and announced.
        /// </summary>
        private static void OnCriticalSlackLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectSettings settings = (ProjectSettings)d;

            int newVal = (int)e.NewValue;
            if (newVal < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            settings._criticalSlackLimit = newVal;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// The getter returns the cached value, which is never negative because the callback throws
        /// before caching one.
        /// </summary>
        public int CriticalSlackLimit
        {
            get { return this._criticalSlackLimit; }
            set { this.SetValue(ProjectSettings.CriticalSlackLimitProperty, value); }
        }
        #endregion //CriticalSlackLimit

        #region DateStringFormat
        /// <summary>
        /// Defaults to "g", the standard .NET general date/time pattern with short time.
        /// </summary>
        public static readonly DependencyProperty DateStringFormatProperty = Infragistics.DependencyPropertyUtilities.Register("DateStringFormat",
            typeof(string), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata("g", new PropertyChangedCallback(OnDateStringFormatChanged)));

        /// <summary>
        /// No validation is done: any string, including null or an empty string, is cached and
        /// announced as given.
        /// </summary>
        private static void OnDateStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._dateStringFormat = (string)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached pattern; setting it goes through SetValue so
        /// OnDateStringFormatChanged updates the cache.
        /// </summary>
        public string DateStringFormat
        {
            get { return this._dateStringFormat; }
            set { this.SetValue(ProjectSettings.DateStringFormatProperty, value); }
        }
        #endregion //DateStringFormat

        #region DaysPerMonth
        /// <summary>
        /// The default comes from ProjectDuration.DefaultDaysPerMonth, and the constructor copies
        /// it into _daysPerMonth.
        /// </summary>
        public static readonly DependencyProperty DaysPerMonthProperty = Infragistics.DependencyPropertyUtilities.Register("DaysPerMonth",
            typeof(int), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectDuration.DefaultDaysPerMonth, new PropertyChangedCallback(OnDaysPerMonthChanged)));

        /// <summary>
        /// Same sign check as CriticalSlackLimit: a negative value throws and leaves the cache and
        /// listeners untouched, while zero is accepted.
        /// </summary>
        private static void OnDaysPerMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectSettings settings = (ProjectSettings)d;

            int newVal = (int)e.NewValue;
            if (newVal < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            settings._daysPerMonth = newVal;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Read from the cache, which the callback guarantees is zero or more.
        /// </summary>
        public int DaysPerMonth
        {
            get { return this._daysPerMonth; }
            set { this.SetValue(ProjectSettings.DaysPerMonthProperty, value); }
        }
        #endregion //DaysPerMonth

        #region DeleteRootTaskDefaultAction
        /// <summary>
        /// No cached field; the default is Continue.
        /// </summary>
        public static readonly DependencyProperty DeleteRootTaskDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("DeleteRootTaskDefaultAction",
            typeof(ProjectTaskWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskWarningAction.Continue));

        public ProjectTaskWarningAction DeleteRootTaskDefaultAction
        {
            get { return (ProjectTaskWarningAction)this.GetValue(DeleteRootTaskDefaultActionProperty); }
            set { this.SetValue(DeleteRootTaskDefaultActionProperty, value); }
        }
        #endregion //DeleteRootTaskDefaultAction

        #region DeleteSummaryTaskDefaultAction
        /// <summary>
        /// Same shape as DeleteRootTaskDefaultAction, with Continue as the default.
        /// </summary>
        public static readonly DependencyProperty DeleteSummaryTaskDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("DeleteSummaryTaskDefaultAction",
            typeof(ProjectTaskWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskWarningAction.Continue));

        public ProjectTaskWarningAction DeleteSummaryTaskDefaultAction
        {
            get { return (ProjectTaskWarningAction)this.GetValue(DeleteSummaryTaskDefaultActionProperty); }
            set { this.SetValue(DeleteSummaryTaskDefaultActionProperty, value); }
        }
        #endregion //DeleteSummaryTaskDefaultAction

        #region DefaultFinishTime
        /// <summary>
        /// Defaults to TimeSpan.FromHours(17), that is 17:00.
        /// </summary>
        public static readonly DependencyProperty DefaultFinishTimeProperty = Infragistics.DependencyPropertyUtilities.Register("DefaultFinishTime",
            typeof(TimeSpan), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(TimeSpan.FromHours(17), new PropertyChangedCallback(OnDefaultFinishTimeChanged)));

        /// <summary>
        /// ProjectUtilities.ValidateTimeOfDay runs before the assignment, so if it throws, the
        /// cached finish time and the notification are both skipped and the getter keeps its
        /// previous value.
        /// </summary>
        private static void OnDefaultFinishTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            var timeOfDay = (TimeSpan)e.NewValue;
            ProjectUtilities.ValidateTimeOfDay(timeOfDay);
            settings._defaultFinishTime = timeOfDay;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached, already validated time of day.
        /// </summary>
        public TimeSpan DefaultFinishTime
        {
            get { return this._defaultFinishTime; }
            set { this.SetValue(ProjectSettings.DefaultFinishTimeProperty, value); }
        }
        #endregion //DefaultFinishTime

        #region DefaultStartTime
        /// <summary>
        /// Defaults to TimeSpan.FromHours(8), that is 08:00.
        /// </summary>
        public static readonly DependencyProperty DefaultStartTimeProperty = Infragistics.DependencyPropertyUtilities.Register("DefaultStartTime",
            typeof(TimeSpan), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(TimeSpan.FromHours(8), new PropertyChangedCallback(OnDefaultStartTimeChanged)));

        /// <summary>
        /// Validated by the same ProjectUtilities.ValidateTimeOfDay call as the finish time, before
        /// it is cached; only this value is passed to the check.
        /// </summary>
        private static void OnDefaultStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            var timeOfDay = (TimeSpan)e.NewValue;
            ProjectUtilities.ValidateTimeOfDay(timeOfDay);
            settings._defaultStartTime = timeOfDay;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached, already validated start time.
        /// </summary>
        public TimeSpan DefaultStartTime
        {
            get { return this._defaultStartTime; }
            set { this.SetValue(ProjectSettings.DefaultStartTimeProperty, value); }
        }
        #endregion //DefaultStartTime

        #region DependencyCircularityDetectedDefaultAction
        /// <summary>
        /// No callback or cache; the default is ThrowException.
        /// </summary>
        public static readonly DependencyProperty DependencyCircularityDetectedDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("DependencyCircularityDetectedDefaultAction",
            typeof(DependencyCircularityDetectedAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(DependencyCircularityDetectedAction.ThrowException));

        public DependencyCircularityDetectedAction DependencyCircularityDetectedDefaultAction
        {
            get { return (DependencyCircularityDetectedAction)this.GetValue(DependencyCircularityDetectedDefaultActionProperty); }
            set { this.SetValue(DependencyCircularityDetectedDefaultActionProperty, value); }
        }
        #endregion //DependencyCircularityDetectedDefaultAction

        #region DependencyCircularityDetectedWhenTaskReparentedDefaultAction
        /// <summary>
        /// Defaults to RemoveDependency, which differs from the ThrowException default of
        /// DependencyCircularityDetectedDefaultAction above.
        /// </summary>
        public static readonly DependencyProperty DependencyCircularityDetectedWhenTaskReparentedDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("DependencyCircularityDetectedWhenTaskReparentedDefaultAction",
            typeof(DependencyCircularityDetectedAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(DependencyCircularityDetectedAction.RemoveDependency));

        public DependencyCircularityDetectedAction DependencyCircularityDetectedWhenTaskReparentedDefaultAction
        {
            get { return (DependencyCircularityDetectedAction)this.GetValue(DependencyCircularityDetectedWhenTaskReparentedDefaultActionProperty); }
            set { this.SetValue(DependencyCircularityDetectedWhenTaskReparentedDefaultActionProperty, value); }
        }
        #endregion //DependencyCircularityDetectedWhenTaskReparentedDefaultAction

        #region DurationFormat
        /// <summary>
        /// Defaults to ProjectDurationFormat.Days and is cached in _durationFormat.
        /// </summary>
        public static readonly DependencyProperty DurationFormatProperty = Infragistics.DependencyPropertyUtilities.Register("DurationFormat",
            typeof(ProjectDurationFormat), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectDurationFormat.Days, new PropertyChangedCallback(OnDurationFormatChanged)));

        /// <summary>
        /// The value is not range-checked, so any value of the enum type, including an undefined
        /// numeric one, is cached and announced.
        /// </summary>
        private static void OnDurationFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectSettings settings = (ProjectSettings)d;
            settings._durationFormat = (ProjectDurationFormat)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached format without going back to the dependency property store.
        /// </summary>
        public ProjectDurationFormat DurationFormat
        {
            get { return this._durationFormat; }
            set { this.SetValue(ProjectSettings.DurationFormatProperty, value); }
        }
        #endregion //DurationFormat

        #region DurationStringFormat
        /// <summary>
        /// Defaults to "0.##". As a .NET custom numeric format this gives at most two decimals, for
        /// example 2.5 becomes "2.5", 3 becomes "3" and 1.256 becomes "1.26".
        /// </summary>
        public static readonly DependencyProperty DurationStringFormatProperty = Infragistics.DependencyPropertyUtilities.Register("DurationStringFormat",
            typeof(string), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata("0.##", new PropertyChangedCallback(OnDurationStringFormatChanged)));

        /// <summary>
        /// Caches the format string as given, with no validation, including null.
        /// </summary>
        private static void OnDurationStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._durationStringFormat = (string)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached numeric format string.
        /// </summary>
        public string DurationStringFormat
        {
            get { return this._durationStringFormat; }
            set { this.SetValue(ProjectSettings.DurationStringFormatProperty, value); }
        }
        #endregion //DurationStringFormat

        #region FirstDayOfWeek
        /// <summary>
        /// Defaults to null; the callback caches whatever nullable value is set, null included.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty = Infragistics.DependencyPropertyUtilities.Register("FirstDayOfWeek",
            typeof(DayOfWeek?), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnFirstDayOfWeekChanged)));

        /// <summary>
        /// Unboxes as DayOfWeek? so that a null value is cached rather than causing an exception.
        /// </summary>
        private static void OnFirstDayOfWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._firstDayOfWeek = (DayOfWeek?)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached nullable value, which is null unless a day has been set.
        /// </summary>
        public DayOfWeek? FirstDayOfWeek
        {
            get { return this._firstDayOfWeek; }
            set
            {
                this.SetValue(ProjectSettings.FirstDayOfWeekProperty, value);
            }
        }
        #endregion //FirstDayOfWeek

        #region IsRootTaskVisible
        /// <summary>
        /// Defaults to false through KnownBoxes.FalseBox.
        /// </summary>
        public static readonly DependencyProperty IsRootTaskVisibleProperty = Infragistics.DependencyPropertyUtilities.Register("IsRootTaskVisible",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.FalseBox, new PropertyChangedCallback(OnIsRootTaskVisibleChanged)));

        /// <summary>
        /// Caches the new visibility flag before notifying.
        /// </summary>
        private static void OnIsRootTaskVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._isRootTaskVisible = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached flag; the setter relies on OnIsRootTaskVisibleChanged to refresh it.
        /// </summary>
        public bool IsRootTaskVisible
        {
            get { return this._isRootTaskVisible; }
            set
            {
                this.SetValue(ProjectSettings.IsRootTaskVisibleProperty, value);
            }
        }
        #endregion //IsRootTaskVisible

        #region MinutesPerDay
        /// <summary>
        /// The default comes from ProjectDuration.DefaultMinutesPerDay and is copied into
        /// _minutesPerDay by the constructor.
        /// </summary>
        public static readonly DependencyProperty MinutesPerDayProperty = Infragistics.DependencyPropertyUtilities.Register("MinutesPerDay",
            typeof(int), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectDuration.DefaultMinutesPerDay, new PropertyChangedCallback(OnMinutesPerDayChanged)));

        /// <summary>
        /// Only the sign is checked: negative values throw ArgumentOutOfRangeException before the
        /// cache changes, and zero is accepted. The value is not compared with MinutesPerWeek.
        /// </summary>
        private static void OnMinutesPerDayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectSettings settings = (ProjectSettings)d;

            int newVal = (int)e.NewValue;
            if (newVal < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            settings._minutesPerDay = newVal;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached minutes per day, which the callback keeps at zero or more.
        /// </summary>
        public int MinutesPerDay
        {
            get { return this._minutesPerDay; }
            set { this.SetValue(ProjectSettings.MinutesPerDayProperty, value); }
        }
        #endregion //MinutesPerDay

        #region MinutesPerWeek
        /// <summary>
        /// The default comes from ProjectDuration.DefaultMinutesPerWeek.
        /// </summary>
        public static readonly DependencyProperty MinutesPerWeekProperty = Infragistics.DependencyPropertyUtilities.Register("MinutesPerWeek",
            typeof(int), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectDuration.DefaultMinutesPerWeek, new PropertyChangedCallback(OnMinutesPerWeekChanged)));

        /// <summary>
        /// Same sign-only rule as MinutesPerDay: -1 throws and leaves the cache unchanged, while 0
        /// is stored.
        /// </summary>
        private static void OnMinutesPerWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectSettings settings = (ProjectSettings)d;

            int newVal = (int)e.NewValue;
            if (newVal < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            settings._minutesPerWeek = newVal;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached minutes per week.
        /// </summary>
        public int MinutesPerWeek
        {
            get { return this._minutesPerWeek; }
            set { this.SetValue(ProjectSettings.MinutesPerWeekProperty, value); }
        }
        #endregion //MinutesPerWeek

        #region MissingResourceDefaultAction
        /// <summary>
        /// Defaults to ThrowException; it has no cache and no callback.
        /// </summary>
        public static readonly DependencyProperty MissingResourceDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("MissingResourceDefaultAction",
            typeof(MissingResourceWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(MissingResourceWarningAction.ThrowException));

        public MissingResourceWarningAction MissingResourceDefaultAction
        {
            get { return (MissingResourceWarningAction)this.GetValue(MissingResourceDefaultActionProperty); }
            set { this.SetValue(MissingResourceDefaultActionProperty, value); }
        }
        #endregion //MissingResourceDefaultAction

        #region NewTasksAreEstimated

        /// <summary>
        /// Defaults to true through KnownBoxes.TrueBox.
        /// </summary>
        public static readonly DependencyProperty NewTasksAreEstimatedProperty = Infragistics.DependencyPropertyUtilities.Register("NewTasksAreEstimated",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.TrueBox, new PropertyChangedCallback(OnNewTasksAreEstimatedChanged)));

        /// <summary>
        /// Caches the flag and then notifies, so listeners read the new value.
        /// </summary>
        private static void OnNewTasksAreEstimatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._newTasksAreEstimated = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached flag seeded in the constructor.
        /// </summary>
        public bool NewTasksAreEstimated
        {
            get { return this._newTasksAreEstimated; }
            set { this.SetValue(ProjectSettings.NewTasksAreEstimatedProperty, value); }
        }
        #endregion NewTasksAreEstimated

        #region NewTasksAreManual
        /// <summary>
        /// Also defaults to true through KnownBoxes.TrueBox.
        /// </summary>
        public static readonly DependencyProperty NewTasksAreManualProperty = Infragistics.DependencyPropertyUtilities.Register("NewTasksAreManual",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.TrueBox, new PropertyChangedCallback(OnNewTasksAreManualChanged)));

        /// <summary>
        /// Caches the new flag before forwarding the change arguments to NotifyPropertyChanged.
        /// </summary>
        private static void OnNewTasksAreManualChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._newTasksAreManual = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached flag; setting it runs OnNewTasksAreManualChanged through SetValue.
        /// </summary>
        public bool NewTasksAreManual
        {
            get { return this._newTasksAreManual; }
            set { this.SetValue(ProjectSettings.NewTasksAreManualProperty, value); }
        }
        #endregion //NewTasksAreManual

        #region PossibleFutureConflictDefaultAction
        /// <summary>
        /// Defaults to ModifyConstraint, like the other ProjectTaskConstraintWarningAction defaults
        /// in this class.
        /// </summary>
        public static readonly DependencyProperty PossibleFutureConflictDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("PossibleFutureConflictDefaultAction",
            typeof(ProjectTaskConstraintWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskConstraintWarningAction.ModifyConstraint));

        public ProjectTaskConstraintWarningAction PossibleFutureConflictDefaultAction
        {
            get { return (ProjectTaskConstraintWarningAction)this.GetValue(PossibleFutureConflictDefaultActionProperty); }
            set { this.SetValue(PossibleFutureConflictDefaultActionProperty, value); }
        }
        #endregion //PossibleFutureConflictDefaultAction

        #region ShouldCalculateAfterEachEdit
        /// <summary>
        /// Defaults to true through KnownBoxes.TrueBox.
        /// </summary>
        public static readonly DependencyProperty ShouldCalculateAfterEachEditProperty = Infragistics.DependencyPropertyUtilities.Register("ShouldCalculateAfterEachEdit",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.TrueBox, new PropertyChangedCallback(OnShouldCalculateAfterEachEditChanged)));

        /// <summary>
        /// Caches the flag and then notifies.
        /// </summary>
        private static void OnShouldCalculateAfterEachEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._shouldCalculateAfterEachEdit = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached flag rather than calling GetValue.
        /// </summary>
        public bool ShouldCalculateAfterEachEdit
        {
            get { return this._shouldCalculateAfterEachEdit; }
            set { this.SetValue(ProjectSettings.ShouldCalculateAfterEachEditProperty, value); }
        }
        #endregion //ShouldCalculateAfterEachEdit

        #region ShouldCalculateMultipleCriticalPaths
        /// <summary>
        /// Defaults to false through KnownBoxes.FalseBox.
        /// </summary>
        public static readonly DependencyProperty ShouldCalculateMultipleCriticalPathsProperty = Infragistics.DependencyPropertyUtilities.Register("ShouldCalculateMultipleCriticalPaths",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.FalseBox, new PropertyChangedCallback(OnShouldCalculateMultipleCriticalPathsChanged)));

        /// <summary>
        /// Caches the flag and then notifies.
        /// </summary>
        private static void OnShouldCalculateMultipleCriticalPathsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._shouldCalculateMultipleCriticalPaths = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached flag seeded from the false default.
        /// </summary>
        public bool ShouldCalculateMultipleCriticalPaths
        {
            get { return this._shouldCalculateMultipleCriticalPaths; }
            set { this.SetValue(ProjectSettings.ShouldCalculateMultipleCriticalPathsProperty, value); }
        }
        #endregion //ShouldCalculateMultipleCriticalPaths

        #region ShouldUpdateManualTasksWhenEditingLinks
        /// <summary>
        /// Defaults to true through KnownBoxes.TrueBox.
        /// </summary>
        public static readonly DependencyProperty ShouldUpdateManualTasksWhenEditingLinksProperty = Infragistics.DependencyPropertyUtilities.Register("ShouldUpdateManualTasksWhenEditingLinks",
            typeof(bool), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(Infragistics.KnownBoxes.TrueBox, new PropertyChangedCallback(OnShouldUpdateManualTasksWhenEditingLinksChanged)));

        /// <summary>
        /// Caches the flag and then forwards the change arguments to NotifyPropertyChanged.
        /// </summary>
        private static void OnShouldUpdateManualTasksWhenEditingLinksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = (ProjectSettings)d;
            settings._shouldUpdateManualTasksWhenEditingLinks = (bool)e.NewValue;
            settings.NotifyPropertyChanged(e);
        }

        /// <summary>
        /// Returns the cached flag; the setter refreshes it only through the callback.
        /// </summary>
        public bool ShouldUpdateManualTasksWhenEditingLinks
        {
            get { return this._shouldUpdateManualTasksWhenEditingLinks; }
            set { this.SetValue(ProjectSettings.ShouldUpdateManualTasksWhenEditingLinksProperty, value); }
        }
        #endregion //ShouldUpdateManualTasksWhenEditingLinks

        #region TaskFinishMovedToNonWorkingDayDefaultAction
        /// <summary>
        /// Defaults to MoveToWorkingDay; it has no cache and no callback.
        /// </summary>
        public static readonly DependencyProperty TaskFinishMovedToNonWorkingDayDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("TaskFinishMovedToNonWorkingDayDefaultAction",
            typeof(ProjectTaskInNonWorkingDayWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskInNonWorkingDayWarningAction.MoveToWorkingDay));

        public ProjectTaskInNonWorkingDayWarningAction TaskFinishMovedToNonWorkingDayDefaultAction
        {
            get { return (ProjectTaskInNonWorkingDayWarningAction)this.GetValue(TaskFinishMovedToNonWorkingDayDefaultActionProperty); }
            set { this.SetValue(TaskFinishMovedToNonWorkingDayDefaultActionProperty, value); }
        }
        #endregion //TaskFinishMovedToNonWorkingDayDefaultAction

        #region TaskMovedAfterProjectFinishDefaultAction
        /// <summary>
        /// Defaults to Continue and is read through GetValue on every access.
        /// </summary>
        public static readonly DependencyProperty TaskMovedAfterProjectFinishDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("TaskMovedAfterProjectFinishDefaultAction",
            typeof(ProjectTaskWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskWarningAction.Continue));

        public ProjectTaskWarningAction TaskMovedAfterProjectFinishDefaultAction
        {
            get { return (ProjectTaskWarningAction)this.GetValue(TaskMovedAfterProjectFinishDefaultActionProperty); }
            set { this.SetValue(TaskMovedAfterProjectFinishDefaultActionProperty, value); }
        }
        #endregion //TaskMovedAfterProjectFinishDefaultAction

        #region TaskMovedBeforeProjectStartDefaultAction
        /// <summary>
        /// Defaults to Continue, the same as TaskMovedAfterProjectFinishDefaultAction.
        /// </summary>
        public static readonly DependencyProperty TaskMovedBeforeProjectStartDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("TaskMovedBeforeProjectStartDefaultAction",
            typeof(ProjectTaskWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskWarningAction.Continue));

        public ProjectTaskWarningAction TaskMovedBeforeProjectStartDefaultAction
        {
            get { return (ProjectTaskWarningAction)this.GetValue(TaskMovedBeforeProjectStartDefaultActionProperty); }
            set { this.SetValue(TaskMovedBeforeProjectStartDefaultActionProperty, value); }
        }
        #endregion //TaskMovedBeforeProjectStartDefaultAction

        #region TaskStartMovedToNonWorkingDayDefaultAction
        /// <summary>
        /// Defaults to MoveToWorkingDay, matching TaskFinishMovedToNonWorkingDayDefaultAction.
        /// </summary>
        public static readonly DependencyProperty TaskStartMovedToNonWorkingDayDefaultActionProperty = Infragistics.DependencyPropertyUtilities.Register("TaskStartMovedToNonWorkingDayDefaultAction",
            typeof(ProjectTaskInNonWorkingDayWarningAction), typeof(ProjectSettings),
            Infragistics.DependencyPropertyUtilities.CreateMetadata(ProjectTaskInNonWorkingDayWarningAction.MoveToWorkingDay));

        public ProjectTaskInNonWorkingDayWarningAction TaskStartMovedToNonWorkingDayDefaultAction
        {
            get { return (ProjectTaskInNonWorkingDayWarningAction)this.GetValue(TaskStartMovedToNonWorkingDayDefaultActionProperty); }
            set { this.SetValue(TaskStartMovedToNonWorkingDayDefaultActionProperty, value); }
        }
        #endregion //TaskStartMovedToNonWorkingDayDefaultAction

        #endregion //Properties
    }
}
