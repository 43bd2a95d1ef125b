using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Infragistics.Controls.Schedules.Gantt.Serialization;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// An object representing task specific settings for client-side project.
	/// </summary>
	[ContentProperty("Timescale"), TypeConverter(typeof(SerializationTypeConverter)), DependencyPropertyTargetType(typeof(Project), "TaskSettings")]
	public class ProjectTaskSettings : ProjectSettingsBase
	{
		#region Static Counterparts to Instance Members

		/// <summary>
		/// Identifies the <see cref="AllowChangeIndentation"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowChangeIndentation dependency property.</value>
		/// <seealso cref="AllowChangeIndentation" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowChangeIndentationProperty = DependencyPropertyUtilities.Register
			("AllowChangeIndentation",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnPropertyChanged));


		/// <summary>
		/// Identifies the <see cref="AllowDelete"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowDelete dependency property.</value>
		/// <seealso cref="AllowDelete" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowDeleteProperty = DependencyPropertyUtilities.Register
			("AllowDelete",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnPropertyChanged));


		/// <summary>
		/// Identifies the <see cref="AllowDragDeadline"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowDragDeadline dependency property.</value>
		/// <seealso cref="AllowDragDeadline" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowDragDeadlineProperty = DependencyPropertyUtilities.Register
			("AllowDragDeadline",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowDragDeadlineChanged));


		/// <summary>
		/// Identifies the <see cref="AllowDragMilestone"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowDragMilestone dependency property.</value>
		/// <seealso cref="AllowDragMilestone" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowDragMilestoneProperty = DependencyPropertyUtilities.Register
			("AllowDragMilestone",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowDragMilestoneChanged));


		/// <summary>
		/// Identifies the <see cref="AllowDragPercentComplete"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowDragPercentComplete dependency property.</value>
		/// <seealso cref="AllowDragPercentComplete" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowDragPercentCompleteProperty = DependencyPropertyUtilities.Register
			("AllowDragPercentComplete",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowDragPercentCompleteChanged));


		/// <summary>
		/// Identifies the <see cref="AllowDragSummary"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowDragSummary dependency property.</value>
		/// <seealso cref="AllowDragSummary" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowDragSummaryProperty = DependencyPropertyUtilities.Register
			("AllowDragSummary",
			typeof(AllowDragSummaryTask?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowDragSummaryChanged));


		/// <summary>
		/// Identifies the <see cref="AllowDragTask"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowDragTask dependency property.</value>
		/// <seealso cref="AllowDragTask" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowDragTaskProperty = DependencyPropertyUtilities.Register
			("AllowDragTask",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowDragTaskChanged));


		/// <summary>
		/// Identifies the <see cref="AllowInsert"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowInsert dependency property.</value>
		/// <seealso cref="AllowInsert" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowInsertProperty = DependencyPropertyUtilities.Register
			("AllowInsert",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnPropertyChanged));


		/// <summary>
		/// Identifies the <see cref="AllowResizeSummary"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowResizeSummary dependency property.</value>
		/// <seealso cref="AllowResizeSummary" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowResizeSummaryProperty = DependencyPropertyUtilities.Register
			("AllowResizeSummary",
			typeof(AllowDragSummaryTask?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowResizeSummaryChanged));


		/// <summary>
		/// Identifies the <see cref="AllowResizeTask"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AllowResizeTask dependency property.</value>
		/// <seealso cref="AllowResizeTask" />
		/// <seealso cref="ProjectTaskSettings" />
		public static readonly DependencyProperty AllowResizeTaskProperty = DependencyPropertyUtilities.Register
			("AllowResizeTask",
			typeof(bool?),
			typeof(ProjectTaskSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAllowResizeTaskChanged));





		#endregion Static Counterparts to Instance Members

		#region Member Variables

		private bool? _allowDragDeadline;
		private bool? _allowDragMilestone;
		private bool? _allowDragPercentComplete;
		private AllowDragSummaryTask? _allowDragSummary;
		private bool? _allowDragTask;
		private AllowDragSummaryTask? _allowResizeSummary;
		private bool? _allowResizeTask;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTaskSettings"/> class.
		/// </summary>
		public ProjectTaskSettings()
			: base()
		{
			this._allowDragDeadline = (bool?)GetValue(AllowDragDeadlineProperty);
			this._allowDragMilestone = (bool?)GetValue(AllowDragMilestoneProperty);
			this._allowDragPercentComplete = (bool?)GetValue(AllowDragPercentCompleteProperty);
			this._allowDragSummary = (AllowDragSummaryTask?)GetValue(AllowDragSummaryProperty);
			this._allowDragTask = (bool?)GetValue(AllowDragTaskProperty);
			this._allowResizeSummary = (AllowDragSummaryTask?)GetValue(AllowResizeSummaryProperty);
			this._allowResizeTask = (bool?)GetValue(AllowResizeTaskProperty);
		}
		#endregion Constructor

		#region Methods

		#region OnPropertyChanged
		private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings.NotifyPropertyChanged(e);
		}
		#endregion //OnPropertyChanged
		#endregion Methods

		#region Properties

		#region Instance Properties

		#region AllowChangeIndentation

		/// <summary>
		/// Gets/sets a bool value indicating if a given task's indentation can be changed. Applies to the entire project.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowChangeIndentation
		{
			get { return (bool?)GetValue(AllowChangeIndentationProperty); }
			set { this.SetValue(AllowChangeIndentationProperty, value); }
		}
		#endregion //AllowChangeIndentation
		#region AllowDelete

		/// <summary>
		/// Gets/sets a bool value indicating if tasks can be deleted.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowDelete
		{
			get { return (bool?)GetValue(AllowDeleteProperty); }
			set { this.SetValue(AllowDeleteProperty, value); }
		}
		#endregion //AllowDelete
		#region AllowDragDeadline

		private static void OnAllowDragDeadlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowDragDeadline = (bool?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if a task's deadline can be dragged.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowDragDeadline
		{
			get { return this._allowDragDeadline; }
			set { this.SetValue(AllowDragDeadlineProperty, value); }
		}
		#endregion //AllowDragDeadline
		#region AllowDragMilestone

		private static void OnAllowDragMilestoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowDragMilestone = (bool?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if a milestone task can be dragged.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowDragMilestone
		{
			get { return this._allowDragMilestone; }
			set { this.SetValue(AllowDragMilestoneProperty, value); }
		}
		#endregion //AllowDragMilestone
		#region AllowDragPercentComplete

		private static void OnAllowDragPercentCompleteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowDragPercentComplete = (bool?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if the percentage indicator is draggable within a task.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowDragPercentComplete
		{
			get { return this._allowDragPercentComplete; }
			set { this.SetValue(AllowDragPercentCompleteProperty, value); }
		}
		#endregion //AllowDragPercentComplete
		#region AllowDragSummary

		private static void OnAllowDragSummaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowDragSummary = (AllowDragSummaryTask?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets whether a summary task's child elements can be dragged.
		/// </summary>
		/// <value>An <see cref="AllowDragSummaryTask"/> value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public AllowDragSummaryTask? AllowDragSummary
		{
			get { return this._allowDragSummary; }
			set { this.SetValue(AllowDragSummaryProperty, value); }
		}
		#endregion //AllowDragSummary
		#region AllowDragTask

		private static void OnAllowDragTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowDragTask = (bool?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if a task can be dragged.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowDragTask
		{
			get { return this._allowDragTask; }
			set { this.SetValue(AllowDragTaskProperty, value); }
		}
		#endregion //AllowDragTask
		#region AllowInsert

		/// <summary>
		/// Gets/sets a bool value indicating whether tasks can be inserted into the project.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowInsert
		{
			get { return (bool?)GetValue(AllowInsertProperty); }
			set { this.SetValue(AllowInsertProperty, value); }
		}
		#endregion //AllowInsert
		#region AllowResizeSummary

		private static void OnAllowResizeSummaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowResizeSummary = (AllowDragSummaryTask?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets whether a summary task's child elements can be resized.
		/// </summary>
		/// <value>An <see cref="AllowDragSummaryTask"/> value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public AllowDragSummaryTask? AllowResizeSummary
		{
			get { return this._allowResizeSummary; }
			set { this.SetValue(AllowResizeSummaryProperty, value); }
		}
		#endregion //AllowResizeSummary
		#region AllowResizeTask

		private static void OnAllowResizeTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectTaskSettings settings = (ProjectTaskSettings)d;
			settings._allowResizeTask = (bool?)e.NewValue;
			ProjectTaskSettings.OnPropertyChanged(d, e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if a task can be resized.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectTaskSettings" />
		public bool? AllowResizeTask
		{
			get { return this._allowResizeTask; }
			set { this.SetValue(AllowResizeTaskProperty, value); }
		}
		#endregion //AllowResizeTask

		#endregion Instance Properties

		#endregion Properties
	}
}
