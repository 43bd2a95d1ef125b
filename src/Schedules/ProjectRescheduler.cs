using System;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Responsible for rescheduling Projects and their Tasks.
	/// </summary>
	internal class ProjectRescheduler
	{
		#region TaskTimeZonePair Private Struct

		private struct TaskTimeZonePair
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="TaskTimeZonePair"/> type.
			/// </summary>
			/// <param name="task">The <see cref="ProjectTask"/> to be paired in the key.</param>
			/// <param name="timeZoneToken">The <see cref="TimeZoneToken"/> to be paired in the key.</param>
			public TaskTimeZonePair(ProjectTask task, TimeZoneToken timeZoneToken)
			{
				this.Task = task;
				this.TimeZoneToken = timeZoneToken;
			}

			/// <summary>
			/// The <see cref="ProjectTask"/> that is paired in this key.
			/// </summary>
			public readonly ProjectTask Task;

			/// <summary>
			/// The <see cref="TimeZoneToken"/> that is paired in this key.
			/// </summary>
			public readonly TimeZoneToken TimeZoneToken;

			/// <summary>
			/// Determines whether a given <see cref="Object"/> is equal to this key.
			/// </summary>
			/// <param name="obj">The other <see cref="Object"/> to check.</param>
			/// <returns>True, if the given <see cref="Object"/> is equal to this key; otherwise false.</returns>
			public override bool Equals(object obj)
			{
				TaskTimeZonePair? other = obj as TaskTimeZonePair?;

				if (!other.HasValue)
					return false;

				return
					ReferenceEquals(this.Task, other.GetValueOrDefault().Task) &&
					ReferenceEquals(this.TimeZoneToken, other.GetValueOrDefault().TimeZoneToken);
			}

			/// <summary>
			/// Gets a hash code for this key.
			/// </summary>
			/// <returns>A hash code.</returns>
			public override int GetHashCode()
			{
				int hashCode = this.Task.GetHashCode();

				if (this.TimeZoneToken != null)
					hashCode ^= this.TimeZoneToken.GetHashCode();

				return hashCode;
			}
		}

		#endregion // TaskTimeZonePair Private Struct

		#region ResolvedManualValues Private Struct

		private struct ResolvedManualValues
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ResolvedManualValues"/> type.
			/// </summary>
			/// <param name="duration">The resolved <see cref="ProjectDuration"/> for a given task.</param>
			/// <param name="start">The resolved start <see cref="DateTime"/> for a given task.</param>
			/// <param name="finish">The resolved finish <see cref="DateTime"/> for a given task.</param>
			public ResolvedManualValues(ProjectDuration duration, DateTime? start, DateTime? finish)
			{
				this.Duration = duration;
				this.Start = start;
				this.Finish = finish;
			}

			/// <summary>
			/// The resolved <see cref="ProjectDuration"/> for a given task.
			/// </summary>
			public readonly ProjectDuration Duration;

			/// <summary>
			/// The resolved start <see cref="DateTime"/> for a given task.
			/// </summary>
			public readonly DateTime? Start;

			/// <summary>
			/// The resolved finish <see cref="DateTime"/> for a given task.
			/// </summary>
			public readonly DateTime? Finish;

			/// <summary>
			/// Determines whether a given <see cref="Object"/> is equal to this value.
			/// </summary>
			/// <param name="obj">The other <see cref="Object"/> to check.</param>
			/// <returns>True, if the given <see cref="Object"/> is equal to this value; otherwise false.</returns>
			public override bool Equals(object obj)
			{
				ResolvedManualValues? other = obj as ResolvedManualValues?;

				if (!other.HasValue)
					return false;

				return
					this.Duration == other.GetValueOrDefault().Duration &&
					this.Start == other.GetValueOrDefault().Start &&
					this.Finish == other.GetValueOrDefault().Finish;
			}

			/// <summary>
			/// Gets a hash code for this value.
			/// </summary>
			/// <returns>A hash code.</returns>
			public override int GetHashCode()
			{
				return
					this.Duration.GetHashCode() ^
					this.Start.GetHashCode() ^
					this.Finish.GetHashCode();
			}
		}

		#endregion // ResolvedManualValues Private Struct

		#region ConflictResolutionMode Private Enum

		private enum ConflictResolutionMode
		{
			/// <summary>
			/// Do not prompt user and do not allow start and finish date to cross over.
			/// </summary>
			Ignore,
			/// <summary>
			/// Do not prompt the user but allow start and finish date to cross over.
			/// </summary>
			IgnoreAndAllowCrossover,
			/// <summary>
			/// Prompt the user but do not allow start and finish date to cross over.
			/// </summary>
			Prompt,
			/// <summary>
			/// Prompt the user and allow start and finish date to cross over.
			/// </summary>
			PromptAndAllowCrossover
		}

		#endregion // ConflictResolutionMode Private Enum

		#region Private Members

		private readonly Dictionary<TaskTimeZonePair, ResolvedManualValues> _cachedResolvedManualValues;
		private Dictionary<ProjectTask, Tuple<ProjectTaskConstraintType, DateTime?>> _constraintsByTask;
		private TimeSpan _criticalSlackLimitDuration;
		private DateTime? _earliestTaskStart;
		private bool _isCanceled;
		private bool _isInSecondReschedule;
		private DateTime? _latestTaskFinish;
		private Project _project;
		private bool _requiresSecondReschedule;
		private ProjectSettings _settings;
		private bool _shouldCalculateAgain;
		private bool _shouldCalculateForRespectLinks;
		private bool _shouldCancelTransaction;
		private HashSet<ProjectTask> _tasksCurrentlyInConflict;
		private HashSet<ProjectTask> _tasksPreviouslyInConflict;

		#endregion // Private Members

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectRescheduler"/> type.
		/// </summary>
		/// <param name="project">The <see cref="Project"/> to be rescheduled.</param>
		public ProjectRescheduler(Project project)
		{
			_project = project;

			_settings = _project.SettingsResolved;

			_cachedResolvedManualValues = new Dictionary<TaskTimeZonePair,ResolvedManualValues>();

			_criticalSlackLimitDuration = _project.CreateDurationFromFormatUnits(_project.SettingsResolved.CriticalSlackLimit, ProjectDurationFormat.Days).Duration;

			_constraintsByTask = new Dictionary<ProjectTask, Tuple<ProjectTaskConstraintType, DateTime?>>();

			_tasksCurrentlyInConflict = new HashSet<ProjectTask>();
			_tasksPreviouslyInConflict = new HashSet<ProjectTask>();
		}

		#endregion // Constructor

		#region Public Static Methods

		/// <summary>
		/// Determines if the <see cref="ProjectRescheduler"/> handles changes to a <see cref="ProjectTask"/> with a given property name.
		/// </summary>
		/// <param name="propertyName">The property name to query.</param>
		/// <returns>True, if the <see cref="ProjectRescheduler"/> handles changes for the given property; otherwise false.</returns>
		public static bool DoesHandleTaskChanges(string propertyName)
		{
			switch (propertyName)
			{
				case "Deadline":
				case "IsActive":
				case "Parent":
					return true;

				default:
					return TaskValueSynchronizer.DoesHandleChanges(propertyName);
			}
		}

		#endregion // Public Static Methods

		#region Public Methods

		/// <summary>
		/// Reschedules the <see cref="Project"/> for which it was created.
		/// </summary>
		public void Reschedule()
		{
			this.RescheduleHelper();

			if (_isCanceled)
				return;

			if (_requiresSecondReschedule)
			{
				_isInSecondReschedule = true;
				this.RescheduleHelper();
			}
		}

		#endregion // Public Methods

		#region Private Methods

		private void RescheduleHelper()
		{
			List<ProjectTask> tasksInTopologicalOrder = TaskDependencyGraph.TopologicalSort(_project.RootTask, _project.IsScheduledFromStart);
			for (int i = 0; !_isCanceled && i < tasksInTopologicalOrder.Count; i++)
				this.PerformForwardPassOnTask(tasksInTopologicalOrder[i]);

			if (_isCanceled)
				return;

			if (_project.IsScheduledFromStart)
			{
				var finish = _latestTaskFinish ?? _project.GetLocal(ProjectDateProperty.Start, _project.CalculationTimeZoneToken);
				_project.SetLocalInternal(ProjectDateProperty.Finish, _project.CalculationTimeZoneToken, finish);
			}
			else
			{
				var start = _earliestTaskStart ?? _project.GetLocal(ProjectDateProperty.Finish, _project.CalculationTimeZoneToken);
				_project.SetLocalInternal(ProjectDateProperty.Start, _project.CalculationTimeZoneToken, start);
			}

			tasksInTopologicalOrder = TaskDependencyGraph.TopologicalSort(_project.RootTask, !_project.IsScheduledFromStart);
			for (int i = 0; !_isCanceled && i < tasksInTopologicalOrder.Count; i++)
				this.PerformBacktrackPassOnTask(tasksInTopologicalOrder[i]);

			if (_isCanceled)
				return;

			if (!_requiresSecondReschedule || _isInSecondReschedule)
			{
				for (int i = 0; !_isCanceled && i < tasksInTopologicalOrder.Count; i++)
					this.FinalizeTask(tasksInTopologicalOrder[i]);
			}
		}

		/// <summary>
		/// Calculates the scheduled values for a given <see cref="ProjectTask"/> and its ancestors based on its values.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to calculate.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		private void CalculateScheduledValues(ProjectTask task, TimeZoneToken token)
		{
			var constraint			= this.GetConstraint		(task, token);

			DateTime calculatedStart, calculatedFinish, scheduledStart, scheduledFinish;
			
			if (_project.IsScheduledFromStart)
			{
				this.GetScheduledValues			(task, token, true, out scheduledStart, out scheduledFinish, out calculatedStart, out calculatedFinish);

				if (constraint.Item1 == ProjectTaskConstraintType.AsLateAsPossible)
				{
					var lateStart			= task.GetLocal(ProjectTaskDateProperty.LateStart, token).Value;
					
					if (scheduledStart < lateStart)
						this.GetScheduledValues		(task, token, false, out scheduledStart, out scheduledFinish, out calculatedStart, out calculatedFinish);
				}
			}
			else
			{
				this.GetScheduledValues			(task, token, false, out scheduledStart, out scheduledFinish, out calculatedStart, out calculatedFinish);
				
				if (constraint.Item1 == ProjectTaskConstraintType.AsSoonAsPossible)
				{
					var earlyStart			= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token).Value;

					if (earlyStart < scheduledStart)
						this.GetScheduledValues		(task, token, true, out scheduledStart, out scheduledFinish, out calculatedStart, out calculatedFinish);
				}
			}
				 
			task.SetLocalInternal					(ProjectTaskDateProperty.CalculatedStart, token, calculatedStart);
			task.SetLocalInternal					(ProjectTaskDateProperty.CalculatedFinish, token, calculatedFinish);
			task.SetLocalInternal					(ProjectTaskDateProperty.ScheduledStart, token, scheduledStart);
			task.SetLocalInternal					(ProjectTaskDateProperty.ScheduledFinish, token, scheduledFinish);
		}
		
		/// <summary>
		/// Constrains the values for a given <see cref="ProjectTask"/> and all of its ancestors using multiple critical paths.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to constrain values for.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		private void ConstrainValuesForMCP(ProjectTask task, TimeZoneToken token)
		{
			if (task.ActualFinish != null)
				return;

			if (_project.IsScheduledFromStart && task.Deadline != null)
				return;

			bool isEndOfIndependentNetwork = true;

			if (_project.IsScheduledFromStart)
			{
				task.IterateCurrentAndAncestorDependencies
				(
					false,
					dependency =>
					{
						if (dependency.Link == ProjectTaskLinkType.FinishToFinish || dependency.Link == ProjectTaskLinkType.FinishToStart)
						{
							ProjectTask successor = dependency.To;
							if (successor.IsActiveResolved && successor.ActualFinish == null)
							{
								isEndOfIndependentNetwork = false;
								return false;
							}
						}
						return true;
					}
				);
			}
			else
			{
				task.IterateCurrentAndAncestorDependencies
				(
					true,
					dependency =>
					{
						if (dependency.Link == ProjectTaskLinkType.FinishToStart || dependency.Link == ProjectTaskLinkType.StartToStart)
						{
							ProjectTask from = dependency.From;
							if (from.IsActiveResolved && from.ActualFinish == null)
							{
								isEndOfIndependentNetwork = false;
								return false;
							}
						}
						return true;
					}
				);
			}

			if (isEndOfIndependentNetwork)
			{
				var earlyFinish			                = task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token).Value;
				var lateFinish			                = task.GetLocal(ProjectTaskDateProperty.LateFinish, token).Value;

				if (earlyFinish < lateFinish)
				{
					var lateStart						= task.GetLocal(ProjectTaskDateProperty.LateStart, token).Value;
					var taskConstraint					= this.GetConstraint(task, token);

					switch (taskConstraint.Item1)
					{
						case ProjectTaskConstraintType.MustFinishOn:
							break;
						
						// AS_SOON_AS_POSSIBLE
						case ProjectTaskConstraintType.AsSoonAsPossible:
							this.UpdateLateFinishMin(task, token, earlyFinish, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;

						// FINISH_AS_LATE_AS_POSSIBLE
						case ProjectTaskConstraintType.AsLateAsPossible:
							if (task.ActualStart != null)
								this.UpdateLateFinish(task, token, earlyFinish, ConflictResolutionMode.IgnoreAndAllowCrossover);
							else
							{
								lateFinish					= _project.DateCalculator.Add(lateStart, task.ScheduledDuration, task, true, false).Value;
								this.UpdateLateFinish		(task, token, lateFinish, ConflictResolutionMode.IgnoreAndAllowCrossover);

								if (_project.IsScheduledFromStart == false)
								{
									task.SetLocalInternal	(ProjectTaskDateProperty.EarlyStart, token, lateStart);
									task.SetLocalInternal	(ProjectTaskDateProperty.EarlyFinish, token, lateFinish);
								}
							}
							break;

						// MUST_START_ON
						case ProjectTaskConstraintType.MustStartOn:
							this.UpdateLateFinish       (task, token, earlyFinish, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
							
						// START_NO_EARLIER_THAN
						// FINISH_NO_EARLIER_THAN
						case ProjectTaskConstraintType.StartNoEarlierThan:
						case ProjectTaskConstraintType.FinishNoEarlierThan:
							if (_project.IsScheduledFromStart == false)
								goto case ProjectTaskConstraintType.MustFinishOn;

							this.UpdateLateFinishMin(task, token, earlyFinish, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;

						// START_NO_LATER_THAN
						case ProjectTaskConstraintType.StartNoLaterThan:
							lateFinish						= _project.DateCalculator.Add(lateStart, task.ScheduledDuration, task, true, false).Value;
							this.UpdateLateFinish			(task, token, lateFinish, ConflictResolutionMode.IgnoreAndAllowCrossover);

							if (_project.IsScheduledFromStart == false)
								this.UpdateEarlyStart		(task, token, lateStart, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;

						// FINISH_NO_LATER_THAN
						case ProjectTaskConstraintType.FinishNoLaterThan:
							if (_project.IsScheduledFromStart == false)
								this.UpdateEarlyStart		(task, token, lateStart, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;

						default:
							break;
					}
				}
			}
		}

		private bool DoesNeedToResolveToWorkingTime(ProjectTask task, DateTime scheduledStart)
		{
			return
				task.ActualStart == null &&
				!task.IsSummary &&
				task.IsManual &&
				!ProjectUtilities.IsElapsed(task.DurationFormat) &&
				_project.DateCalculator.IsWorkingTime(scheduledStart) == false;
		}

		private bool DoTaskAndAncestorConstraintsConflict(ProjectTask task, Dictionary<ProjectTaskConstraintType, KeyValuePair<ProjectTask, DateTime?>> taskAndAncestorConstraints, out ProjectTask conflictingSummaryTask, out bool taskIsInConflict)
		{
			// START_NO_EARLIER_THAN (ES)
			// FINISH_NO_LATER_THAN (LF)
			KeyValuePair<ProjectTask, DateTime?> tempValue;
			
			taskAndAncestorConstraints.TryGetValue(ProjectTaskConstraintType.StartNoEarlierThan, out tempValue);
				KeyValuePair<ProjectTask, DateTime?> esConstraint = tempValue;
			
			taskAndAncestorConstraints.TryGetValue(ProjectTaskConstraintType.FinishNoLaterThan, out tempValue);
				KeyValuePair<ProjectTask, DateTime?> lfConstraint = tempValue;
				
			var esDate = esConstraint.Value;
			var lfDate = lfConstraint.Value;
			
			if (esDate != null || lfDate != null)
			{
				if (esDate != null && lfDate != null && lfDate != null)
				{
					// if there is an ES & LF constraint, and the LF is not null, determine
					// if the ES accounts for the task duration. so if the LF was 9/12 because
					// it's scheduled to finish at 9/12 5:00 and the duration is one hour, then
					// the task would need to start on 9/12 at 4:00. subtract the duration from
					// the lfdate to get this value
					var earliestPossibleStart = _project.DateCalculator.Subtract(lfDate.Value, task.ScheduledDuration, task, true, false).Value;

					// if that calculated start is earlier than the constraint, we have a conflict
					if (earliestPossibleStart < esDate.Value)
					{
						taskIsInConflict		= object.ReferenceEquals(esConstraint.Key, task) || object.ReferenceEquals(lfConstraint.Key, task);
						conflictingSummaryTask	= GetLowestSummaryTask(esConstraint.Key, lfConstraint.Key);
						return true;
					}
				}

				// START_NO_LATER_THAN (LS)
				// FINISH_NO_EARLIER_THAN (FE)
				KeyValuePair<ProjectTask, DateTime?> keyValuePair;
				
				taskAndAncestorConstraints.TryGetValue(ProjectTaskConstraintType.StartNoLaterThan, out keyValuePair);
				KeyValuePair<ProjectTask, DateTime?> lsConstraint = keyValuePair;
					
				taskAndAncestorConstraints.TryGetValue(ProjectTaskConstraintType.FinishNoEarlierThan, out keyValuePair);
				KeyValuePair<ProjectTask, DateTime?> feConstraint = keyValuePair;
				
				// MUST_START_ON (MS)
				taskAndAncestorConstraints.TryGetValue(ProjectTaskConstraintType.MustStartOn, out keyValuePair);
				KeyValuePair<ProjectTask, DateTime?> msConstraint = keyValuePair;

				// MUST_FINISH_ON (MF)
				taskAndAncestorConstraints.TryGetValue(ProjectTaskConstraintType.MustFinishOn, out keyValuePair);
				KeyValuePair<ProjectTask, DateTime?> mfConstraint = keyValuePair;
				
				var lsDate = lsConstraint.Value;
				var feDate = feConstraint.Value;
				var msDate = msConstraint.Value;
				var mfDate = mfConstraint.Value;
					
				// check "ES" constraint
				if (esDate != null)
				{
					// for all of the subsequent conflicts, the start of the constraint must be
					// compared to the ES constraint and not the other constraints, because the 
					// comparison with the LF constraints is covered above
					
					// ES vs. MS
					if (msDate != null && msDate < esDate)
					{
						taskIsInConflict		= object.ReferenceEquals(msConstraint.Key, task) || object.ReferenceEquals(esConstraint.Key, task);
						conflictingSummaryTask	= GetLowestSummaryTask(msConstraint.Key, esConstraint.Key);
						return true;
					}
					// ES vs. MF					
					else if (mfDate != null)
					{
						var calculatedMSDateFromMF			= _project.DateCalculator.Subtract(mfDate.Value, task.ScheduledDuration, task, true, false).Value;

						if (calculatedMSDateFromMF < esDate)
						{
							taskIsInConflict				= object.ReferenceEquals(mfConstraint.Key, task) || object.ReferenceEquals(esConstraint.Key, task);
							conflictingSummaryTask			= GetLowestSummaryTask(mfConstraint.Key, esConstraint.Key);
							return true;
						}
					}
					
					// ES vs. LS
					if (lsDate != null && lsDate < esDate)
					{
						taskIsInConflict		= object.ReferenceEquals(lsConstraint.Key, task) || object.ReferenceEquals(esConstraint.Key, task);
						conflictingSummaryTask	= GetLowestSummaryTask(lsConstraint.Key, esConstraint.Key);
						return true;
					}
				}
					
				// check "LF" constraint
				if (lfDate != null)
				{
					// for all of the subsequent conflicts, the finish of the constraint must be
					// compared to the LF constraint and not the other constraints, because the 
					// comparison with the ES constraints is covered above
					
					// LF vs. MS
					if (msDate != null)
					{
						var calculatedMFDateFromMS			= _project.DateCalculator.Add(msDate.Value, task.ScheduledDuration, task, true, false).Value;

						if (calculatedMFDateFromMS > lfDate)
						{
							taskIsInConflict				= object.ReferenceEquals(msConstraint.Key, task) || object.ReferenceEquals(lfConstraint.Key, task);
							conflictingSummaryTask			= GetLowestSummaryTask(msConstraint.Key, lfConstraint.Key);
							return true;
						}
					}

					// LF vs. MF
					if (mfDate != null && mfDate > lfDate)
					{
						taskIsInConflict        = object.ReferenceEquals(mfConstraint.Key, task) || object.ReferenceEquals(lfConstraint.Key, task);
						conflictingSummaryTask  = GetLowestSummaryTask(mfConstraint.Key, lfConstraint.Key);
						return true;
					}

					// LF vs. FE
					if (feDate != null && feDate > lfDate)
					{
						taskIsInConflict        = object.ReferenceEquals(feConstraint.Key, task) || object.ReferenceEquals(lfConstraint.Key, task);
						conflictingSummaryTask  = GetLowestSummaryTask(feConstraint.Key, lfConstraint.Key);
						return true;
					}
				}
			}

			taskIsInConflict = false;
			conflictingSummaryTask = null;
			return false;
		}

		private void EnforceActualValues(ProjectTask task, TimeZoneToken token)
		{
			var actualStart = task.GetLocal(ProjectTaskDateProperty.ActualStart, token);
			if (actualStart == null)
				return;

			task.SetLocalInternal(ProjectTaskDateProperty.EarlyStart, token, actualStart);
			task.SetLocalInternal(ProjectTaskDateProperty.LateStart, token, actualStart);

			var actualFinish = task.GetLocal(ProjectTaskDateProperty.ActualFinish, token);

			if (actualFinish != null)
			{
				task.SetLocalInternal(ProjectTaskDateProperty.EarlyFinish, token, actualFinish);

				if (task.IsSummary == false ||
					task.IsManual == false)
				{
					task.SetLocalInternal(ProjectTaskDateProperty.LateFinish, token, actualFinish);
				}
			}
			else
			{
				var earlyFinish = _project.DateCalculator.Add(actualStart, task.ScheduledDuration, task, true, false);
				task.SetLocalInternal(ProjectTaskDateProperty.EarlyFinish, token, earlyFinish);

				var lateFinish = task.GetLocal(ProjectTaskDateProperty.LateFinish, token);
				if (lateFinish != null)
					task.SetLocalInternal(ProjectTaskDateProperty.LateFinish, token, ProjectUtilities.Max(earlyFinish, lateFinish));
			}
		}

		private void EnforceConstraints(ProjectTask task, TimeZoneToken token, bool isStrict)
		{
			HashSet<ProjectTask> tempHashset;
			EnforceConstraints(task, token, isStrict, out tempHashset);
		}

		private void EnforceConstraints(ProjectTask task, TimeZoneToken token, bool isStrict, out HashSet<ProjectTask> tasksToIgnoreConstraints)
		{
			tasksToIgnoreConstraints						= null;

			// add a new hashset because some tasks with constraints might be ignored
			// if the constraint conflicts with an existing one
			tasksToIgnoreConstraints						= new HashSet<ProjectTask>();
			this.EnforceConstraintsHelper(task, token, isStrict, tasksToIgnoreConstraints);
		}

		private void EnforceConstraintsHelper(ProjectTask task, TimeZoneToken token, bool isStrict, HashSet<ProjectTask> tasksToIgnoreConstraints)
		{
			Dictionary<ProjectTaskConstraintType, KeyValuePair<ProjectTask, DateTime?>> constraints							= new Dictionary<ProjectTaskConstraintType, KeyValuePair<ProjectTask, DateTime?>>();
			
			this.IterateCurrentAndAncestorConstraints										(task, token, (taskWithConstraint, constraintType, constraintDate) =>
			{
				if (tasksToIgnoreConstraints != null && tasksToIgnoreConstraints.Contains(taskWithConstraint))
					return;
				
				KeyValuePair<ProjectTask, DateTime?> value;
				
				// if we already have the type of constraint (i.e. FINISH_NO_LATER_THAN) as a key in our dictionary, we need to
				// check if it's an "earlier" or a "later" time. if it's the earliest FINISH_NO_LATER_THAN we've seen so far, we'll keep it
				if (constraints.TryGetValue(constraintType, out value))
				{
					// if the stored constraint doesn't have a date, we don't need to update
					if (value.Value != null)
					{
						switch (constraintType)
						{
							// in these cases, keep the later start
							case ProjectTaskConstraintType.StartNoEarlierThan:
								if (value.Value < constraintDate)
									constraints[constraintType] = new KeyValuePair<ProjectTask, DateTime?>(taskWithConstraint, constraintDate);
								break;

							// in these cases, keep the early finish
							case ProjectTaskConstraintType.FinishNoLaterThan:
								if (constraintDate < value.Value)
									constraints[constraintType] = new KeyValuePair<ProjectTask, DateTime?>(taskWithConstraint, constraintDate);
								break;
						}
					}
				}
					
				// if the constraint doesn't exist in the dictionary yet
				else
				{
					constraints.Add(constraintType, new KeyValuePair<ProjectTask, DateTime?>(taskWithConstraint, constraintDate));
				}
			});

			// find what type of conflict, if any, is in play. conflicts
			// can happen between:
			// 1) ancestor constraint vs. task constraint
			// 2) MS constraint vs. LF constraint
			ProjectTask conflictingSummaryTask;
			bool taskIsInConflict;
			if (this.DoTaskAndAncestorConstraintsConflict(task, constraints, out conflictingSummaryTask, out taskIsInConflict))
			{
				// we have a few options here
				// 1) reschedule and constrain this task based on the summary task's constraint
				// 2) ignore the summary task's constraint and place this task based on its dependencies and deadline
				// 3) remove this task's constraint
				// 4) remove the summary task's constraint -- we don't support this
				if (isStrict)
				{
					_isCanceled = true;
					bool shouldCancel;
					if (_project.FireTaskConstraintWarningEvent(conflictingSummaryTask, ProjectTaskConstraintWarningType.ConstraintConflictsWithSubtaskConstraint, true, _project.DefaultTaskConstraintType, null, token, out shouldCancel) == true)
						_shouldCalculateAgain = true;
					else
						_shouldCancelTransaction = true;
					
					return;
				}
				else
				{
					// first check the constraint of the task (rather than the summary)
					// because finish no later than and finish no earlier than seem the same
					// to a user, but they actually conflict
					// here we'll favor the summary constraint in these cases
					var taskConstraint			= this.GetConstraint(task, token);
					var summaryConstraint		= this.GetConstraint(conflictingSummaryTask, token);
					var taskTaskToIgnoreCosntraints = conflictingSummaryTask;
					
					if (taskIsInConflict && 
						summaryConstraint.Item1			== _project.DefaultTaskConstraintTypeWithDate && 
						taskConstraint.Item1			!= _project.DefaultTaskConstraintTypeWithDate)
						taskTaskToIgnoreCosntraints = task;
					
					// add the conflicting task to the list and recursively call this function again
					if (tasksToIgnoreConstraints.Contains(taskTaskToIgnoreCosntraints) == false)
					{
						tasksToIgnoreConstraints.Add(taskTaskToIgnoreCosntraints);
						this.EnforceConstraintsHelper(task, token, isStrict, tasksToIgnoreConstraints);
						return;
					}
				}
			}

			// default is non-strict
			ConflictResolutionMode constraintConflictMode = isStrict ? ConflictResolutionMode.Prompt : ConflictResolutionMode.Ignore;
			
			foreach (var constraint in constraints)
				this.EnforceConstraintsHelper(task, token, constraintConflictMode, constraint.Key, constraint.Value.Value);
		}
		
		private void EnforceConstraintsHelper(ProjectTask task, TimeZoneToken token, ConflictResolutionMode conflictResolutionMode, ProjectTaskConstraintType constraintType, DateTime? constraintDate)
		{
			var projectDeadline									= _project.IsScheduledFromStart == false ? this.GetResolvedProjectFinish(task, token) : default(DateTime?);
			var projectStart									= _project.IsScheduledFromStart ? this.GetResolvedProjectStart(task, token) : default(DateTime?);

			switch (constraintType)
			{
				case ProjectTaskConstraintType.AsSoonAsPossible:
				case ProjectTaskConstraintType.AsLateAsPossible:
					if (_project.IsScheduledFromStart)
						this.UpdateEarlyStartMax        (task, token, ProjectUtilities.Min(projectStart, task.GetLocal(ProjectTaskDateProperty.LateStart, token))!.Value, conflictResolutionMode);
					else if (task.Deadline == null)
						this.UpdateLateFinishMin        (task, token, ProjectUtilities.Max(projectDeadline, task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token))!.Value, conflictResolutionMode);

					break;

				case ProjectTaskConstraintType.MustStartOn:
					if (constraintDate != null)
					{
						if (_project.IsScheduledFromStart == false)
							this.UpdateEarlyStart		(task, token, constraintDate.Value, conflictResolutionMode, true);
						
						this.UpdateLateStart			(task, token, constraintDate.Value, conflictResolutionMode, true);
						var lateFinish					= _project.DateCalculator.Add(constraintDate.Value, task.ScheduledDuration, task, true, true).Value;

						this.UpdateLateFinish			(task, token, lateFinish, conflictResolutionMode, true);
						
						if (_project.IsScheduledFromStart)
							this.UpdateEarlyStart		(task, token, constraintDate.Value, conflictResolutionMode, true);
					}
					
					break;

				case ProjectTaskConstraintType.MustFinishOn:
					if (constraintDate != null)
					{
						if (_project.IsScheduledFromStart == false)
							this.UpdateEarlyFinish		(task, token, constraintDate.Value, conflictResolutionMode, true);
						
						this.UpdateLateFinish			(task, token, constraintDate.Value, conflictResolutionMode, true);
						var lateStart					= _project.DateCalculator.Subtract(constraintDate.Value, task.ScheduledDuration, task, true, true).Value;

						this.UpdateLateStart			(task, token, lateStart, conflictResolutionMode, true);
						
						if (_project.IsScheduledFromStart)
							this.UpdateEarlyFinish		(task, token, constraintDate.Value, conflictResolutionMode, true);
					}

					break;

				case ProjectTaskConstraintType.StartNoLaterThan:
					if (constraintDate != null)
					{
						ProjectDuration validAtDuration		= new ProjectDuration(TimeSpan.Zero, task.DurationFormat, false);
						var constrainedStart				= _project.DateCalculator.Subtract(constraintDate, validAtDuration, task, true, true);
						this.UpdateLateStartMin				(task, token, constrainedStart.Value, conflictResolutionMode, true);
					}
					break;

				case ProjectTaskConstraintType.StartNoEarlierThan:
					if (constraintDate != null)
					{
						ProjectDuration validAtDuration		= new ProjectDuration(TimeSpan.Zero, task.DurationFormat, false);
						var constrainedStart				= _project.DateCalculator.Add(constraintDate, validAtDuration, task, false, true);
						this.UpdateEarlyStartMax			(task, token, constrainedStart.Value, conflictResolutionMode, true);
					}
					break;

				case ProjectTaskConstraintType.FinishNoLaterThan:
					if (constraintDate != null)
					{
						ProjectDuration validAtDuration			= new ProjectDuration(TimeSpan.Zero, task.DurationFormat, false);
						var constrainedFinish					= _project.DateCalculator.Subtract(constraintDate, validAtDuration, task, false, false).Value;
						this.UpdateLateFinishMin				(task, token, constrainedFinish, conflictResolutionMode, false);
						var constrainedStart					= _project.DateCalculator.Subtract(constrainedFinish, task.ScheduledDuration, task, true, true).Value;

						// update the ls based on the lf and the duration of the task
						this.UpdateLateStartMin					(task, token, constrainedStart, conflictResolutionMode, true);
					}
					break;

				case ProjectTaskConstraintType.FinishNoEarlierThan:
					if (constraintDate != null)
					{
						var validAtDuration					= new ProjectDuration(TimeSpan.Zero, task.DurationFormat, false);
						var constrainedFinish				= _project.DateCalculator.Add(constraintDate, validAtDuration, task, true, true).Value;
						this.UpdateEarlyFinishMax			(task, token, constrainedFinish, conflictResolutionMode, true);
					}
					break;
			}
		}
		
		/// <summary>
		/// Enforces dependencies for the <see cref="ProjectTask"/> relative to its successors/predecessors.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to enforce dependencies for.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		/// <param name="isForwardPass">Whether this function call is during the forward pass.</param>
		private void EnforceDependencies(ProjectTask task, TimeZoneToken token, bool isForwardPass)
		{
			bool isSuccessor = _project.IsScheduledFromStart == isForwardPass;

			task.IterateCurrentAndAncestorDependencies
			(
				isSuccessor,
				dependency =>
				{
					if (isSuccessor)
						this.EnforceDependencyOnSuccessor(task, token, dependency, isForwardPass);
					else
						this.EnforceDependencyOnPredecessor(task, token, dependency, isForwardPass);

					return true;
				}
			);
		}

		private void EnforceDependencyOnPredecessor(ProjectTask predecessor, TimeZoneToken token, ProjectTaskDependency dependency, bool isForwardPass)
		{
			var successor									= dependency.To;

			if (successor.IsActiveResolved && successor.ActualFinish == null)
			{
				DateTime? successorCalculatedStart;
				DateTime? successorCalculatedFinish;

				if (successor.ActualStart != null)
				{
					var actualFinish						= successor.GetLocal(ProjectTaskDateProperty.LateFinish, token)!.Value;
					successorCalculatedFinish				= actualFinish;
					successorCalculatedStart				= _project.DateCalculator.Subtract(actualFinish, successor.RemainingDuration, successor, true, false).Value;
				}
				else if (isForwardPass && successor.IsManual && this.GetResolvedManualValues(successor, token, out _, out successorCalculatedStart, out successorCalculatedFinish) == true)
				{
					// no op
				}
				else
				{
					ProjectTaskDateProperty startProperty;
					ProjectTaskDateProperty finishProperty;
					startProperty					= ProjectTaskDateProperty.LateStart;
					finishProperty					= ProjectTaskDateProperty.LateFinish;
					var constraint					= this.GetConstraint(successor, token);

					if (_project.IsScheduledFromStart == false && constraint.Item1 == ProjectTaskConstraintType.AsSoonAsPossible)
					{
						// if this task doesn't have a constraint and this is the back pass,
						// check if we're in the middle of the second reschedule. if yes, then
						// we need to use the scheduled values for this calculation since we determined
						// in the second reschedule that this predecessor task would determine the 
						// successor's late start/finish which is actually incorrect.
						// otherwise, we need to run the second reschedule since we just calculate that
						// this predecessor task needs to change its start/finish based on its relation
						// to its successor
						if (_isInSecondReschedule)
						{
							startProperty				= ProjectTaskDateProperty.ScheduledStart;
							finishProperty				= ProjectTaskDateProperty.ScheduledFinish;
						}
						else
							_requiresSecondReschedule		= true;
					}

					successorCalculatedStart				= successor.GetLocal(startProperty, token);
					successorCalculatedFinish				= successor.GetLocal(finishProperty, token);

					if (successorCalculatedStart == null || successorCalculatedFinish == null)
						return;

					if (_project.DateCalculator.Subtract(successorCalculatedFinish, successorCalculatedStart, successor, true, true).Value != successor.ScheduledDuration)
						successorCalculatedFinish			= _project.DateCalculator.Add(successorCalculatedStart, successor.ScheduledDuration, successor, true, false).Value;
				}
				
				var lag											= dependency.GetResolvedLag();
				var resolutionMode								= isForwardPass ? ConflictResolutionMode.PromptAndAllowCrossover : ConflictResolutionMode.IgnoreAndAllowCrossover;

				switch (dependency.Link)
				{
					case ProjectTaskLinkType.FinishToStart:
						var lateFinish							= _project.DateCalculator.Subtract(successorCalculatedStart, lag, predecessor, false, false).Value;
						this.UpdateLateFinishMin				(predecessor, token, lateFinish, resolutionMode);
						break;

					case ProjectTaskLinkType.StartToStart:
						var lateStart							= _project.DateCalculator.Subtract(successorCalculatedStart, lag, predecessor, true, false).Value;
						this.UpdateLateStartMin					(predecessor, token, lateStart, resolutionMode);
						break;
						
					case ProjectTaskLinkType.FinishToFinish:
						lateFinish								= _project.DateCalculator.Subtract(successorCalculatedFinish, lag, predecessor, false, false).Value;
						this.UpdateLateFinishMin				(predecessor, token, lateFinish, resolutionMode);
						break;

					case ProjectTaskLinkType.StartToFinish:
						lateStart								= _project.DateCalculator.Subtract(successorCalculatedFinish, lag, predecessor, true, false).Value;
						this.UpdateLateStartMin					(predecessor, token, lateStart, resolutionMode);
						break;
				}
			}
		}

		private void EnforceDependencyOnSuccessor(ProjectTask successor, TimeZoneToken token, ProjectTaskDependency dependency, bool isForwardPass)
		{
			var predecessor									= dependency.From;

			if (predecessor.IsActiveResolved == false)
				return;

			DateTime? predecessorCalculatedStart;
			DateTime? predecessorCalculatedFinish;

			if (isForwardPass && 
				predecessor.IsManual == true &&
				this.GetResolvedManualValues(predecessor, token, out _, out predecessorCalculatedStart, out predecessorCalculatedFinish) == true)
			{
				// no op
			}
			else
			{
				ProjectTaskDateProperty startProperty;
				ProjectTaskDateProperty finishProperty;
				startProperty					= ProjectTaskDateProperty.EarlyStart;
				finishProperty					= ProjectTaskDateProperty.EarlyFinish;
				var constraint					= this.GetConstraint(predecessor, token);

				if (_project.IsScheduledFromStart == true && constraint.Item1 == ProjectTaskConstraintType.AsLateAsPossible)
				{
					// if this task doesn't have a constraint and this is the forward pass,
					// check if we're in the middle of the second reschedule. if yes, then
					// we need to use the scheduled values for this calculation since we determined
					// in the second reschedule that the successor would determine this predecessor
					// task's early start/finish which is actually incorrect.
					// otherwise, we need to run the second reschedule since we just calculate that
					// this successor task needs to change its start/finish based on its relation
					// to its predecessor
					if (_isInSecondReschedule)
					{
						startProperty				= ProjectTaskDateProperty.ScheduledStart;
						finishProperty				= ProjectTaskDateProperty.ScheduledFinish;
					}
					else
						_requiresSecondReschedule		= true;
				}

				predecessorCalculatedStart			= predecessor.GetLocal(startProperty, token);
				predecessorCalculatedFinish			= predecessor.GetLocal(finishProperty, token);
			}
			
			var lag											= dependency.GetResolvedLag();
			var resolutionMode								= isForwardPass ? ConflictResolutionMode.PromptAndAllowCrossover : ConflictResolutionMode.IgnoreAndAllowCrossover;

			switch (dependency.Link)
			{
				case ProjectTaskLinkType.FinishToStart:
					var earlyStart							= _project.DateCalculator.Add(predecessorCalculatedFinish, lag, successor, false, false).Value;
					this.UpdateEarlyStartMax				(successor, token, earlyStart, resolutionMode);
					break;

				case ProjectTaskLinkType.StartToStart:
					var earlyStart2							= _project.DateCalculator.Add(predecessorCalculatedStart, lag, successor, false, false).Value;
					this.UpdateEarlyStartMax				(successor, token, earlyStart2, resolutionMode);
					break;

				case ProjectTaskLinkType.FinishToFinish:
					var earlyFinish1						= _project.DateCalculator.Add(predecessorCalculatedFinish, lag, successor, true, false).Value;
					this.UpdateEarlyFinishMax				(successor, token, earlyFinish1, resolutionMode);
					break;

				case ProjectTaskLinkType.StartToFinish:
					var earlyFinish2						= _project.DateCalculator.Add(predecessorCalculatedStart, lag, successor, true, false).Value;
					this.UpdateEarlyFinishMax				(successor, token, earlyFinish2, resolutionMode);
					break;
			}
		}

		/// <summary>
		/// Handles finalizing the calculations on a <see cref="ProjectTask"/>.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to finalize.</param>
		private void FinalizeTask(ProjectTask task)
		{
			var token							= _project.CalculationTimeZoneToken;

			DateTime? earlyStart				= null,
					  earlyFinish				= null,
					  lateStart					= null,
					  lateFinish				= null,
					  calculatedStart			= null;

			DateTime? calculatedFinish			= null;

			if (task.IsManual)
			{
				this.UpdateManualValues(task, token, ref earlyStart, ref earlyFinish, ref lateStart, ref lateFinish, ref calculatedStart, ref calculatedFinish);
			}

			if (task.ActualStart == null && 
				task.PercentComplete != 0)
			{
				// setting % complete will balance out actual start & finish
				// force this to execute again since actual start & finish changed.
				var percentComplete = task.PercentComplete;
				task.PercentComplete = 0;
				task.PercentComplete = percentComplete;
                _shouldCalculateAgain = true;
			}
			else if (task.ActualFinish == null &&
				task.PercentComplete == 100)
			{
				// setting % complete will balance out actual finish
				// force this to execute again since actual finish changed.
				var percentComplete = task.PercentComplete;
				task.PercentComplete = 0;
				task.PercentComplete = percentComplete;
                _shouldCalculateAgain = true;
			}

			// reset slack props to zero first
			var zero							= new ProjectDuration(TimeSpan.Zero, task.DurationFormat, task.IsEstimated);

			if (task.ActualFinish != null)
			{
				// if there's an ActualFinish, the slacks will all be zero so give them that value
				task.StartSlack							= zero;
				task.FinishSlack						= zero;
				task.TotalSlack							= zero;
				task.FreeSlack							= zero;

				task.IsCritical							= false;
			}
			else
			{
				ProjectDuration startSlack,
								freeSlack,
								finishSlack;
				
				if (earlyStart == null)
					earlyStart							= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token).Value;
				
				if (earlyFinish == null)
					earlyFinish							= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token).Value;
				
				if (lateStart == null)
					lateStart							= task.GetLocal(ProjectTaskDateProperty.LateStart, token).Value;
				
				if (lateFinish == null)
					lateFinish							= task.GetLocal(ProjectTaskDateProperty.LateFinish, token).Value;
				
				if (calculatedStart == null)
					calculatedStart						= task.GetLocal(ProjectTaskDateProperty.CalculatedStart, token).Value;
				
				if (calculatedFinish == null)
					calculatedFinish					= task.GetLocal(ProjectTaskDateProperty.CalculatedFinish, token).Value;

				startSlack								= _project.DateCalculator.Subtract(lateStart, (_project.IsScheduledFromStart == false ? earlyStart : calculatedStart), task, true, false).Value;

				finishSlack								=
					_project.DateCalculator.Subtract
					(
						lateFinish,
						_project.IsScheduledFromStart == false ? earlyFinish : calculatedFinish,
						task,
						false,
						true
					).Value;

				freeSlack								= _project.DateCalculator.Subtract(lateFinish, calculatedFinish, task, false, true).Value;

				// special handling when the actual start is not null
				if (task.ActualStart == null)
				{
					// special case for summary tasks w/o new dates
					// pushing the dependent task back should not
					// cause the summary task to go negative in finish slack
					finishSlack						= ProjectUtilities.Min(finishSlack, startSlack);

					// summary task free slack should never go negative
					freeSlack						= ProjectUtilities.Min(freeSlack, _project.DateCalculator.Subtract(lateStart, calculatedStart, task, true, false).Value);
				}
				else
				{
					this.IterateCurrentAndAncestorConstraints
					(
						task,
						token,
						(taskWithConstraint, constraintType, constraintDate) =>
						{
							if (constraintDate == null)
								return;

							switch (constraintType)
							{
								case ProjectTaskConstraintType.FinishNoLaterThan:
								case ProjectTaskConstraintType.MustFinishOn:
									var currentFinishSlack								= _project.DateCalculator.Subtract(constraintDate, calculatedFinish, task, false, true).Value;
									finishSlack			= ProjectUtilities.Min(finishSlack, currentFinishSlack);
									freeSlack			= ProjectUtilities.Min(freeSlack, currentFinishSlack);
									break;
							}
						}
					);
				}

				task.IterateCurrentAndAncestorDependencies
				(
					false,
					dependency =>
					{
						var successor						= dependency.To;

						if (successor.IsActiveResolved && successor.ActualFinish == null)
						{
							var lag							= dependency.GetResolvedLag();
							DateTime successorCalculatedStart;
							bool isFinishConnectionPoint;

							switch (dependency.Link)
							{
								case ProjectTaskLinkType.FinishToStart:
								case ProjectTaskLinkType.StartToStart:
									successorCalculatedStart	= successor.GetLocal(ProjectTaskDateProperty.CalculatedStart, token).Value;
									isFinishConnectionPoint		= false;
									break;

								case ProjectTaskLinkType.FinishToFinish:
								case ProjectTaskLinkType.StartToFinish:
									successorCalculatedStart	= successor.GetLocal(ProjectTaskDateProperty.CalculatedFinish, token).Value;
									isFinishConnectionPoint		= true;
									break;

								default:
									return true;
							}

							DateTime taskCalculatedEvent;
							bool isStartConnectionPoint;

							switch (dependency.Link)
							{
								case ProjectTaskLinkType.StartToFinish:
								case ProjectTaskLinkType.StartToStart:
									var taskCalculatedStart	= task.GetLocal(ProjectTaskDateProperty.CalculatedStart, token).Value;
									taskCalculatedEvent		= _project.DateCalculator.Add(taskCalculatedStart, lag, task, isFinishConnectionPoint, false).Value;
									isStartConnectionPoint	= true;
									break;

								case ProjectTaskLinkType.FinishToFinish:
								case ProjectTaskLinkType.FinishToStart:
									var taskCalculatedFinish			= task.GetLocal(ProjectTaskDateProperty.CalculatedFinish, token).Value;
									taskCalculatedEvent					= _project.DateCalculator.Add(taskCalculatedFinish, lag, task, isFinishConnectionPoint, false).Value;
									isStartConnectionPoint				= false;
									break;

								default:
									return true;
							}

							freeSlack	=
								ProjectUtilities.Min
								(
									freeSlack,
									_project.DateCalculator.Subtract
									(
										successorCalculatedStart,
										taskCalculatedEvent,
										task,
										isStartConnectionPoint,
										isFinishConnectionPoint
									).Value
								);
						}

						return true;
					}
				);

				task.StartSlack								= startSlack;
				task.FinishSlack							= finishSlack;
				task.TotalSlack								= finishSlack;
				task.FreeSlack								= ProjectUtilities.Max(zero, freeSlack);
				task.IsCritical								= task.IsActive && finishSlack.Duration <= _criticalSlackLimitDuration;
			}

			// check if the task has conflicting dates with its ancestors
			if (task.IsProjectRoot == false &&
				task.IsSummary == false &&
				task.IsManual == false &&
				task.IsActive == true)
			{
				bool isOutside		= false;
				ProjectTaskWarningType warning;
				
				if (_project.IsScheduledFromStart)
				{
					// a task is outside the project bounds if it's calculated start is less than the project's start date
					var projectStart	= this.GetResolvedProjectStart(task, token)!.Value;
					warning				= ProjectTaskWarningType.TaskMovedBeforeProjectStart;

					if (task.GetLocal(ProjectTaskDateProperty.Start, token).Value < projectStart)
						isOutside		= true;
				}
				else
				{
					// a task is outside the project bounds if it's calculated finish is greater than the project's deadline
					var projectDeadline	= this.GetResolvedProjectFinish(task, token)!.Value;
					warning				= ProjectTaskWarningType.TaskMovedAfterProjectFinish;

					if (projectDeadline < task.GetLocal(ProjectTaskDateProperty.Finish, token).Value)
						isOutside		= true;
				}
				
				if (isOutside && task.IsAutoLeafOutsideProjectBounds == false)
				{
					if (_project.FireTaskWarningEvent(task, warning) == false)
					{
						_isCanceled				= true;
						_shouldCancelTransaction = true;
						return;
					}
				}

				task.IsAutoLeafOutsideProjectBounds	= isOutside;
			}
			else
			{
				task.IsAutoLeafOutsideProjectBounds = false;
			}

			task.HadSchedulingConflictOnPreviousScheduling = _tasksCurrentlyInConflict.Contains(task);
		}

		/// <summary>
		/// Gets the constraint for a given <see cref="ProjectTask"/>.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to get the constraint for.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		/// <returns>A constraint of the actual task constraint or the default task constraint (based on ShouldCalculateForRespectLinks and task.IsManual).</returns>
		private Tuple<ProjectTaskConstraintType, DateTime?> GetConstraint(ProjectTask task, TimeZoneToken token)
		{
			Tuple<ProjectTaskConstraintType, DateTime?> constraint;
			if (!_constraintsByTask.TryGetValue(task, out constraint))
			{
				if (this.ShouldCalculateForRespectLinks == true &&
					task.IsManual == true)
				{
					constraint								= new Tuple<ProjectTaskConstraintType, DateTime?>(_project.DefaultTaskConstraintType, null);
				}
				else
				{
					constraint								= new Tuple<ProjectTaskConstraintType, DateTime?>(task.ConstraintType, task.GetLocal(ProjectTaskDateProperty.ConstraintDate, token));
				}

				_constraintsByTask.Add(task, constraint);
			}
			return constraint;
		}

		private static ProjectTask GetLowestSummaryTask(ProjectTask task1, ProjectTask task2)
		{
			if (!task1.IsSummary)
				return task2;
			if (!task2.IsSummary)
				return task1;
			if (task1.IsAncestorOf(task2))
				return task2;
			return task1;
		}
		
		private bool GetResolvedManualValues(ProjectTask task, TimeZoneToken token, out ProjectDuration durationResolved, out DateTime? startValue, out DateTime? finishValue)
		{
			var keyPair										= new TaskTimeZonePair(task, token);

			ResolvedManualValues resolvedManualValues;
			
			if (!_cachedResolvedManualValues.TryGetValue(keyPair, out resolvedManualValues))
			{
				var shouldCacheValues						= true;
				var duration								= task.ManualDuration;

				if (duration.Type == ManualValueType.Value)
					durationResolved						= duration.Value.Value;
				else
					durationResolved						= _project.CreateDefaultDuration(task.DurationFormat, task.IsEstimated);

				startValue									= null;
				finishValue									= null;

				if (task.ManualStartType == ManualValueType.Value)
				{
					startValue								= task.GetLocal(ProjectTaskDateProperty.Start, token)!.Value;

					if (task.ManualFinishType == ManualValueType.Value)
						finishValue							= task.GetLocal(ProjectTaskDateProperty.Finish, token)!.Value;
					else
						finishValue							= _project.DateCalculator.Add(startValue, durationResolved, task, true, false).Value;
				}
				else if (task.ManualFinishType == ManualValueType.Value)
				{
					finishValue								= task.GetLocal(ProjectTaskDateProperty.Finish, token)!.Value;
					startValue								= _project.DateCalculator.Subtract(finishValue, durationResolved, task, true, false).Value;
				}
				else if (task.IsSummary)
				{
					shouldCacheValues						= false;

					if (_project.IsScheduledFromStart == true)
					{
						startValue							= task.GetLocal(ProjectTaskDateProperty.ScheduledStart, token)!.Value;
						finishValue							= _project.DateCalculator.Add(startValue, durationResolved, task, true, false).Value;
					}
					else
					{
						finishValue							= task.GetLocal(ProjectTaskDateProperty.ScheduledFinish, token)!.Value;
						startValue							= _project.DateCalculator.Subtract(finishValue, durationResolved, task, true, false).Value;
					}
				}

				resolvedManualValues						= new ResolvedManualValues(durationResolved, startValue, finishValue);

				if (shouldCacheValues == true)
					_cachedResolvedManualValues[keyPair]	= resolvedManualValues;
			}

			durationResolved								= resolvedManualValues.Duration;
			startValue										= resolvedManualValues.Start;
			finishValue										= resolvedManualValues.Finish;
			return											startValue != null;
		}

		private DateTime? GetResolvedProjectFinish(ProjectTask task, TimeZoneToken token)
		{
			var projectDeadline = _project.GetLocal(ProjectDateProperty.Finish, token);
			if (projectDeadline == null)
				return default(DateTime?);
			
			if (task.IsManual == true ||
				ProjectUtilities.IsElapsed(task.ScheduledDuration.Format) ||
				_project.DateCalculator.IsWorkingTime(projectDeadline.Value))
			{
				return projectDeadline;
			}

			var matchingStart = _project.DateCalculator.Subtract(projectDeadline, new ProjectDuration(TimeSpan.Zero, ProjectDurationFormat.Days, false), task, false, false);
			var earlyFinish = task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
			return ProjectUtilities.Max(matchingStart, earlyFinish);
		}

		private DateTime? GetResolvedProjectStart(ProjectTask task, TimeZoneToken token)
		{
			var projectStart = _project.GetLocal(ProjectDateProperty.Start, token);
			
			if (projectStart == null)
				return default(DateTime?);
			
			if (task.IsManual == true ||
				ProjectUtilities.IsElapsed(task.ScheduledDuration.Format) ||
				_project.DateCalculator.IsWorkingTime(projectStart.Value))
			{
				return projectStart;
			}

			var matchingFinish = _project.DateCalculator.Add(projectStart, new ProjectDuration(TimeSpan.Zero, ProjectDurationFormat.Days, false), task, false, false);
			var lateStart = task.GetLocal(ProjectTaskDateProperty.LateStart, token);
			return ProjectUtilities.Min(matchingFinish, lateStart);
		}

		private void GetScheduledValues(ProjectTask task, TimeZoneToken token, bool earlyValues, out DateTime scheduledStart, out DateTime scheduledFinish, out DateTime calculatedStart, out DateTime calculatedFinish)
		{
			this.GetScheduledValues(task, token, earlyValues, false, out calculatedStart, out calculatedFinish);
			if (this.DoesNeedToResolveToWorkingTime(task, calculatedStart))
				this.GetScheduledValues(task, token, earlyValues, true, out scheduledStart, out scheduledFinish);
			else
			{
				scheduledStart	= calculatedStart;
				scheduledFinish = calculatedFinish;
			}
		}

		private void GetScheduledValues(ProjectTask task, TimeZoneToken token, bool earlyValues, bool resolveToWorkingTime, out DateTime scheduledStart, out DateTime scheduledFinish)
		{
			scheduledStart			= task.GetLocal(earlyValues ? ProjectTaskDateProperty.EarlyStart : ProjectTaskDateProperty.LateStart, token)!.Value;
			bool shouldCalculateFinish = false;

			if (resolveToWorkingTime && this.DoesNeedToResolveToWorkingTime(task, scheduledStart))
			{
				scheduledStart		= _project.DateCalculator.Add(scheduledStart, new ProjectDuration(TimeSpan.Zero, ProjectDurationFormat.Days, false), task, false, true).Value;
				shouldCalculateFinish = true;
			}

			if (earlyValues)
			{
				if (task.IsSummary &&
					task.IsManual &&
					task.ActualFinish != null)
				{
					// if the summary task is manual and has actual values, its duration won't be calculated anymore
					// and it'll use the scheduled finish from its subtasks instead. so recalculate the finish from the start
					// plus the duration
					scheduledFinish = _project.DateCalculator.Add(scheduledStart, task.ScheduledDuration, task, true, false).Value;
				}
				else
				{
					scheduledFinish = task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token)!.Value;
				}
			}
			else
			{
				var constraint		= this.GetConstraint(task, token);
				
				// a must finish on constraint pins the late finish of a task that hasn't started,
				// so don't recalculate the finish from the start in that case
				if (task.ActualStart == null && constraint.Item1 == ProjectTaskConstraintType.MustFinishOn)
					scheduledFinish	= task.GetLocal(ProjectTaskDateProperty.LateFinish, token)!.Value;
				else
				{
					scheduledFinish	= task.GetLocal(ProjectTaskDateProperty.LateFinish, token)!.Value;
					shouldCalculateFinish = true;
				}
			}

			if (shouldCalculateFinish && _project.DateCalculator.Subtract(scheduledFinish, scheduledStart, task, true, true).Value != task.ScheduledDuration)
				scheduledFinish				= _project.DateCalculator.Add(scheduledStart, task.ScheduledDuration, task, true, false).Value;
		}

		private void InitializeTaskRange(ProjectTask task, TimeZoneToken token, HashSet<ProjectTask> tasksToIgnoreConstraints)
		{
			// walk up the ancestor chain, until we find the first manual ancestor,
			// use its dates for E/L calculations
			DateTime? manualStart												= null;
			DateTime? manualFinish												= null;
			
			for (var ancestor = task.Parent; ancestor != null && ancestor.IsProjectRoot == false; ancestor = ancestor.Parent)
			{
				var currentconstraint											= this.GetConstraint(ancestor, token);

				// if one of the ancestors is no longer being accounted for
				// then ignore it from the process since the task will be moved
				// to a position where the ancestor was located before
				if (tasksToIgnoreConstraints != null && tasksToIgnoreConstraints.Contains(ancestor))
					continue;

				// if have a summary task with a constraint, we can ignore
				// all of the manual values above it since the constraint
				// will affect them anyway.
				if (currentconstraint.Item1 == _project.DefaultTaskConstraintTypeWithDate)
					return;

				ProjectDuration manualDuration;
				if (ancestor.IsManual && this.GetResolvedManualValues(ancestor, token, out manualDuration, out manualStart, out manualFinish))
					break;
			}

			if (manualStart == null || manualFinish == null)
			{
				if (_project.IsScheduledFromStart)
				{
					var projectStart		= this.GetResolvedProjectStart(task, token);
					manualStart				= projectStart;
				}
				else
				{
					var projectDeadline		= this.GetResolvedProjectFinish(task, token);
					manualFinish			= projectDeadline;
				}
			}

			// if the task is manual, base is ranges off its own manual values
			if (this.ShouldCalculateForRespectLinks && task.IsManual)
			{
				ProjectDuration manualDuration;
				DateTime? taskManualStart, taskManualFinish;
				
				if (!this.GetResolvedManualValues(task, token, out manualDuration, out taskManualStart, out taskManualFinish))
				{
					if (_project.IsScheduledFromStart)
					{
						taskManualStart = manualStart;
						taskManualFinish = _project.DateCalculator.Add(taskManualStart, manualDuration, task, true, false);
					}
					else
					{
						taskManualFinish = manualFinish;
						taskManualStart = _project.DateCalculator.Subtract(taskManualFinish, manualDuration, task, true, false);
					}
				}

				if (_project.IsScheduledFromStart)
					this.UpdateEarlyStart(task, token, taskManualStart!.Value, ConflictResolutionMode.Ignore);
				else
					this.UpdateLateFinish(task, token, taskManualFinish!.Value, ConflictResolutionMode.Ignore);
			}
				// otherwise base the manual ranges off the task's constraint and the parents' dates.
			else
			{
				var constraint		= this.GetConstraint(task, token);

				// for certain constraint types, when constraint dates are always honored,
				// the early/late range is calculated from the constraint date instead of
				// only from the summary or project start/finish date
				
				if (_project.IsScheduledFromStart)
				{
					DateTime? esDate;
					
					switch (constraint.Item1)
					{
						case ProjectTaskConstraintType.MustStartOn:
						case ProjectTaskConstraintType.MustFinishOn:
						case ProjectTaskConstraintType.StartNoEarlierThan:
						case ProjectTaskConstraintType.FinishNoEarlierThan:
							break;
							
						case ProjectTaskConstraintType.AsLateAsPossible:
							this.UpdateEarlyStartMax(task, token, manualStart!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);

							if (manualFinish == null)
								break;
							
							this.UpdateLateFinishMin(task, token, manualFinish.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
						
						case ProjectTaskConstraintType.StartNoLaterThan:
							esDate = null;
							if (_settings.AlwaysHonorTaskConstraintDates)
								esDate = constraint.Item2;
							
							this.UpdateEarlyStartMax(task, token, ProjectUtilities.Min(manualStart, esDate)!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
							
						case ProjectTaskConstraintType.FinishNoLaterThan:
							esDate = null;
							
							if (_settings.AlwaysHonorTaskConstraintDates)
							{
								DateTime? lf = constraint.Item2;
								esDate = _project.DateCalculator.Subtract(lf, task.ScheduledDuration, task, true, false);
							}
							
							this.UpdateEarlyStartMax(task, token, ProjectUtilities.Min(manualStart, esDate)!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
							
						default:
							this.UpdateEarlyStartMax(task, token, manualStart!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
					}
				}
				else
				{
					switch (constraint.Item1)
					{
						case ProjectTaskConstraintType.StartNoLaterThan:
							DateTime? lsDate = constraint.Item2;
							DateTime? lfDate = _project.DateCalculator.Add(lsDate, task.ScheduledDuration, task, true, false);
							
							this.UpdateLateFinish(task, token, ProjectUtilities.Max(manualFinish, lfDate)!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
							
						case ProjectTaskConstraintType.AsSoonAsPossible:
							this.UpdateLateFinish(task, token, manualFinish!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);

							if (manualStart == null)
								break;
							
							this.UpdateEarlyStartMax(task, token, manualStart.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;

						case ProjectTaskConstraintType.StartNoEarlierThan:
							lfDate = null;
							
							if (_settings.AlwaysHonorTaskConstraintDates)
								lfDate = _project.DateCalculator.Add(constraint.Item2, task.ScheduledDuration, task, true, false);
							
							this.UpdateLateFinish(task, token, ProjectUtilities.Max(manualFinish, lfDate)!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;

						case ProjectTaskConstraintType.FinishNoEarlierThan:
							lfDate = null;
							
							if (_settings.AlwaysHonorTaskConstraintDates)
								lfDate = constraint.Item2;
							
							this.UpdateLateFinish(task, token, ProjectUtilities.Max(manualFinish, lfDate)!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
							
						case ProjectTaskConstraintType.MustStartOn:
						case ProjectTaskConstraintType.MustFinishOn:
						case ProjectTaskConstraintType.FinishNoLaterThan:
							break;

						default:
							this.UpdateLateFinish(task, token, manualFinish!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
							break;
					}
				}
			}
		}

		private static bool IsInConflict(DateTime? earlyStart, DateTime? earlyFinish, DateTime? lateStart, DateTime? lateFinish)
		{
			if (earlyFinish != null && lateFinish != null)
			{
				if (lateFinish < earlyFinish)
					return true;
			}
			if (earlyStart != null && lateStart != null)
			{
				if (lateStart < earlyStart)
					return true;
			}
			return false;
		}

		private void IterateCurrentAndAncestorConstraints(ProjectTask task, TimeZoneToken token, Action<ProjectTask, ProjectTaskConstraintType, DateTime?> callback)
		{
			var constraint		= this.GetConstraint(task, token);
			callback(task, constraint.Item1, constraint.Item2);

			task.WalkUpAncestorChain
			(
				ancestor =>
				{
					var currentConstraint	= this.GetConstraint(ancestor, token);
					callback(ancestor, currentConstraint.Item1, currentConstraint.Item2);
				}
			);
		}

		/// <summary>
		/// Performs the backtrack pass for a given <see cref="ProjectTask"/>.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> start performing the backtrack pass on.</param>
		private void PerformBacktrackPassOnTask(ProjectTask task)
		{
			var token			= _project.CalculationTimeZoneToken;
			
			if (task.IsSummary == false || 
				this.UpdateSummaryBounds(task, token) == false)
			{
				this.ResolveTaskRange(task, token);
			}

			var constraint		= this.GetConstraint(task, token);

			if (task.ActualFinish == null &&
				constraint.Item1 != ProjectTaskConstraintType.MustStartOn &&
				constraint.Item1 != ProjectTaskConstraintType.MustFinishOn)
			{
				this.EnforceDependencies(task, token, false);
			}

			// MS/MF constraints will force late and early to be the same as the constraint, so don't evaluate deadline
			// if the constraint is one of these types since MSP doesn't go through this behavior

			// only allow deadline to restrict task if we are not scheduling from project finish
			if (_project.IsScheduledFromStart == true &&
				constraint.Item1 != ProjectTaskConstraintType.MustFinishOn && 
				constraint.Item1 != ProjectTaskConstraintType.MustStartOn)
			{
				var deadline	= task.GetLocal(ProjectTaskDateProperty.Deadline, token);

				if (deadline != null)
					this.UpdateLateFinishMin(task, token, deadline.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
			}

			if (_settings.ShouldCalculateMultipleCriticalPaths)
				this.ConstrainValuesForMCP(task, token);

			this.EnforceActualValues(task, token);
			this.CalculateScheduledValues(task, token);
			
			if (task.IsSummary)
			{
				bool couldCalculate		= false;
				task.PercentComplete	= task.CalculatePercentComplete(out couldCalculate);

				if (couldCalculate)
				{
					// we didn't have an actual start
					if (task.ActualStart == null)
						task.ActualStart = task.GetResolvedStart(token);
				}
			}
		}

		// do forward pass here, but delay valid range calculation until summary tasks are done
		/// <summary>
		/// Performs the forward pass for a given <see cref="ProjectTask"/>.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> start performing the forward pass on.</param>
		private void PerformForwardPassOnTask(ProjectTask task)
		{
			if (task.HadSchedulingConflictOnPreviousScheduling)
				_tasksPreviouslyInConflict.Add(task);

			var token = _project.CalculationTimeZoneToken;
			
			task.EarlyStart						= default(DateTime?);
			task.LateStart						= default(DateTime?);
			task.EarlyFinish					= default(DateTime?);
			task.LateFinish						= default(DateTime?);

			// if this task is a summary task, then update its
			// start and finish dates from its children
			// allow non-working time for summary tasks since work time
			// might not match a scheduled finish unless
			// we allow it for summaries
			if (task.IsSummary)
				this.UpdateSummaryBounds		(task, token);

			// if  we are scheduling from project finish, allow deadline earlier than calculated finish
			// to cause negative float. this is handled in backward pass

			// constraints override everything up the hierarchy and all our ranges
			HashSet<ProjectTask> tasksToIgnoreConstraints = null;
			if (!_settings.AlwaysHonorTaskConstraintDates)
				this.EnforceConstraints(task, token, false, out tasksToIgnoreConstraints);

			this.InitializeTaskRange(task, token, tasksToIgnoreConstraints);
			this.EnforceDependencies(task, token, true);

			if (_settings.AlwaysHonorTaskConstraintDates)
			{
				this.EnforceConstraints(task, token, true);
				if (_isCanceled)
					return;
			}

			if (_project.IsScheduledFromStart == false)
			{
				var deadline	= task.GetLocal(ProjectTaskDateProperty.Deadline, token);

				if (deadline != null)
					this.UpdateLateFinishMin(task, token, ProjectUtilities.Max(deadline, task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token))!.Value, ConflictResolutionMode.IgnoreAndAllowCrossover);
			}

			this.EnforceActualValues(task, token);

			// update leaf ranges for min/max date calculations
			if (task.IsSummary == false)
				this.UpdateAllTasksRange(task, token);
		}

		/// <summary>
		/// Resolves the task's value range based on its dependencies to other tasks.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to resolve.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		private void ResolveTaskRange(ProjectTask task, TimeZoneToken token)
		{
			var earlyStart				= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
			var earlyFinish				= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
			var lateStart				= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
			var lateFinish				= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

			var constraint				= this.GetConstraint(task, token);

			if (_project.IsScheduledFromStart)
			{
				var projectDeadline		= this.GetResolvedProjectFinish(task, token)!.Value;

				// if we don't have a cached value of late finish indirectly from
				// an upstream summary task's early start, determine one from project body
				if (lateFinish == null)
				{
					// don't bound by deadline until we are done updating range
					// subtract is inclusive here, so that a task with no duration
					// will have same E/L start/finish in SSD chart, add is not inclusive
					// since this finish value matches the deadline date for this task
					lateFinish			= ProjectUtilities.Max(_project.DateCalculator.Add(lateStart, task.ScheduledDuration, task, true, false), projectDeadline);
				}

				// apply deadline override
				bool isOverDeadline		= lateFinish > projectDeadline;
				
				var actualFinish		= task.ActualFinish;
				if (actualFinish == null && constraint.Item1 != ProjectTaskConstraintType.MustFinishOn && constraint.Item1 != ProjectTaskConstraintType.MustStartOn && isOverDeadline)
				{
					lateFinish				= projectDeadline;
				}

				if (lateFinish == earlyFinish)
					lateStart				= earlyStart;
				else
					lateStart				= ProjectUtilities.Min(lateStart, _project.DateCalculator.Subtract(lateFinish, task.ScheduledDuration, task, true, false));

				// store lateStart & lateFinish since we're scheduling from start.
				task.SetLocalInternal(ProjectTaskDateProperty.LateStart, token, lateStart);
				task.SetLocalInternal(ProjectTaskDateProperty.LateFinish, token, lateFinish);
			}
			else
			{

				var projectStart		= this.GetResolvedProjectStart(task, token)!.Value;

				if (earlyStart == null)
				{
					// do not allow project start to restrict task until we are done updating date ranges
					// subtraction is inclusive here, so that a task with no duration
					// will have same E/L start/finish in SSD chart, add is not inclusive
					// since this start value matches the the start date for the task
					earlyStart	= ProjectUtilities.Min(_project.DateCalculator.Subtract(earlyFinish, task.ScheduledDuration, task, true, false), projectStart);
				}

				// apply project start override
				bool isBeforeStart		= earlyStart < projectStart;

				if (isBeforeStart && task.ActualStart == null && constraint.Item1 != ProjectTaskConstraintType.MustFinishOn && constraint.Item1 != ProjectTaskConstraintType.MustStartOn)
				{
					earlyStart				= projectStart;
				}

				// always force bounds to be valid, necessary for tasks with MCP
				earlyFinish					= ProjectUtilities.Max(earlyFinish, _project.DateCalculator.Add(earlyStart, task.ScheduledDuration, task, true, false));

				// store earlyStart & earlyFinish since we're scheduling from finish.
				task.SetLocalInternal(ProjectTaskDateProperty.EarlyStart, token, earlyStart);
				task.SetLocalInternal(ProjectTaskDateProperty.EarlyFinish, token, earlyFinish);
			}
		}
		
		/// <summary>
		/// Updates the leaf task's early/late start/end values to determine the task's range.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> to update.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		private void UpdateAllTasksRange(ProjectTask task, TimeZoneToken token)
		{
			if (task.IsActive == false)
				return;

			if (task.IsManual)
			{
				ProjectDuration durationResolved;
				DateTime? manualStart, manualFinish;

				if (this.GetResolvedManualValues(task, token, out durationResolved, out manualStart, out manualFinish) == true)
				{
					_earliestTaskStart = ProjectUtilities.Min(_earliestTaskStart, manualStart);
					_latestTaskFinish = ProjectUtilities.Max(_latestTaskFinish, manualFinish);
					return;
				}
				else
				{
					// if we have a value duration, we can accurately bound the task between the early and late dates
					// and it's calculated early start/late finish dates won't exist outside these values
					if (task.ManualDuration.Type != ManualValueType.Value)
					{
						// if we have a formula manual duration, the task's early start might be very high or it's late finish might
						// be very low and the user might have no sense that the task has very few boundaries, so we'll enforce those values on the task
						if (_project.IsScheduledFromStart)
						{
							manualStart = this.GetResolvedProjectStart(task, token);
							_latestTaskFinish = ProjectUtilities.Max(_latestTaskFinish, _project.DateCalculator.Add(manualStart, task.ScheduledDuration, task, true, false));
						}
						else
						{
							manualFinish = this.GetResolvedProjectFinish(task, token);
							_earliestTaskStart = ProjectUtilities.Min(_earliestTaskStart, _project.DateCalculator.Subtract(manualFinish, task.ScheduledDuration, task, true, false));
						}

						return;
					}
				}
			}

			var constraint				= this.GetConstraint(task, token);

			if (_project.IsScheduledFromStart)
			{
				var earlyStart			= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
				var earlyFinish			= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);

				// When the constraint is AsLateAsPossible, the calculated E/L will
				// be in conflict and would be overridden by the bounds of other tasks
				// to combat this, we use the calculated L/L which is what AsLateAsPossible should
				// calculate up to be scheduled based on the other tasks' bounds
				if (constraint.Item1 == ProjectTaskConstraintType.AsLateAsPossible)
				{
					// calculated start & finish have conflicts and will
					// get re-constrained below MCP constraint function if MCP is on
					// so, early start/finish will not be our actual task bounds.
					var lateStart2		= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
					var lateFinish		= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

					// check if we have a start date, otherwise we don't know our bounds yet
					if (lateStart2 != null && lateFinish != null)
					{
						// use calculated start/finish because they've been constrained and will be used
						// to evaluate the summary bounds for the next function call
						earlyStart		= lateStart2;
						earlyFinish		= lateFinish;
					}
				}

				_earliestTaskStart	= ProjectUtilities.Min(_earliestTaskStart, earlyStart);
				_latestTaskFinish	= ProjectUtilities.Max(_latestTaskFinish, earlyFinish);
			}
			else
			{
				var lateStart			= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
				var lateFinish			= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

				// When the constraint is AsSoonAsPossible, the calculated E/L will
				// be in conflict and would be overridden by the bounds of other tasks
				// to combat this, we use the calculated E/E which is what AsSoonAsPossible should
				// calculate up to be scheduled based on the other tasks' bounds
				if (constraint.Item1 == ProjectTaskConstraintType.AsSoonAsPossible)
				{
					// calculated start & finish have conflicts and will
					// get re-constrained below MCP constraint function if MCP is on
					// so, early start/finish will not be our actual task bounds.
					var earlyStart2		= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
					var earlyFinish		= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);

					// check if we have a start date, otherwise we don't know our bounds yet
					if (earlyStart2 != null && earlyFinish != null)
					{
						// use calculated start/finish because they've been constrained and will be used
						// to evaluate the summary bounds for the next function call
						lateStart		= earlyStart2;
						lateFinish		= earlyFinish;
					}
				}

				if (lateStart == null)
					lateStart			= _project.DateCalculator.Subtract(lateFinish, task.ScheduledDuration, task, true, false);

				_earliestTaskStart	= ProjectUtilities.Min(_earliestTaskStart, lateStart);
				_latestTaskFinish	= ProjectUtilities.Max(_latestTaskFinish, lateFinish);
			}
		}

		private void UpdateEarlyFinish(ProjectTask task, TimeZoneToken token, DateTime earlyFinish, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			DateTime earlyStart = _project.DateCalculator.Subtract(earlyFinish, task.ScheduledDuration, task, true, isForcedAutoTaskCalculation).Value;
			this.UpdateEarlyValues(task, token, earlyStart, earlyFinish, conflictResolutionMode);
		}
		
		private void UpdateEarlyFinishMax(ProjectTask task, TimeZoneToken token, DateTime earlyFinish, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			var currentEarlyFinish = task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
			if (currentEarlyFinish != null && earlyFinish <= currentEarlyFinish.Value)
				return;

			this.UpdateEarlyFinish(task, token, earlyFinish, conflictResolutionMode, isForcedAutoTaskCalculation);
		}

		private void UpdateEarlyStart(ProjectTask task, TimeZoneToken token, DateTime earlyStart, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			DateTime? earlyFinish = _project.DateCalculator.Add(earlyStart, task.ScheduledDuration, task, true, isForcedAutoTaskCalculation).Value;
			this.UpdateEarlyValues(task, token, earlyStart, earlyFinish, conflictResolutionMode);
		}

		private void UpdateEarlyStartMax(ProjectTask task, TimeZoneToken token, DateTime earlyStart, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			var currentEarlyStart = task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
			if (currentEarlyStart != null && earlyStart <= currentEarlyStart.Value)
				return;

			this.UpdateEarlyStart(task, token, earlyStart, conflictResolutionMode, isForcedAutoTaskCalculation);
		}

		private void UpdateEarlyValues(ProjectTask task, TimeZoneToken token, DateTime? earlyStart, DateTime? earlyFinish, ConflictResolutionMode conflictResolutionMode)
		{
			var currentEarlyFinish		= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
			var currentEarlyStart		= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
			var currentLateFinish		= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);
			var currentLateStart		= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
			bool wasInConflict			= IsInConflict(currentEarlyStart, currentEarlyFinish, currentLateStart, currentLateFinish);
			
			task.SetLocalInternal       (ProjectTaskDateProperty.EarlyFinish, token, earlyFinish);
			task.SetLocalInternal       (ProjectTaskDateProperty.EarlyStart, token, earlyStart);

			if (IsInConflict(earlyStart, earlyFinish, currentLateStart, currentLateFinish))
			{
				switch (conflictResolutionMode)
				{
					case ConflictResolutionMode.IgnoreAndAllowCrossover:
						break;

					case ConflictResolutionMode.Ignore:
						if (earlyFinish == null)
							earlyFinish		= _project.DateCalculator.Add(earlyStart.Value, task.ScheduledDuration, task, true, false);
						else if (earlyStart == null)
							earlyStart		= _project.DateCalculator.Subtract(earlyFinish.Value, task.ScheduledDuration, task, true, false);
						
						task.SetLocalInternal(ProjectTaskDateProperty.LateStart, token, earlyStart);

						if (currentLateFinish != null && currentLateFinish.Value < earlyFinish.Value)
							task.SetLocalInternal(ProjectTaskDateProperty.LateFinish, token, earlyFinish);

						break;

					case ConflictResolutionMode.Prompt:
					case ConflictResolutionMode.PromptAndAllowCrossover:
						_tasksCurrentlyInConflict.Add(task);
						if (!wasInConflict && !_tasksPreviouslyInConflict.Contains(task) && !_project.FireTaskWarningEvent(task, ProjectTaskWarningType.ConstraintOrDependencyCannotBeEnforced))
						{
							_shouldCancelTransaction = true;
							_isCanceled              = true;
							return;
						}

						if (conflictResolutionMode == ConflictResolutionMode.Prompt)
							goto case ConflictResolutionMode.Ignore;

						break;
				}
			}
		}

		private void UpdateLateFinish(ProjectTask task, TimeZoneToken token, DateTime lateFinish, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			var currentLateStart							= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
			var calculatedLateStart							= _project.DateCalculator.Subtract(lateFinish, task.ScheduledDuration, task, true, isForcedAutoTaskCalculation).Value;
            currentLateStart                                = ProjectUtilities.Min(currentLateStart, calculatedLateStart);

			this.UpdateLateValues(task, token, currentLateStart, lateFinish, conflictResolutionMode);
		}
		
		private void UpdateLateFinishMin(ProjectTask task, TimeZoneToken token, DateTime lateFinish, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			var currentLateFinish = task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

			if (currentLateFinish != null && currentLateFinish.Value <= lateFinish)
				return;

			this.UpdateLateFinish(task, token, lateFinish, conflictResolutionMode, isForcedAutoTaskCalculation);
		}

		private void UpdateLateStart(ProjectTask task, TimeZoneToken token, DateTime lateStart, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			var currentLateFinish							= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

			// if we don't have a current late finish, allow safe calculation (i.e. task with no duration doesn't cross over)
			if (currentLateFinish != null)
			{
				var calculatedLateFinish					= _project.DateCalculator.Add(lateStart, task.ScheduledDuration, task, true, isForcedAutoTaskCalculation).Value;
				currentLateFinish							= ProjectUtilities.Max(currentLateFinish, calculatedLateFinish);
			}

			this.UpdateLateValues(task, token, lateStart, currentLateFinish, conflictResolutionMode);
		}

		private void UpdateLateStartMin(ProjectTask task, TimeZoneToken token, DateTime lateStart, ConflictResolutionMode conflictResolutionMode, bool isForcedAutoTaskCalculation = false)
		{
			var currentLateStart = task.GetLocal(ProjectTaskDateProperty.LateStart, token);

			if (currentLateStart != null && currentLateStart.Value <= lateStart)
				return;

			this.UpdateLateStart(task, token, lateStart, conflictResolutionMode, isForcedAutoTaskCalculation);
		}

		private void UpdateLateValues(ProjectTask task, TimeZoneToken token, DateTime? lateStart, DateTime? lateFinish, ConflictResolutionMode conflictResolutionMode)
		{
			var currentLateFinish		= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);
			var currentLateStart		= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
			var currentEarlyFinish		= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
			var currentEarlyStart		= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
			bool wasInConflict			= IsInConflict(currentEarlyStart, currentEarlyFinish, currentLateStart, currentLateFinish);

			task.SetLocalInternal       (ProjectTaskDateProperty.LateFinish, token, lateFinish);
			task.SetLocalInternal       (ProjectTaskDateProperty.LateStart, token, lateStart);

			if (IsInConflict(currentEarlyStart, currentEarlyFinish, lateStart, lateFinish))
			{
				switch (conflictResolutionMode)
				{
					case ConflictResolutionMode.IgnoreAndAllowCrossover:
						break;

					case ConflictResolutionMode.Ignore:
						if (lateFinish == null)
							lateFinish					= _project.DateCalculator.Add(lateStart.Value, task.ScheduledDuration, task, true, false);
						else if (lateStart == null)
							lateStart					= _project.DateCalculator.Subtract(lateFinish.Value, task.ScheduledDuration, task, true, false);
						
						task.SetLocalInternal			(ProjectTaskDateProperty.EarlyStart, token, lateStart);
						task.SetLocalInternal			(ProjectTaskDateProperty.EarlyFinish, token, lateFinish);
						break;

					case ConflictResolutionMode.Prompt:
					case ConflictResolutionMode.PromptAndAllowCrossover:
						_tasksCurrentlyInConflict.Add(task);
						if (!wasInConflict && !_tasksPreviouslyInConflict.Contains(task) && !_project.FireTaskWarningEvent(task, ProjectTaskWarningType.ConstraintOrDependencyCannotBeEnforced))
						{
							_shouldCancelTransaction = true;
							_isCanceled              = true;
							return;
						}

						if (conflictResolutionMode == ConflictResolutionMode.Prompt)
							goto case ConflictResolutionMode.Ignore;

						break;
				}
			}
		}

		private void UpdateManualValues(ProjectTask task, TimeZoneToken token, ref DateTime? earlyStart, ref DateTime? earlyFinish, ref DateTime? lateStart, ref DateTime? lateFinish, ref DateTime? calculatedStart, ref DateTime? calculatedFinish)
		{
			ProjectDuration durationResolved;
			DateTime? manualStart, manualFinish;

			if (this.GetResolvedManualValues(task, token, out durationResolved, out manualStart, out manualFinish))
			{
				calculatedStart							= manualStart;
				calculatedFinish						= manualFinish;
				task.SetLocalInternal					(ProjectTaskDateProperty.CalculatedStart, token, calculatedStart);
				task.SetLocalInternal					(ProjectTaskDateProperty.CalculatedFinish, token, calculatedFinish);

				if (_project.IsScheduledFromStart)
				{
					earlyStart							= manualStart;
					earlyFinish							= manualFinish;
					task.SetLocalInternal				(ProjectTaskDateProperty.EarlyStart, token, earlyStart);
					task.SetLocalInternal				(ProjectTaskDateProperty.EarlyFinish, token, earlyFinish);

					if (lateStart == null)
						lateStart						= task.GetLocal(ProjectTaskDateProperty.LateStart, token);

					if (lateFinish == null)
						lateFinish						= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

					if (lateStart < manualStart)
					{
						lateStart						= manualStart;
						task.SetLocalInternal			(ProjectTaskDateProperty.LateStart, token, lateStart);
						lateFinish						= ProjectUtilities.Max(lateFinish, manualFinish);
						task.SetLocalInternal			(ProjectTaskDateProperty.LateFinish, token, lateFinish);
					}
					else if (lateFinish < manualFinish)
					{
						lateFinish						= manualFinish;
						task.SetLocalInternal			(ProjectTaskDateProperty.LateFinish, token, lateFinish);
					}
					else if (task.IsSummary)
					{
						var summaryLateFinish			= _project.DateCalculator.Add(lateStart, durationResolved, task, true, false);
						lateFinish						= ProjectUtilities.Max(lateFinish, summaryLateFinish);
						task.SetLocalInternal			(ProjectTaskDateProperty.LateFinish, token, lateFinish);
					}

					// check if we're still consistent
					if (lateStart == manualStart &&
						lateFinish != manualFinish)
					{
						var lateDuration				= _project.DateCalculator.Subtract(lateFinish, lateStart, task, true, true);
						var manualDuration				= _project.DateCalculator.Subtract(manualFinish, lateStart, task, true, true);
						if (lateDuration == manualDuration)
						{
							lateFinish					= manualFinish;
							task.SetLocalInternal		(ProjectTaskDateProperty.LateFinish, token, lateFinish);
						}
					}
				}
				else
				{
					lateStart							= manualStart;
					lateFinish							= manualFinish;
					task.SetLocalInternal				(ProjectTaskDateProperty.LateStart, token, lateStart);
					task.SetLocalInternal				(ProjectTaskDateProperty.LateFinish, token, lateFinish);

					if (earlyFinish == null)
						earlyFinish						= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
				
					if (earlyFinish > manualFinish)
					{
						earlyStart						= manualStart;
						earlyFinish						= manualFinish;
						task.SetLocalInternal			(ProjectTaskDateProperty.EarlyStart, token, earlyStart);
						task.SetLocalInternal			(ProjectTaskDateProperty.EarlyFinish, token, earlyFinish);
					}
					else if (task.IsSummary)
					{
						earlyStart						= _project.DateCalculator.Subtract(earlyFinish, durationResolved, task, true, false);
						task.SetLocalInternal			(ProjectTaskDateProperty.EarlyStart, token, earlyStart);
					}
				}
			}
		}

		/// <summary>
		/// Updates the start and finish values of a summary task.
		/// </summary>
		/// <param name="task">The <see cref="ProjectTask"/> summary task to update.</param>
		/// <param name="token">The <see cref="TimeZoneToken"/> to use.</param>
		/// <returns>True, if a summary task's sub tasks were able to be counted; otherwise false.</returns>
		private bool UpdateSummaryBounds(ProjectTask task, TimeZoneToken token)
		{
			DateTime? earlyStart, earlyFinish, lateStart, lateFinish;
			earlyStart      = null;
			earlyFinish		= null;
			lateStart		= null;
			lateFinish		= null;

			int validCount  = 0;

			// update summary task's bounds from its subtasks
			foreach (ProjectTask subTask in task.Tasks)
			{
			    if (task.IsActive == false || subTask.IsActive)
			    {
			        ++validCount;
	
			        var subStart		= null as DateTime?;
			        var subFinish		= null as DateTime?;
			        var subLateStart	= null as DateTime?;
			        var subLateFinish	= null as DateTime?;
			
			        if (subTask.IsManual)
			        {
			            DateTime? manualStart, manualFinish;
			            ProjectDuration durationResolved;
	
			            if (this.GetResolvedManualValues(subTask, token, out durationResolved, out manualStart, out manualFinish) == true)
			            {
			                if (_project.IsScheduledFromStart == true)
			                {
			                    // resolve range properly for ss/ff scheduling
			                    if (subTask.IsSummary &&
			                        _project.DateCalculator.Subtract(manualFinish, manualStart, subTask, true, true) != subTask.ScheduledDuration)
			                    {
			                        manualFinish = _project.DateCalculator.Add(manualStart, subTask.ScheduledDuration, subTask, true, false).Value;
			                    }
	
			                    subStart			= manualStart;
			                    subFinish			= manualFinish;
			                }
			                else
			                {
			                    // resolve range properly for ff/ss scheduling
			                    if (subTask.IsSummary &&
			                        _project.DateCalculator.Subtract(manualFinish, manualStart, subTask, true, true) != subTask.ScheduledDuration)
			                    {
			                        manualStart = _project.DateCalculator.Subtract(manualFinish, subTask.ScheduledDuration, subTask, true, false).Value;
			                    }
	
			                    subLateStart		= manualStart;
			                    subLateFinish		= manualFinish;
			                }
			            }
			        }

			        if (subStart == null)
						subStart = subTask.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
			
			        if (subFinish == null)
			            subFinish = subTask.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);

			        if (subLateStart == null)
			            subLateStart = subTask.GetLocal(ProjectTaskDateProperty.LateStart, token);
			
			        if (subLateFinish == null)
			            subLateFinish = subTask.GetLocal(ProjectTaskDateProperty.LateFinish, token);

			        var constraint = this.GetConstraint(subTask, token);

			        if (_project.IsScheduledFromStart)
			        {
			            if (constraint.Item1 == ProjectTaskConstraintType.AsLateAsPossible && subLateStart != null)
			            {
			                subStart			= subLateStart;
			                subFinish			= subLateFinish;
			            }
			        }
			        else
			        {
			            if (constraint.Item1 == ProjectTaskConstraintType.AsSoonAsPossible && subStart != null)
			            {
			                subLateStart		= subStart;
			                subLateFinish		= subFinish;
			            }
			        }

					earlyStart = ProjectUtilities.Min(earlyStart, subStart);
					earlyFinish = ProjectUtilities.Max(earlyFinish, subFinish);
					lateStart = ProjectUtilities.Min(lateStart, subLateStart);
					lateFinish = ProjectUtilities.Max(lateFinish, subLateFinish);
				}
			}

			ProjectDuration? summaryDuration = null;
			
			if (validCount == 0)
			{
				// a summary task without counted subtasks has no duration
				summaryDuration = new ProjectDuration(TimeSpan.Zero, task.DurationFormat, task.IsEstimated);
			}
			else
			{
				var currentEarlyStart	= task.GetLocal(ProjectTaskDateProperty.EarlyStart, token);
				var currentEarlyFinish	= task.GetLocal(ProjectTaskDateProperty.EarlyFinish, token);
				var currentLateStart	= task.GetLocal(ProjectTaskDateProperty.LateStart, token);
				var currentLateFinish	= task.GetLocal(ProjectTaskDateProperty.LateFinish, token);

				// only update the summary task when its bounds changed
				if (currentEarlyStart != earlyStart ||
					currentEarlyFinish != earlyFinish ||
					currentLateStart != lateStart ||
					currentLateFinish != lateFinish)
				{
					bool hasMatchingBounds = earlyStart == lateStart && earlyFinish == lateFinish;

					if (_project.IsScheduledFromStart)
					{
						// preserve user's summary task duration when the early values didn't change
						if (currentEarlyStart == earlyStart && currentEarlyFinish == earlyFinish)
						{
							summaryDuration						= task.ScheduledDuration;
						}
						else
						{
							summaryDuration                     = _project.DateCalculator.Subtract(earlyFinish, earlyStart, task, true, true);
						}

						if (lateFinish != null && hasMatchingBounds == false)
						{
							var summaryManualLateDuration   = _project.DateCalculator.Subtract(lateFinish, lateStart, task, true, true);
						
							if (summaryManualLateDuration != summaryDuration)
							{
							    lateStart                   = _project.DateCalculator.Subtract(lateFinish, summaryDuration, task, true, false);
							}
						}
					}
					else
					{
						// preserve user's summary task duration when the late values didn't change
						if (currentLateStart == lateStart && currentLateFinish == lateFinish)
						{
							summaryDuration						= task.ScheduledDuration;
						}
						else
						{
							summaryDuration                     = _project.DateCalculator.Subtract(lateFinish, lateStart, task, true, true);
						}

						if (earlyStart != null && hasMatchingBounds == false)
						{
							var summaryManualEarlyDuration  = _project.DateCalculator.Subtract(earlyFinish, earlyStart, task, true, true);
						
							if (summaryManualEarlyDuration != summaryDuration)
							{
							    earlyFinish                 = _project.DateCalculator.Add(earlyStart, summaryDuration, task, true, false);
							}
						}
					}

					task.SetLocalInternal(ProjectTaskDateProperty.EarlyStart,  token, earlyStart);
					task.SetLocalInternal(ProjectTaskDateProperty.EarlyFinish, token, earlyFinish);
					task.SetLocalInternal(ProjectTaskDateProperty.LateStart,   token, lateStart);
					task.SetLocalInternal(ProjectTaskDateProperty.LateFinish,  token, lateFinish);
				}
			}
			
			if (summaryDuration != null)
			{
				if (task.IsManual == false)
					task.ManualDuration = (ManualProjectDuration)summaryDuration;
				
				task.SetScheduledDurationInternal(summaryDuration.Value, true);
			}
			
			return validCount > 0;
		}
		#endregion // Private Methods

		#region Public Properties

		/// <summary>
		/// Gets whether the <see cref="Project"/> should be calculated again.
		/// </summary>
		public bool ShouldCalculateAgain
		{
			get
			{
				return _shouldCalculateAgain;
			}
		}

		/// <summary>
		/// Gets/sets whether the <see cref="Project"/> should be calculated again for respect links.
		/// </summary>
		public bool ShouldCalculateForRespectLinks
		{
			get
			{
				return _shouldCalculateForRespectLinks;
			}
			set
			{
				_shouldCalculateForRespectLinks = value;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Project"/> should cancel the current transaction.
		/// </summary>
		public bool ShouldCancelTransaction
		{
			get
			{
				return _shouldCancelTransaction;
			}
		}

		#endregion // Public Properties
	}
}
