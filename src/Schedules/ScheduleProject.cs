/*
 * Declares the argument objects a project passes with its scheduling warnings and with task
 * insert, delete, indent, outdent, expand and collapse events, plus an internal record of a
 * missing-resource outcome. Every constructor is internal, so only this assembly creates them,
 * passing in the facts of the situation and usually a starting action. Handlers read the facts
 * from readonly fields and may change the writable members, mostly Action, and those changes stay
 * on the same instance for the code that raised the event to read. The before-the-fact types
 * derive from CancellableProjectTaskEventArgs, and their after-the-fact partners derive from
 * ProjectTaskEventArgs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using System.Windows;

namespace Infragistics.Controls.Schedules
{
	#region ActualValuesLostWarningEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.ActualValuesLostWarning"/> event.
	/// </summary>
	public class ActualValuesLostWarningEventArgs : EventArgs
	{
		/// <summary>
		/// Starts as the action the raiser passes in and is the only value a handler can change;
		/// the task list is readonly.
		/// </summary>
		private ActualValuesLostWarningAction _action;
		private readonly ReadOnlyCollection<ProjectTask> _tasks;

		#region Constructor

		/// <summary>
		/// The collection is stored as given, not copied, so Tasks shows whatever list the passed
		/// ReadOnlyCollection wraps.
		/// </summary>
		internal ActualValuesLostWarningEventArgs(ReadOnlyCollection<ProjectTask> tasks, ActualValuesLostWarningAction action)
		{
			this._action = action;
			this._tasks = tasks;
		}
		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets/sets a <see cref="ActualValuesLostWarningAction"/> value indicating how to handle the warning.  The default value is <see cref="ActualValuesLostWarningAction.Continue"/> for static projects and <see cref="ActualValuesLostWarningAction.Cancel"/> for dynamic projects.
		/// </summary>
		public ActualValuesLostWarningAction Action
		{
			get { return this._action; }
			// No validation: any value a handler assigns is kept as is.
			set { this._action = value; }
		}

		/// <summary>
		/// Gets a read-only collection of the <see cref="ProjectTask"/> objects whose actual status will be lost if the warning is not handled.
		/// </summary>
		public ReadOnlyCollection<ProjectTask> Tasks
		{
			get { return this._tasks; }
		}
		#endregion //Properties
	}
	#endregion //ActualValuesLostWarningEventArgs

	#region DependencyCircularityDetectedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.DependencyCircularityDetected"/> event.
	/// </summary>
	public class DependencyCircularityDetectedEventArgs : EventArgs
	{
		/// <summary>
		/// Handlers may change only the action; the cycle, the dependencies that close it and the
		/// circularity type are readonly and fixed by the raiser.
		/// </summary>
		private DependencyCircularityDetectedAction _action;
		private readonly ReadOnlyCollection<ProjectTaskDependency> _dependenciesCausingCircularity;
		private readonly ReadOnlyCollection<ProjectTask> _dependencyCycle;
		private readonly DependencyCircularityType _type;

		#region Constructor

		/// <summary>
		/// The two collections are stored as passed; no check ties the tasks in the cycle to the
		/// dependencies listed as causing it.
		/// </summary>
		internal DependencyCircularityDetectedEventArgs(ReadOnlyCollection<ProjectTask> dependencyCycle, ReadOnlyCollection<ProjectTaskDependency> dependenciesCausingCircularity, DependencyCircularityType type, DependencyCircularityDetectedAction action)
		{
			this._action = action;
			this._dependenciesCausingCircularity = dependenciesCausingCircularity;
			this._dependencyCycle = dependencyCycle;
			this._type = type;
		}
		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets/sets a <see cref="DependencyCircularityDetectedAction"/> value indicating how to handle the warning.  The default value is <see cref="DependencyCircularityDetectedAction.Cancel"/>.
		/// </summary>
		public DependencyCircularityDetectedAction Action
		{
			get { return this._action; }
			set { this._action = value; }
		}

		/// <summary>
		/// Gets a read-only collection of the <see cref="ProjectTaskDependency"/> objects causing the circularity.
		/// </summary>
		public ReadOnlyCollection<ProjectTaskDependency> DependenciesCausingCircularity
		{
			get { return this._dependenciesCausingCircularity; }
		}

		/// <summary>
		/// Gets a read-only collection of the <see cref="ProjectTask"/> objects comprising the circularity.
		/// </summary>
		public ReadOnlyCollection<ProjectTask> DependencyCycle
		{
			get { return this._dependencyCycle; }
		}

		/// <summary>
		/// Gets a <see cref="DependencyCircularityType"/> value indicating what kind of circularity was detected.
		/// </summary>
		public DependencyCircularityType Type
		{
			get { return this._type; }
		}
		#endregion //Properties
	}
	#endregion //DependencyCircularityDetectedEventArgs

	#region MissingResourceWarningEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.MissingResourceWarning"/> event.
	/// </summary>
	public class MissingResourceWarningEventArgs : EventArgs
	{
		/// <summary>
		/// _project is used only to validate a resource a handler assigns, and _resource stays null
		/// until a handler sets one.
		/// </summary>
		private MissingResourceWarningAction _action;
		private Project _project;
		private ProjectResource _resource;
		private readonly string _resourceName;

		#region Constructor

		/// <summary>
		/// Resource is not a parameter, so it begins null and Action holds whatever starting value
		/// the raiser passed.
		/// </summary>
		internal MissingResourceWarningEventArgs(Project project, string resourceName, MissingResourceWarningAction action)
		{
			this._action = action;
			this._project = project;
			this._resourceName = resourceName;
		}
		#endregion //Constructor

		/// <summary>
		/// Applies the same membership check as the Resource setter to the resource currently held,
		/// throwing the same ArgumentException when the project's resource items do not contain it.
		/// </summary>
		internal void VerifyResourceInProject()
		{
			this.VerifyResourceInProject(this.Resource);
		}

		private void VerifyResourceInProject(ProjectResource value)
		{
			// Membership is decided solely by the project's ResourceItems.Contains.
			if (!this._project.ResourceItems.Contains(value))
				throw new ArgumentException(Project.GetString("LE_UnrecognizedProjectResource"), "value");
		}

		#region Properties

		/// <summary>
		/// Gets/sets a <see cref="MissingResourceWarningAction"/> value indicating how to handle the warning.  The default value is <see cref="MissingResourceWarningAction.Continue"/>.
		/// </summary>
		/// <remarks>
		/// <p class="body">If <see cref="Resource"/> is set to something besides <see langword="null"/>, the default value of the <see cref="Action"/> property becomes <see cref="MissingResourceWarningAction.UseResource"/>.</p>
		/// </remarks>
		public MissingResourceWarningAction Action
		{
			get { return this._action; }
			set { this._action = value; }
		}

		/// <summary>
		/// Gets/sets the <see cref="ProjectResource"/> object that will be associated with assigntments containing the resource named by <see cref="ResourceName"/>.
		/// </summary>
		/// <remarks>
		/// <p class="body">Setting this property to something besides <see langword="null"/> will automatically set the value of the <see cref="Action"/> property to <see cref="MissingResourceWarningAction.UseResource"/>.</p>
		/// </remarks>
		public ProjectResource Resource
		{
			get
			{ return this._resource; }
			set
			{
				// Assigning the current value again returns at once, so it neither re-validates
				// nor touches Action.
				if (this.Resource == value)
					return;

				// Validation runs before either field changes, so a resource the project does not
				// contain throws and leaves both Resource and Action as they were; a valid one
				// also switches Action to UseResource. Setting null stores null but leaves Action
				// as it was, for example still UseResource after an earlier assignment.
				if (value != null)
				{
					this.VerifyResourceInProject(value);
					this.Action = MissingResourceWarningAction.UseResource;
				}

				this._resource = value;
			}
		}

		/// <summary>
		/// Gets the name of the missing <see cref="ProjectResource"/> object.
		/// </summary>
		public string ResourceName
		{
			get { return this._resourceName; }
		}
		#endregion //Properties
	}

	#endregion //MissingResourceWarningEventArgs

	#region MissingResourceWarningResult

	/// <summary>
	/// Internal record of how a missing-resource warning ended: the resource to use, whether the
	/// operation was cancelled, and whether the resource should be skipped. All three are set once
	/// in the constructor and only read afterward.
	/// </summary>
	internal class MissingResourceWarningResult
	{
		private bool _isCancelled;
		private ProjectResource _resource;
		private bool _shouldSkipResource;


		#region Constructor

		public MissingResourceWarningResult(ProjectResource resource, bool isCancelled, bool shouldSkipResource)
		{
			this._isCancelled = isCancelled;
			this._resource = resource;
			this._shouldSkipResource = shouldSkipResource;
		}
		#endregion //Constructor


		#region Properties

		public bool IsCancelled
		{
			get { return this._isCancelled; }
		}

		public ProjectResource Resource
		{
			get { return this._resource; }
		}

		public bool ShouldSkipResource
		{
			get { return this._shouldSkipResource; }
		}
		#endregion //Properties
	} 
	#endregion //MissingResourceWarningResult

	#region TaskDataItemIdInitializingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskDataItemIdInitializing"/> event.
	/// </summary>
	public class TaskDataItemIdInitializingEventArgs : ProjectTaskEventArgs
	{
		/// <summary>
		/// _dataItemId stays null until a handler sets it or DataItemId is first read;
		/// _createDefaultId is the raiser's fallback for the second case.
		/// </summary>
		private object _dataItem;
		private object _dataItemId;
		private Func<object> _createDefaultId;

		#region Constructor

		/// <summary>
		/// No id is passed in, so none exists until a handler assigns one or the public getter
		/// builds the default.
		/// </summary>
		internal TaskDataItemIdInitializingEventArgs(ProjectTask task, object dataItem, Func<object> createDefaultId)
			: base(task)
		{
			this._dataItem = dataItem;
			this._createDefaultId = createDefaultId;
		}
		#endregion //Constructor


		#region Properties
		/// <summary>
		/// Gets a copy of the source data item that will be cloned and initialized.
		/// </summary>
		public object DataItem
		{
			get { return this._dataItem; }
		}

		/// <summary>
		/// Gets/sets a value indicating the identifier of the data item identifier that will be set for a task.
		/// </summary>
		public object DataItemId
		{
			get
			{
				// Fills the id from the factory on first read and keeps it, so later reads return
				// the same object. If the factory returns null, or a handler sets the id back to
				// null, the next read calls the factory again; with no factory the getter returns
				// null.
				if (this._dataItemId == null &&
					this._createDefaultId != null)
				{
					this._dataItemId = this._createDefaultId();
				}

				return this._dataItemId;
			}
			set
			{
				this._dataItemId = value;
			}
		}

		/// <summary>
		/// Returns the stored id without invoking the factory, so it is null when no handler
		/// assigned an id and nothing read DataItemId; reading it never creates a default.
		/// </summary>
		internal object DataItemIdInternal
		{
			get { return this._dataItemId; }
		}
		#endregion //Properties
	}
	#endregion //TaskDataItemIdInitializingEventArgs

	#region ProjectTaskCollapsedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskCollapsed"/> event.
	/// </summary>
	public class ProjectTaskCollapsedEventArgs : ProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Adds nothing to ProjectTaskEventArgs: the collapsed task passed to the base is the only
		/// data.
		/// </summary>
		internal ProjectTaskCollapsedEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskCollapsedEventArgs

	#region ProjectTaskCollapsingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskCollapsing"/> event.
	/// </summary>
	public class ProjectTaskCollapsingEventArgs : CancellableProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Carries only the task; whatever lets a handler stop the collapse comes from
		/// CancellableProjectTaskEventArgs.
		/// </summary>
		internal ProjectTaskCollapsingEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskCollapsingEventArgs

	#region ProjectTaskConstraintWarningEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskConstraintWarning"/> event.
	/// </summary>
	public class ProjectTaskConstraintWarningEventArgs : ProjectTaskEventArgs
	{
		/// <summary>
		/// _constraintMustBeModified and _type are readonly; the action and the new constraint type
		/// and date stay writable for handlers.
		/// </summary>
		private ProjectTaskConstraintWarningAction _action;
		private readonly bool _constraintMustBeModified;
		private DateTime? _newConstraintDateLocal;
		private ProjectTaskConstraintType _newConstraintType;
		private readonly ProjectTaskConstraintWarningType _type;

		#region Constructor

		/// <summary>
		/// The constructor stores the starting action without checking it against
		/// constraintMustBeModified; only the Action setter enforces that pair.
		/// </summary>
		internal ProjectTaskConstraintWarningEventArgs(ProjectTask task, ProjectTaskConstraintWarningType type, bool constraintMustBeModified, ProjectTaskConstraintWarningAction action, ProjectTaskConstraintType newConstraintType, DateTime? newConstraintDateLocal)
			: base(task)
		{
			this._action = action;
			this._constraintMustBeModified = constraintMustBeModified;
			this._newConstraintDateLocal = newConstraintDateLocal;
			this._newConstraintType = newConstraintType;
			this._type = type;
		}
		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets/sets a <see cref="ProjectTaskConstraintWarningAction"/> value indicating how to handle the warning.  The default value is either <see cref="ProjectTaskConstraintWarningAction.Continue"/> or <see cref="ProjectTaskConstraintWarningAction.UseNewConstraint"/>, depending upon the value of <see cref="ConstraintMustBeModified"/>.
		/// </summary>
		public ProjectTaskConstraintWarningAction Action
		{
			get { return this._action; }
			set
			{
				// Re-assigning the current action is a no-op and skips the check below.
				if (this.Action == value)
					return;

				// Worked case: with ConstraintMustBeModified true and Action at ModifyConstraint,
				// setting DoNotModifyConstraint throws ArgumentException and Action stays
				// ModifyConstraint; with it false, DoNotModifyConstraint is accepted.
				if (value == ProjectTaskConstraintWarningAction.DoNotModifyConstraint && this.ConstraintMustBeModified)
					throw new ArgumentException(Project.GetString("LE_InvalidProjectTaskConstraintWarningAction"), "value");

				this._action = value;
			}
		}

		/// <summary>
		/// Gets a value from which it is possible to determine if the values of <see cref="NewConstraintType"/> and <see cref="NewConstraintDateLocal"/> must be used to have the constraint information be successfully applied to the task.  When this is true the <see cref="Action"/> value cannot be set to <see cref="ProjectTaskConstraintWarningAction.Continue"/>.
		/// </summary>
		public bool ConstraintMustBeModified
		{
			get { return this._constraintMustBeModified; }
		}

		/// <summary>
		/// Gets/sets a <see cref="Nullable{DateTime}"/> value indicating the local date and time to use when handling the constraint.
		/// </summary>
		public DateTime? NewConstraintDateLocal
		{
			get { return this._newConstraintDateLocal; }
			// Stored without validation and without checking it against NewConstraintType; the
			// nullable type allows null.
			set
			{ this._newConstraintDateLocal = value; }
		}

		/// <summary>
		/// Gets/sets a <see cref="ProjectTaskConstraintType"/> value indicating the constraint to use when handling the task.  The default value is initially set to the proper value for the reported issue and generally does not need to be modified.
		/// </summary>
		public ProjectTaskConstraintType NewConstraintType
		{
			get { return this._newConstraintType; }
			set { this._newConstraintType = value; }
		}

		/// <summary>
		/// Gets a <see cref="ProjectTaskConstraintWarningType"/> value indicating the type of warning that was reported.
		/// </summary>
		public ProjectTaskConstraintWarningType Type
		{
			get { return this._type; }
		}
		#endregion //Properties
	}
	#endregion //ProjectTaskConstraintWarningEventArgs

	#region ProjectTaskDeletedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskDeleted"/> event.
	/// </summary>
	public class ProjectTaskDeletedEventArgs : ProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Only the deleted task is carried, through the base class.
		/// </summary>
		internal ProjectTaskDeletedEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskDeletedEventArgs

	#region ProjectTaskDeletingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskDeleting"/> event.
	/// </summary>
	public class ProjectTaskDeletingEventArgs : CancellableProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Same data as the deleted args, but this type derives from the cancellable base used by
		/// the other before-the-fact args.
		/// </summary>
		internal ProjectTaskDeletingEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskDeletingEventArgs

	#region ProjectTaskExpandedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskExpanded"/> event.
	/// </summary>
	public class ProjectTaskExpandedEventArgs : ProjectTaskEventArgs
	{
		#region Constructor

		internal ProjectTaskExpandedEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskExpandedEventArgs

	#region ProjectTaskExpandingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskExpanding"/> event.
	/// </summary>
	public class ProjectTaskExpandingEventArgs : CancellableProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Like the other expand and collapse args, it adds no members of its own.
		/// </summary>
		internal ProjectTaskExpandingEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskExpandingEventArgs

	#region ProjectTaskIndentedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskIndented"/> event.
	/// </summary>
	public class ProjectTaskIndentedEventArgs : ProjectTaskEventArgs
	{
		#region Constructor

		internal ProjectTaskIndentedEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskIndentedEventArgs

	#region ProjectTaskIndentingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskIndenting"/> event.
	/// </summary>
	public class ProjectTaskIndentingEventArgs : CancellableProjectTaskEventArgs
	{
		#region Constructor

		internal ProjectTaskIndentingEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskIndentingEventArgs

	#region ProjectTaskInNonWorkingDayWarningEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskInNonWorkingDayWarning"/> event.
	/// </summary>
	public class ProjectTaskInNonWorkingDayWarningEventArgs : ProjectTaskEventArgs
	{
		/// <summary>
		/// _nonWorkingTimeLocal has no setter, so like the readonly _type it keeps the raiser's
		/// value; only the action can change.
		/// </summary>
		private ProjectTaskInNonWorkingDayWarningAction _action;
		private DateTime _nonWorkingTimeLocal;
		private readonly ProjectTaskInNonWorkingDayWarningType _type;

		#region Constructor

		/// <summary>
		/// The date is stored as passed, with no conversion between local and universal time.
		/// </summary>
		internal ProjectTaskInNonWorkingDayWarningEventArgs(ProjectTask task, ProjectTaskInNonWorkingDayWarningType type, DateTime nonWorkingTimeLocal, ProjectTaskInNonWorkingDayWarningAction action)
			: base(task)
		{
			this._action = action;
			this._nonWorkingTimeLocal = nonWorkingTimeLocal;
			this._type = type;
		}
		#endregion //Constructor


		#region Properties

		/// <summary>
		/// Gets/sets a <see cref="ProjectTaskInNonWorkingDayWarningAction"/> value indicating how to handle the warning.  The default value is <see cref="ProjectTaskInNonWorkingDayWarningAction.Continue"/>.
		/// </summary>
		public ProjectTaskInNonWorkingDayWarningAction Action
		{
			get { return this._action; }
			// Any value is accepted; there is no rule like the one in the constraint warning's
			// Action setter.
			set { this._action = value; }
		}

		/// <summary>
		/// Gets the local date and time of the offending non-working time.
		/// </summary>
		public DateTime NonWorkingTimeLocal
		{
			get { return this._nonWorkingTimeLocal; }
		}

		/// <summary>
		/// Gets the type of warning.
		/// </summary>
		public ProjectTaskInNonWorkingDayWarningType Type
		{
			get { return this._type; }
		}
		#endregion //Properties
	}
	#endregion //ProjectTaskInNonWorkingDayWarningEventArgs

	#region ProjectTaskInsertedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskInserted"/> event.
	/// </summary>
	public class ProjectTaskInsertedEventArgs : ProjectTaskEventArgs
	{
		/// <summary>
		/// Both fields are readonly, so RelativeTask and RelativePosition only ever report what the
		/// raiser passed.
		/// </summary>
		private readonly ProjectTaskRelativePosition _relativePosition;
		private readonly ProjectTask _relativeTask;

		#region Constructor

		/// <summary>
		/// relativeTask is stored without a null check, so RelativeTask is null whenever the raiser
		/// passes null.
		/// </summary>
		internal ProjectTaskInsertedEventArgs(ProjectTask task, ProjectTask relativeTask, ProjectTaskRelativePosition relativePosition)
			: base(task)
		{
			this._relativeTask = relativeTask;
			this._relativePosition = relativePosition;
		}
		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets the <see cref="ProjectTaskRelativePosition"/> indicating where the newly inserted task will be placed with respect to <see cref="RelativeTask"/>.
		/// </summary>
		public ProjectTaskRelativePosition RelativePosition
		{
			get { return this._relativePosition; }
		}

		/// <summary>
		/// Gets the task relative to which the new task will be inserted.
		/// </summary>
		public ProjectTask RelativeTask
		{
			get { return this._relativeTask; }
		}
		#endregion //Properties
	}
	#endregion //ProjectTaskInsertedEventArgs

	#region ProjectTaskInsertingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskInserting"/> event.
	/// </summary>
	public class ProjectTaskInsertingEventArgs : CancellableProjectTaskEventArgs
	{
		/// <summary>
		/// Same position data as ProjectTaskInsertedEventArgs, readonly here as well.
		/// </summary>
		private readonly ProjectTaskRelativePosition _relativePosition;
		private readonly ProjectTask _relativeTask;

		#region Constructor

		/// <summary>
		/// Differs from the inserted args only in its cancellable base class.
		/// </summary>
		internal ProjectTaskInsertingEventArgs(ProjectTask task, ProjectTask relativeTask, ProjectTaskRelativePosition relativePosition)
			: base(task)
		{
			this._relativeTask = relativeTask;
			this._relativePosition = relativePosition;
		}
		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets the <see cref="ProjectTaskRelativePosition"/> indicating where the newly inserted task will be placed with respect to <see cref="RelativeTask"/>.
		/// </summary>
		public ProjectTaskRelativePosition RelativePosition
		{
			get { return this._relativePosition; }
		}

		/// <summary>
		/// Gets the task relative to which the new task will be inserted.
		/// </summary>
		public ProjectTask RelativeTask
		{
			get { return this._relativeTask; }
		}
		#endregion //Properties
	}
	#endregion //ProjectTaskInsertingEventArgs

	#region ProjectTaskOutdentedEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskOutdented"/> event.
	/// </summary>
	public class ProjectTaskOutdentedEventArgs : ProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Carries only the task that was outdented.
		/// </summary>
		internal ProjectTaskOutdentedEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskOutdentedEventArgs

	#region ProjectTaskOutdentingEventArgs

	/// <summary>
	/// Defines arguments passed in the <see cref="Project.TaskOutdenting"/> event.
	/// </summary>
	public class ProjectTaskOutdentingEventArgs : CancellableProjectTaskEventArgs
	{
		#region Constructor

		/// <summary>
		/// Carries only the task; the cancellable base is shared with the other before-the-fact
		/// args.
		/// </summary>
		internal ProjectTaskOutdentingEventArgs(ProjectTask task)
			: base(task)
		{
		}
		#endregion //Constructor
	}
	#endregion //ProjectTaskOutdentingEventArgs

	#region ProjectTaskWarningEventArgs

	/// <summary>
	/// Defines arguments passed in event that is used to indicate a warning raised in reference to a <see cref="ProjectTask"/> object.
	/// </summary>
	public class ProjectTaskWarningEventArgs : ProjectTaskEventArgs
	{
		/// <summary>
		/// Only the action is writable; the warning type is fixed by the raiser.
		/// </summary>
		private ProjectTaskWarningAction _action;
		private readonly ProjectTaskWarningType _type;

		#region Constructor

		/// <summary>
		/// The starting action is chosen by the raiser for the reported type; no check ties the two
		/// together.
		/// </summary>
		internal ProjectTaskWarningEventArgs(ProjectTask task, ProjectTaskWarningType type, ProjectTaskWarningAction action)
			: base(task)
		{
			this._action = action;
			this._type = type;
		}
		#endregion //Constructor

		#region Properties
		/// <summary>
		/// Gets/sets a <see cref="ProjectTaskWarningAction"/> value indicating how to handle the warning.  The default value is initially set to the proper value for the reported issue and generally does not need to be modified.
		/// </summary>
		public ProjectTaskWarningAction Action
		{
			get { return this._action; }
			// Any value is accepted without validation, unlike the constraint warning's Action.
			set { this._action = value; }
		}

		/// <summary>
		/// Gets a <see cref="ProjectTaskWarningType"/> value indicating the type of warning that was reported.
		/// </summary>
		public ProjectTaskWarningType Type
		{
			get { return this._type; }
		}
		#endregion //Properties
	}
	#endregion //ProjectTaskWarningEventArgs
}
