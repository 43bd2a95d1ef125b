using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Infragistics;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Represents task information in a <see cref="Project"/>.
	/// </summary>
	/// <seealso cref="ProjectTaskCollection"/>
	/// <seealso cref="Project"/>
	/// <seealso cref="RootTask"/>
	/// <seealso cref="P:Infragistics.Controls.Schedules.Project.RootTask"/>
	/// <seealso cref="GanttView"/>
	public class ProjectTask : PropertyChangeNotifierExtended, IProjectTask
	{
		#region Member Variables

		private readonly static GetSetDatePropertyHelper<ProjectTask>[] _datePropertyHelpers = ProjectUtilities.CreateGetSetDatePropertyHelper<ProjectTask, ProjectTaskDateProperty>();
		private static Dictionary<InternalFlags, string> _internalFlagNames = CreateInternalFlagNamesMap();

		private IPropertyStorage<ProjectTask, int> _storage = StorageProps.Info.Instance._defaultStorage;
		private InternalFlags _flags = InternalFlags.IsEstimated | InternalFlags.IsPlaceholder | InternalFlags.IsManual | InternalFlags.IsActive | InternalFlags.IsExpanded;
		private object _dataItem;

		private string _taskName;
		private ManualDateTime _manualStart;
		private ManualDateTime _manualFinish;
		private ManualProjectDuration _manualDuration;
		private ProjectDurationFormat _durationFormat;
		private DateTime? _deadline;
		private ProjectTaskConstraintType _constraintType;
		private DateTime? _constraintDate;
		private ChildProjectTaskCollection _tasks;
		private int _id;
		private ProjectTask _parent;
		private int _index;
		private decimal _percentComplete;
		private Project _project;
		private ProjectTaskDependencyCollection _predecessors;
		private ProjectTaskDependencyCollection _successors;
		private ProjectTaskResourceCollection _resources;
		private string _notes;

		private PendingChangeFlags _dirtyProperties;

		private int _outlineLevel;
		private ProjectDuration _actualDuration;
		private DateTime? _actualFinish;
		private DateTime? _actualStart;
		private DateTime? _earlyFinish;
		private DateTime? _earlyStart;
		private DateTime? _lateFinish;
		private DateTime? _lateStart;
		private ProjectDuration _startSlack;
		private ProjectDuration _finishSlack;
		private ProjectDuration _freeSlack;
		private ProjectDuration _totalSlack;
		private ProjectDuration _remainingDuration;
		private ProjectDuration _scheduledDuration;
		private DateTime _scheduledFinish;
		private DateTime _scheduledStart;
		private TaskValueSynchronizer _valueSynchronizer;
		private string _previouslySetValue;
		private DateTime? _calculatedStart;
		private DateTime? _calculatedFinish;
		private DateTime? _completeThrough;

		// Tracks the transaction that is currently open for this task. Nested transactions are created
		// while it is set.
		private ITransaction _currentTransaction;

		[ThreadStatic]
		private static WeakSet<ProjectTask> _pendingTasks;

		[ThreadStatic]
		private static DeferredOperation _sharedDeferredOperation;

		#endregion //Member Variables

		#region Constants

		internal const string SuccessorsIdTextProperty = "SuccessorsIdText";
		internal const string PredecessorsIdTextProperty = "PredecessorsIdText";
		internal const string ResourcesTextProperty = "ResourcesText";

		internal static class StorageProps
		{
			internal const int DataItemId = 0;
			internal const int TaskIds = 1;
			internal const int PredecessorIds = 2;
			internal const int ResourceIds = 3;
			
			internal const int IsActive= 4;
			internal const int ActualDuration = 5;
			internal const int ActualFinish = 6;
			internal const int ActualStart = 7;
			internal const int ConstraintDate = 8;
			internal const int ConstraintType = 9;
			internal const int Deadline = 10;
			internal const int Duration = 11;
			internal const int DurationFormat = 12;
			internal const int DurationText = 13;
			internal const int IsEstimated = 14;
			internal const int Finish = 15;
			internal const int FinishText = 16;
			internal const int IsBarHidden = 17;
			internal const int IsExpanded = 18;
			internal const int IsManual = 19;
			internal const int IsMarked = 20;
			internal const int IsMilestone = 21;
			internal const int Notes = 22;
			internal const int PercentComplete = 23;
			internal const int Rollup = 24;
			internal const int Start = 25;
			internal const int StartText = 26;
			internal const int TaskName = 27;

			internal const int Metadata = 28;
			internal const int Tasks = 29;
			internal const int Predecessors = 30;
			internal const int Resources = 31;
			internal const int ManualStart = 32;
			internal const int ManualFinish = 33;
			internal const int ManualDuration = 34;
			internal const int EarlyFinish = 35;
			internal const int EarlyStart = 36;
			internal const int LateFinish = 37;
			internal const int LateStart = 38;
			internal const int StartSlack = 39;
			internal const int FinishSlack = 40;
			internal const int FreeSlack = 41;
			internal const int TotalSlack = 42;
			internal const int RemainingDuration = 43;
			internal const int ScheduledDuration = 44;
			internal const int ScheduledFinish = 45;
			internal const int ScheduledStart = 46;
			internal const int PreviouslySetValue = 47;
			internal const int CalculatedStart = 48;
			internal const int CalculatedFinish = 49;
			internal const int CompleteThrough = 50;
			internal const int Flags_Masked = 51;
			internal const int Successors = 52;
			internal const int Parent = 53;

			internal const int BeginEditData = 54;
			internal const int BeginEditData_OrigStorage = 55;

			#region StorageProps.Info class

			internal class Info : GanttStoragePropsInfo<ProjectTask>
			{
				#region Constants

				private const InternalFlags FLAGS_MASK = InternalFlags.IsPlaceholder
					| InternalFlags.IsSummary
					| InternalFlags.NeedsVerification
					| InternalFlags.ProcessingDirtyProps
					| InternalFlags.RepositioningTask
					| InternalFlags.IsCritical
					| InternalFlags.EffortDriven
					| InternalFlags.ConstraintTypeHasBeenSet
					| InternalFlags.PreventValueSynchronization
					| InternalFlags.InitializeTaskAfterProjectInitialization
					| InternalFlags.IsMilestoneHasBeenSet
					| InternalFlags.OutlineLevelNeedsVerification
					| InternalFlags.IsLocked
					| InternalFlags.IsAutoLeafOutsideProjectBounds
					| InternalFlags.IsLoadingData
					| InternalFlags.IsEstimatedHasBeenSet;

				#endregion // Constants

				#region Instance Fields
				internal readonly IMap<int, bool> _beginEditPropExcemptions = MapsFactory.CreateMapHelper<int, bool>();
				internal DelegateValueConverter _projectDurationValueConverter = new DelegateValueConverter(
					delegate(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
					{
						if (typeof(ProjectDuration) == type || typeof(object) == type)
						{
							ProjectDuration result;

							ProjectDurationConverter.TryParse(
								value != null ? value.ToString() : null, 
								culture, 
								out result, 
								ProjectDuration.DefaultMinutesPerDay, 
								ProjectDuration.DefaultMinutesPerWeek, 
								ProjectDuration.DefaultDaysPerMonth, 
								ProjectDurationFormat.Days, 
								false);

							return result;
						}

						return null;
					}, delegate(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
					{
						return _projectDurationTypeConverter.ConvertTo(null, culture, value, type);
					}
					);

				#endregion // Instance Fields

				#region Static Fields

				internal static ProjectDurationConverter _projectDurationTypeConverter = new ProjectDurationConverter();
				private static Info g_instance = new Info();

				#endregion // Static Fields

				#region Constructor

				/// <summary>
				/// Initializes a new <see cref="Info"/>
				/// </summary>
				public Info()
				{
				}
				#endregion // Constructor

				#region Properties

				internal static Info Instance { get { return g_instance; } }

				internal override string DataItemIdPropName
				{
					get { return "DataItemId"; }
				}

				#endregion // Properties

				#region Methods

				#region CopyValuesHelper

				internal void CopyValuesHelper(ProjectTask task, IPropertyStorage<ProjectTask, int> source, IPropertyStorage<ProjectTask, int> dest, bool forBeginEditData = false, int[] propsToCopy = null)
				{
					InternalFlags origFlags = task.SetLoadDataFlags();
					try
					{
						this.CopyValues(task, source, task, dest, propsToCopy, forBeginEditData ? _beginEditPropExcemptions : null);
					}
					finally
					{
						task.RestoreLoadDataFlags(origFlags);
					}
				}
				#endregion // CopyValuesHelper

				#region InitDefaultStorage

				private void InitDefaultStorage()
				{
					IMap<int, IPropertyStore> stores = MapsFactory.CreateMapHelper<int, IPropertyStore>();

					stores[StorageProps.DataItemId] = new DictionaryPropertyStore<ProjectTask, string>(null, null);
					stores[StorageProps.TaskIds] = new DictionaryPropertyStore<ProjectTask, string>(null, null);
					stores[StorageProps.PredecessorIds] = new DictionaryPropertyStore<ProjectTask, string>(null, null);
					stores[StorageProps.ResourceIds] = new DictionaryPropertyStore<ProjectTask, string>(null, null);

					stores[StorageProps.IsActive] = this.CreateDelegateStore<bool>(i => i.IsActive, (i, v) => i.IsActive = v, null, true);
					stores[StorageProps.ActualDuration] = this.CreateDelegateStore<ProjectDuration>(i => i.ActualDuration, (i, v) => i.ActualDuration = v, null, true);
					stores[StorageProps.ActualFinish] = this.CreateDelegateStore<DateTime?>(i => i.ActualFinish, (i, v) => i.ActualFinish = v, null, true);
					stores[StorageProps.ActualStart] = this.CreateDelegateStore<DateTime?>(i => i.ActualStart, (i, v) => i.ActualStart = v, null, true);
					stores[StorageProps.ConstraintDate] = this.CreateDelegateStore<DateTime?>(i => i.ConstraintDate, (i, v) => i.ConstraintDate = v, null, true);
					stores[StorageProps.ConstraintType] = this.CreateDelegateStore<ProjectTaskConstraintType>(i => i.ConstraintType, (i, v) => i.ConstraintType = v, null, true);
					stores[StorageProps.Deadline] = this.CreateDelegateStore<DateTime?>(i => i.Deadline, (i, v) => i.Deadline = v, null, true);
					stores[StorageProps.Duration] = this.CreateDelegateStore<TimeSpan?>(i => i.Duration, (i, v) => i.Duration = v, null, true);
					stores[StorageProps.DurationFormat] = this.CreateDelegateStore<ProjectDurationFormat>(i => i.DurationFormat, (i, v) => i.DurationFormat = v, null, true);
					stores[StorageProps.DurationText] = this.CreateDelegateStore<string>(i => i.DurationText, (i, v) => i.DurationText = v, null, true);
					stores[StorageProps.IsEstimated] = this.CreateDelegateStore<bool>(i => i.IsEstimated, (i, v) => i.IsEstimated = v, null, true);
					stores[StorageProps.Finish] = this.CreateDelegateStore<DateTime?>(i => i.Finish, (i, v) => i.Finish = v, null, true);
					stores[StorageProps.FinishText] = this.CreateDelegateStore<string>(i => i.FinishText, (i, v) => i.FinishText = v, null, true);
					stores[StorageProps.IsBarHidden] = this.CreateDelegateStore<bool>(i => i.IsBarHidden, (i, v) => i.IsBarHidden = v, null, true);
					stores[StorageProps.IsExpanded] = this.CreateDelegateStore<bool>(i => i.IsExpanded, (i, v) => i.IsExpanded = v, null, true);
					stores[StorageProps.IsManual] = this.CreateDelegateStore<bool>(i => i.IsManual, (i, v) => i.IsManual = v, null, true);
					stores[StorageProps.IsMarked] = this.CreateDelegateStore<bool>(i => i.IsMarked, (i, v) => i.IsMarked = v, null, true);
					stores[StorageProps.IsMilestone] = this.CreateDelegateStore<bool>(i => i.IsMilestone, (i, v) => i.IsMilestone = v, null, true);
					stores[StorageProps.Notes] = this.CreateDelegateStore<string>(i => i.Notes, (i, v) => i.Notes = v, null, true);
					stores[StorageProps.PercentComplete] = this.CreateDelegateStore<decimal>(i => i.PercentComplete, (i, v) => i.PercentComplete = v, null, true);
					stores[StorageProps.Rollup] = this.CreateDelegateStore<bool>(i => i.Rollup, (i, v) => i.Rollup = v, null, true);
					stores[StorageProps.Start] = this.CreateDelegateStore<DateTime?>(i => i.Start, (i, v) => i.Start = v, null, true);
					stores[StorageProps.StartText] = this.CreateDelegateStore<string>(i => i.StartText, (i, v) => i.StartText = v, null, true);
					stores[StorageProps.TaskName] = this.CreateDelegateStore<string>(i => i.TaskName, (i, v) => i.TaskName = v, null, true);
					stores[StorageProps.Metadata] = base.Props[StorageProps.Metadata].CreateStore();
					stores[StorageProps.Tasks] = this.CreateDelegateStore<IList<ProjectTask>>(i => i.Tasks, null, null, true);
					stores[StorageProps.Predecessors] = this.CreateDelegateStore<IList<ProjectTaskDependency>>(i => i.Predecessors, null, null, true);
					stores[StorageProps.Resources] = this.CreateDelegateStore<IList<ProjectTaskResource>>(i => i.Resources, null, null, true);
					stores[StorageProps.ManualStart] = this.CreateDelegateStore<ManualDateTime>(i => i.ManualStart, (i, v) => i.ManualStart = v, null, true);
					stores[StorageProps.ManualFinish] = this.CreateDelegateStore<ManualDateTime>(i => i.ManualFinish, (i, v) => i.ManualFinish = v, null, true);
					stores[StorageProps.ManualDuration] = this.CreateDelegateStore<ManualProjectDuration>(i => i.ManualDuration, (i, v) => i.ManualDuration = v, null, true);
					stores[StorageProps.EarlyFinish] = this.CreateDelegateStore<DateTime?>(i => i.EarlyFinish, (i, v) => i.EarlyFinish = v, null, true);
					stores[StorageProps.EarlyStart] = this.CreateDelegateStore<DateTime?>(i => i.EarlyStart, (i, v) => i.EarlyStart = v, null, true);
					stores[StorageProps.LateFinish] = this.CreateDelegateStore<DateTime?>(i => i.LateFinish, (i, v) => i.LateFinish = v, null, true);
					stores[StorageProps.LateStart] = this.CreateDelegateStore<DateTime?>(i => i.LateStart, (i, v) => i.LateStart = v, null, true);
					stores[StorageProps.StartSlack] = this.CreateDelegateStore<ProjectDuration>(i => i.StartSlack, (i, v) => i.StartSlack = v, null, true);
					stores[StorageProps.FinishSlack] = this.CreateDelegateStore<ProjectDuration>(i => i.FinishSlack, (i, v) => i.FinishSlack = v, null, true);
					stores[StorageProps.FreeSlack] = this.CreateDelegateStore<ProjectDuration>(i => i.FreeSlack, (i, v) => i.FreeSlack = v, null, true);
					stores[StorageProps.TotalSlack] = this.CreateDelegateStore<ProjectDuration>(i => i.TotalSlack, (i, v) => i.TotalSlack = v, null, true);
					stores[StorageProps.RemainingDuration] = this.CreateDelegateStore<ProjectDuration>(i => i.RemainingDuration, (i, v) => i.RemainingDuration = v, null, true);
					stores[StorageProps.ScheduledDuration] = this.CreateDelegateStore<ProjectDuration>(i => i.ScheduledDuration, (i, v) => i.ScheduledDuration = v, null, true);
					stores[StorageProps.ScheduledFinish] = this.CreateDelegateStore<DateTime>(i => i.ScheduledFinish, (i, v) => i.ScheduledFinish = v, null, true);
					stores[StorageProps.ScheduledStart] = this.CreateDelegateStore<DateTime>(i => i.ScheduledStart, (i, v) => i.ScheduledStart = v, null, true);
					stores[StorageProps.PreviouslySetValue] = this.CreateDelegateStore<string>(i => i._previouslySetValue, (i, v) => i._previouslySetValue = v, null, true);
					stores[StorageProps.CalculatedStart] = this.CreateDelegateStore<DateTime?>(i => i.CalculatedStart, (i, v) => i.CalculatedStart = v, null, true);
					stores[StorageProps.CalculatedFinish] = this.CreateDelegateStore<DateTime?>(i => i.CalculatedFinish, (i, v) => i.CalculatedFinish = v, null, true);
					stores[StorageProps.CompleteThrough] = this.CreateDelegateStore<DateTime?>(i => i.CompleteThrough, (i, v) => i.CompleteThrough = v, null, true);
					stores[StorageProps.Flags_Masked] = this.CreateDelegateStore<InternalFlags>(i => i._flags, (i, v) => i._flags = (FLAGS_MASK & v) | (~FLAGS_MASK & i._flags), null, true);
					stores[StorageProps.Successors] = this.CreateDelegateStore<IList<ProjectTaskDependency>>(i => i.Successors, null, null, true);
					stores[StorageProps.Parent] = this.CreateDelegateStore<ProjectTask>(i => i.Parent, (i, v) => i.Parent = v, null, true);
					stores[StorageProps.BeginEditData] = base.Props[StorageProps.BeginEditData].CreateStore();
					stores[StorageProps.BeginEditData_OrigStorage] = base.Props[StorageProps.BeginEditData_OrigStorage].CreateStore();

					_defaultStorage = new PropertyStorage<ProjectTask, int>(stores, this);

					// these properties are combined values of other properties so they are not restored on a cancelled edit
					int[] exemptProps = new int[]
					{
						StorageProps.Duration,
						StorageProps.DurationText,
						StorageProps.Finish,
						StorageProps.FinishText,
						StorageProps.Start,
						StorageProps.StartText
					};

					MapsFactory.SetValues<int, bool>(_beginEditPropExcemptions, exemptProps, true);
				}
				#endregion // InitDefaultStorage

				#region Initialize

				protected override void Initialize(IMap<int, PropInfo> map)
				{
					Func<ProjectTask, IPropertyStorage<ProjectTask, int>> retriever = _storageRetriever = delegate(ProjectTask i) { return i._storage; };

					PropInfo[] props = new PropInfo[]
					{ 
						// DataItemId
						new TypedPropInfo<ProjectTask, string>(StorageProps.DataItemId, "DataItemId", retriever, ProjectTaskProperty.DataItemId, false, null, StoragePropsInfo.CopyMethod.SunkCostRefType),
						
						// TaskIds
						new TypedPropInfo<ProjectTask, string>(StorageProps.TaskIds, "TaskIds", retriever, ProjectTaskProperty.Tasks, false, null, StoragePropsInfo.CopyMethod.SunkCostRefType),
						
						// PredecessorIds
						new TypedPropInfo<ProjectTask, string>(StorageProps.PredecessorIds, "PredecessorIds", retriever, ProjectTaskProperty.Predecessors, false, null, StoragePropsInfo.CopyMethod.SunkCostRefType),

						// ResourceIds
						new TypedPropInfo<ProjectTask, string>(StorageProps.ResourceIds, "ResourceIds", retriever, ProjectTaskProperty.Resources, false, null, StoragePropsInfo.CopyMethod.SunkCostRefType),

						// IsActive
						new TypedPropInfo<ProjectTask, bool>( StorageProps.IsActive, "IsActive", retriever, ProjectTaskProperty.IsActive, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, true),

						// ActualDuration
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.ActualDuration, "ActualDuration", retriever, ProjectTaskProperty.ActualDuration, false, _projectDurationValueConverter, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// ActualFinish
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.ActualFinish, "ActualFinish", retriever, ProjectTaskProperty.ActualFinish, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// ActualStart
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.ActualStart, "ActualStart", retriever, ProjectTaskProperty.ActualStart, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// ConstraintDate
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.ConstraintDate, "ConstraintDate", retriever, ProjectTaskProperty.ConstraintDate, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// ConstraintType
						new TypedPropInfo<ProjectTask, ProjectTaskConstraintType>( StorageProps.ConstraintType, "ConstraintType", retriever, ProjectTaskProperty.ConstraintType, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, ProjectTaskConstraintType.AsSoonAsPossible ),
                        
						// Deadline
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.Deadline, "Deadline", retriever, ProjectTaskProperty.Deadline, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// Duration
						new TypedPropInfo<ProjectTask, TimeSpan?>( StorageProps.Duration, "Duration", retriever, ProjectTaskProperty.Duration, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        						
						// DurationFormat
                        new TypedPropInfo<ProjectTask, ProjectDurationFormat>( StorageProps.DurationFormat, "DurationFormat", retriever, ProjectTaskProperty.DurationFormat, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// DurationText
						new TypedPropInfo<ProjectTask, string>( StorageProps.DurationText, "DurationText", retriever, ProjectTaskProperty.DurationText, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// IsEstimated
                        new TypedPropInfo<ProjectTask, bool>( StorageProps.IsEstimated, "IsEstimated", retriever, ProjectTaskProperty.IsEstimated, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, true ),
                        
						// Finish
                        new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.Finish, "Finish", retriever, ProjectTaskProperty.Finish, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// FinishText
                        new TypedPropInfo<ProjectTask, string>( StorageProps.FinishText, "FinishText", retriever, ProjectTaskProperty.FinishText, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// IsBarHidden
						new TypedPropInfo<ProjectTask, bool>( StorageProps.IsBarHidden, "IsBarHidden", retriever, ProjectTaskProperty.IsBarHidden, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, true ),
                        
						// IsExpanded
						new TypedPropInfo<ProjectTask, bool>( StorageProps.IsExpanded, "IsExpanded", retriever, ProjectTaskProperty.IsExpanded, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, true ),
                        
						// IsManual
						new TypedPropInfo<ProjectTask, bool>( StorageProps.IsManual, "IsManual", retriever, ProjectTaskProperty.IsManual, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, true ),
                        
						// IsMarked  
						new TypedPropInfo<ProjectTask, bool>( StorageProps.IsMarked, "IsMarked", retriever, ProjectTaskProperty.IsMarked, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, false ),
                        
						// IsMilestone
						new TypedPropInfo<ProjectTask, bool>( StorageProps.IsMilestone, "IsMilestone", retriever, ProjectTaskProperty.IsMilestone, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, false ),
                        
						// Notes
						new TypedPropInfo<ProjectTask, string>( StorageProps.Notes, "Notes", retriever, ProjectTaskProperty.Notes, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// PercentComplete
						new TypedPropInfo<ProjectTask, decimal>( StorageProps.PercentComplete, "PercentComplete", retriever, ProjectTaskProperty.PercentComplete, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType, 0 ),

						// Rollup
						new TypedPropInfo<ProjectTask, bool>( StorageProps.Rollup, "Rollup", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// Start
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.Start, "Start", retriever, ProjectTaskProperty.Start, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// StartText
                        new TypedPropInfo<ProjectTask, string>( StorageProps.StartText, "StartText", retriever, ProjectTaskProperty.StartText, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// TaskName
						new TypedPropInfo<ProjectTask, string>( StorageProps.TaskName, "TaskName", retriever, ProjectTaskProperty.TaskName, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// Metadata
						new TypedPropInfo<ProjectTask, MetadataPropertyValueStore>( StorageProps.Metadata, "Metadata", retriever, null, true
							, null 
							, StoragePropsInfo.CopyMethod.Custom
							, null
							, StoragePropsInfo.CreateHelper<ProjectTask, DictionaryMetadataPropertyValueStore>
							, new StoragePropsInfo.DelegateEqualityComparer<MetadataPropertyValueStore>(MetadataPropertyValueStore.HasSameValues, MetadataPropertyValueStore.GetHashCode)),

						// Tasks
						new TypedPropInfo<ProjectTask, IList<ProjectTask>>(StorageProps.Tasks, "Tasks", retriever, null, true, null, StoragePropsInfo.CopyMethod.Custom, null, delegate(ProjectTask ii) { return new List<ProjectTask>(); }, new CollectionEqualityComparer<IList<ProjectTask>, ProjectTask>()),
						
						// Predecessors
						new TypedPropInfo<ProjectTask, IList<ProjectTaskDependency>>( StorageProps.Predecessors, "Predecessors", retriever, null, true, null, StoragePropsInfo.CopyMethod.Custom, null, delegate(ProjectTask ii) { return new List<ProjectTaskDependency>(); }, new CollectionEqualityComparer<IList<ProjectTaskDependency>, ProjectTaskDependency>() ),

						// Resources
						new TypedPropInfo<ProjectTask, IList<ProjectTaskResource>>( StorageProps.Resources, "Resources", retriever, null, true, null, StoragePropsInfo.CopyMethod.Custom, null, delegate(ProjectTask ii) { return new List<ProjectTaskResource>(); }, new CollectionEqualityComparer<IList<ProjectTaskResource>, ProjectTaskResource>() ),

						// ManualStart
						new TypedPropInfo<ProjectTask, ManualDateTime>( StorageProps.ManualStart, "ManualStart", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType),
						
						// ManualFinish
						new TypedPropInfo<ProjectTask, ManualDateTime>( StorageProps.ManualFinish, "ManualFinish", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType),
                        
						// ManualDuration
						new TypedPropInfo<ProjectTask, ManualProjectDuration>( StorageProps.ManualDuration, "ManualDuration", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType),
						
						// EarlyFinish
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.EarlyFinish, "EarlyFinish", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// EarlyStart
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.EarlyStart, "EarlyStart", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// LateFinish
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.LateFinish, "LateFinish", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// LateStart
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.LateStart, "LateStart", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// StartSlack
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.StartSlack, "StartSlack", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// FinishSlack
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.FinishSlack, "FinishSlack", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// FreeSlack
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.FreeSlack, "FreeSlack", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// TotalSlack
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.TotalSlack, "TotalSlack", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// RemainingDuration
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.RemainingDuration, "RemainingDuration", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
                        
						// ScheduledDuration
						new TypedPropInfo<ProjectTask, ProjectDuration>( StorageProps.ScheduledDuration, "ScheduledDuration", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// ScheduledFinish
						new TypedPropInfo<ProjectTask, DateTime>( StorageProps.ScheduledFinish, "ScheduledFinish", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// ScheduledStart
						new TypedPropInfo<ProjectTask, DateTime>( StorageProps.ScheduledStart, "ScheduledStart", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// PreviouslySetValue
						new TypedPropInfo<ProjectTask, string>( StorageProps.PreviouslySetValue, "PreviouslySetValue", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
						
						// CalculatedStart
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.CalculatedStart, "CalculatedStart", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
						
						// CalculatedFinish
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.CalculatedFinish, "CalculatedFinish", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
						
						// CompleteThrough
						new TypedPropInfo<ProjectTask, DateTime?>( StorageProps.CompleteThrough, "CompleteThrough", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),
						
						// Flags_Masked
						new TypedPropInfo<ProjectTask, InternalFlags>( StorageProps.Flags_Masked, "Flags_Masked", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// Successors
						new TypedPropInfo<ProjectTask, IList<ProjectTaskDependency>>( StorageProps.Successors, "Successors", retriever, null, true, null, StoragePropsInfo.CopyMethod.Custom, null, delegate(ProjectTask ii) { return new List<ProjectTaskDependency>(); }, new CollectionEqualityComparer<IList<ProjectTaskDependency>, ProjectTaskDependency>() ),
			
						// Parent
						new TypedPropInfo<ProjectTask, ProjectTask>( StorageProps.Parent, "Parent", retriever, null, false, null, StoragePropsInfo.CopyMethod.PossiblyMutableValueType ),

						// BeginEditData
						new TypedPropInfo<ProjectTask, IPropertyStorage<ProjectTask, int>>( StorageProps.BeginEditData, "BeginEditData", retriever, null, false, null, StoragePropsInfo.CopyMethod.NoOp),
						new TypedPropInfo<ProjectTask, IPropertyStorage<ProjectTask, int>>( StorageProps.BeginEditData_OrigStorage, "BeginEditData_OrigStorage", retriever, null, false, null, StoragePropsInfo.CopyMethod.NoOp),
					};

					StoragePropsInfo.FillMap(props, map);
					InitDefaultStorage();
				}

				#endregion // Initialize
				#endregion // Methods
			}

			#endregion // StorageProps.Info class

		}

		#endregion //Constants

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="ProjectTask"/> instance.
		/// </summary>
		public ProjectTask()
		{
		}

		#endregion //Constructor

		#region Base class overrides

		#region OnHasListenersChanged

		/// <summary>
		/// Called when <see cref="PropertyChangeNotifier.HasListeners"/> has changed.
		/// </summary>
		protected override void OnHasListenersChanged()
		{
			base.OnHasListenersChanged();
		}
		#endregion //OnHasListenersChanged	

		#region OnPropertyChanged

		/// <summary>
		/// Called when <see cref="PropertyChangeNotifier.PropertyChanged"/> has been raised.
		/// </summary>
		/// <param name="propertyName">The name of the property</param>
		protected override void OnPropertyChanged(string propertyName)
		{
			switch (propertyName)
			{
				case "Parent":
					this.SetFlag(InternalFlags.OutlineLevelNeedsVerification, true);

					if (this.GetFlag(InternalFlags.RepositioningTask))
						break;

					Project projectAfter = _parent != null ? _parent.Project : null;
					Project projectBefore = _project;

					if (projectAfter != projectBefore)
					{
						if (projectAfter != null)
						{
							using (projectAfter.DeferRecalculate())
							{
								ProjectUtilities.SetVerifyLinksAfterInitialization(projectAfter);

								this.Project = projectAfter;

								projectAfter.Recalculate();
							}
						}
						else
						{
							using (projectBefore.DeferRecalculate())
							{
								this.Project = null;

								if (projectBefore.IsInitializingData)
								{
									projectBefore.AddPendingRemoveLinks(this);
									projectBefore.VerifyLinksAfterInitialization = true;
								}
								else
								{
									this.RemoveInvalidLinksRecursive();
								}


								projectBefore.Recalculate();
							}
						}
					}
					break;
				case "Project":
					this.UpdateDescendantProject();									

					this.InitializeTask();

					this.VerifyOutlineLevel();
					break;
				case "ManualFinish":
				case "ManualStart":
				case "ManualDuration":
					this.VerifyPlaceholder();
					break;

				case "OutlineLevel":
					this.UpdateDescendantOutlineLevel();
					break;
			}

			base.OnPropertyChanged(propertyName);
		}
		#endregion //OnPropertyChanged

		#region OnSubObjectPropertyChanged

		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if (sender == this)
			{
				switch (property)
				{
					case "Id":
						this.AddDirtyPropFlags(PendingChangeFlags.Id);
						break;
					case ProjectTask.PredecessorsIdTextProperty:
					case ProjectTask.SuccessorsIdTextProperty:
					case ProjectTask.ResourcesTextProperty:
					case "EarlyStart":
					case "LateStart":
					case "EarlyFinish":
					case "LateFinish":
						break;
					default:
						// synchronize the value back to storage
						StorageProps.Info.Instance.SyncPropToStorage(this, property);
						break;
				}
			}
			else if (sender == _predecessors || sender == _successors)
			{
				// the links are verified whenever a dependency collection changes
				if (extraInfo is System.Collections.Specialized.NotifyCollectionChangedEventArgs)
				{
					ProjectUtilities.SetVerifyLinksAfterInitialization(_project);

					this.OnPropertyChanged(((ProjectTaskDependencyCollection)sender).IdTextPropertyName);

					this.TryRecalculateOnEdit();
				}
			}

			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}

		#endregion // OnSubObjectPropertyChanged

		#endregion //Base class overrides

		#region Public Properties

		#region ActualDuration

		/// <summary>
		/// Returns or sets the <see cref="ProjectDuration"/>
		/// </summary>
		public ProjectDuration ActualDuration
		{
			get { return _actualDuration; }
			set 
			{ 
				this.ValidateDuration("ActualDuration", ref value);
				this.SetField(ref _actualDuration, value, "ActualDuration"); 
			}
		}
		#endregion //ActualDuration	
    
		#region ActualFinish

		/// <summary>
		/// Returns or sets the actual finish
		/// </summary>
		public DateTime? ActualFinish
		{
			get { return _actualFinish; }
			set { this.SetField(ref _actualFinish, value, "ActualFinish"); }
		}
		#endregion //ActualFinish	
    
		#region ActualStart

		/// <summary>
		/// Returns or sets the actual start
		/// </summary>
		public DateTime? ActualStart
		{
			get { return _actualStart; }
			set { this.SetField(ref _actualStart, value, "ActualStart"); }
		}
		#endregion //ActualStart	

		#region CalculatedFinish

		/// <summary>
		/// Returns or sets the calculated finish date
		/// </summary>
		public DateTime? CalculatedFinish
		{
			get { return _calculatedFinish; }
			internal set { this.SetField(ref _calculatedFinish, value, "CalculatedFinish"); }
		}
		#endregion //CalculatedFinish

		#region CalculatedStart

		/// <summary>
		/// Returns or sets the calculated start date
		/// </summary>
		public DateTime? CalculatedStart
		{
			get { return _calculatedStart; }
			internal set { this.SetField(ref _calculatedStart, value, "CalculatedStart"); }
		}
		#endregion //CalculatedStart	

		#region CompleteThrough

		/// <summary>
		/// Returns or sets the date through which the task is complete
		/// </summary>
		public DateTime? CompleteThrough
		{
			get { return _completeThrough; }
			internal set { this.SetField(ref _completeThrough, value, "CompleteThrough"); }
		}
		#endregion //CompleteThrough

		#region ConstraintDate
		/// <summary>
		/// Returns or sets the <see cref="DateTime"/> value constraint.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b> If <see cref="ConstraintType"/> is not set to a value that requires a date (such as <see cref="ProjectTaskConstraintType.StartNoEarlierThan"/> or <see cref="ProjectTaskConstraintType.FinishNoLaterThan"/>) the value of this property is meaningless and may be ignored by the calculation engine.</para>
		/// <para class="note"><b>Note:</b> Changing this value will modify the associated <see cref="Project"/>'s <see cref="Project.TaskCollectionViewManager"/>'s <see cref="TaskCollectionViewManager.FlatTasks"/> collection since the value is used to order the collection.</para>
		/// </remarks>
		/// <seealso cref="ConstraintType"/>
		[DefaultValue(null)]
		public DateTime? ConstraintDate
		{
			get { return _constraintDate; }
			set
			{
				if ( !Nullable.Equals(this.ConstraintDate, value) && !this.GetFlag(InternalFlags.IsPropertyBeingSetInternally) )
					this.ThrowIfManual("ConstraintDate");

				this.SetField( ref _constraintDate, value, "ConstraintDate");
			}
		}
		#endregion // ConstraintDate

		#region ConstraintType
		/// <summary>
		/// Returns or sets the <see cref="ProjectTaskConstraintType"/>.
		/// </summary>
		/// <seealso cref="ConstraintDate"/>
		public ProjectTaskConstraintType ConstraintType
		{
			get { return _constraintType; }
			set 
			{ 
				this.SetConstraintTypeInternal(value, this.GetFlag(InternalFlags.IsPropertyBeingSetInternally));
			}
		}

		internal void SetConstraintTypeInternal( ProjectTaskConstraintType value, bool isCalledInternally = true )
		{
			if ( this.ConstraintType != value && !isCalledInternally )
				this.ThrowIfManual("ConstraintType");

			this.SetFlag(InternalFlags.ConstraintTypeHasBeenSet, true);
			this.SetField( ref _constraintType, value, "ConstraintType");
		}
		#endregion // ConstraintType

		#region DataItem

		/// <summary>
		/// Returns or sets the underlying data item.
		/// </summary>
		public object DataItem
		{
			get
			{
				ViewItemManager<ProjectTask>.IdToken idToken = _dataItem as ViewItemManager<ProjectTask>.IdToken;
				return idToken != null
					? idToken.DataItem
					: _dataItem;
			}
			set
			{
				this.SetDataItemHelper(value, true);
			}
		}
		#endregion // DataItem

		#region Deadline
		/// <summary>
		/// Gets/sets the deadline for the task.
		/// </summary>
		[DefaultValue(null)]
		public DateTime? Deadline
		{
			get { return _deadline; }
			set { this.SetField(ref _deadline, value, "Deadline"); }
		}
		#endregion // Deadline

		#region Duration

		/// <summary>
		/// Returns or sets the <see cref="TimeSpan"/>
		/// </summary>
		public TimeSpan? Duration
		{
			get { return _manualDuration.Duration; }
			set 
			{ 
				this.ManualDuration = (ManualProjectDuration)ProjectDuration.Create(value, this.DurationFormat, this.IsEstimated);
			}
		}
		#endregion //Duration	
    
		#region DurationFormat

		/// <summary>
		/// Returns or sets the ProjectDurationFormat
		/// </summary>
		public ProjectDurationFormat DurationFormat
		{
			get { return _durationFormat; }
			set 
			{ 
				this.SetField(ref _durationFormat, value, "DurationFormat");
			}
		}
		#endregion //DurationFormat	

		#region DurationText

		/// <summary>
		/// Returns or sets the text value of the manual <see cref="ManualDuration "/>.
		/// </summary>
		public string DurationText
		{
			get { return _manualDuration.Text; }
			set { if (this.DurationText != value) this.ManualDuration = new ManualProjectDuration(value); }
		}
		#endregion //DurationText

		#region EarlyFinish

		/// <summary>
		/// Returns or sets the early finish date
		/// </summary>
		public DateTime? EarlyFinish
		{
			get { return _earlyFinish; }
			internal set { this.SetField(ref _earlyFinish, value, "EarlyFinish"); }
		}
		#endregion //EarlyFinish	

		#region EarlyStart

		/// <summary>
		/// Returns or sets the early start date
		/// </summary>
		public DateTime? EarlyStart
		{
			get { return _earlyStart; }
			internal set { this.SetField(ref _earlyStart, value, "EarlyStart"); }
		}
		#endregion //EarlyStart	

		#region Finish

		/// <summary>
		/// Returns or sets the finish date
		/// </summary>
		public DateTime? Finish
		{
			get { return this._manualFinish.Value; }
			set { if (this.Finish != value) this.ManualFinish = (ManualDateTime)value; }
		}

		#endregion // Finish

		#region FinishSlack

		/// <summary>
		/// Returns or sets the <see cref="ProjectDuration"/> of finish slack
		/// </summary>
		public ProjectDuration FinishSlack
		{
			get { return _finishSlack; }
			internal set { this.SetField(ref _finishSlack, value, "FinishSlack"); }
		}
		#endregion //FinishSlack
    
		#region FinishText

		/// <summary>
		/// Returns or sets the text value of the manual <see cref="ManualFinish"/>.
		/// </summary>
		public string FinishText
		{
			get { return _manualFinish.Text; }
			set { if (this.FinishText != value) this.ManualFinish = new ManualDateTime(value); }
		}
		#endregion //FinishText

		#region FreeSlack

		/// <summary>
		/// Returns or sets the free time <see cref="ProjectDuration"/>
		/// </summary>
		public ProjectDuration FreeSlack
		{
			get { return _freeSlack; }
			internal set { this.SetField(ref _freeSlack, value, "FreeSlack"); }
		}
		#endregion //FreeSlack	

		#region Id

		/// <summary>
		/// Returns the index of the task in the <see cref="Project.TaskCollectionViewManager"/>'s <see cref="TaskCollectionViewManager.FlatTasks"/> collection.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The value of this property will be -1 until the task is initialized, i.e. once it is added to a project.</para>
		/// </remarks>
		public int Id
		{
			get { return _id; }
			internal set { this.SetField(ref _id, value, "Id"); }
		}

		#endregion // Id

		#region Index
		/// <summary>
		/// Returns the index of the task in the <see cref="Parent"/>'s <see cref="Tasks"/> collection.
		/// </summary>
		public int Index
		{
			get
			{
				this.VerifyIndex();
				return _index;
			}
			internal set { this.SetField( ref _index, value, "Index" ); }
		}
		#endregion // Index

		#region IsActive

		/// <summary>
		/// Gets or sets whether the task is included in the project schedule.
		/// </summary>
		[DefaultValue(true)]
		public bool IsActive
		{
			get { return this.GetFlag(InternalFlags.IsActive); }
			set 
			{
				this.SetActive(value, true);
			}
		}
		#endregion // IsActive

		#region IsBarHidden

		/// <summary>
		/// Gets or sets whether to display the task as a bar in the Gantt chart.
		/// </summary>
		public bool IsBarHidden
		{
			get { return this.GetFlag(ProjectTask.InternalFlags.IsBarHidden); }
			set { this.SetNotificationFlag(InternalFlags.IsBarHidden, value); }
		}
		#endregion // IsBarHidden

		#region IsCritical
		/// <summary>
		/// Gets or sets if the task is a critical.
		/// </summary>
		public bool IsCritical
		{
			get { return this.GetFlag(InternalFlags.IsCritical); }
			internal set { this.SetNotificationFlag(InternalFlags.IsCritical, value); }
		}
		#endregion // IsCritical

		#region IsEstimated
		/// <summary>
		/// Returns or sets whether the task duration is estimated.
		/// </summary>
		public bool IsEstimated
		{
			get { return this.GetFlag(InternalFlags.IsEstimated); }
			set
			{
				this.SetNotificationFlag(InternalFlags.IsEstimated, value);

				this.IsEstimatedHasBeenSet = true;
			}
		}
		
		#endregion // IsEstimated

		#region IsExpanded
		/// <summary>
		/// Returns or sets whether the task is expanded (Visible = true) or collapsed (Visible = false)
		/// </summary>
		/// <seealso cref="ProjectTask.Tasks"/>
		/// <seealso cref="ProjectTaskCollection"/>
		[DefaultValue(true)]
		public bool IsExpanded
		{
			get { return this.GetFlag(InternalFlags.IsExpanded); }
			set
			{
				if (this.IsExpanded == value)
					return;

				Project project = this.Project;

				if ( project != null && this.ShouldFireEvents )
				{
					if (value)
					{
						ProjectTaskExpandingEventArgs e = new ProjectTaskExpandingEventArgs(this);
						project.OnTaskExpanding(e);

						if (e.Cancel)
							return;
					}
					else
					{
						ProjectTaskCollapsingEventArgs e = new ProjectTaskCollapsingEventArgs(this);
						project.OnTaskCollapsing(e);
						
						if (e.Cancel)
							return;
					}
				}

				// now set the flag
				this.SetNotificationFlag(InternalFlags.IsExpanded, value);
				
				// now raise the event on the project
				if ( project != null && this.ShouldFireEvents  )
				{
					if (value)
						project.OnTaskExpanded(new ProjectTaskExpandedEventArgs(this));
					else
						project.OnTaskCollapsed(new ProjectTaskCollapsedEventArgs(this));
				}
			}
		}
		#endregion // IsExpanded

		#region IsManual
		/// <summary>
		/// Gets or sets whether the task is managed by the user.
		/// </summary>
		[DefaultValue(true)]
		public bool IsManual
		{
			get { return this.GetFlag(InternalFlags.IsManual); }
			set { this.SetNotificationFlag(InternalFlags.IsManual, value); }
		}
		#endregion // IsManual

		#region IsMarked

		/// <summary>
		/// Gets or sets whether to the task is marked to be reviewed or displayed in yellow in the Gantt view (highlighting).
		/// </summary>
		public bool IsMarked
		{
			get { return this.GetFlag(ProjectTask.InternalFlags.IsMarked); }
			set { this.SetNotificationFlag(InternalFlags.IsMarked, value); }
		}
		#endregion // IsMarked

		#region IsMilestone

		/// <summary>
		/// Gets or sets a <see cref="Boolean"/> value indicating if this task is a milestone
		/// </summary>
		public bool IsMilestone
		{
			get { return this.GetFlag(InternalFlags.IsMilestone); }
			set
			{
				this.SetNotificationFlag(InternalFlags.IsMilestone, value);

				this.IsMilestoneHasBeenSet = true;
			}
		}
		#endregion // IsMilestone

		#region IsPlaceholder

		/// <summary>
		/// Returns whether the task is a placeholder in the outline.  I.E. an auto scheduled task with no estimates or milestones associated with it.
		/// </summary>
		public bool IsPlaceholder
		{
			get { return this.GetFlag(InternalFlags.IsPlaceholder); }
		}
		#endregion // IsPlaceholder

		#region IsSummary
		/// <summary>
		/// Gets or sets a value that determines if this task has children.
		/// </summary>
		public bool IsSummary
		{
			get { return this.GetFlag(InternalFlags.IsSummary); }
			internal set { this.SetNotificationFlag(InternalFlags.IsSummary, value); }
		} 
		#endregion // IsSummary	

		#region LateFinish

		/// <summary>
		/// Returns or sets the late finish date
		/// </summary>
		public DateTime? LateFinish
		{
			get { return _lateFinish; }
			internal set { this.SetField(ref _lateFinish, value, "LateFinish"); }
		}
		#endregion //LateFinish	

		#region LateStart

		/// <summary>
		/// Returns or sets the late start date
		/// </summary>
		public DateTime? LateStart
		{
			get { return _lateStart; }
			internal set { this.SetField(ref _lateStart, value, "LateStart"); }
		}
		#endregion //LateStart

		#region ManualDuration

		/// <summary>
		/// Returns or sets the manual <see cref="ManualProjectDuration"/>
		/// </summary>
		[DefaultValue(typeof(ManualProjectDuration), "")]
		public ManualProjectDuration ManualDuration
		{
			get { return _manualDuration; }
			set 
			{ 
				this.ValidateDuration("ManualDuration", ref value );

				if (value.Type == ManualValueType.Text)
				{
					if (!this.IsManual)
					{
						string message = Project.GetString("InvalidTextValueForAutoScheduledTask", this.GetPropertyDisplayName("ManualDuration"), value.Text);
						if (!this.IsInitializingData)
							throw new ArgumentException(message);
					}
					else if (!this.IsManualTextAllowed(ProjectTaskProperty.DurationText))
					{
						this.LogInvalidManualText("ManualDuration", ProjectTaskProperty.DurationText, value.Text);

						value = default(ManualProjectDuration);
					}
				}

				ManualProjectDuration oldValue = _manualDuration;
				if (this.SetField(ref _manualDuration, value, "ManualDuration"))
				{
					if (oldValue.Text != value.Text)
						this.OnPropertyChanged("DurationText");

					if (oldValue.Duration != value.Duration)
						this.OnPropertyChanged("Duration");
				}
			}
		}
		#endregion //ManualDuration	
    
		#region ManualFinish

		/// <summary>
		/// Returns or sets the manual <see cref="DateTime"/>
		/// </summary>
		public ManualDateTime ManualFinish
		{
			get { return _manualFinish; }
			set
			{
				if (value.Type == ManualValueType.Text)
				{
					if (!this.IsManual)
					{
						string message = Project.GetString("InvalidTextValueForAutoScheduledTask", this.GetPropertyDisplayName("ManualFinish"), value.Text);
						if (this.GetFlag(InternalFlags.IsPropertyBeingSetInternally))
							return;

						if (!this.IsInitializingData)
							throw new ArgumentException(message);
					}
					else if (!this.IsManualTextAllowed(ProjectTaskProperty.FinishText))
					{
						this.LogInvalidManualText("ManualFinish", ProjectTaskProperty.FinishText, value.Text);

						value = default(ManualDateTime);
					}
				}

				ManualDateTime oldValue = _manualFinish;
				if (this.SetField(ref _manualFinish, value, "ManualFinish"))
				{
					if (oldValue.Text != value.Text)
						this.OnPropertyChanged("FinishText");

					if ( oldValue.Value != value.Value )
						this.OnPropertyChanged("Finish");
				}
			}
		}
		#endregion //ManualFinish	
    
		#region ManualStart

		/// <summary>
		/// Returns or sets the manual <see cref="DateTime"/>
		/// </summary>
		public ManualDateTime ManualStart
		{
			get { return _manualStart; }
			set
			{
				if (value.Type == ManualValueType.Text)
				{
					if (!this.IsManual)
					{
						string message = Project.GetString("InvalidTextValueForAutoScheduledTask", this.GetPropertyDisplayName("ManualStart"), value.Text);
						if (this.GetFlag(InternalFlags.IsPropertyBeingSetInternally))
							return;

						if (!this.IsInitializingData)
							throw new ArgumentException(message);
					}
					else if (!this.IsManualTextAllowed(ProjectTaskProperty.StartText))
					{
						this.LogInvalidManualText("ManualStart", ProjectTaskProperty.StartText, value.Text);

						value = default(ManualDateTime);
					}
				}

				ManualDateTime oldValue = _manualStart;
				if (this.SetField(ref _manualStart, value, "ManualStart")) 
				{
					if (oldValue.Text != value.Text)
						this.OnPropertyChanged("StartText");

					if (oldValue.Value != value.Value)
						this.OnPropertyChanged("Start");
				}
			}
		}
		#endregion //ManualStart	

		#region Notes

		/// <summary>
		/// Gets or sets the notes related to the task
		/// </summary>
		public string Notes
		{
			get { return _notes; }
			set { this.SetField(ref _notes, value, "Notes"); }
		}
		#endregion //Notes

		#region OutlineLevel
		/// <summary>
		/// Returns the nest level of a task.
		/// </summary>
		public int OutlineLevel
		{
			get { return _outlineLevel; }
		} 

		#endregion // OutlineLevel		

		#region Parent

		/// <summary>
		/// Returns the parent task
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The returned instance is the same as the one contained by the <see cref="Project.TaskCollectionViewManager"/>'s <see cref="TaskCollectionViewManager.FlatTasks"/> collection.</para>
		/// </remarks>
		[Browsable(false)]
		public ProjectTask Parent
		{
			get { return _parent; }
			internal set { this.SetField(ref _parent, value, "Parent"); }
		}
		#endregion //Parent
	
		#region PercentComplete

		/// <summary>
		/// Returns or sets the percent complete for the task
		/// </summary>
		public decimal PercentComplete
		{
			get { return _percentComplete; }
			set 
			{
				// Validate that the value it within the 0-100 range
				value = Math.Max(Math.Min(value, 100), 0);

				this.SetField(ref _percentComplete, value, "PercentComplete");
			}
		}
		#endregion //PercentComplete	

		#region Predecessors
		/// <summary>
		/// Returns a <see cref="ProjectTaskDependencyCollection"/> of the tasks that must be completed before this task can start.
		/// </summary>
		[Browsable(false)]
		public ProjectTaskDependencyCollection Predecessors
		{
			get
			{
				if ( _predecessors == null )
				{
					this._predecessors = new ProjectTaskDependencyCollection(this, true);
					this._predecessors.PropChangeListeners.Add(this, false);
				}

				return this._predecessors;
			}
		}

		#endregion // Predecessors	

		#region PredecessorsIdText

		/// <summary>
		/// Returns the collection of Ids for all the tasks that must be completed before this task can start.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The setter is used to parse a string and apply the predecessor links based upon the resulting Ids. The format of the string is a series of one or more <b>Ids</b> separated with commas or semi-colons.</para>
		/// <para class="note"><b>Note:</b> This string is updated dynamically when a <see cref="ProjectTaskDependency"/> is added or removed from <see cref="Predecessors"/>. The setter can also be used to apply dependency links based upon the <b>Ids</b> represented in the supplied string.</para>
		/// </remarks>
		[DefaultValue(null)]
		public string PredecessorsIdText
		{
			get { return _predecessors != null ? _predecessors.IdText : null; }
			set
			{
				// note: the Predecessors property will lazy create the collection if neccessary
				this.Predecessors.IdText = value;
			}
		}

		#endregion // PredecessorsIdText

		#region Project
		/// <summary>
		/// Returns the associated <see cref="Project"/> which contains the task.
		/// </summary>
		[Browsable(false)]
		public Project Project
		{
			get { return _project; }
			internal set { this.SetField(ref _project, value, "Project"); }
		}
		#endregion // Project

		#region RemainingDuration

		/// <summary>
		/// Returns or sets the remaining duration
		/// </summary>
		public ProjectDuration RemainingDuration
		{
			get { return _remainingDuration; }
			set
			{
				this.ValidateDuration("RemainingDuration", ref value);
				this.SetField(ref _remainingDuration, value, "RemainingDuration");
			}
		}
		#endregion //RemainingDuration

		#region Resources

		/// <summary>
		/// Returns a <see cref="ProjectTaskResourceCollection"/> of the resources that are associated with this task.
		/// </summary>
		[Browsable(false)]
		public ProjectTaskResourceCollection Resources
		{
			get
			{
				if (_resources == null)
				{
					this._resources = new ProjectTaskResourceCollection(this);
					this._resources.PropChangeListeners.Add(this, false);
				}

				return this._resources;
			}
		}
		#endregion // Resources

		#region ResourcesText

		/// <summary>
		/// Returns or sets a string containing the resource <see cref="ProjectResource.Name"/>s associated with this task.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note: </b>The setter parses a list of resource names and adds the resources to the <see cref="Resources"/> collection. The format of the string is a series of one or more <b>Names</b> separated with commas or semi-colons.</para>
		/// <para class="note"><b>Note: </b>The getter returns a read-only string that is updated dynamically when <see cref="ProjectTaskResource"/> instances are associated or removed from this task, or when a <see cref="ProjectResource"/> is renamed.</para>
		/// </remarks>
		[DefaultValue(null)]
		public string ResourcesText
		{
			get { return _resources != null ? _resources.Names : null; }
			set
			{
				// note: the Resources property will lazy create the collection if neccessary
				this.Resources.Names = value;
			}
		}
		#endregion // ResourcesText	

		#region Rollup
		/// <summary>
		/// Returns or sets whether child task properties are rolled up onto the summary tasks.
		/// </summary>
		/// <seealso cref="ProjectTask.IsSummary"/>
		internal bool Rollup
		{
			get { return this.GetFlag(InternalFlags.Rollup); }
			set { this.SetNotificationFlag(InternalFlags.Rollup, value); }
		}
		#endregion // Rollup	

		#region ScheduledDuration
		/// <summary>
		/// Returns or sets the scheduled project task duration.
		/// </summary>
		public ProjectDuration ScheduledDuration
		{
			get { return _scheduledDuration; }
			set 
			{
				this.SetScheduledDurationInternal(value, this.GetFlag(InternalFlags.IsPropertyBeingSetInternally));
			}
		}

		internal void SetScheduledDurationInternal( ProjectDuration value , bool isSetInternally = true)
		{
			this.ValidateDuration("ScheduledDuration", ref value);

			if ( this.ScheduledDuration != value && !isSetInternally )
				this.ThrowIfManual("ScheduledDuration");

			this.SetField( ref _scheduledDuration, value, "ScheduledDuration", isSetInternally );
		}

		#endregion // ScheduledDuration

		#region ScheduledFinish
		/// <summary>
		/// Returns or sets the scheduled finish <see cref="DateTime"/>
		/// </summary>
		public DateTime ScheduledFinish
		{
			get { return _scheduledFinish; }
			set 
			{ 
				if ( this.ScheduledFinish != value && !this.GetFlag(InternalFlags.IsPropertyBeingSetInternally) )
					this.ThrowIfManual("ScheduledFinish");

				this.SetField( ref _scheduledFinish, value, "ScheduledFinish");
			}
		}
		#endregion // ScheduledFinish

		#region ScheduledStart
		/// <summary>
		/// Returns or sets the scheduled start <see cref="DateTime"/>
		/// </summary>
		public DateTime ScheduledStart
		{
			get { return _scheduledStart; }
			set 
			{
				if ( this.ScheduledStart != value && !this.GetFlag(InternalFlags.IsPropertyBeingSetInternally) )
					this.ThrowIfManual("ScheduledStart");

				this.SetField( ref _scheduledStart, value, "ScheduledStart");
			}
		}
		#endregion // ScheduledStart

		#region Start

		/// <summary>
		/// Returns or sets the start date
		/// </summary>
		public DateTime? Start
		{
			get { return this._manualStart.Value; }
			set { if (this.Start != value) this.ManualStart = (ManualDateTime)value; }
		}
		#endregion //Start	

		#region StartSlack

		/// <summary>
		/// Returns or sets the <see cref="ProjectDuration"/> of start slack
		/// </summary>
		public ProjectDuration StartSlack
		{
			get { return _startSlack; }
			internal set { this.SetField(ref _startSlack, value, "StartSlack"); }
		}
		#endregion //StartSlack
    
		#region StartText

		/// <summary>
		/// Returns or sets the text value of the manual <see cref="ManualStart"/>.
		/// </summary>
		public string StartText
		{
			get { return _manualStart.Text; }
			set { if (this.StartText != value) this.ManualStart = new ManualDateTime(value); }
		}
		#endregion //StartText	

		#region Successors
		/// <summary>
		/// Returns a <see cref="ProjectTaskDependencyCollection"/> of the tasks that cannot start until this task has been completed.
		/// </summary>
		[Browsable(false)]
		public ProjectTaskDependencyCollection Successors
		{
			get
			{
				if (_successors == null)
				{
					this._successors = new ProjectTaskDependencyCollection(this, false);
					this._successors.PropChangeListeners.Add(this, false);
				}

				return this._successors;
			}
		}

		#endregion // Successors	

		#region SuccessorsIdText

		/// <summary>
		/// Returns the collection of Ids for all the tasks that cannot start until this task has been completed.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b> The setter is used to parse a string and apply the successor links based upon the resulting Ids. The format of the string is a series of one or more <b>Ids</b> separated with commas or semi-colons.</para>
		/// <para class="note"><b>Note:</b> This string is updated dynamically when a <see cref="ProjectTaskDependency"/> is added or removed from <see cref="Successors"/>. The setter can also be used to apply dependency links based upon the Ids represented in the supplied string.</para>
		/// </remarks>
		[DefaultValue(null)]
		public string SuccessorsIdText
		{
			get { return _successors != null ? _successors.IdText : null; }
			set
			{
				// note: the Successors property will lazy create the collection if neccessary
				this.Successors.IdText = value;
			}
		}

		#endregion // SuccessorsIdText

		#region TaskName
		/// <summary>
		/// Returns or sets the name of the task
		/// </summary>
		public string TaskName
		{
			get { return _taskName; }
			set { this.SetField(ref _taskName, value, "TaskName"); }
		}
		#endregion // TaskName	

		#region Tasks
		/// <summary>
		/// Returns a <see cref="ProjectTaskCollection"/> containing any child tasks.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b> Once a task is added to this collection, you cannot change its <see cref="Id"/> since the <see cref="SuccessorsIdText"/> and <see cref="PredecessorsIdText"/> will be incorrect. In addition <see cref="ProjectTaskDependency.DependencyString"/> returns a value based upon the Id and would therefore be invalid.</para>
		/// </remarks>
		[Browsable(false)]
		public IList<ProjectTask> Tasks
		{
			get
			{
				if ( this._tasks == null )
				{
					this._tasks = new ChildProjectTaskCollection(this);
					this._tasks.PropChangeListeners.Add(this, false);
				}

				return this._tasks;
			}
		}
		#endregion // Tasks

		#region TotalSlack

		/// <summary>
		/// Returns or sets the <see cref="ProjectDuration"/> of slack
		/// </summary>
		public ProjectDuration TotalSlack
		{
			get { return _totalSlack; }
			internal set { this.SetField(ref _totalSlack, value, "TotalSlack"); }
		}
		#endregion //TotalSlack


		#endregion //Public Properties

		#region Internal Implementation Properties

		#region AllowChangeIndentationResolved

		internal bool AllowChangeIndentationResolved
		{
			get
			{
				return this.ResolveTaskSetting(
					( s ) => s.AllowChangeIndentation
				);
			}
		}
		#endregion // AllowChangeIndentationResolved	
    
		#region AllowDeleteResolved

		internal bool AllowDeleteResolved
		{
			get
			{
				return this.ResolveTaskSetting(
					( s ) => s.AllowDelete
				);
			}
		}
		#endregion // AllowDeleteResolved	
    
		#region AllowDragDeadlineResolved
		internal bool AllowDragDeadlineResolved
		{
			get
			{
				if ( this.IsProjectRoot )
					return false;

				return this.ResolveTaskSetting(
						( s ) => s.AllowDragDeadline
					);
			}
		} 
		#endregion // AllowDragDeadlineResolved

		#region AllowDragMilestoneResolved

		internal bool AllowDragMilestoneResolved
		{
			get
			{
				if ( this.IsProjectRoot )
					return false;

				return this.ResolveTaskSetting(
						( s ) => s.AllowDragMilestone
					);
			}
		}
		#endregion // AllowDragMilestoneResolved

		#region AllowDragPercentCompleteResolved

		internal bool AllowDragPercentCompleteResolved
		{
			get
			{
				if ( this.IsProjectRoot )
					return false;

				// check for percent complete feature
				if ( !ProjectUtilities.IsFeatureSupported( this, ProjectFeature.PercentComplete ) )
					return false;

				return this.ResolveTaskSetting(
						(s) => s.AllowDragPercentComplete
					);
			}
		}
		#endregion // AllowDragPercentCompleteResolved	
    
		#region AllowDragSummaryResolved
		internal AllowDragSummaryTask AllowDragSummaryResolved
		{
			get
			{
				if (this.IsProjectRoot)
					return AllowDragSummaryTask.Never;

				return this.ResolveTaskSetting(
						( s ) => s.AllowDragSummary
					);
			}
		} 
		#endregion // AllowDragSummaryResolved

		#region AllowDragTaskResolved

		internal bool AllowDragTaskResolved
		{
			get
			{
				if (this.IsProjectRoot)
					return false;

				return this.ResolveTaskSetting(
						(s) => s.AllowDragTask
					);
			}
		}
		#endregion // AllowDragTaskResolved	
    
		#region AllowInsertResolved
		
		internal bool AllowInsertResolved
		{
			get
			{
				return this.ResolveTaskSetting(
						(s) => s.AllowInsert
					);
			}
		} 
		#endregion // AllowInsertResolved

		#region AllowResizeSummaryResolved

		internal AllowDragSummaryTask AllowResizeSummaryResolved
		{
			get
			{
				if (this.IsProjectRoot)
					return AllowDragSummaryTask.Never;

				return this.ResolveTaskSetting(
						(s) => s.AllowResizeSummary
					);
			}
		}
		#endregion // AllowResizeSummaryResolved	
    
		#region AllowResizeTaskResolved

		internal bool AllowResizeTaskResolved
		{
			get
			{
				if (this.IsProjectRoot)
					return false;

				return this.ResolveTaskSetting(
						(s) => s.AllowResizeTask
					);
			}
		}
		#endregion // AllowResizeTaskResolved	
    
		#region DataItemInternal

		internal object DataItemInternal
		{
			get { return _dataItem; }
		}
		#endregion // DataItemInternal

		#region HadSchedulingConflictOnPreviousScheduling
		internal bool HadSchedulingConflictOnPreviousScheduling
		{
			get { return this.GetFlag(InternalFlags.HadSchedulingConflictOnPreviousScheduling); }
			set { this.SetFlag(InternalFlags.HadSchedulingConflictOnPreviousScheduling, value); }
		} 
		#endregion // HadSchedulingConflictOnPreviousScheduling

		#region HasActualValues

		internal bool HasActualValues
		{
			get
			{
                if ( this.ActualStart != null )
					return true;

				if ( this.ActualDuration.Duration != TimeSpan.Zero )
					return true;
				
				return false;
			}
		}
		#endregion // HasActualValues

		#region HasPredecessorsOrSuccessors
		internal bool HasPredecessorsOrSuccessors
		{
			get
			{
				return (this._predecessors != null && this._predecessors.Count > 0)
					|| ( this._successors != null && this._successors.Count > 0);
			}
		} 
		#endregion // HasPredecessorsOrSuccessors

		#region HasResources
		internal bool HasResources
		{
			get
			{
				return (this._resources != null && this._resources.Count > 0);
			}
		} 
		#endregion // HasResources

		#region HasTasks
		internal bool HasTasks
		{
			get
			{
				return ( this._tasks != null && this._tasks.Count > 0 );
			}
		} 
		#endregion // HasTasks

		#region IsActiveResolved

		internal bool IsActiveResolved
		{
			get
			{
				if ( !this.IsActive )
					return false;

				// If IsManual is true and if there are no manual start, finish or duration values set on 
				// the task, then it must be inactive. 
				if ( this.IsManual )
				{
					if ( this.ManualStart.Type != ManualValueType.Value
						&& this.ManualFinish.Type != ManualValueType.Value
						&& this.ManualDuration.Type != ManualValueType.Value )
						return false;
				}

				return true;
			}
		}
		#endregion // IsActiveResolved

		#region IsAutoLeafOutsideProjectBounds
		internal bool IsAutoLeafOutsideProjectBounds
		{
			get { return this.GetFlag(InternalFlags.IsAutoLeafOutsideProjectBounds); }
			set { this.SetFlag(InternalFlags.IsAutoLeafOutsideProjectBounds, value); }
		} 
		#endregion // IsAutoLeafOutsideProjectBounds

		#region IsBeingRepositioned
		/// <summary>
		/// Gets whether the item is being repositioned (dragged or indent/outdent)
		/// </summary>
		internal bool IsBeingRepositioned
		{
			get { return this.GetFlag(InternalFlags.RepositioningTask); }
		} 
		#endregion // IsBeingRepositioned

		#region IsEstimatedHasBeenSet

		internal bool IsEstimatedHasBeenSet
		{
			get { return this.GetFlag(InternalFlags.IsEstimatedHasBeenSet); }
			private set { this.SetFlag(InternalFlags.IsEstimatedHasBeenSet, value); }
		}
		#endregion // IsEstimatedHasBeenSet

		#region IsInitializingData
		internal bool IsInitializingData
		{
			get { return _project == null || _project.IsInitializingData; }
		} 
		#endregion // IsInitializingData

		#region IsLocked
		internal bool IsLocked
		{
			get { return this.GetFlag(InternalFlags.IsLocked); }
			set { this.SetFlag(InternalFlags.IsLocked, value); }
		} 
		#endregion // IsLocked

		#region IsMilestoneHasBeenSet
		internal bool IsMilestoneHasBeenSet
		{
			get { return this.GetFlag(InternalFlags.IsMilestoneHasBeenSet); }
			private set { this.SetFlag(InternalFlags.IsMilestoneHasBeenSet, value); }
		} 
		#endregion // IsMilestoneHasBeenSet	
	
		#region IsProjectRoot
		internal bool IsProjectRoot
		{
			get { return this.Project != null && this == this.Project.RootTask; }
		}
		#endregion // IsProjectRoot

		#region IsTransactionCancelling

		internal bool IsTransactionCancelling
		{
			get { return _currentTransaction != null && _currentTransaction.IsCancelling; }
		}
		#endregion // IsTransactionCancelling	

		#region ManualFinishType

		internal ManualValueType ManualFinishType
		{
			get { return _manualFinish.Type; }
		}
		#endregion // ManualFinishType

		#region ManualStartType

		internal ManualValueType ManualStartType
		{
			get { return _manualStart.Type; }
		}
		#endregion // ManualStartType

		#region NestingDepth

		internal int NestingDepth
		{
			get
			{
				int depth = 0;
				for (ProjectTask parent = _parent; null != parent; parent = parent._parent)
				{
					depth++;
				}

				return depth;
			}
		} 
		#endregion // NestingDepth

		#region NextSibling

		internal ProjectTask NextSibling
		{
			get 
			{ 
				int index = this.Index;

				if (index < 0 || this._parent == null || index == this._parent.Tasks.Count - 1)
					return null;

				return this._parent.Tasks[index + 1];
			}
		} 
		#endregion // NextSibling

		#region PreventValueSynchronization

		internal bool PreventValueSynchronization
		{
			get { return this.GetFlag(InternalFlags.PreventValueSynchronization); }
			set { this.SetFlag(InternalFlags.PreventValueSynchronization, value); }
		}

		#endregion // PreventValueSynchronization

		#region PreviouslySetValue
		internal string PreviouslySetValue
		{
			get { return _previouslySetValue; }
		} 
		#endregion // PreviouslySetValue

		#region Settings

		internal ProjectTaskSettings Settings
		{
			get
			{
				return null;
			}
		}
		
		#endregion // Settings
		
		#region ShouldFireEvents
		internal bool ShouldFireEvents
		{
			get
			{
				return !this.IsInitializingData && !this.GetFlag(InternalFlags.IsLoadingData) && !this.GetFlag(InternalFlags.RepositioningTask);
			}
		}
		#endregion // ShouldFireEvents
	

		#region BeginEditData

		private IPropertyStorage<ProjectTask, int> BeginEditData
		{
			get 
			{
                return StorageProps.Info.Instance._defaultStorage.GetValue<IPropertyStorage<ProjectTask, int>>(this, ProjectTask.StorageProps.BeginEditData);
			}
			set 
			{
				StorageProps.Info.Instance._defaultStorage.SetValue(this, ProjectTask.StorageProps.BeginEditData, value);
			}
		}
		#endregion // BeginEditData

		#endregion // Internal Implementation Properties

		#region Internal / Private Properties

		internal ChildProjectTaskCollection TasksIfAllocated
		{
			get { return _tasks; }
		}

		#endregion // Internal / Private Properties

		#region Methods

		#region Private Methods

		#region VerifyIndex

		private void VerifyIndex()
		{
			int index = _index;

			if (_parent != null)
			{
				IList<ProjectTask> siblings = _parent.Tasks;

				if (index < 0 || index >= siblings.Count || siblings[index] != this)
					index = siblings.IndexOf(this);
			}
			else
			{
				index = -1;
			}

			if (index != _index)
				_index = index;
		}
		#endregion // VerifyIndex

		#endregion //Private Methods

		#region Public Methods

		#region Delete

		/// <summary>
		/// Deletes the task
		/// </summary>
		public bool Delete()
		{
			return this.Delete(true);
		}

		internal bool Delete( bool performVerification )
		{
			if ( performVerification && !this.VerifyCanDelete() )
				return false;

			// can't delete the root task
			if ( null == this.Parent )
				return false;

			bool shouldFireEvents = this.ShouldFireEvents;
			Project project = this.Project;

			if ( null != project )
			{
				// fire the pre event so it can be cancelled
				if ( shouldFireEvents )
				{
					ProjectTaskDeletingEventArgs e = new ProjectTaskDeletingEventArgs(this);

					project.OnTaskDeleting( e );

					if ( e.Cancel )
						return false;
				}
			}

			this.Parent.Tasks.RemoveAt(this.Index);

			if ( null != this.Parent )
				return false;

			// fire the notification event
			if ( null != project )
			{
				if ( shouldFireEvents )
					project.OnTaskDeleted(new ProjectTaskDeletedEventArgs(this));
			}

			return true;
		}
		#endregion //Delete

		#region GetLocal

		/// <summary>
		/// Gets the UTC value of a date and converts it to the local time indicated by the token.
		/// </summary>
		/// <param name="dateProperty">Specifies the DateTime value to return.</param>
		/// <param name="token">Returned by a call to <see cref="Project.GetTimeZoneToken"/>. This time zone token is used to convert the project UTC value to the appropriate local time.</param>
		/// <returns>A <see cref="System.DateTime"/> value that represents the value of the specified property converted to the local time indicated by the time zone token.</returns>
		public DateTime? GetLocal(ProjectTaskDateProperty dateProperty, TimeZoneToken token)
		{
			return _datePropertyHelpers[(int)dateProperty].GetUtcAsLocal(this, token);
		}
		#endregion // GetLocal

		#region Indent

		/// <summary>
		/// Changes the outline level by indenting this task one inward.
		/// </summary>
		/// <remarks>
		/// <para class="body">Child tasks are added to the <see cref="Tasks"/> collection of the previously selected task.</para>
		/// <para class="body">This method call is only valid while the <see cref="Project"/> is loaded and <see cref="Project.IsInitializing"/> is <b>false</b> (i.e. this method will throw an <see cref="InvalidOperationException"/> if called before a project is initialized). Use <see cref="Project.Indent"/> if you wish to indent a task while a project is being loaded.</para>
		/// </remarks>
		/// <seealso cref="Outdent"/>
		/// <seealso cref="Reposition"/>
		/// <seealso cref="Project.IsInitializing"/>
		/// <seealso cref="Project.Indent"/>
		public void Indent()
		{	
			if ( !this.AllowChangeIndentationResolved )
				throw new ProjectInvalidOperationException( Project.GetString( "LE_InvalidOperationBasedOnTaskAndProjectPermissions", "Indent", this ) );

			// Do not defer the collection view refresh since the calls will reorder items.
			using (this.SuspendCollectionViewReset())
			{
				using ( ITransaction transaction = this.CreateTransaction( true ) )
				{
					this.IndentImpl();
					transaction.Commit();
				}
			}
		}

		private void IndentImpl()
		{
			this.VerifyCanModify( );

			// You can't indent while project is initializing
			if (this.IsInitializingData)
				throw new InvalidOperationException(Project.GetString("LE_InvalidMethodCallWhileInitializing", "Indent"));
			
			ProjectTask oldParent = this.Parent;

			if (oldParent == null)
				return;

			int indentIndex = this.Index;

			if (indentIndex == 0)
				return;

			Project project = this.Project;

			// let's first fire an event which will allow developers to cancel it
			if (project != null && this.ShouldFireEvents)
			{
				ProjectTaskIndentingEventArgs e = new ProjectTaskIndentingEventArgs(this);
				project.OnTaskIndenting(e);

				if (e.Cancel)
					return;
			}

			// before we reposition the task, we need to delete any predecessor or successor with a link to the new parent
			ProjectTask newParent = oldParent.Tasks[indentIndex - 1];

			int count;

			// If the new parent has any predecessors verify their validity
			// before we do any processing
			if ( !newParent.IsSummary && newParent.Predecessors.Count > 0 )
			{
				count = newParent.Predecessors.Count;
				for (int i = count - 1; i >= 0; i--)
				{
					ProjectTaskDependency dependency = newParent.Predecessors[i];

					ProjectTaskDependencyCollection.VerifySummaryLink(dependency);
				}
			}

			// Check for a link with a descendant of the new parent
			if ( newParent != null )
			{
				// check if the new parent has any relationships (last sibling) with the potential indentTask
				for (int i = newParent.Predecessors.Count - 1; i >= 0; i--)
				{
					ProjectTaskDependency dependency = newParent.Predecessors[i];

					if ( dependency.From.IsDescendantOf(this) )
					{
						if (project != null)
						{
							if (!project.FireDependencyCircularityDetectedEvent(dependency, DependencyCircularityType.TaskDependsOnDescendant, true, dependency.To, dependency.From))
							{
								newParent.Predecessors.RemoveAt(i);
								continue;
							}
						}
						throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidLinkToDescendantTask"));
					}
				}

				for (int i = newParent.Successors.Count - 1; i >= 0; i--)
				{
					ProjectTaskDependency dependency = newParent.Successors[i];

					if ( dependency.To.IsDescendantOf(this) )
					{
						if (project != null)
						{
							if (!project.FireDependencyCircularityDetectedEvent(dependency, DependencyCircularityType.TaskDependsOnDescendant, true, dependency.To, dependency.From))
							{
								newParent.Successors.RemoveAt(i);
								continue;
							}
						}
						throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidLinkToDescendantTask"));
					}
				}
			}

			ProjectTaskDependency newParentLink = this.Predecessors.FromTask(newParent) ?? this.Successors.FromTask(newParent);

			if ( newParentLink != null )
			{
				bool linkRemoved = false;

				if (project != null)
				{
					if (!project.FireDependencyCircularityDetectedEvent(newParentLink, DependencyCircularityType.TaskDependsOnDescendant, true, newParentLink.To, newParentLink.From))
					{
						ProjectTaskDependencyCollection linksToRemove = newParentLink.To == this
							? this.Predecessors
							: this.Successors;

						linksToRemove.Remove( newParentLink );
						linkRemoved = true;
					}
				}

				if ( !linkRemoved )
					throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidLinkToDescendantTask"));
			}

			// a manual placeholder task that becomes a summary task is made auto scheduled
			if (!newParent.IsSummary && newParent.IsManual)
			{
				ManualDateTime manualStart = newParent.ManualStart;

				if (manualStart.Type == ManualValueType.Null
					&& newParent.ManualFinish.Type == ManualValueType.Null
					&& newParent.ManualDuration.Type == ManualValueType.Null
					)
				{
					newParent.IsManual = false;
				}
			}

			// reposition this task to it's new parent
			this.Reposition(newParent);

			// we need to perform a DAG sort at this point, since this might have created a cycle
			ReadOnlyCollection<ProjectTask> sortedTasks;
			ReadOnlyCollection<ProjectTaskDependency> dependencies;

			TaskDependencyGraph.TopologicalSort(this, true, false, null, null, out sortedTasks, out dependencies );

			if (sortedTasks != null)
			{
				if ( !project.FireDependencyCircularityDetectedEvent(sortedTasks, dependencies, DependencyCircularityType.CircularDependency, false) )
				{
					// the indented task was repositioned and we have a cycle! Therefore we need
					// to remove the offending links from the cycle
					count = dependencies.Count;
					for (int i = 0; i < count; i++)
					{
						ProjectTaskDependency dependency = dependencies[i];

						dependency.From.Successors.Remove(dependency);
					}

					return;
				}
				
				// if we reached here the user doesn't want us to take care of the cycle, so bail out of the indent operation with an exception.
				throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidCircularDependencyLinkChain"));				
			}
            
			// fire the post event for notification
			if ( project != null && this.ShouldFireEvents )
				project.OnTaskIndented( new ProjectTaskIndentedEventArgs( this ) );
		}
		#endregion //Indent

		#region IsAncestorOf

		/// <summary>
		/// Returns a <see cref="Boolean"/> indicating whether this instance is an ancestor of the specified task.
		/// </summary>
		/// <param name="task">The task whose relationship is tested to see if the current instance is an ancestory of it.</param>
		/// <returns>True if this task is an ancestor of the specified task; otherwise it returns false.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="task"/> is null.</exception>
		/// <remarks><para class="note"><b>Note:</b> The parent of a task is any task whose <see cref="Tasks"/> collection contains the task, or defined another way is the closest task that has is outline level one less than the task's <see cref="OutlineLevel"/>.</para></remarks>
		/// <seealso cref="IsDescendantOf"/>
		public bool IsAncestorOf( ProjectTask task )
		{
			CoreUtilities.ValidateNotNull( task );

			while ( null != ( task = task.Parent ) )
				if ( task == this )
					return true;

			return false;
		}
		#endregion //IsAncestorOf

		#region IsDescendantOf

		/// <summary>
		/// Returns a <see cref="Boolean"/> indicating whether this instance is a descendant of the specified task.
		/// </summary>
		/// <param name="task">The task whose relationship is tested to see if the current instance is a descendant of it.</param>
		/// <returns>True if this task is a descendant of the specified task; otherwise it returns false.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="task"/> is null.</exception>
		/// <remarks><para class="note"><b>Note:</b> The parent of a task is any task whose <see cref="Tasks"/> collection contains the task, or defined another way is the closest task that has is outline level one less than the task's <see cref="OutlineLevel"/>.</para></remarks>
		/// <seealso cref="IsAncestorOf"/>
		public bool IsDescendantOf( ProjectTask task )
		{
			CoreUtilities.ValidateNotNull( task );

			return task.IsAncestorOf( this );
		} 
		#endregion // IsDescendantOf

		#region Outdent

		/// <summary>
		/// Changes the outline level by outdenting this task one level outward.
		/// </summary>
		/// <remarks>
		/// <para class="body">Child tasks of the task being outdented are not moved to the new location.</para>
		/// <para class="body">This method call is only valid while the <see cref="Project"/> is loaded and <see cref="Project.IsInitializing"/> is <b>false</b> (i.e. this method will throw an <see cref="InvalidOperationException"/> if called before a project is initialized). Use <see cref="Project.Outdent"/> if you wish to outdent a task while a project is being loaded.</para>
		/// </remarks>
		/// <seealso cref="Indent"/>
		/// <seealso cref="Reposition"/>
		/// <seealso cref="Project.IsInitializing"/>
		/// <seealso cref="Project.Outdent"/>
		public void Outdent()
		{
			if ( !this.AllowChangeIndentationResolved )
				throw new ProjectInvalidOperationException( Project.GetString( "LE_InvalidOperationBasedOnTaskAndProjectPermissions", "Outdent", this ) );

			// Do not defer the collection view refresh since the calls will reorder items.
			using (this.SuspendCollectionViewReset())
			{
				using ( ITransaction transaction = this.CreateTransaction( true ) )
				{
					this.OutdentImpl();
					transaction.Commit();
				}
			}
		}

		private void OutdentImpl()
		{
			this.VerifyCanModify( );

			// You can't outdent while project is initializing
			if (this.IsInitializingData)
				throw new InvalidOperationException(Project.GetString("LE_InvalidMethodCallWhileInitializing", "Outdent"));

            // check if we have a parent and a grandparent (if not, we are top level and can't outdent
            ProjectTask oldParent = this.Parent;
			if (oldParent == null)
				return;

			ProjectTask superParent = oldParent.Parent;
			if (superParent == null)
				return;

			Project project = this.Project;

			// let's first fire an event which will allow developers to cancel it
			if (project != null && this.ShouldFireEvents)
			{
				ProjectTaskOutdentingEventArgs e = new ProjectTaskOutdentingEventArgs(this);
				project.OnTaskOutdenting(e);

				if (e.Cancel)
					return;
			}

			// before we reposition the task, we need to delete any child predecessor or successor with a link to the new parent
			int outdentIndex = this.Index;
			
			IList<ProjectTask> siblings = oldParent.Tasks;

			if ( this.HasPredecessorsOrSuccessors && outdentIndex < siblings.Count )
			{
				oldParent.VerifyChildIndexes();

				// verify any dependency that is preceeded by the outdent task and is on the old parents list
				List<ProjectTaskDependency> invalidDependencies = new List<ProjectTaskDependency>();

				foreach (ProjectTaskDependency dependency in this.Successors)
				{
					ProjectTask task = dependency.To;

					while (task != null && task.Parent != _parent)
						task = task.Parent;

					if (task != null && task.Index > outdentIndex)
						invalidDependencies.Add(dependency);
				}

				foreach (ProjectTaskDependency dependency in this.Predecessors)
				{
					ProjectTask task = dependency.From;

					while (task != null && task.Parent != _parent)
						task = task.Parent;

					if (task != null && task.Index > outdentIndex)
						invalidDependencies.Add(dependency);
				}

				if (invalidDependencies.Count > 0)
				{
					foreach (ProjectTaskDependency dependency in invalidDependencies)
					{
						if (project != null)
						{
							if (!project.FireDependencyCircularityDetectedEvent(dependency, DependencyCircularityType.TaskDependsOnDescendant, true, dependency.To, dependency.From))
							{
								dependency.From.Successors.Remove(dependency);
								continue;
							}
						}
						throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidLinkToDescendantTask"));
					}
				}
			}

			// reposition the siblings after this task in the old parent's collection as children of this task
			int prepInsertIndex = this.Tasks.Count;

			if (outdentIndex < siblings.Count)
			{
				int startIndex = outdentIndex + 1;
				int count = siblings.Count - startIndex;
				for (int i = 0; i < count; i++)
				{
					siblings[startIndex].Reposition(this, prepInsertIndex++, false);
				}
			}

			int oldParentIndex = oldParent.Index;

			this.Reposition(superParent, oldParentIndex + 1);

			// fire the post event for notification
			if ( project != null && this.ShouldFireEvents )
				project.OnTaskOutdented( new ProjectTaskOutdentedEventArgs( this ) );
		}
		#endregion //Outdent

		#region Reposition

		/// <summary>
		/// Changes the outline level and/or the <see cref="Index"/> of this task.
		/// </summary>
		/// <param name="relativeTask">The task that <i>this</i> task will be moved relative to.</param>
		/// <param name="relativePosition">Specifies the position of <i>this</i> task relative to <paramref name="relativeTask"/>.</param>
		/// <remarks>
		/// <para class="body">The methods of this class allow you to set the new location of this task by referencing a <i>relativeTask</i> who's parent collection (the <see cref="Tasks"/> collection whose <see cref="ProjectTaskCollection.Parent"/> matches <i>relativeTask</i>'s <see cref="Parent"/> is used as the parent collection for the current task).</para>
		/// </remarks>
		/// <seealso cref="Indent"/>
		/// <seealso cref="Outdent"/>
		/// <seealso cref="Project.IsInitializing"/>
		public void Reposition(ProjectTask relativeTask, ProjectTaskRelativePosition relativePosition)
		{
			this.VerifyCanModify();

			CoreUtilities.ValidateNotNull( relativeTask, "relativeTask" );

			if ( relativeTask == this )
				return;

			if ( this.GetFlag( InternalFlags.RepositioningTask ) )
				throw new InvalidOperationException( Project.GetString( "LE_RepositionAlreadyInProgress" ) );

			if (this.Project != relativeTask.Project)
				throw new InvalidOperationException(Project.GetString("LE_InvalidOperationForTasksInDifferentProjects", "Reposition"));

			// calculate the parent and the target index based on the relativePosition enum
			ProjectTask parent;
			int index;

			switch (relativePosition)
			{
				case ProjectTaskRelativePosition.FirstChild:
					parent = relativeTask;
					index = 0;
					break;
				case ProjectTaskRelativePosition.LastChild:
					parent = relativeTask;
					index = relativeTask.Tasks.Count;
					break;
				case ProjectTaskRelativePosition.BeforeTask:
					parent = relativeTask.Parent;
					index = relativeTask.Index;
					break;
				case ProjectTaskRelativePosition.AfterTask:
				default:
					parent = relativeTask.Parent;
					index = relativeTask.Index + 1;
					break;
			}

			// Since we are removing the task first from our previous location, we need to reduce the target
			// index by 1 when it stays within the same parent and moves after its current index.
			if ( parent == this.Parent && index > this.Index )
				index--;

			ITransaction transaction = this.CreateTransaction( true );
			try
			{
				this.Reposition( parent, index, true );

				transaction.Commit( );
			}
			finally
			{
				if ( null != transaction )
					transaction.Dispose( );
			}
		}

		private void Reposition(ProjectTask newParent)
		{
			this.Reposition(newParent, newParent.Tasks.Count, true);
		}

		private void Reposition(ProjectTask newParent, int index, bool verifyOutlineLevel = true)
		{
			ProjectTask oldParent = this.Parent;
			if (oldParent == null)
				return;

			bool wasRepositioning = this.GetFlag(InternalFlags.RepositioningTask);
			this.SetFlag(InternalFlags.RepositioningTask, true);

			try
			{
				using (this.SuspendCollectionViewReset())
				{
					oldParent.Tasks.Remove(this);
					newParent.Tasks.Insert(index, this);

					ProjectTaskDependencyCollection links = this.GetDependenciesIfAllocated(true);
					if (links != null)
						links.CheckForCircularities(links, true);

					links = this.GetDependenciesIfAllocated(false);
					if (links != null)
						links.CheckForCircularities(links, true);
				}
			}
			finally
			{
				this.SetFlag(InternalFlags.RepositioningTask, wasRepositioning);
			}

			if (verifyOutlineLevel)
				this.VerifyOutlineLevel();
		}
		#endregion //Reposition

		#region RespectLinks

		/// <summary>
		/// Modifies the <see cref="ManualFinish"/> and/or <see cref="ManualStart"/> dates of this task based upon existing task links.
		/// </summary>
		/// <seealso cref="PredecessorsIdText"/>
		/// <seealso cref="SuccessorsIdText"/>
		/// <seealso cref="Predecessors"/>
		/// <seealso cref="Successors"/>
		/// <seealso cref="ProjectTaskDependency.LagDuration"/>
		public void RespectLinks()
		{
			this.VerifyCanModify( );

			Project project = this.Project;
			if ( null == project || !this.IsManual )
				return;
			
			// check if there are any predecessors or successors first
			if (this.Predecessors.Count == 0 &&
				this.Successors.Count == 0)
				return;

			if ( project.RespectLinksOnTask( this, false ) )
				project.Recalculate();
		}

		#endregion // RespectLinks

		#region SetLocal

		/// <summary>
		/// Converts a local time to UTC and sets the corresponding value of this DateTime property.
		/// </summary>
		/// <param name="dateProperty">The DateTime property to set.</param>
		/// <param name="token">Returned by a call to Project.GetTimeZoneToken. This time zone token is used to convert the local time value to the project UTC value.</param>
		/// <param name="dateTime">A DateTime value in the local time indicated by token.</param>
		public void SetLocal(ProjectTaskDateProperty dateProperty, TimeZoneToken token, DateTime? dateTime)
		{
			this.SetLocalInternal( dateProperty, token, dateTime, false );
		}
		#endregion // SetLocal

		#endregion //Public Methods

		#region Internal Implementation Methods

		#region AddDirtyPropFlags

		private void AddDirtyPropFlags( PendingChangeFlags flags )
		{
			if ( ( flags & _dirtyProperties ) != flags )
			{
				if ( _dirtyProperties == PendingChangeFlags.None && !this.GetFlag( InternalFlags.ProcessingDirtyProps ) )
					ProjectTask.RequestDelayedVerification( this );

				_dirtyProperties |= flags;
			}
		}
		#endregion // AddDirtyPropFlags

		#region BeginEdit

		internal bool BeginEdit()
		{
            IPropertyStorage<ProjectTask, int> storage = this.BeginEditData;
			if ( null == storage )
			{
                this.BeginEditData = storage = StorageProps.Info.Instance.CreateDefaultDictionaryStorage();

				// copy the current values so they can be restored if the edit is cancelled
                StorageProps.Info.Instance.CopyValuesHelper(this, StorageProps.Info.Instance._defaultStorage, storage, true);
                storage.SetValue(this, StorageProps.BeginEditData_OrigStorage, _storage);

                _storage = StorageProps.Info.Instance._defaultStorage;

				return true;
			}

			return false;
		}
		#endregion // BeginEdit

		#region CancelEdit

		internal bool CancelEdit()
		{
			return this.EndEditHelper(true);
		}
		#endregion // CancelEdit

		#region EndEdit

		internal bool EndEdit()
		{
			return this.EndEditHelper(false);
		}
		#endregion // EndEdit

		#region CalculatePercentComplete

		internal decimal CalculatePercentComplete( Dictionary<ProjectTask, TimeSpan> actualDurations )
		{
			bool someTasksStarted;
			return this.CalculatePercentComplete( actualDurations, out someTasksStarted );
		}

		internal decimal CalculatePercentComplete( out bool someTasksStarted )
		{
			return this.CalculatePercentComplete( null, out someTasksStarted );
		}

		private decimal CalculatePercentComplete( Dictionary<ProjectTask, TimeSpan> actualDurations, out bool someTasksStarted )
		{
			if ( this.IsProjectRoot && 0 == this.Tasks.Count )
			{
				someTasksStarted = false;
				return 0;
			}

			TimeSpan totalActualDurationOfChildren = TimeSpan.Zero;
			TimeSpan totalScheduledDurationOfChildren = TimeSpan.Zero;
			bool allTasksComplete = true;
			someTasksStarted = false;

			CalculatePercentCompleteHelper( this, actualDurations,
				ref totalActualDurationOfChildren, 
				ref totalScheduledDurationOfChildren,
				ref allTasksComplete,
				ref someTasksStarted );

			if ( totalScheduledDurationOfChildren != TimeSpan.Zero )
				return ( totalActualDurationOfChildren.Ticks * 100 ) / (decimal)totalScheduledDurationOfChildren.Ticks;
			
			return allTasksComplete ? 100 : 0;
		}

		private static void CalculatePercentCompleteHelper( 
			ProjectTask task, 
			Dictionary<ProjectTask, TimeSpan> actualDurations, 
			ref TimeSpan totalActualDurationOfChildren,
			ref TimeSpan totalScheduledDurationOfChildren,
			ref bool allTasksComplete,
			ref bool someTasksStarted )
		{
			foreach ( ProjectTask childTask in task.Tasks )
			{
				if ( childTask.IsSummary )
				{
					CalculatePercentCompleteHelper( childTask, actualDurations,
						ref totalActualDurationOfChildren,
						ref totalScheduledDurationOfChildren,
						ref allTasksComplete,
						ref someTasksStarted );
				}
				else
				{
					TimeSpan actualDuration;

					if ( null == actualDurations || !actualDurations.TryGetValue( childTask, out actualDuration ) )
						actualDuration = childTask.ActualDuration.Duration;

					totalActualDurationOfChildren += actualDuration;

					totalScheduledDurationOfChildren += childTask.ScheduledDuration.Duration;

					allTasksComplete &= ( childTask.PercentComplete == 100 );
					someTasksStarted |= ( childTask.PercentComplete != 0 );
				}
			}
		}
		#endregion // CalculatePercentComplete

		#region DeferProjectRecalculate

		internal IDisposable DeferProjectRecalculate()
		{
			Project project = this.Project;
			if (project != null)
				return project.DeferRecalculate();

			return ProjectUtilities.EmptyDisposable.Instance;
		}
		#endregion // DeferProjectRecalculate

		#region GetPropertyDisplayName

		private string GetPropertyDisplayName(string propertyName)
		{
			string result = Project.GetString("TaskColumnDisplayName_" + propertyName);

			if (string.IsNullOrEmpty(result))
				result = propertyName;

			return result;
		}
		#endregion // GetPropertyDisplayName

		#region GetResolvedStart

		internal DateTime GetResolvedStart(TimeZoneToken token)
		{
			DateTime? result = this.GetLocal( ProjectTaskDateProperty.Start, token );
			if ( result != null )
				return result.Value;

			result = this.GetLocal( ProjectTaskDateProperty.ActualStart, token );
			if ( null != result )
				return result.Value;

			// Resolve manual duration and use this for UI related calculation so that if the duration is editable
			// the user will see updated start dates or finish dates.
			//
			ManualProjectDuration manualDuration = this.ManualDuration;
			ProjectDuration duration = manualDuration.Type == ManualValueType.Value
				? manualDuration.Value.Value
				: this._project.CreateDefaultDuration( this.DurationFormat, this.IsEstimated );

			DateTime? finish = this.GetLocal( ProjectTaskDateProperty.Finish, token );
			if ( finish != null )
				return _project.DateCalculator.Subtract( finish, duration, this, true, false ).Value;

			if ( _project.IsScheduledFromStart )
			{
				DateTime? start = _project.GetLocal( ProjectDateProperty.Start, token );
				Debug.Assert( null != start );
				return start.Value;
			}
			else
			{
				DateTime? projectFinish = _project.GetLocal( ProjectDateProperty.Finish, token );
				Debug.Assert( null != projectFinish );
				return _project.DateCalculator.Subtract( projectFinish, duration, this, true, false ).Value;
			}

		}
		#endregion // GetResolvedStart

		#region GetStorageValue

		internal T GetStoragePropValue<T>( int prop )
		{
			return _storage.GetValue<T>( this, prop );
		}
		#endregion // GetStorageValue

		#region GetFlag
		private bool GetFlag(InternalFlags flag)
		{
			return _flags.HasFlag(flag);
		}
		#endregion // GetFlag

		#region GetDependenciesIfAllocated
		internal ProjectTaskDependencyCollection GetDependenciesIfAllocated(bool predecessors)
		{
			return predecessors
					? this._predecessors
					: this._successors;
		}
		#endregion // GetDependenciesIfAllocated

		#region GetTimePercentage
		internal decimal GetTimePercentage(TimeSpan partialTime, TimeSpan totalTime)
		{
			if (totalTime.TotalMilliseconds == 0)
				return this.ActualFinish == null ? 0 : 100;

			return (decimal)partialTime.TotalMilliseconds * 100 / (decimal)totalTime.TotalMilliseconds;

		}
		#endregion // GetTimePercentage
	
		#region HasDependency

		internal bool HasDependency(ProjectTask task, bool predecessor)
		{
			ProjectTaskDependencyCollection links = this.GetDependenciesIfAllocated(predecessor);

			if (links != null)
			{
				ProjectTask testTask;

				foreach (ProjectTaskDependency link in links)
				{
					testTask = predecessor
						? link.From
						: link.To;

					if (testTask == task)
						return true;
				}
			}

			return false;
		}

		#endregion // HasDependency

		#region InitializeOutlineLevel
		internal void InitializeOutlineLevel(int level)
		{
			this.SetFlag(InternalFlags.OutlineLevelNeedsVerification, false);

			this.SetField(ref _outlineLevel, level, "OutlineLevel");
		}
		#endregion // InitializeOutlineLevel	

		#region InitializeDataItemStorage

		internal void InitializeDataItemStorage(IPropertyStorage<ProjectTask, int> storage, int[] mappedProps, bool isAddItem)
		{
			try
			{
				if (isAddItem)
					StorageProps.Info.Instance.CopyValuesHelper(this, StorageProps.Info.Instance._defaultStorage, storage, false, mappedProps);
				else
					StorageProps.Info.Instance.CopyValuesHelper(this, storage, StorageProps.Info.Instance._defaultStorage, false, mappedProps);
			}
			finally
			{
				_storage = storage;
			}
		}
		#endregion // InitializeDataItemStorage
    
		#region IterateCurrentAndAncestorDependencies
		internal void IterateCurrentAndAncestorDependencies(bool iteratePredecessors, Func<ProjectTaskDependency, bool> callback)
		{
			this.IterateCurrentAndAncestorDependenciesHelper(iteratePredecessors, callback);
		}

		private bool IterateCurrentAndAncestorDependenciesHelper(bool iteratePredecessors, Func<ProjectTaskDependency, bool> callback)
		{
			ProjectTaskDependencyCollection links = this.GetDependenciesIfAllocated(iteratePredecessors);

			if (links != null)
			{
				foreach (ProjectTaskDependency link in links)
				{
					if (!callback(link))
						return false;
				}
			}

			ProjectTask parent = this.Parent;
			if ( null != parent && !parent.IsProjectRoot )
				if ( !parent.IterateCurrentAndAncestorDependenciesHelper( iteratePredecessors, callback ) )
					return false;

			return true;
		}
		#endregion // IterateCurrentAndAncestorDependencies

		#region IterateTasks
		internal void IterateTasks(bool iterateSummaryTasks, Action<ProjectTask> action)
		{
			bool isSummary = this.IsSummary;

			if (!isSummary || iterateSummaryTasks)
				action(this);

			if (isSummary)
			{
				foreach (var child in this.Tasks)
					child.IterateTasks(iterateSummaryTasks, action);
			}
		}
		#endregion // IterateTasks
	
		#region OnBeforeSynchronizeAllValues

		internal void OnBeforeSynchronizeAllValues()
		{
			this.SetFlag(InternalFlags.InitializeTaskAfterProjectInitialization, false);
		}
		#endregion // OnBeforeSynchronizeAllValues	
		
		#region OnBeforeSynchronizeTaskValues
	
		private void OnBeforeSynchronizeTaskValues(string changedPropertyName, object oldValue)
		{
			switch ( changedPropertyName )
			{
				case "PercentComplete":
					{
						Project project = this._project;
						if ( null != project && !project.IsRecalculating && this.IsSummary )
						{
							// When you manually change the Completed Percent of a Summary Task, 
							// the following behavior is applied:
							// 1 - If the original completed percent of the summary task was not 100%, 
							//   and you change it to 100% then it will set the completed percent of 
							//   all the children and grand-children of that summary task to 100%.
							// 2 - If you set it to 0% the completed percent of all the children and
							//   grand-children is set to 0%.
							// 3 - If the original completed percent was 100% and the summary task has
							//   no scheduled duration and you change it to something below 100% then
							//   all the children and grand-children will have their completed percent
							//   set to the given completed percent.
							// 4 - Otherwise the actual durations of all the children and grand-children
							//   will be changed in such a way that the overall percent complete of the
							//   summary task matches the given completed percent. We perform a quick binary
							//   search to calculate this.
							
							// The project will make the resulting changes when the transaction gets closed, therefore make sure we
							// are deferring all the recalculations.
							// 
							using (project.DeferRecalculate())
							{
								decimal percentComplete = this.PercentComplete;

								if ( this.ScheduledDuration.Duration == TimeSpan.Zero )
								{
									// Handle case 3.
									if ( percentComplete != 100 && (decimal)oldValue == 100 )
										SetPercentCompleteRecursive( this, percentComplete );
								}
								else if ( percentComplete == 0 || percentComplete == 100 )
								{
									// Handle case 1 & 2.
									SetPercentCompleteRecursive( this, percentComplete );
								}
								else
								{
									DateTime start = this.ScheduledStart;
									DateTime finish = this.ScheduledFinish;

									// When case 4 above happens, we need to change the actual durations of the children
									// tasks so that the whole summary gets the given completed percent value. In order
									// to do this, we perform a simple binary search to find out the time when the
									// project's percent complete matched the specified percent complete.
									ProjectDuration percentTimeSpan = new ProjectDuration( 
										ProjectUtilities.GetPercentageOfTime( 
										this.ScheduledDuration.Duration,
										percentComplete ),
										ProjectDurationFormat.Days, 
										false );

									DateTime halfTime = project.DateCalculator.Add( start, percentTimeSpan, this, true, false).Value;

									decimal calculatedPercentComplete;
									Dictionary<ProjectTask, TimeSpan> actualDurations;

									while ( true )
									{
										actualDurations = new Dictionary<ProjectTask, TimeSpan>();
										this.GetActualDurationsAtDateRecursive( this, halfTime, actualDurations );
										calculatedPercentComplete = this.CalculatePercentComplete( actualDurations );

										if ( calculatedPercentComplete == this.PercentComplete )
											break;

										TimeSpan timeGap = finish - start;
										if ( timeGap.Ticks <= 1 )
											break;

										if ( calculatedPercentComplete < this.PercentComplete )
											start = halfTime;
										else
											finish = halfTime;

										halfTime = start + new TimeSpan( ( finish - start ).Ticks / 2 );
									}

									TimeZoneToken timeZoneToken = project.CalculationTimeZoneToken;

									foreach ( KeyValuePair<ProjectTask, TimeSpan> kvp in actualDurations )
									{
										ProjectTask task = kvp.Key;
										task.ActualDuration = task.ActualDuration.UpdateDuration( kvp.Value );

										// update the complete through date based on the actual duration
										task.UpdateCompleteThrough( timeZoneToken );
									}
								}

								project.Recalculate();
							}
						}
					}

					break;
			}
		}

		private void GetActualDurationsAtDateRecursive( ProjectTask task, 
			DateTime testDate, Dictionary<ProjectTask, TimeSpan> actualDurations )
		{
			foreach ( ProjectTask childTask in task.Tasks )
			{
				// For summary tasks, just call the method recursively.
				if ( childTask.IsSummary )
				{
					GetActualDurationsAtDateRecursive( childTask, testDate, actualDurations );
					continue;
				}

				TimeZoneToken timeZoneToken = _project.CalculationTimeZoneToken;

				DateTime childTaskStart = childTask.GetResolvedStart( timeZoneToken );

				DateTime childTaskFinish = _project.DateCalculator.Add( childTaskStart,
					childTask.ScheduledDuration, childTask, true, false ).Value;
				
				TimeSpan actualDuration;

				if ( testDate <= childTaskStart )
				{
					actualDuration = TimeSpan.Zero;
				}
				else if ( childTaskFinish <= testDate )
				{
					actualDuration = childTask.ScheduledDuration.Duration;
				}
				else
				{
					// Need to find the working time by subtracting the start and test date.
					actualDuration = _project.DateCalculator.Subtract( testDate, 
						childTaskStart, this, true, false ).Value.Duration;
				}

				actualDurations[childTask] = actualDuration;
			}
		}

		private static void SetPercentCompleteRecursive( ProjectTask task, decimal percentComplete )
		{
			foreach ( ProjectTask childTask in task.Tasks )
			{
				childTask.PercentComplete = percentComplete;

				if ( childTask.IsSummary )
					SetPercentCompleteRecursive( childTask, percentComplete );
			}
		}

		#endregion // OnBeforeSynchronizeTaskValues	

		#region OnProjectResourcesRemoved

		/// <summary>
		/// This should only be called as a result of project resources being removed
		/// </summary>
		/// <param name="removedResources"></param>
		internal void OnProjectResourcesRemoved(ICollection<string> removedResources)
		{
			if ( _resources != null )
			{
				for (int i = _resources.Count - 1; i >= 0; i--)
				{
                    if (removedResources.Contains(_resources[i].ResourceId))
                    {
                        _resources.RemoveAt(i);
                    }
				}
			}
		}
		#endregion // OnProjectResourcesRemoved

		#region OnProjectResourcesRemovedRecursive

		internal void OnProjectResourcesRemovedRecursive(ICollection<string> removedResources)
		{
			this.OnProjectResourcesRemoved(removedResources);

			if (this.HasTasks)
			{
				foreach (ProjectTask child in this.Tasks)
				{
					child.OnProjectResourcesRemovedRecursive(removedResources);
				}
			}
		}
		#endregion // OnProjectResourcesRemovedRecursive	

		#region OnResourceNameChanged

		internal void OnResourceNameChanged()
		{
			if ( _resources != null )
				this.OnPropertyChanged( ProjectTask.ResourcesTextProperty );
		}

		#endregion // OnResourceNameChanged

		#region OnResourceNameChangedRecursive

		internal void OnResourceNameChangedRecursive()
		{
			this.OnResourceNameChanged();

			if (this.HasTasks)
			{
				foreach (ProjectTask child in this.Tasks)
				{
					child.OnResourceNameChangedRecursive();
				}
			}
		}
		#endregion // OnResourceNameChangedRecursive

		#region OnTransactionClosed

		internal void OnTransactionClosed()
		{
            this._currentTransaction = null;
		}
		#endregion // OnTransactionClosed

		#region RaisePropertyChanged

		internal void RaisePropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(propertyName);
		}
		#endregion // RaisePropertyChanged

		#region RemoveInvalidLinks

		internal void RemoveInvalidLinks()
		{
			if (_successors != null)
			{
				_successors.RemoveInvalidLinks();
			}

			if (_predecessors != null)
			{
				_predecessors.RemoveInvalidLinks();
			}
		}
		#endregion // RemoveInvalidLinks

		#region RemoveInvalidLinksRecursive

		internal void RemoveInvalidLinksRecursive()
		{
			this.RemoveInvalidLinks();

			if (this.HasTasks)
			{
				foreach (ProjectTask task in this.Tasks)
					task.RemoveInvalidLinksRecursive();
			}
		}
		#endregion // RemoveInvalidLinksRecursive

		#region ResetPropertyModificationFlags

		internal void ResetPropertyModificationFlags()
		{
			this.IsEstimatedHasBeenSet = false;
			this.IsMilestoneHasBeenSet = false;
		}
    
		#endregion // ResetPropertyModificationFlags

		#region SetActive

		internal void SetActive(bool newValue, bool affectDescendants)
		{
			if ( !newValue && !this.IsInitializingData && this.HasActualValues )
				throw new ProjectInvalidOperationException( Project.GetString( "LE_CannotDeactivateTaskWithActualValues" ) );

			if ( !this.SetNotificationFlag(InternalFlags.IsActive, newValue) )
				return;

			// If we are activating and we have a parent activate it too
			if (newValue && _parent != null)
				_parent.SetActive(newValue, false);

			// If affectDescendants is true activate/deactivate all the descendants
			if (affectDescendants && _tasks != null)
			{
				foreach (var task in _tasks)
					task.SetActive(newValue, true);
			}
		}
		#endregion // SetActive

		#region SetDataItemHelper
		internal void SetDataItemHelper(object dataItem, bool raiseReset)
		{
			_dataItem = dataItem;

			if ( raiseReset )
				this.RaisePropertyChanged(string.Empty);
		}
		#endregion // SetDataItemHelper

		#region SetDurationValues
		internal void SetDurationValues(ProjectDurationFormat durationFormat, bool isEstimated, TimeZoneToken token)
		{
			this.DurationFormat = durationFormat;
			this.IsEstimated = isEstimated;
			ActualDuration = ActualDuration.UpdateValues(durationFormat, false);
			ManualDuration = ManualDuration.UpdateValues(durationFormat, isEstimated);
			RemainingDuration = RemainingDuration.UpdateValues(durationFormat, isEstimated);

			// Use the internal method so the exception does not get thrown for manual tasks.
			this.SetScheduledDurationInternal( ScheduledDuration.UpdateValues( durationFormat, isEstimated ) );

			// update the complete through date based on the actual duration
			this.UpdateCompleteThrough( token );
		}
		#endregion // SetDurationValues	

		#region SetField

		private bool SetField<T>(ref T member, T newValue, string propertyName, bool? isSetInternally = null)
		{
			this.VerifyCanModify();

			T oldValue = member;

            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
				return false;

			if (!isSetInternally.HasValue)
				isSetInternally = this.GetFlag(InternalFlags.IsPropertyBeingSetInternally);

			// save off the project setting since member might actually be a task
			Project project = this.Project;

			// if we don't have a project yet, we need to determine whether the value is a project so we use the right project
			if ( null == project && null != newValue)
			{
				switch ( propertyName )
				{
					case "Parent":
						ProjectTask task = (ProjectTask)(object)newValue;
						project = task.Project;
						break;
					case "Project":
						project = (Project)(object)newValue;
						break;
				}
			} 
			
			bool shouldPerformSyncUpdates = this.ShouldPerformSyncUpdates(propertyName);

			// commit changes within a transaction
			ITransaction transaction = this.CreateTransaction(shouldPerformSyncUpdates);
			try
			{
				member = newValue;

				if (shouldPerformSyncUpdates)
				{
					if (!this.UpdateTaskAndProject<T>(oldValue, newValue, propertyName, (bool)isSetInternally))
					{
						transaction.Cancel();
						return false;
					}
				}

				// Only raise the notification if the member was not changed again during the synchronization.
				if ( EqualityComparer< T >.Default.Equals(member, newValue) )
					this.OnPropertyChanged( propertyName );

				transaction.Commit();
			}
			finally
			{
				if ( null != transaction )
				{
					transaction.Dispose();
				}

				if (shouldPerformSyncUpdates && !(bool)isSetInternally && _valueSynchronizer == null)
					_previouslySetValue = propertyName;
			}

			return true;
		}

		#endregion // SetField

		#region SetFlag
		private void SetFlag(InternalFlags flag, bool @set)
		{
			if (@set)
				_flags |= flag;
			else
			{
				_flags &= ~flag;
			}
		}
		#endregion // SetFlag

		#region SetLocalInternal
		internal void SetLocalInternal(ProjectTaskDateProperty dateProperty, TimeZoneToken token, DateTime? dateTime, bool isSetInternally = true)
		{
			bool wasPropertyBeingSetInternally = GetFlag(InternalFlags.IsPropertyBeingSetInternally);
			try
			{
				SetFlag(InternalFlags.IsPropertyBeingSetInternally, isSetInternally);
				_datePropertyHelpers[(int)dateProperty].SetLocalAsUtc(this, token, dateTime, isSetInternally);
			}
			catch (System.MemberAccessException ex)
			{
				if (ex.Message != null && ex.Message.Contains(dateProperty.ToString()))
				{
					var helper = CreateDateHelper(dateProperty);
					if (helper != null)
					{
						_datePropertyHelpers[(int)dateProperty] = helper;
						SetLocalInternal(dateProperty, token, dateTime, isSetInternally);
					}
				}
				else
					throw;
			}
			finally
			{
				SetFlag(InternalFlags.IsPropertyBeingSetInternally, wasPropertyBeingSetInternally);
			}
		}
		#endregion // SetLocalInternal

		#region SetNotificationFlag
		private bool SetNotificationFlag(InternalFlags flag, bool newValue)
		{
			// Make sure we can actually modify the task.
			this.VerifyCanModify( );

			var propertyName = ProjectTask._internalFlagNames[flag];

			bool oldValue = this.GetFlag(flag);
			if (oldValue == newValue)
				return false;

			bool wasPropertyBeingSetInternally = GetFlag(InternalFlags.IsPropertyBeingSetInternally);

			bool shouldPerformSyncUpdates = this.ShouldPerformSyncUpdates(propertyName);
				
			// commit changes within a transaction
			ITransaction transaction = this.CreateTransaction(shouldPerformSyncUpdates);
			try
			{
				// We need to set the flag before calling the method to synchronize the task values.
				this.SetFlag(flag, newValue);

				if (shouldPerformSyncUpdates)
				{
					if (!this.UpdateTaskAndProject<bool>(oldValue, newValue, propertyName, wasPropertyBeingSetInternally))
					{
						transaction.Cancel();
						return false;
					}
				}

				// Only raise the notification if the flag was not changed again during the synchronization.
				if ( this.GetFlag( flag ) == newValue )
					this.OnPropertyChanged( propertyName );

				transaction.Commit();
			}
			finally
			{
				if ( null != transaction )
				{
					transaction.Dispose();
                }

				if (!wasPropertyBeingSetInternally && _valueSynchronizer == null)
					_previouslySetValue = propertyName;
			}

			return true;
		}
		#endregion // SetNotificationFlag

		#region ShouldPerformSyncUpdates

		private bool ShouldPerformSyncUpdates(string propertyName)
		{
			return (!this.PreventValueSynchronization && ProjectRescheduler.DoesHandleTaskChanges(propertyName));
		}

		#endregion // ShouldPerformSyncUpdates

		#region SuspendCollectionViewReset

		private IDisposable SuspendCollectionViewReset()
		{
			if (null != _project)
				return _project.TaskCollectionViewManager.DeferRefresh();

			return ProjectUtilities.EmptyDisposable.Instance;
		}
		#endregion // SuspendCollectionViewReset

		#region SynchronizeTaskValues

		private bool SynchronizeTaskValues(object oldValue, string propertyName, bool isChangedInternally)
		{
			if (this._valueSynchronizer != null || this.PreventValueSynchronization )
				return true;

			Project project = this.Project;

			if (project != null && TaskValueSynchronizer.DoesHandleChanges(propertyName))
			{
				if (project.IsInitializingData)
				{
					project.InitializeTasksAfterProjectInitialization = true;

					this.SetFlag(InternalFlags.InitializeTaskAfterProjectInitialization, true);

					return true;
				}

				OnBeforeSynchronizeTaskValues(propertyName, oldValue);

				try
				{
					this._valueSynchronizer = new TaskValueSynchronizer(this, project, propertyName, isChangedInternally);
					this._valueSynchronizer.ProcessChangedValue(oldValue);

					return !_valueSynchronizer.IsCancelled;
				}
				finally
				{
					this._valueSynchronizer = null;
				}

			}

			return true;
		}
		#endregion // SynchronizeTaskValues	

		#region TaskFromId

		internal IProjectTask TaskFromId(int id)
		{
			if (id == 0)
				return _project.RootTask;

			FlatProjectTaskCollection flatTasks = _project.TaskCollectionViewManager.FlatTasks;

			if (!flatTasks.IncludeRootTask)
				id--;

			if (id < 0 || id >= flatTasks.Count)
				return null;

			return flatTasks[id];
		}
		#endregion // TaskFromId

		#region ThrowIfManual

		private void ThrowIfManual(string propertyName)
		{
			if (this.IsManual && !this.IsInitializingData)
				throw new ArgumentException(Project.GetString("FieldIsReadOnlyForManualTask", this.GetPropertyDisplayName(propertyName)));
		}
		#endregion // ThrowIfManual
    
		#region TryRecalculateOnEdit

		private void TryRecalculateOnEdit()
		{
            Project project = this.Project;

			if (project != null)
				project.TryRecalculateOnEdit();
		}
		#endregion // TryRecalculateOnEdit	

		#region UpdateCompleteThrough

		internal void UpdateCompleteThrough(TimeZoneToken token)
		{
			DateTime? completeThrough = null;
			DateTime? actualFinish = this.GetLocal(ProjectTaskDateProperty.ActualFinish, token);

			if (actualFinish.HasValue)
			{
				completeThrough = actualFinish;
			}
			else if (_project != null)
			{
				DateTime? actualStart = this.GetLocal(ProjectTaskDateProperty.ActualStart, token);
				completeThrough = _project.DateCalculator.Add(actualStart, this.ActualDuration, this, true, false);
			}

			this.SetLocalInternal(ProjectTaskDateProperty.CompleteThrough, token, completeThrough, true);
		}
		#endregion // UpdateCompleteThrough
    
		#region UpdateDescendantProject
		private void UpdateDescendantProject()
		{
			if (_tasks != null)
				foreach (ProjectTask task in _tasks)
					task.Project = this._project;
		}
		#endregion // UpdateDescendantProject	
    
		#region UpdateDescendantOutlineLevel

		private void UpdateDescendantOutlineLevel()
		{
			int newLevel = this.OutlineLevel + 1;

			if (_tasks != null)
				foreach (ProjectTask task in _tasks)
					task.InitializeOutlineLevel(newLevel);
                    
		}
		#endregion // UpdateDescendantOutlineLevel

		#region UpdateScheduledValues

		internal void UpdateScheduledValues(TimeZoneToken token)
		{
			Project project = this.Project;
			if (project == null || project.IsRecalculating)
				return;

			ProjectDuration duration;
			DateTime start;
			DateTime finish;

			ManualProjectDuration manualDuration = this.ManualDuration;
			if (manualDuration.Value.HasValue)
			{
				duration = manualDuration.Value.Value;
			}
			else
			{
				duration = new ProjectDuration(this.ActualDuration.Duration + this.RemainingDuration.Duration, this.RemainingDuration.Format, this.IsEstimated);
			}

			ManualValueType finishType = this.ManualFinishType;
			ManualValueType startType = this.ManualStartType;
			DateTime? manualFinish = this.GetLocal(ProjectTaskDateProperty.Finish, token);
			DateTime? manualStart = this.GetLocal(ProjectTaskDateProperty.Start, token);

			if (project.IsScheduledFromStart)
			{
				if (startType == ManualValueType.Value)
					start = manualStart.Value;
				else if (finishType == ManualValueType.Value)
					start = project.DateCalculator.Subtract(manualFinish.Value, duration, this, true, false).Value;
				else
					start = project.GetLocal(ProjectDateProperty.Start, token).Value;

				if (finishType == ManualValueType.Value && manualFinish.Value >= start)
				{
					finish = manualFinish.Value;
					duration = project.DateCalculator.Subtract(finish, start, this, true, true).Value;
				}
				else
				{
					finish = project.DateCalculator.Add(start, duration, this, true, false).Value;
				}
			}
			else
			{
				if (finishType == ManualValueType.Value)
					finish = manualFinish.Value;
				else if (startType == ManualValueType.Value)
					finish = project.DateCalculator.Add(manualStart.Value, duration, this, true, false).Value;
				else
					finish = project.GetLocal(ProjectDateProperty.Finish, token).Value;

				if (startType == ManualValueType.Value && manualStart.Value <= finish)
				{
					start = manualStart.Value;
					duration = project.DateCalculator.Subtract(finish, start, this, true, true).Value;
				}
				else
				{
					start = project.DateCalculator.Subtract(finish, duration, this, true, false).Value;
				}
			}

			this.SetScheduledDurationInternal(duration, true);
			this.SetLocalInternal(ProjectTaskDateProperty.ScheduledStart, token, start, true);
			this.SetLocalInternal(ProjectTaskDateProperty.ScheduledFinish, token, finish, true);
		}
		#endregion // UpdateScheduledValues

		#region UpdateTaskAndProject

		private bool UpdateTaskAndProject<T>(T oldValue, T newValue, string propertyName, bool isChangedInternally)
		{
			// the task values are synchronized before the project is recalculated
			if (!this.SynchronizeTaskValues(oldValue, propertyName, isChangedInternally))
				return false;

			this.TryRecalculateOnEdit();
			
			return true;
		}
		#endregion //UpdateTaskAndProject

		#region ValidateDuration

		private void ValidateDuration(string propertyName, ref ManualProjectDuration duration)
		{
			if (duration.Value != null &&
				duration.Value.Value.Duration < TimeSpan.Zero)
			{
				if (!this.IsInitializingData)
					throw new ArgumentException(Project.GetString("LE_InvalidNegativeDuration", this.GetPropertyDisplayName(propertyName)));

				duration = duration.UpdateDuration(TimeSpan.Zero);
			}
		}

		private void ValidateDuration( string propertyName, ref ProjectDuration duration )
		{
			if ( duration.Duration < TimeSpan.Zero )
			{
				if ( !this.IsInitializingData )
					throw new ArgumentException( Project.GetString( "LE_InvalidNegativeDuration", this.GetPropertyDisplayName( propertyName ) ) );

				duration = duration.UpdateDuration( TimeSpan.Zero );
			}
		}
		#endregion // ValidateDuration

		#region VerifyCanDelete

		internal bool VerifyCanDelete()
		{
			this.VerifyCanModify();

			if (!this.AllowDeleteResolved)
				throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidOperationBasedOnTaskAndProjectPermissions", "Delete", this));

			Project project = this.Project;

			if (this.IsProjectRoot)
			{
				if (project != null && !project.FireTaskWarningEvent(this, ProjectTaskWarningType.DeleteRootTask))
					return false;

				throw new ProjectInvalidOperationException(Project.GetString("LE_CannotDeleteProjectSummaryTask"));
			}

			if (this.IsSummary && project != null && !project.FireTaskWarningEvent(this, ProjectTaskWarningType.DeleteSummaryTask))
				return false;

			return true;
		}
		#endregion // VerifyCanDelete

		#region VerifyCanModify

		internal void VerifyCanModify()
		{
			if (this.IsLocked)
				throw new InvalidOperationException(Project.GetString("LE_CannotModifyLockedTask"));
		}
		#endregion // VerifyCanModify
	
		#region VerifyChildIndexes

		private void VerifyChildIndexes()
		{
			int count = this._tasks.Count;
			for (int i = count - 1; i >= 0; i--)
			{
				// set Index directly instead of indirectly verifying it thru the getter
				this._tasks[i].Index = i;
			}
		}
		#endregion // VerifyChildIndexes

		#region VerifyOutlineLevel
		private void VerifyOutlineLevel()
		{
			if (!this.GetFlag(InternalFlags.OutlineLevelNeedsVerification) ||
				this.GetFlag(InternalFlags.RepositioningTask) ||
				this.IsInitializingData)
				return;

			int indentLevel = this._parent == null ? 0 : this._parent.OutlineLevel + 1;

			this.InitializeOutlineLevel(indentLevel);
		} 
		#endregion // VerifyOutlineLevel

		#region VerifyPendingTasks

		private static void VerifyPendingTasks()
		{
			VerifyPendingTasksImpl();

			if ( _sharedDeferredOperation != null )
				_sharedDeferredOperation.CancelPendingOperation();

			VerifyPendingTasksImpl();
		}

		private static void VerifyPendingTasksImpl()
		{
			if ( _pendingTasks == null )
				return;

			var pendingTasks = _pendingTasks.ToArray();
			_pendingTasks.Clear();

			foreach ( ProjectTask task in pendingTasks )
			{
				// Skip removed tasks
				if ( task == null )
					continue;

				task.EvaluateDirtyProperties();
			}
		}
		#endregion VerifyPendingTasks

		#region VerifyPlaceholder
		private void VerifyPlaceholder()
		{
			// Ignore calls to this method during load/init
			if (this.IsInitializingData)
				return;
			
			this.SetNotificationFlag( InternalFlags.IsPlaceholder,
				this._manualDuration.Type != ManualValueType.Value ||
				this._manualStart.Type != ManualValueType.Value ||
				this.ManualFinishType != ManualValueType.Value );
		} 
		#endregion // VerifyPlaceholder

		#region VerifySummary
		internal void VerifySummary()
		{
			bool wasSummary = this.IsSummary;

			this.IsSummary = (this._tasks != null && this._tasks.Count > 0) || this.IsProjectRoot;

			Project project = this.Project;

			if ( wasSummary != this.IsSummary && project != null )
			{
				if ( this.IsSummary )
				{
					// Summary tasks should have start no earlier than/finish no later than constraints
					if (this.ConstraintType != ProjectTaskConstraintType.StartNoEarlierThan &&
						this.ConstraintType != ProjectTaskConstraintType.FinishNoLaterThan)
						this.ConstraintType = project.DefaultTaskConstraintType;
				}
				else
				{
					if (!this.IsManual)
						this.ManualDuration = (ManualProjectDuration)project.CreateDefaultDuration(this.DurationFormat, this.IsEstimated);
				}
			}
		}
		#endregion // VerifySummary	
    
		#endregion // Internal Implementation Methods

		#endregion // Methods

        #region Helper Methods

		#region WalkUpAncestorChain

		internal void WalkUpAncestorChain(Action<ProjectTask> ancestorCallback)
		{
			for (ProjectTask task = this.Parent; null != task && !task.IsProjectRoot; task = task.Parent)
			{
				ancestorCallback.Invoke(task);
			}
		}
		#endregion // WalkUpAncestorChain

		#region CreateDateHelper

		private static GetSetDatePropertyHelper<ProjectTask> CreateDateHelper(ProjectTaskDateProperty property)
		{
			switch (property)
			{
				case (ProjectTaskDateProperty.CalculatedStart):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.CalculatedStart, (p, d) => p.CalculatedStart = d, true);
				case (ProjectTaskDateProperty.CalculatedFinish):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.CalculatedFinish, (p, d) => p.CalculatedFinish = d, true);
				case (ProjectTaskDateProperty.CompleteThrough):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.CompleteThrough, (p, d) => p.CompleteThrough = d, true);
				case (ProjectTaskDateProperty.EarlyStart):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.EarlyStart, (p, d) => p.EarlyStart = d, true);
				case (ProjectTaskDateProperty.EarlyFinish):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.EarlyFinish, (p, d) => p.EarlyFinish = d, true);
				case (ProjectTaskDateProperty.LateStart):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.LateStart, (p, d) => p.LateStart = d, true);
				case (ProjectTaskDateProperty.LateFinish):
					return new GetSetDatePropertyHelper<ProjectTask>((t) => t.LateFinish, (p, d) => p.LateFinish = d, true);
			}
			return null;
		}
		#endregion // CreateDateHelper

		#region CreateInternalFlagNamesMap

		private static Dictionary<InternalFlags, string> CreateInternalFlagNamesMap()
		{
			var map = new Dictionary<InternalFlags, string>();
			foreach (var value in ScheduleUtilities.GetEnumValues<InternalFlags>())
				map[value] = value.ToString();

			return map;
		}

		#endregion //CreateInternalFlagNamesMap

		#region CreateTransaction

		internal ITransaction CreateTransaction( bool willPerformSyncUpdates = true )
		{
			// If we are in a transaction we create a nested transaction so other changes are ignored.
			if ( null != _currentTransaction )
				return new NestedTransaction( _currentTransaction );

			Project project = this.Project;
			if ( !willPerformSyncUpdates )
			{
				if ( null == project || !project.IsRecalculating )
					return NestedTransaction.Empty;
			}

			if (this.GetFlag(InternalFlags.IsLoadingData))
				return NestedTransaction.Empty;

			if ( this.IsInitializingData )
				return NestedTransaction.Empty;

			ITransaction transaction = this.Project.CreateTransaction();

			if ( transaction.OnTaskChanging( this ) )
			{
				// Store it so we'll reuse it later.
				_currentTransaction = transaction.RootTransaction;
			}
			
			return transaction;
		}
		#endregion // CreateTransaction

		#region EndEditHelper

		private bool EndEditHelper(bool cancelEdit)
		{
			IPropertyStorage<ProjectTask, int> editData = this.BeginEditData;
			if (null == editData)
				return false;

			if (cancelEdit)
				StorageProps.Info.Instance.CopyValuesHelper(this, editData, StorageProps.Info.Instance._defaultStorage, true);

			IPropertyStorage<ProjectTask, int> origStorage = editData.GetValue<IPropertyStorage<ProjectTask, int>>(this, StorageProps.BeginEditData_OrigStorage);
			if (null != origStorage)
				_storage = origStorage;

			if (!cancelEdit)
				StorageProps.Info.Instance.CopyValuesHelper(this, StorageProps.Info.Instance._defaultStorage, _storage, false);

			this.BeginEditData = null;
			return true;
		}
		#endregion // EndEditHelper

		#region InitializeTask

		private void InitializeTask()
		{
			Project project = this.Project;
			if (project == null || project.RootTask == null)
				return;

			if (project.IsInitializingData)
			{
				project.InitializeTasksAfterProjectInitialization = true;
				this.SetFlag(InternalFlags.InitializeTaskAfterProjectInitialization, true);
				return;
			}

			bool wasPreventingSynchronization = this.PreventValueSynchronization;
			try
			{
				this.PreventValueSynchronization = true;

				if (!this.GetFlag(InternalFlags.ConstraintTypeHasBeenSet))
				{
					if (!this.ConstraintDate.HasValue)
						this.SetConstraintTypeInternal(project.DefaultTaskConstraintType, true);
					else
						this.SetConstraintTypeInternal(project.IsScheduledFromStart
							? ProjectTaskConstraintType.StartNoEarlierThan
							: ProjectTaskConstraintType.FinishNoLaterThan, true);
				}

				_valueSynchronizer = new TaskValueSynchronizer(this, project, null, true);
				_valueSynchronizer.SynchronizeAllValues();
				_valueSynchronizer = null;
			}
			finally
			{
				this.PreventValueSynchronization = wasPreventingSynchronization;
			}

			this.VerifyPlaceholder();
		}
		#endregion // InitializeTask

        #region IsManualTextAllowed

		// We skip this if we are still initializing since the manual format could depend on a setting
		// which we have yet to read in.
		//
		private bool IsManualTextAllowed(ProjectTaskProperty property)
		{
			if (this.IsInitializingData)
				return true;

			return ProjectUtilities.IsEditingAllowed(this, property);
		}
		#endregion // IsManualTextAllowed

		#region LogInvalidManualText

		// Log diagnostic messages when manual text is being specified for a property for which there 
		// is no possible mapping.
		// 
		private void LogInvalidManualText( string manualProperty, ProjectTaskProperty mappedProperty,
			string manualValue )
		{
			if ( Debugger.IsAttached && Debugger.IsLogging( ) )
				Debugger.Log( 20, "Global",
					Project.GetString( "LE_Diagnostics_ManualTextWithoutMapping", manualProperty, manualValue, mappedProperty ) );
		}
		#endregion // LogInvalidManualText

		#region RequestDelayedVerification

		private static void RequestDelayedVerification( ProjectTask task )
		{
			if ( _sharedDeferredOperation == null )
				_sharedDeferredOperation = new DeferredOperation( VerifyPendingTasks );

			if ( _pendingTasks == null )
				_pendingTasks = new WeakSet<ProjectTask>();

			if ( _pendingTasks.Add( task ) )
				_sharedDeferredOperation.StartAsyncOperation();
		}
		#endregion RequestDelayedVerification	
    
		#region ResolveTaskSetting

		private bool ResolveTaskSetting( Func<ProjectTaskSettings, bool?> settingGetter )
		{
			return this.ResolveTaskSetting( settingGetter, true, false );
		}

		private AllowDragSummaryTask ResolveTaskSetting( Func<ProjectTaskSettings, AllowDragSummaryTask?> settingGetter )
		{
			return this.ResolveTaskSetting( settingGetter, AllowDragSummaryTask.ManualOnly, AllowDragSummaryTask.Never );
		}

		private T ResolveTaskSetting<T>( 
			Func<ProjectTaskSettings, T?> settingGetter, T defaultValue, T readonlyValue )
			where T : struct
		{
			Project project = this.Project;
			if ( null != project && project.IsReadOnly )
				return readonlyValue;

			// First get the task specific override.
			ProjectTaskSettings taskSettings = this.Settings;
			if ( null != taskSettings )
			{
				var val = settingGetter( taskSettings );
				if ( val != null )
					return val.Value;
			}

			// If a task specific override is not specified then get the project level settings.
			if ( null != project )
			{
				taskSettings = project.TaskSettings;
				if ( null != taskSettings )
				{
					var val = settingGetter( taskSettings );
					if ( val != null )
						return val.Value;
				}
			}

			return defaultValue;
		}
		#endregion // ResolveTaskSetting	

		#region EvaluateDirtyProperties

		private void EvaluateDirtyProperties()
		{
			bool wasProcessingDirtyProps = this.GetFlag( InternalFlags.ProcessingDirtyProps );
			this.SetFlag( InternalFlags.ProcessingDirtyProps, true );

			try
			{
				if ( (_dirtyProperties & PendingChangeFlags.Id) != 0 )
				{
					_dirtyProperties &= ~PendingChangeFlags.Id;

					if ( _predecessors != null )
						_predecessors.OnIdChanged();

					if ( _successors != null )
						_successors.OnIdChanged();
				}
			}
			finally
			{
				this.SetFlag( InternalFlags.ProcessingDirtyProps, wasProcessingDirtyProps );
			}

			if ( _dirtyProperties != PendingChangeFlags.None )
				ProjectTask.RequestDelayedVerification( this );
		}
		#endregion EvaluateDirtyProperties

		#region SetLoadDataFlags

        private InternalFlags SetLoadDataFlags()
        {
            const InternalFlags flagsMask = InternalFlags.IsPropertyBeingSetInternally
                | InternalFlags.PreventValueSynchronization
                | InternalFlags.IsLoadingData;

            InternalFlags origFlags = ~_flags & flagsMask;

            _flags |= flagsMask;

            return origFlags;
        }

        private void RestoreLoadDataFlags(InternalFlags origFlagsComplement)
        {
            _flags ^= origFlagsComplement;
        }
        #endregion // SetLoadDataFlags	
    
		#endregion // Helper Methods

        #region Classes

        #region TaskInitializationHelper

        internal class TaskInitializationHelper
        {
            private ProjectTask _rootTask;
            private bool _hasRemovedResources;
            private bool _hasRenamedResources;
            private bool _removeInvalidLinks;
            private bool _initializeTasks;
            private bool _verifyInvalidLinks;
            private ICollection<string> _currentResources;

            private List<DataErrorInfo> _errors;
            private ReadOnlyCollection<DataErrorInfo> _readOnlyErrors;

            internal TaskInitializationHelper( ProjectTask rootTask, bool hasRemovedResources, bool hasRenamedResources, ICollection<string> currentResources, bool removeInvalidLinks, bool verifyInvalidLinks, bool initializeTasks )
            {
                CoreUtilities.ValidateNotNull( rootTask );

                this._errors = new List<DataErrorInfo>();
                this._readOnlyErrors = new ReadOnlyCollection<DataErrorInfo>( _errors );

                this._rootTask = rootTask;
                this._hasRemovedResources = hasRemovedResources;
				this._hasRenamedResources = hasRenamedResources;
                this._removeInvalidLinks = removeInvalidLinks;
                this._currentResources = currentResources;
                this._verifyInvalidLinks = verifyInvalidLinks;
                this._initializeTasks = initializeTasks;
            }

            internal ReadOnlyCollection<DataErrorInfo> Errors
            {
                get { return this._readOnlyErrors; }
            }

            internal void Invoke()
            {
                this._errors.Clear();

                if ( this._hasRemovedResources || this._hasRenamedResources || this._initializeTasks || this._verifyInvalidLinks || this._removeInvalidLinks)
                    this.PerformInitialPass( this._rootTask );

                if ( this._verifyInvalidLinks )
                    this.PerformSecondPass( this._rootTask );
            }

            private void AddError( string errorMessage, object context, ErrorSeverity severity = ErrorSeverity.Error )
            {
                DataErrorInfo dataError = new DataErrorInfo( errorMessage );
                dataError.Context = context;
                dataError.Severity = severity;

                _errors.Add( dataError );
            }

            private void PerformInitialPass( ProjectTask task )
            {
                // the assignments to resources that are no longer in the project are dropped
                if ( _hasRemovedResources && task._resources != null )
                    task.OnProjectResourcesRemoved( task._resources.Select( r => r.ResourceId ).Except( _currentResources ).ToList() );

				if (_hasRenamedResources)
					task.OnResourceNameChanged();

                if ( this._removeInvalidLinks )
                    task.RemoveInvalidLinks( );

                if ( this._initializeTasks && task.GetFlag( InternalFlags.InitializeTaskAfterProjectInitialization ) )
                    task.InitializeTask();

                if ( this._verifyInvalidLinks || task.GetFlag( InternalFlags.OutlineLevelNeedsVerification ) )
                    task.VerifyOutlineLevel( );

				if (task.HasTasks)
				{
                    foreach ( ProjectTask childTask in task.Tasks )
                        this.PerformInitialPass( childTask );
                }
            }

            private void PerformSecondPass( ProjectTask task )
            {
                ProjectTaskDependencyCollection deps = task.GetDependenciesIfAllocated( true );
                if ( null != deps && deps.Count > 0 )
                {
                    bool isParentTask = task.IsSummary;
                    int outlineLevel = task.OutlineLevel;

                    foreach ( ProjectTaskDependency dependency in deps )
                    {
                        ProjectTask fromTask = dependency.From;
                        ProjectTask toTask = task;

                        if ( isParentTask )
                        {
                            if ( !ProjectTaskDependencyCollection.IsValidSummaryPredecessorLink( dependency ) )
                                AddError( Project.GetString( "IsValidSummaryPredecessorLink" ), dependency );
                        }
                        else if ( !fromTask.IsSummary )
                            continue;

                        if ( fromTask.OutlineLevel != outlineLevel )
                        {
                            if ( outlineLevel < fromTask.OutlineLevel )
                                CoreUtilities.Swap( ref fromTask, ref toTask );

                            int count = toTask.OutlineLevel - fromTask.OutlineLevel;
                            for ( int i = count; i > 0; i-- )
                            {
                                toTask = toTask.Parent;

                                if ( toTask == fromTask )
                                    AddError( Project.GetString( "LE_InvalidLinkToDescendantTask" ), dependency );
                            }
                        }
                    }
                }

                if ( task.HasTasks )
                {
                    foreach ( ProjectTask childTask in task.Tasks )
                    {
                        this.PerformSecondPass( childTask );
                    }
                }
            }
        }

        #endregion // TaskInitializationHelper

		#region Transaction class

		private class Transaction : ITransaction, IDisposable
		{
			private ProjectTask _task;

			private bool _isCancelled;
			private bool _isCommitted;
			private bool _isFinalizingTasks;

			public Transaction()
			{
			}

			public void Dispose()
			{
				if ( _task == null )
					return;

				using ( _task.SuspendCollectionViewReset( ) )
				{
					_isFinalizingTasks = true;
				
					if ( IsCancelledResolved)
						_task.CancelEdit();
					else
						_task.EndEdit();

					_task.OnTransactionClosed( );
					_task = null;

					_isFinalizingTasks = false;
				}
			}

			void ITransaction.Cancel()
			{
				_isCancelled = true;
			}

			void ITransaction.Commit()
			{
				_isCommitted = true;
			}

			bool ITransaction.OnTaskChanging( ProjectTask task  )
			{
				if ( _isFinalizingTasks || _task != null )
					return false;

				// BeginEdit returns false if the task is already being edited.
				if ( !task.BeginEdit() )
					return false;

				_task = task;

				return true;
			}

			bool ITransaction.IsCancelling
			{
				get { return _isFinalizingTasks && IsCancelledResolved; }
			}

			ITransaction ITransaction.RootTransaction
			{
				get { return this; }
			}

			private bool IsCancelledResolved
			{
				get { return _isCancelled || !_isCommitted; }
			}
		}
		#endregion // Transaction class

		#endregion // Classes

        #region Internal flags

        [Flags]
        private enum InternalFlags
        {
            IsEstimated = 0x00000001,
            IsPlaceholder = 0x00000002,
            IsManual = 0x00000004,
            IsMilestone = 0x00000008,
            IsBarHidden = 0x00000010,
            Rollup = 0x00000020,
            IsMarked = 0x00000040,
            IsActive = 0x00000080,
            IsSummary = 0x00000100,
            NeedsVerification = 0x00000200,
            ProcessingDirtyProps = 0x00000400,
            RepositioningTask = 0x00000800,
            IsExpanded = 0x00001000,
            IsCritical = 0x00002000,
            EffortDriven = 0x00004000,
			ConstraintTypeHasBeenSet = 0x00008000,
			IsPropertyBeingSetInternally = 0x00010000,
			PreventValueSynchronization = 0x00020000,
			InitializeTaskAfterProjectInitialization = 0x00040000,
			IsMilestoneHasBeenSet = 0x00080000,
			OutlineLevelNeedsVerification = 0x00100000,
			IsLocked = 0x00200000,
			IsAutoLeafOutsideProjectBounds = 0x00400000,
			IsLoadingData = 0x00800000,
			HadSchedulingConflictOnPreviousScheduling = 0x01000000,
			IsEstimatedHasBeenSet = 0x02000000,

        }

		[Flags]
		private enum PendingChangeFlags
		{
			None = 0,
			Id = 0x001,
		}
        #endregion // Internal flags

		#region IProjectTask Members

		int? IProjectTask.Id { get { return this.Id; } }

		bool IProjectTask.IsReadOnly { get { return false; } }

		IEnumerable<IProjectTask> IProjectTask.Tasks
		{
			get { return this.Tasks; }
		}

		#endregion // IProjectTask Members
	
	}
}
