using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	internal class TaskValueSynchronizer
	{
		[ThreadStatic]
		private static Dictionary<String, Action<TaskValueSynchronizer, Object>> _changeHandlers;
		private String _changedPropertyName;
		private Boolean _isCancelled;
		private Boolean _isChangedInternally;
		private Project _project;
		private ProjectTask _task;
		private TimeZoneToken _token;

		public TaskValueSynchronizer(ProjectTask task, Project project, String changedPropertyName, Boolean isChangedInternally)
		{
			_task = task;
			_project = project;
			_changedPropertyName = changedPropertyName;
			_isChangedInternally = isChangedInternally;
			_token = _project.CalculationTimeZoneToken;
		}

		public static Boolean DoesHandleChanges(String propertyName)
		{
			return ChangeHandlers.ContainsKey(propertyName);
		}

		public void ProcessChangedValue(Object oldValue)
		{
			Action<TaskValueSynchronizer, Object> changeHandler;
			if (!ChangeHandlers.TryGetValue(_changedPropertyName, out changeHandler))
				return;

			changeHandler(this, oldValue);

			if (this.IsCancelled)
				return;

			switch (_changedPropertyName)
			{
				case "ScheduledDuration":
				case "ScheduledFinish":
				case "ScheduledStart":
					break;

				default:

					// update schedule values
					_task.UpdateScheduledValues(_token);
					break;
			}
		}

		public void SynchronizeAllValues()
		{
			try
			{
				this.SynchronizeAllValuesHelper();
			}
			finally
			{
				_task.ResetPropertyModificationFlags();
			}
		}

		private void SynchronizeAllValuesHelper()
		{
			// raise event so the task can reset values
			// based on changes to summary task values that impact on this value
			_task.OnBeforeSynchronizeAllValues();

			Nullable<DateTime> startValue = _task.GetLocal(ProjectTaskDateProperty.ActualStart, _token);
			Nullable<DateTime> finishValue = _task.GetLocal(ProjectTaskDateProperty.ActualFinish, _token);

			// if finish is not null
			if (finishValue != null)
			{
				// isestimated should not be true
				_task.IsEstimated = false;

				// ensure finish value is now the same. this is not really needed since
				// finish is calculated from the combination of start and duration

				_task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, finishValue, true);

				// if the start is not empty and is after the finish correct the values
				if (startValue != null)
				{
					if (finishValue < startValue)
					{
						// actualstart should shifted to match the finish
						startValue = finishValue;
						_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, _token, startValue, true);
					}

					_task.ManualDuration = null;
				}
			}

			// calculate the values to be used
			if (startValue != null)
			{
				_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, startValue, true);
			}

			// calculate the default duration
			ProjectDuration defaultDuration = _project.CreateDefaultDuration(_task.DurationFormat, _task.IsEstimated);

			// ensure at least one value is set
			ManualProjectDuration manualDuration = _task.ManualDuration;
			ProjectDuration actualDuration = _task.ActualDuration;
			ProjectDuration remainingDuration = _task.RemainingDuration;
			ProjectDuration scheduledDuration = _task.ScheduledDuration;

			// get the proper values from the existing values
			ProjectDurationFormat format;
			Boolean isEstimated;

			// use the manual duration value if we can
			if (manualDuration.Value != null)
			{
				ProjectDuration manualValue = manualDuration.Value.Value;
				format = manualValue.Format;
				isEstimated = manualValue.IsEstimated;

				// otherwise use the actual duration if we can
			}
			else if (actualDuration.Format != ProjectDurationFormat.Null)
			{
				format = actualDuration.Format;
				isEstimated = actualDuration.IsEstimated;

				// otherwise use the remaining duration if we can
			}
			else if (remainingDuration.Format != ProjectDurationFormat.Null)
			{
				format = remainingDuration.Format;
				isEstimated = remainingDuration.IsEstimated;

				// otherwise fall back to the default values
			}
			else
			{
				format = _task.DurationFormat;
				isEstimated = defaultDuration.IsEstimated;
			}

			// if we still don't have a format, use the default duration format
			if (format == ProjectDurationFormat.Null)
			{
				format = defaultDuration.Format;
			}

			// if the task's IsEstimated value was deliberately set use it
			if (_task.IsEstimatedHasBeenSet)
			{
				isEstimated = _task.IsEstimated;

				// ensure manual duration value also matches
				if (manualDuration.IsEstimated != isEstimated)
				{
					manualDuration = manualDuration.ToggleEstimated();
					_task.ManualDuration = manualDuration;
				}
			}

			// ensure the manual and scheduled values have the same format and duration value
			if (manualDuration.Value != null)
			{
				scheduledDuration = manualDuration.Value.Value;
				_task.SetScheduledDurationInternal(scheduledDuration, true);

				if (manualDuration.Value.Value.Format != format)
				{
					manualDuration = manualDuration.UpdateFormat(format);
					_task.ManualDuration = manualDuration;
				}
			}

			if (actualDuration.Format != format)
			{
				actualDuration = actualDuration.UpdateFormat(format);
				actualDuration = actualDuration.UpdateEstimated(false);
				_task.ActualDuration = actualDuration;
			}

			if (remainingDuration.Format != format || remainingDuration.IsEstimated != isEstimated)
			{
				remainingDuration = remainingDuration.UpdateFormat(format);
				remainingDuration = remainingDuration.UpdateEstimated(isEstimated);
				_task.RemainingDuration = remainingDuration;
			}

			if (scheduledDuration.Format != format || scheduledDuration.IsEstimated != isEstimated)
			{
				scheduledDuration = scheduledDuration.UpdateFormat(format);
				scheduledDuration = scheduledDuration.UpdateEstimated(isEstimated);
				_task.SetScheduledDurationInternal(scheduledDuration, true);
			}

			// if we have any actual duration the duration is not estimated
			_task.IsEstimated = isEstimated;
			_task.DurationFormat = format;

            // Synchronize the Manual Values.
			if (this.ShouldSynchronizeManualValues())
			{
                this.SynchronizeManualValues(null, updateIsMilestone: !_task.IsMilestoneHasBeenSet);
				manualDuration = _task.ManualDuration;
			}

			// if the actual start has a value
			if (startValue != null)
			{
				// get the actual completed date
				if (finishValue != null)
				{
					// set the actual duration based on the two dates
					ProjectDuration actualDurationValue = _project.DateCalculator.Subtract(finishValue, startValue, _task, true, true).Value;

					// we always use working days if we have actuals
					actualDurationValue = actualDurationValue.UpdateEstimated(false);
					_task.ActualDuration = actualDurationValue;
				}
				else
				{
					if (_task.PercentComplete != 0)
					{
						// set the actual time based on the duration and complete %
						ProjectDuration durationValue = manualDuration.Value ?? defaultDuration;
						actualDuration = actualDuration.UpdateDuration(ProjectUtilities.GetPercentageOfTime(durationValue.Duration, _task.PercentComplete));
						_task.ActualDuration = actualDuration;
					}
				}
			}
			else
			{
				// if we don't have actual times but do have actual durations
				// we pretend to have an actualstart based on the planned or default start
				if (actualDuration.Duration != TimeSpan.Zero || finishValue != null)
				{
					// set the complete % based on the scheduled workdays
					TimeSpan totalDuration;

					if (manualDuration.Value != null)
					{
						if (manualDuration.Value.Value.Duration < actualDuration.Duration)
						{
							manualDuration = manualDuration.UpdateDuration(actualDuration.Duration);
							_task.ManualDuration = manualDuration;
						}

						totalDuration = manualDuration.Value.Value.Duration;
					}
					else
					{
						// no manual value, use the actual value if larger
						totalDuration = ProjectUtilities.Max(actualDuration.Duration, defaultDuration.Duration);
					}

					_task.PercentComplete = _task.GetTimePercentage(actualDuration.Duration, totalDuration);

					if (finishValue != null)
					{
						DateTime? actualStart = _project.DateCalculator.Subtract(finishValue, new ProjectDuration(totalDuration, format, isEstimated), _task, true, false);
						startValue = actualStart.Value;

						// set the local value
						_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, _token, startValue, true);
						_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, startValue, true);

						// set the manual duration to the days between the new actual start and specified actual completed date
						manualDuration = _project.DateCalculator.Subtract(finishValue, startValue, _task, true, true).Value;
						_task.ManualDuration = manualDuration;

						// we always use working days if we have actuals
						actualDuration = manualDuration.Value.Value.UpdateEstimated(false);
						_task.ActualDuration = actualDuration;
					}
				}
			}

			// update the remaining duration if required
			// note: we need to support elapsed durations
			if (remainingDuration.Duration == TimeSpan.Zero || manualDuration.Value != null)
			{
				ProjectDuration manualDurationValue = manualDuration.Value ?? defaultDuration;

				// ensure that the manual duration is always at least as big as the actual duration
				if (manualDurationValue.Duration < actualDuration.Duration)
				{
					manualDurationValue = manualDurationValue.UpdateDuration(actualDuration.Duration);
					_task.ManualDuration = manualDurationValue;
				}

				// set at the remaining duration
				_task.RemainingDuration = remainingDuration.UpdateDuration(manualDurationValue.Duration - actualDuration.Duration);
			}

			TimeZoneToken calculationTimeZone = _project.CalculationTimeZoneToken;

			// at this point we have a plan and actuals so update the new dates
			// note: do not use actual finish below since that would prevent remaining work from updating and 't attempt to re-set the dates
			_task.UpdateScheduledValues(calculationTimeZone);

			// note: once again, do not use actual finish below since that would prevent scheduled finish from updating
			if (startValue != null)
			{
				// update percent based on actual duration and new total duration
				_task.PercentComplete = _task.GetTimePercentage(actualDuration.Duration, this.DurationResolved);

				// update the actual end based on the new percent
				_task.UpdateCompleteThrough(calculationTimeZone);
			}

			// ensure that the respective ManualFinish/ManualStart backfill the correspoding value from ManualDuration.
			if (!_task.IsManual)
				this.OnManualChanged(format);

			// now be sure to remove the constraint date if it isn't valid
			switch (_task.ConstraintType)
			{
				case ProjectTaskConstraintType.AsSoonAsPossible:
				case ProjectTaskConstraintType.AsLateAsPossible:
					if (_task.ConstraintDate != null)
					{
						_task.SetLocalInternal(ProjectTaskDateProperty.ConstraintDate, calculationTimeZone, null, true);
					}
					break;

				case ProjectTaskConstraintType.MustStartOn:
				case ProjectTaskConstraintType.StartNoEarlierThan:
				case ProjectTaskConstraintType.StartNoLaterThan:
					if (_task.ConstraintDate == null)
					{
						_task.SetLocalInternal(ProjectTaskDateProperty.ConstraintDate, calculationTimeZone, _task.GetLocal(ProjectTaskDateProperty.ScheduledStart, calculationTimeZone), true);
					}
					break;

				case ProjectTaskConstraintType.MustFinishOn:
				case ProjectTaskConstraintType.FinishNoEarlierThan:
				case ProjectTaskConstraintType.FinishNoLaterThan:
					if (_task.ConstraintDate == null)
					{
						_task.SetLocalInternal(ProjectTaskDateProperty.ConstraintDate, calculationTimeZone, _task.GetLocal(ProjectTaskDateProperty.ScheduledFinish, calculationTimeZone), true);
					}
					break;
			}
		}

		private DateTime InitializeStartValue()
		{
			DateTime startDate = _task.GetResolvedStart(_token);

			// discard the time values and use only the date values
			_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, startDate, true);

			return startDate;
		}

		private Boolean IsPossibleFutureConflict(ProjectTaskConstraintType constraintType)
		{
			switch (constraintType)
			{
				case ProjectTaskConstraintType.AsSoonAsPossible:
				case ProjectTaskConstraintType.AsLateAsPossible:
					return false;

				case ProjectTaskConstraintType.StartNoEarlierThan:
				case ProjectTaskConstraintType.FinishNoEarlierThan:
					return !_project.IsScheduledFromStart;

				case ProjectTaskConstraintType.StartNoLaterThan:
				case ProjectTaskConstraintType.FinishNoLaterThan:
					return _project.IsScheduledFromStart;

				case ProjectTaskConstraintType.MustStartOn:
				case ProjectTaskConstraintType.MustFinishOn:
					return true;

				default:
					return false;
			}
		}

		private static void OnActualDurationChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnActualDurationChanged((ProjectDuration)oldValue);
		}

		private void OnActualDurationChanged(ProjectDuration oldActualDuration)
		{
			TimeZoneToken token = _token;

			ProjectDuration actualDuration = _task.ActualDuration;
			Boolean isChanged = false;

			if (!_task.IsManual)
			{
				// use working days to calculate time if we are updating actual duration
				// unless we are manual
				_task.SetDurationValues(actualDuration.Format, _task.IsEstimated, token);
			}
			else
			{
				ProjectDurationFormat format = _task.DurationFormat;

				if (format != actualDuration.Format)
				{
					actualDuration = actualDuration.UpdateFormat(format);
					isChanged = true;
				}
			}

			// always make sure to use working days
			if (actualDuration.IsEstimated)
			{
				actualDuration = actualDuration.ToggleEstimated();
				isChanged = true;
			}

			// set the duration of the actual duration value
			if (isChanged)
			{
				_task.ActualDuration = actualDuration;
				_task.UpdateCompleteThrough(token);
			}

			if (actualDuration.Duration == TimeSpan.Zero)
			{
				// set the actual start & end dates to null and re-set values
				if (!this.TryClearActualValues(false))
					return;
			}
			else
			{
				// initialize start value
				DateTime startValue = this.InitializeStartValue();

				// set actual start date
				_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, token, startValue, true);

				// calculate value to add to remaining duration
				TimeSpan durationValue = actualDuration.Duration - oldActualDuration.Duration;

				if (durationValue < _task.RemainingDuration.Duration)
				{
					//set the remaining duration
					ProjectDuration remainingDuration = _task.RemainingDuration;
					_task.RemainingDuration = remainingDuration.UpdateDuration(remainingDuration.Duration - durationValue);
				}
				else
				{
					// if the manual finish is set and duration is not, duration calculations
					// may not work properly so set a temp duration so that finish picks correctly
					if (_task.ManualDuration.Type != ManualValueType.Value && _task.ManualFinishType == ManualValueType.Value)
					{
						_task.SetDurationValues(_task.DurationFormat, false, token);
					}

					ProjectDuration actualDurationWithEstimated = _task.ActualDuration.UpdateEstimated(_task.IsEstimated);
					DateTime finishValue = _project.DateCalculator.Add(startValue, actualDurationWithEstimated, _task, true, false).Value;

					// set the estimated duration to the actual finished duration value
					_task.ManualDuration = actualDurationWithEstimated;

					// set finish dates
					_task.SetLocalInternal(ProjectTaskDateProperty.Finish, token, finishValue, true);
					_task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, token, finishValue, true);

					// set remaining dates
					_task.RemainingDuration = new ProjectDuration(TimeSpan.Zero, _task.DurationFormat, _task.IsEstimated);
				}

                ProjectDuration remainingDurationValue = _task.RemainingDuration;
                if (remainingDurationValue.Duration != TimeSpan.Zero)
				{
					_task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, token, null, true);
				}

                // update complete
                this.SynchronizeManualValues(updateIsMilestone: true);
                _task.PercentComplete = _task.GetTimePercentage(_task.ActualDuration.Duration, this.DurationResolved);
                _task.UpdateCompleteThrough(token);
			}
		}

		private static void OnActualFinishChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnActualFinishChanged();
		}

		private void OnActualFinishChanged()
		{
			TimeZoneToken token = _token;
			Nullable<DateTime> actualFinishValue = _task.GetLocal(ProjectTaskDateProperty.ActualFinish, token);

			if (actualFinishValue == null)
			{
				// we're not finished so ensure that actual and estimate duration are not the same
				// assume almost 100% is remaining
				_task.PercentComplete = 99;
				TimeSpan duration = this.DurationResolved;

				_task.RemainingDuration = _task.RemainingDuration.UpdateDuration(ProjectUtilities.GetPercentageOfTime(duration, 1));
				_task.ActualDuration = _task.ActualDuration.UpdateDuration(ProjectUtilities.GetPercentageOfTime(duration, 99));
			}
			else
			{
				// use working days if we are setting the actual completion date
				if (_task.IsManual)
				{
					_task.SetDurationValues(_task.DurationFormat, false, token);
				}

				// initialize start value
				DateTime startValue = this.InitializeStartValue();

				// variable used to make sure nothing goes wrong
				if (actualFinishValue.Value < startValue)
				{
					startValue = actualFinishValue.Value;

					// set start value if needed
					_task.SetLocalInternal(ProjectTaskDateProperty.Start, token, startValue, true);
				}

				// set actual start date
				_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, token, startValue, true);

				// set the finish dates
				_task.SetLocalInternal(ProjectTaskDateProperty.Finish, token, actualFinishValue.Value, true);

				// set the estimated duration
				_task.ManualDuration = null;
                this.SynchronizeManualValues(updateIsMilestone: true);

                ProjectDuration durationValue = _task.ManualDuration.Value.Value;
				_task.ActualDuration = new ProjectDuration(durationValue.Duration, durationValue.Format, false);

				// set remaining dates
				_task.RemainingDuration = new ProjectDuration(TimeSpan.Zero, durationValue.Format, _task.IsEstimated);

				// set complete to 100
				_task.PercentComplete = _task.GetTimePercentage(_task.ActualDuration.Duration, this.DurationResolved);
			}

			// do not set the remaining here because we may have to take into account the actual duration
			_task.UpdateCompleteThrough(token);
		}

		private static void OnActualStartChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnActualStartChanged();
		}

		private void OnActualStartChanged()
		{
			Nullable<DateTime> actualStartLocal = _task.GetLocal(ProjectTaskDateProperty.ActualStart, _token);

			if (actualStartLocal == null)
			{
				if (!this.TryClearActualValues(false))
					return;
			}
			else
			{
                ManualProjectDuration manualDuration = _task.ManualDuration;
                if (manualDuration.Type != ManualValueType.Value)
                {
                    if (_task.ManualFinishType == ManualValueType.Value)
                    {
                        _task.SetDurationValues(_task.DurationFormat, false, _token);
                    }
                }

				// if we have an actual completion date we will base the duration on that. Otherwise we just need to move the
				// plan start date to allow the actual duration to take place where it needs to.
				if (!_task.IsManual || !_task.IsSummary)
				{
					_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, actualStartLocal, true);
				}

				manualDuration = _task.ManualDuration;
				if (manualDuration.Type == ManualValueType.Value ||
					(_task.ManualFinishType == ManualValueType.Value && _task.GetLocal(ProjectTaskDateProperty.Finish, _token).Value < actualStartLocal.Value))
				{
					_task.ManualFinish = null;

                    // Re-apply remaining duration when clearing manual finish. The exception is when ManualDuration have to be cleared entirely,
                    // because ManualStart will be applied later (from SynchronizeManualValues call), and the additional value from RemainingDuration will cause an issue.
                    if (_task.ManualDuration.Type != ManualValueType.Value)
                    {
                        _task.ManualDuration = _task.RemainingDuration;
                    }
				}

                SynchronizeManualValues(updateIsMilestone: true);

				// update the task information
                Nullable<TimeSpan> durationValue = _task.Duration;
                if (durationValue.HasValue)
                {
                    var localDuration = _task.RemainingDuration; // for structure copy.
                    _task.RemainingDuration = localDuration.UpdateDuration(durationValue.Value - _task.ActualDuration.Duration);
                }

                if ( _task.ActualFinish != null)
				{
					// set the actual end date
					_task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, _token, _project.DateCalculator.Add(actualStartLocal.Value, _task.ActualDuration, _task, true, false), true);
				}

				// re-set the remaining duration using the current actual duration
				_task.PercentComplete = _task.GetTimePercentage(_task.ActualDuration.Duration, this.DurationResolved);

				if (_task.PercentComplete == 0 && !_task.IsSummary)
				{
					if (_task.RemainingDuration.Duration == TimeSpan.Zero)
					{
						_task.PercentComplete = 99;
					}
				}

				_task.UpdateCompleteThrough(_token);
			}
		}

		private static void OnConstraintDateChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnConstraintDateChanged((Nullable<DateTime>)oldValue);
		}

		private void OnConstraintDateChanged(Nullable<DateTime> oldConstraintDate)
		{
			// if we previously didn't have a date set and no date is set then
			// set a default constraint value
			Nullable<ProjectTaskConstraintType> newConstraintType = null;

			if (oldConstraintDate == null)
			{
				newConstraintType = _project.DefaultTaskConstraintTypeWithDate;
			}
			else if (_task.ConstraintDate == null)
			{
				newConstraintType = _project.DefaultTaskConstraintType;
			}

			if (newConstraintType != null)
			{
				this.TryChangeTaskConstraintType(newConstraintType.Value, _task.GetLocal(ProjectTaskDateProperty.ConstraintDate, _token), true);
			}
		}

		private static void OnConstraintTypeChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnConstraintTypeChanged((ProjectTaskConstraintType)oldValue);
		}

		private void OnConstraintTypeChanged(ProjectTaskConstraintType oldConstraintType)
		{
			// get the existing constraint date
			Nullable<DateTime> constraintDate = _task.GetLocal(ProjectTaskDateProperty.ConstraintDate, _token);

			// check if we need to alter the constraint date if it is of a different type
            switch (_task.ConstraintType)
            {
                case ProjectTaskConstraintType.AsSoonAsPossible:
                case ProjectTaskConstraintType.AsLateAsPossible:

                    // this cnstraint does not have a time associated with it so always clear the value
                    constraintDate = null;
                    break;

                case ProjectTaskConstraintType.MustStartOn:
                case ProjectTaskConstraintType.StartNoEarlierThan:
                case ProjectTaskConstraintType.StartNoLaterThan:

                    if (constraintDate != null)
                    {
                        if (oldConstraintType == ProjectTaskConstraintType.MustFinishOn ||
                            oldConstraintType == ProjectTaskConstraintType.FinishNoEarlierThan ||
                            oldConstraintType == ProjectTaskConstraintType.FinishNoLaterThan)
                        {
                            // if we are currently using the default time use the new default time
                            ProjectSettings settings = _project.SettingsResolved;

                            if (constraintDate.Value.TimeOfDay == settings.DefaultFinishTime)
                            {
                                // when converting between those types the time component needs to honour the new type
                                constraintDate = constraintDate.Value.Date + settings.DefaultStartTime;
                            }
                        }
                    }
                    else
                    {
                        // when both day and time is absent, it is pointless to set the values, as the constraint have almost no effect
                        // therefore, use the scheduled start
                        constraintDate = _task.GetLocal(ProjectTaskDateProperty.Start, _token);
                    }
                    break;

                case ProjectTaskConstraintType.MustFinishOn:
                case ProjectTaskConstraintType.FinishNoEarlierThan:
                case ProjectTaskConstraintType.FinishNoLaterThan:
                    
                    if (constraintDate != null)
                    {
                        if (oldConstraintType == ProjectTaskConstraintType.MustStartOn ||
                            oldConstraintType == ProjectTaskConstraintType.StartNoEarlierThan ||
                            oldConstraintType == ProjectTaskConstraintType.StartNoLaterThan)
                            {
                            // if we are currently using the default time use the new default time
                            ProjectSettings settings = _project.SettingsResolved;

                            if (constraintDate.Value.TimeOfDay == settings.DefaultStartTime)
                            {
                                constraintDate = constraintDate.Value.Date + settings.DefaultFinishTime;
                            }
                        }
                    }
                    else
                    {
                        constraintDate = _task.GetLocal(ProjectTaskDateProperty.Finish, _token);
                    }

                    break;
            }

            ProjectTaskDependencyCollection dependencies = _task.GetDependenciesIfAllocated(_project.IsScheduledFromStart);

			// check if we are moving to a more bad Must* type
			if (dependencies != null && dependencies.Count > 0 &&
				this.IsPossibleFutureConflict(_task.ConstraintType) && !this.IsPossibleFutureConflict(oldConstraintType))
			{
                Boolean isConstraintSet;

                if (!_project.FireTaskConstraintWarningEvent(_task, ProjectTaskConstraintWarningType.PossibleFutureConflict, false, _task.ConstraintType, constraintDate, _token, out isConstraintSet))
                {
                    this.IsCancelled = true;
                }

                if (!isConstraintSet)
                {
                    _task.SetConstraintTypeInternal(oldConstraintType, true);
                }

				return;
			}

			_task.SetLocalInternal(ProjectTaskDateProperty.ConstraintDate, _token, constraintDate, true);
		}

		private static void OnDurationFormatChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnDurationFormatChanged((ProjectDurationFormat)oldValue);
		}

		private void OnDurationFormatChanged(ProjectDurationFormat oldDurationFormat)
		{
			// use the new format for all (manual and scheduled) values in all cases
			_task.SetDurationValues(_task.DurationFormat, _task.IsEstimated, _token);

			// if we are converting between elapsed and not elapsed values and the planned start & finish dates are set
			// remove the manual duration values to allow them to recalculate
            // note that ManualStart/Finish can only be set,
            // when at least one of ManualStart/Duration/Finish is set.
            // In either case, we have to clear ManualDuration here

            // do not clear values if both dates have not been specified
            if (ProjectUtilities.IsElapsed(oldDurationFormat) != ProjectUtilities.IsElapsed(_task.DurationFormat) &&
                _task.ManualFinishType == ManualValueType.Value && _task.ManualStartType == ManualValueType.Value)
			{
                if (_task.ManualDuration.Type == ManualValueType.Value)
                {
                    if (_project.IsScheduledFromStart)
                    {
                        _task.ManualFinish = null;
                    }
                    else
                    {
                        _task.ManualStart = null;
                    }

                    SynchronizeManualValues(updateIsMilestone: true);
                }
			}
		}

		private static void OnEstimatedChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnEstimatedChanged();
		}

		private void OnEstimatedChanged()
		{
			// recalculate the start and end dates
			// reset the duration fields to the new format
			_task.SetDurationValues(_task.DurationFormat, _task.IsEstimated, _token);
		}

		private static void OnManualChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnManualChanged();
		}

		private void OnManualChanged(Nullable<ProjectDurationFormat> defaultDurationFormat = null)
		{
			if (_task.IsManual)
			{
				if (_task.ManualFinishType == ManualValueType.Value && _task.ManualStartType == ManualValueType.Value)
				{
					if (_task.ManualDuration.Type == ManualValueType.Value)
					{
                        if (_project.IsScheduledFromStart)
                        {
                            _task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, _project.DateCalculator.Add(_task.GetLocal(ProjectTaskDateProperty.Start, _token), _task.ManualDuration.Value, _task, true, false), true);
                        }
                        else
                        {
                            _task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, _project.DateCalculator.Subtract(_task.GetLocal(ProjectTaskDateProperty.Finish, _token), _task.ManualDuration.Value, _task, true, false), true);
                        }
                    }
				}
			}
			else
			{
				// set back to an automatic date
				_task.ManualDuration = _task.ScheduledDuration;

				// reset start and finish dates to calculated values
				DateTime startValue = _task.GetLocal(ProjectTaskDateProperty.ScheduledStart, _token).Value;
				_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, startValue, true);

				DateTime finishValue = _project.DateCalculator.Add(startValue, _task.ScheduledDuration, _task, true, false).Value;
				_task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, finishValue, true);

				if (_task.ActualFinish != null)
				{
					_task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, _token, finishValue, true);
				}

				_task.UpdateCompleteThrough(_token);
			}
		}

		private static void OnManualDurationChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnManualDurationChanged((ManualProjectDuration)oldValue);
		}

		private void OnManualDurationChanged(ManualProjectDuration oldManualDuration)
		{
			// ensure that duration always has a value if not manual
			if (_task.ManualDuration.Type != ManualValueType.Value)
			{
				if (_task.IsManual)
				{
					if (oldManualDuration.Type == ManualValueType.Value)
					{
						if (!this.TryClearActualValues(true))
							return;

						if (_task.ManualDuration.Type == ManualValueType.Null)
						{
							_task.SetDurationValues(_task.DurationFormat, true, _token);
							_task.IsMilestone = false;

							// check to see if both dates are manual values. If so unset one of the dates so that we can 
							// get a new default value from the duration alone.
							if (_task.ManualStartType == ManualValueType.Value && _task.ManualFinishType == ManualValueType.Value)
							{
								// unset the finish or start date to allow us to calculate a new value
								if (_project.IsScheduledFromStart)
								{
									_task.ManualFinish = null;
								}
								else
								{
									_task.ManualStart = null;
								}
							}
						}
						else
						{
							// set back to previous value
							_task.RemainingDuration = oldManualDuration.Value.Value;
						}
					}
				}
				else
				{
					_task.ManualDuration = _project.CreateDefaultDuration(_task.DurationFormat, true);
				}
			}

			// manual values cannot be set on a scheduled summary task
			if (!_project.IsRecalculating && !_task.IsManual && _task.IsSummary)
			{
				_task.IsManual = true;
			}

			if (_task.ManualDuration.Type == ManualValueType.Value)
			{
				ProjectDuration value = _task.ManualDuration.Value.Value;

				// set the duration values to the new value - do this before syncing so that if dates are cleared entirely
				// they will be calculated again
				_task.SetDurationValues(value.Format, value.IsEstimated, _token);

				// sync startdate/durationdate/enddate
				this.SynchronizeManualValues(oldManualDuration, true);
				
				// update any actual values based on new remaining values
				this.UpdateActualValues();
			}
		}

		private static void OnManualFinishChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
            synchronizer.OnManualFinishChanged((ManualDateTime)oldValue);
		}

		private void OnManualFinishChanged(ManualDateTime oldManualFinish)
		{
			// manual values cannot be set on a scheduled summary task
			if (!_isChangedInternally && !_project.IsRecalculating && !_task.IsManual && _task.IsSummary)
			{
				_task.IsManual = true;
			}

			ProjectTaskConstraintType newConstraintType = _project.IsScheduledFromStart ? ProjectTaskConstraintType.FinishNoEarlierThan : ProjectTaskConstraintType.FinishNoLaterThan;
            ManualProjectDuration oldManualDuration = _task.ManualDuration;
            Nullable<DateTime> finish = _task.GetLocal(ProjectTaskDateProperty.Finish, _token);

            // try to update constraint type if we are clearing the dates
            if (_task.IsManual)
			{
				ManualValueType manualFinishType = _task.ManualFinishType;
				switch (manualFinishType)
				{
					case ManualValueType.Value:
						{
                            // set appropriate constraint type
                            if (!_project.IsScheduledFromStart)
                            {
                                ProjectTaskConstraintType currentConstraintType = _task.ConstraintType;
                                if (currentConstraintType != ProjectTaskConstraintType.AsSoonAsPossible &&
                                    currentConstraintType != ProjectTaskConstraintType.AsLateAsPossible)
                                {
                                    if (!this.TryChangeTaskConstraintType(newConstraintType, finish))
                                        return;
                                }
                            }

                            // synch values
                            this.SynchronizeManualValues(oldManualDuration, true);

                            // if the duration is estimated, becomes manual, and the user changed duration somehow, keep duration, but flip estimated
                            if (_task.IsEstimated && oldManualDuration != _task.ManualDuration)
                            {
                                _task.SetDurationValues(_task.DurationFormat, false, _token);
                            }
                        }

						break;

					case ManualValueType.Null:
						{
							if (oldManualFinish.Type == ManualValueType.Value)
							{
								// automatically clean everything up
								if (_task.ManualDuration.Type == ManualValueType.Value && _task.ManualStartType == ManualValueType.Value)
								{
                                    // Reset ManualDuration, so SynchronizeManualValues can set it from ManualStart
                                    _task.ManualDuration = null;
								}
							}

							if (!this.TryClearActualValues(true))
								return;
						}
						break;

					case ManualValueType.Text:
						if (!this.TryClearActualValues(true))
							return;
						break;
				}
			}
			else
            {
				// when serializing data the event will possibly occur twice causing a validation
				// error to occur potentially so here we do not perform the check if already loading
				DateTime finishLocal;

				if (!_isChangedInternally)
				{
					if (!ProjectUtilities.IsElapsed(_task.DurationFormat))
					{
						// this value should only use 8am-5pm values. If the user tries to 
						// manually edit then prompt for confirmation and verify valid value
						if (finish != null)
						{
							finishLocal = finish.Value;

							if (!this.VerifyTimeInWorkingDay(isStartValue: false, valueLocal: ref finishLocal))
							{
								return;
							}

							// change the value if needed
							if (finishLocal != finish.Value)
							{
								finish = finishLocal;
								_task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, finish, true);
							}
						}
					}

					// set actual start if manual start has been set
					if (_task.ManualFinishType == ManualValueType.Value)
					{
						// clear the duration if start date was set
						if (_task.PreviouslySetValue == "ManualStart")
						{
							_task.ManualDuration = null;
						}

						Nullable<DateTime> completedThroughValue = _task.GetLocal(ProjectTaskDateProperty.ActualFinish, _token);

						if ((completedThroughValue == null || completedThroughValue.Value < finish.Value) &&
							!this.TryChangeTaskConstraintType(newConstraintType, finish))
						{
							return;
						}
					}
					else
					{
						// if manual finish was null the duration is also now null - update the schedule
						// back to automatically calculate based on the planned start date instead of the manual one
						if (_task.ConstraintType == newConstraintType)
						{
							if (!this.TryChangeTaskConstraintType(_project.DefaultTaskConstraintType, null))
								return;
						}
					}

                    this.SynchronizeManualValues(oldManualDuration, true);
				}
			}

			// if actual has been set set it back to the new value
			// we do not support different actual and plan values
			if (_task.ActualStart != null)
			{
				_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, _token, _task.GetLocal(ProjectTaskDateProperty.Start, _token), true);
			}

			// if a manual finish has been set update the completion values
			// so that we don't attempt to recalculate if not proper
			if (_task.ManualFinishType == ManualValueType.Value)
			{
				this.UpdateActualValues();
			}
		}

		private static void OnManualStartChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnManualStartChanged((ManualDateTime)oldValue);
		}

		private void OnManualStartChanged(ManualDateTime oldManualStart)
		{
			// manual values cannot be set on a scheduled summary task
			if (!_isChangedInternally && !_project.IsRecalculating && !_task.IsManual && _task.IsSummary)
			{
				_task.IsManual = true;
			}

			ProjectTaskConstraintType newConstraintType = _project.IsScheduledFromStart ? ProjectTaskConstraintType.StartNoEarlierThan : ProjectTaskConstraintType.StartNoLaterThan;
			ManualProjectDuration oldManualDuration = _task.ManualDuration;

			if (_task.IsManual)
			{
				ManualValueType manualStartType = _task.ManualStartType;
				switch (manualStartType)
				{
					case ManualValueType.Value:
						{
                            // set appropriate constraint type
                            if (_project.IsScheduledFromStart)
                            {
                                ProjectTaskConstraintType currentConstraintType = _task.ConstraintType;
                                if (currentConstraintType != ProjectTaskConstraintType.AsSoonAsPossible &&
                                    currentConstraintType != ProjectTaskConstraintType.AsLateAsPossible)
                                {
                                    if (!this.TryChangeTaskConstraintType(newConstraintType, _task.GetLocal(ProjectTaskDateProperty.Start, _token)))
                                        return;
                                }
                            }

                            // synch values
                            this.SynchronizeManualValues(oldManualDuration, true);

                            // if the duration is estimated, becomes manual, and the user changed duration somehow, keep duration, but flip estimated
                            if (_task.IsEstimated && oldManualDuration != _task.ManualDuration)
                            {
                                _task.SetDurationValues(_task.DurationFormat, false, _token);
                            }
                        }

						break;

					case ManualValueType.Null:
						{
							if (oldManualStart.Type == ManualValueType.Value)
							{
								// automatically clean everything up
								if (_task.ManualDuration.Type == ManualValueType.Value && _task.ManualFinishType == ManualValueType.Value)
								{
									// Reset ManualDuration, so SynchronizeManualValues can set it from ManualFinish
									_task.ManualDuration = null;
								}
							}

							if (!this.TryClearActualValues(true))
								return;
						}
						break;

					case ManualValueType.Text:
						if (!this.TryClearActualValues(true))
							return;
						break;
				}
			}
			else
			{
				// when serializing data the event will possibly occur twice causing a validation
				// error to occur potentially so here we do not perform the check if already loading
				Nullable<DateTime> startValue;
				DateTime startValueLocal;

				if (!_isChangedInternally)
				{
					if (!ProjectUtilities.IsElapsed(_task.DurationFormat))
					{
						// this value should only use 8am-5pm values. If the user tries to 
						// manually edit then prompt for confirmation and verify valid value
						startValue = _task.GetLocal(ProjectTaskDateProperty.Start, _token);
						if (startValue != null)
						{
							startValueLocal = startValue.Value;

							if (!this.VerifyTimeInWorkingDay(true, ref startValueLocal))
							{
								return;
							}
							
							// change the value if needed
							if (startValueLocal != startValue)
							{
								_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, startValueLocal, true);
							}
						}
					}

					Nullable<DateTime> actualStart = _task.ActualStart;
					if (actualStart == null)
					{
						if (_task.ManualStartType == ManualValueType.Value)
						{
							// clear the duration if start date was set
							if (_task.PreviouslySetValue == "ManualFinish")
							{
								_task.ManualDuration = null;
							}

							if (!this.TryChangeTaskConstraintType(newConstraintType, _task.GetLocal(ProjectTaskDateProperty.Start, _token)))
								return;
						}
						else
						{
							// if manual start was null the duration is also now null - update the schedule
							// back to automatically calculate based on the planned start date instead of the manual one
							if (_task.ConstraintType == newConstraintType)
							{
								if (!this.TryChangeTaskConstraintType(_project.DefaultTaskConstraintType, null))
									return;
							}
						}
					}

                    this.SynchronizeManualValues(oldManualDuration, true);
				}
			}

			if (_task.ManualStartType == ManualValueType.Value)
			{
				// if actual has been set set it back to the new value
				// we do not support different actual and plan values
				if (_task.ActualStart != null)
				{
					_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, _token, _task.GetLocal(ProjectTaskDateProperty.Start, _token), true);
				}

				this.UpdateActualValues();
			}
		}

		private static void OnPercentCompleteChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnPercentCompleteChanged();
		}

		private void OnPercentCompleteChanged()
		{
            if (_task.IsSummary)
            {
                // ensure completion is resolved properly for summary tasks
                ProjectDuration scheduledDuration = _task.ScheduledDuration;
                if (scheduledDuration.Duration == TimeSpan.Zero && _task.PercentComplete == 100)
                {
                    Boolean isSummaryStarted;
                    Decimal completionValue = _task.CalculatePercentComplete(out isSummaryStarted);
                    if (completionValue != 100)
                    {
                        _task.PercentComplete = isSummaryStarted ? 99 : 0;
                    }
                }
            }

            // if percent complete is zero don't allow any actuals
            if (_task.PercentComplete == 0)
			{
				if (!this.TryClearActualValues(false))
					return;
			}
			else
			{
				// check if we are adding a complete value
                Boolean isFinished = _task.PercentComplete == 100;
				if (isFinished)
				{
					// use working days if we are setting a new complete % & are manually setting values
					if (_task.IsManual && !_task.IsSummary)
					{
						_task.SetDurationValues(_task.DurationFormat, false, _token);
					}
				}
				else
				{
					// finish is no longer set
					_task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, _token, null, true);
				}

				// get the total duration
				TimeSpan totalTime = this.DurationResolved;

				// ensure we have an actual start
				DateTime? actualStart = null;
				if (isFinished || !_task.IsManual || !_task.IsSummary)
				{
					actualStart = this.InitializeStartValue();

					// if we are setting a 100 percent completion set a finish date at the scheduled finish
					DateTime finishValue;

					if (isFinished)
					{
						if (_task.ManualDuration.Type != ManualValueType.Value)
						{
							_task.ManualDuration = new ProjectDuration(totalTime, _task.DurationFormat, _task.IsEstimated);
						}

						// use the manual finish value if available otherwise use the scheduled one
						if (_task.ManualFinishType != ManualValueType.Value)
						{
							finishValue = _project.DateCalculator.Add(actualStart, _task.ManualDuration.Value, _task, true, false).Value;
							_task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, finishValue, true);
						}
					}
				}
				
                // ensure that start and finish values are updated
                SynchronizeManualValues(updateIsMilestone: true);

				if (actualStart == null)
				{
					actualStart = _task.IsManual
						? (_task.GetLocal(ProjectTaskDateProperty.Start, _token) ??
						   _task.GetLocal(ProjectTaskDateProperty.ScheduledStart, _token))
						: _task.GetLocal(ProjectTaskDateProperty.ScheduledStart, _token);
				}

				_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, _token, actualStart, true);

				// ensure duration percentages are set properly
				_task.ActualDuration = _task.ActualDuration.UpdateDuration(ProjectUtilities.GetPercentageOfTime(totalTime, _task.PercentComplete));
				_task.RemainingDuration = _task.RemainingDuration.UpdateDuration(ProjectUtilities.GetPercentageOfTime(totalTime, 100 - _task.PercentComplete));

				this.UpdateActualValues();
			}
		}

		private static void OnRemainingDurationChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnRemainingDurationChanged();
		}

		private void OnRemainingDurationChanged()
		{
			ProjectDuration remainingDuration = _task.RemainingDuration;

			// use the same duration format if manual
			if (_task.IsManual && _task.DurationFormat != remainingDuration.Format)
			{
				remainingDuration = remainingDuration.UpdateFormat(_task.DurationFormat);
				_task.RemainingDuration = remainingDuration;
			}

			// update the manual duration to be the value of actual plus remaining
			_task.SetDurationValues(remainingDuration.Format, remainingDuration.IsEstimated, _token);
			ProjectDuration actualDuration = _task.ActualDuration;
			_task.ManualDuration = new ProjectDuration(remainingDuration.Duration + actualDuration.Duration, remainingDuration.Format, remainingDuration.IsEstimated);
			_task.PercentComplete = _task.GetTimePercentage(_task.ActualDuration.Duration, this.DurationResolved);

			// if the remaining duration has a value clear the completed date
			// for now always update the duration and completed through dates
			_task.UpdateCompleteThrough(_token);

			// other values can now be validly recalculated
            this.SynchronizeManualValues(updateIsMilestone: true);
        }

		private static void OnScheduledDurationChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnScheduledDurationChanged();
		}

		private void OnScheduledDurationChanged()
		{
			if (!_task.IsManual)
			{
				ManualProjectDuration oldDuration = _task.ManualDuration;
				_task.ManualDuration = _task.ScheduledDuration;

				if (!_isChangedInternally)
				{
					_changedPropertyName = "ManualDuration";
					this.ProcessChangedValue(oldDuration);
				}
			}
		}

		private static void OnScheduledFinishChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnScheduledFinishChanged();
		}

		private void OnScheduledFinishChanged()
		{
			if (!_task.IsManual)
			{
				ManualDateTime oldFinish = _task.ManualFinish;
				_task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, _task.GetLocal(ProjectTaskDateProperty.ScheduledFinish, _token), true);

				if (!_isChangedInternally)
				{
					_changedPropertyName = "ManualFinish";
					this.ProcessChangedValue(oldFinish);
				}
			}
		}

		private static void OnScheduledStartChanged(TaskValueSynchronizer synchronizer, Object oldValue)
		{
			synchronizer.OnScheduledStartChanged();
		}

		private void OnScheduledStartChanged()
		{
			if (!_task.IsManual)
			{
				ManualDateTime oldStart = _task.ManualStart;
				_task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, _task.GetLocal(ProjectTaskDateProperty.ScheduledStart, _token), true);

				if (!_isChangedInternally)
				{
					_changedPropertyName = "ManualStart";
					this.ProcessChangedValue(oldStart);
				}
			}
		}

		/// <summary>
		/// Returns true if we can tell what manual values to calculate manual values from.
		/// </summary>
		/// <returns>True if we can tell what manual values to calculate manual values from.</returns>
		private Boolean ShouldSynchronizeManualValues()
		{
			// always sync if not manual
			if (!_task.IsManual)
			{
				return true;
			}

			// not enough info
			ManualValueType durationType = _task.ManualDuration.Type;
			if (durationType == ManualValueType.Text)
				return false; // not supported

			ManualValueType finishType = _task.ManualFinishType;
			if (finishType == ManualValueType.Text)
				return false; // not supported

			ManualValueType startType = _task.ManualStartType;
			if (startType == ManualValueType.Text)
				return false; // not supported

			// not enough info to determine correct values
			Int32 count = 0;
			if (durationType == ManualValueType.Value) { count++; }
			if (finishType == ManualValueType.Value) { count++; }
			if (startType == ManualValueType.Value) { count++; }

			return 2 <= count;
		}

        private void SynchronizeManualValues(ManualProjectDuration? oldDuration = null, bool updateIsMilestone = true)
		{
            ManualProjectDuration previousDuration = oldDuration.HasValue ? oldDuration.Value : _task.ManualDuration;

            // initialize flags for what's being edited
			Boolean durationChanged = _changedPropertyName == "ManualDuration";
			Boolean startChanged = _changedPropertyName == "ManualStart";
			Boolean finishChanged = _changedPropertyName == "ManualFinish";

            // get manual values
			ManualValueType manualStartType = _task.ManualStartType;
			ManualValueType manualFinishType = _task.ManualFinishType;

            // disable setting values on null and we go
			if (!_task.IsManual)
			{
				if (_task.ManualDuration.Type != ManualValueType.Value)
				{
					durationChanged = false;
				}

				if (manualStartType != ManualValueType.Value)
				{
					startChanged = false;
				}

				if (manualFinishType != ManualValueType.Value)
				{
					finishChanged = false;
				}
			}

            // otherwise, we're manual and there's work to treat as a source to use.
			// figure out what value sources we're going to want to calculate on
			Boolean syncDuration = false;
			Boolean syncFinish = false;
			Boolean syncStart = false;

			Boolean isScheduleFromStart;

            // CompletedThrough is an actuals marker, not a plan marker. Hence, we only care about it if we are tracking with actuals.
            Nullable<DateTime> actualStart = _task.GetLocal(ProjectTaskDateProperty.ActualStart, _token);
            if (actualStart.HasValue)
            {
                isScheduleFromStart = true;
            }
            else if (_task.IsManual)
            {
                isScheduleFromStart = _project.IsScheduledFromStart;
            }
            else
            {
                switch (_task.ConstraintType)
                {
                    case ProjectTaskConstraintType.AsSoonAsPossible:
                    case ProjectTaskConstraintType.MustStartOn:
                    case ProjectTaskConstraintType.StartNoEarlierThan:
                    case ProjectTaskConstraintType.StartNoLaterThan:

                        // these are scheduled from start unless the finish is being set
                        isScheduleFromStart = !finishChanged;
                        break;

                    case ProjectTaskConstraintType.AsLateAsPossible:
                    case ProjectTaskConstraintType.MustFinishOn:
                    case ProjectTaskConstraintType.FinishNoEarlierThan:
                    case ProjectTaskConstraintType.FinishNoLaterThan:
                        isScheduleFromStart = startChanged;
                        break;
                    default:
                        isScheduleFromStart = true;
                        break;
                }
            }

            // if scheduled from start, the start is only recalculated when it has no value
			if (isScheduleFromStart)
			{
                // if we have no start...
				if (!startChanged && manualStartType != ManualValueType.Value)
				{
                    // then recalculate it alone
                    syncStart = true;
				}
				else
				{
                    // if no duration, but duration is calcable
                    if (!durationChanged && _task.ManualDuration.Type != ManualValueType.Value)
                    {
                        // then only update duration
                        syncDuration = true;
                    }
					else if (!finishChanged)
						syncFinish = true;
					else if (!durationChanged)
						syncDuration = true;
					else if (!startChanged)
						syncStart = true;
				}
			}
			else if (!finishChanged && manualFinishType != ManualValueType.Value) // scheduled from finish
			{
                // then only update finish
                syncFinish = true;
			}
			else
			{
                // if no duration, but duration is calcable
                if (!durationChanged && _task.ManualDuration.Type != ManualValueType.Value)
                {
                    // then only update duration
                    syncDuration = true;
                }
                else if (!startChanged)
					syncStart = true;
				else if (!durationChanged)
					syncDuration = true;
				else if (!finishChanged)
					syncFinish = true;
			}

			Nullable<DateTime> finish = _task.GetLocal(ProjectTaskDateProperty.Finish, _token);
            Nullable<DateTime> start = _task.GetLocal(ProjectTaskDateProperty.Start, _token);

            // if we have to update manual duration, all date values are properly specified, but diminish
			if (syncDuration &&
				manualStartType == ManualValueType.Value && manualFinishType == ManualValueType.Value)
			{
				if (finish.Value < start.Value)
				{
					if (_task.ManualDuration.Type == ManualValueType.Value)
					{
						_task.ManualDuration = _task.ManualDuration.UpdateDuration(TimeSpan.Zero);
					}
					else
					{
						_task.ManualDuration = _project.CreateDefaultDuration(_task.DurationFormat, _task.IsEstimated);
					}

					// clear the offending date and recalculate

					if (isScheduleFromStart)
					{
						if (!finishChanged)
							syncFinish = true;
						else if (!startChanged)
							syncStart = true;
					}
					else
					{
						if (!startChanged)
							syncStart = true;
						else if (!finishChanged)
							syncFinish = true;
					}
				}
				else
				{
					_task.ManualDuration = _project.DateCalculator.Subtract(finish.Value, start.Value, _task, true, true);
				}
			}

            // disable changing values back - no sense.
			if (_task.IsManual && _project.IsRecalculating)
			{
                syncStart &= manualStartType != ManualValueType.Text;
				syncFinish &= manualFinishType != ManualValueType.Text;
			}

			Boolean finishLessThanStart = finish < start;

            // sync startdate/durationdate/enddate

            // First,
            // determine which of Start/Duration/Finish pair to sync
            if (syncStart)
            {
                // there are 3 cases here
                // 1) we are recalculating as we go, the dates are both specified but not in order so a duration cannot be calculated
                //      - we want to use the dates
                // 2) the duration has changed to an invalid value
                //      - we want to use the dates
                // 3) the dates have changed or the duration is valid
                //      - update the duration
                if (finishLessThanStart ||
                    !_task.IsManual ||
                    _project.DateCalculator.Subtract(finish, start, _task, true, true) != _task.ManualDuration)
                {
                    start = _project.DateCalculator.Subtract(finish, _task.ManualDuration.Value, _task, true, false);
                    if (start.HasValue)
                    {
                        _task.SetLocalInternal(ProjectTaskDateProperty.Start, _token, start, true);

                        if (!_task.IsManual)
                        {
                            _task.SetLocalInternal(ProjectTaskDateProperty.ScheduledStart, _token, start, true);
                        }
                    }
                }
            }
            else if (syncFinish)
            {
                // there are 3 cases here
                // 1) we are recalculating as we go, the dates are both specified but not in order so a duration cannot be calculated
                //      - we want to use the dates
                // 2) the duration has changed to an invalid value
                //      - we want to use the dates
                // 3) the dates have changed or the duration is valid
                //      - update the duration
                if (finishLessThanStart ||
                    !_task.IsManual ||
                    _project.DateCalculator.Subtract(finish, start, _task, true, true) != _task.ManualDuration)
                {
                    finish = _project.DateCalculator.Add(start, _task.ManualDuration.Value, _task, true, false);
                    if (finish.HasValue)
                    {
                        _task.SetLocalInternal(ProjectTaskDateProperty.Finish, _token, finish, true);

                        if (!_task.IsManual)
                        {
                            _task.SetLocalInternal(ProjectTaskDateProperty.ScheduledFinish, _token, finish, true);
                        }
                    }
                }
            }

            // Second, manual duration adjacent to IsMilestone
            if (updateIsMilestone)
            {
                // if the duration is zero, we declare the task to be a milestone. If the previous duration is zero, then it's likely that a user have declared it to be scheduled.
                switch (_task.ManualDuration.Type)
                {
                    case ManualValueType.Value:
                        if (_task.ManualDuration.Value.Value.Duration == TimeSpan.Zero)
                        {
                            _task.IsMilestone = true;
                            break;
                        }
                        else if (previousDuration.Type == ManualValueType.Value)
                        {
                            if (previousDuration.Value.Value.Duration == TimeSpan.Zero)
                            {
                                _task.IsMilestone = false;
                            }
                        }
                        break;
                }
            }
        }

		private Boolean TryChangeTaskConstraintType(ProjectTaskConstraintType newConstraintType, Nullable<DateTime> newConstraintDateLocal, Boolean constraintMustBeModified = false)
		{
			// if the value doesn't change
			if (_task.ConstraintType == newConstraintType)
			{
				Nullable<DateTime> constraintDate = _task.GetLocal(ProjectTaskDateProperty.ConstraintDate, _token);
				if ((constraintDate != null) == (newConstraintDateLocal != null) && (constraintDate == null || constraintDate.Value == newConstraintDateLocal.Value))
				{
					return true;
				}
			}

			Boolean isConstraintSet;
			if (!_project.FireTaskConstraintWarningEvent(_task, ProjectTaskConstraintWarningType.ChangeConstraintType, constraintMustBeModified, newConstraintType, newConstraintDateLocal, _token, out isConstraintSet))
			{
				this.IsCancelled = true;
				return false;
			}

			return true;
		}

        /// <summary>
        /// Removes any actuals.
        /// </summary>
        /// <param name="shouldNotify">Whether a event should be raised.</param>
        /// <returns>False if the change was rejected.</returns>
        private Boolean TryClearActualValues(Boolean shouldNotify = true)
		{
			if (shouldNotify && !_project.FireActualValuesLostWarning(_task))
			{
				// cancel if user rejected change
				this.IsCancelled = true;
				return false;
			}

			ProjectDurationFormat durationFormat = _task.DurationFormat;

            // clear values
            _task.ActualDuration = new ProjectDuration(TimeSpan.Zero, durationFormat, false);
			_task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, _token, null, true);
			_task.SetLocalInternal(ProjectTaskDateProperty.ActualStart, _token, null, true);

			_task.PercentComplete = 0;

			if (_task.ManualDuration.Type == ManualValueType.Value)
			{
				_task.RemainingDuration = _task.ManualDuration.Value.Value;
			}
			else
			{
				_task.RemainingDuration = _project.CreateDefaultDuration(durationFormat, _task.IsEstimated);
			}

            // update schedule
			_task.UpdateCompleteThrough(_token);

			return true;
		}

		private void UpdateActualValues()
		{
			// re-sync remaining and actual duration based on new manual duration
			if (_task.ManualDuration.Type != ManualValueType.Value && _task.ActualDuration.Duration == TimeSpan.Zero)
			{
				_task.RemainingDuration = _project.CreateDefaultDuration(_task.DurationFormat, _task.IsEstimated);
			}
			else
			{
	            TimeSpan duration = this.DurationResolved;
				// make sure actual duration doesn't exceed duration
				if (duration < _task.ActualDuration.Duration)
				{
	                _task.ActualDuration = new ProjectDuration(duration, _task.DurationFormat, false);
	            }

				_task.RemainingDuration = new ProjectDuration(duration - _task.ActualDuration.Duration, _task.DurationFormat, _task.IsEstimated);
			}

            DateTime? finish = null;

			// if the task is complete set the end date
			if (this.DurationResolved == TimeSpan.Zero)
			{
                // finish only when completed
                if (_changedPropertyName == "PercentComplete")
                {
                    if (_task.PercentComplete == 100)
                    {
                        finish = _task.GetLocal(ProjectTaskDateProperty.Finish, _token);
                    }
                }
                else if (_task.ActualFinish != null)
                {
                    finish = _task.GetLocal(ProjectTaskDateProperty.Finish, _token);
                }
			}
			else
			{
				if (_task.RemainingDuration.Duration == TimeSpan.Zero)
				{
                    finish = _task.GetLocal(ProjectTaskDateProperty.Finish, _token);
				}
			}
			
            // set "completed through" value
            _task.SetLocalInternal(ProjectTaskDateProperty.ActualFinish, _token, finish, true);

			if (_changedPropertyName != "PercentComplete")
			{
				// set the completed % and spread to start/end times / constraints
				_task.PercentComplete = _task.GetTimePercentage(_task.ActualDuration.Duration, this.DurationResolved);
			}

			_task.UpdateCompleteThrough(_token);
		}

		private Boolean VerifyTimeInWorkingDay(Boolean isStartValue, ref DateTime valueLocal)
		{
			DayCalendarWorkingTimeCache dayCalendarWorkingTimeCache = new DayCalendarWorkingTimeCache(_project.CalendarResolved);
			IList<TimeRange> workingTimesForDay = dayCalendarWorkingTimeCache.GetWorkingTimes(valueLocal.Date);

			// check if the time fits into a working day
			Boolean isWorkingDay = workingTimesForDay != null && workingTimesForDay.Count > 0;

			// if value is not ok
			if (!isWorkingDay)
			{
				// ask user what to do
				ProjectTaskInNonWorkingDayWarningType warningType = isStartValue ? ProjectTaskInNonWorkingDayWarningType.TaskStartMovedToNonWorkingDay : ProjectTaskInNonWorkingDayWarningType.TaskFinishMovedToNonWorkingDay;

                if(!_project.FireTaskInNonWorkingDayWarningEvent(_task, warningType, ref valueLocal, _token))
                {
                    IsCancelled = true;
                    return false;
                }
			}
			return true;
		}

		#region Properties

		public Boolean IsCancelled { get { return _isCancelled; } private set { _isCancelled = value; } }

		#endregion

		private static Dictionary<String, Action<TaskValueSynchronizer, Object>> ChangeHandlers
		{
			get
			{
				if (_changeHandlers == null)
				{
					_changeHandlers = new Dictionary<String, Action<TaskValueSynchronizer, Object>>();
					_changeHandlers.Add("ActualDuration", OnActualDurationChanged);
					_changeHandlers.Add("ActualFinish", OnActualFinishChanged);
					_changeHandlers.Add("ActualStart", OnActualStartChanged);
					_changeHandlers.Add("ConstraintDate", OnConstraintDateChanged);
					_changeHandlers.Add("ConstraintType", OnConstraintTypeChanged);
					_changeHandlers.Add("DurationFormat", OnDurationFormatChanged);
					_changeHandlers.Add("IsEstimated", OnEstimatedChanged);
					_changeHandlers.Add("IsManual", OnManualChanged);
					_changeHandlers.Add("ManualDuration", OnManualDurationChanged);
					_changeHandlers.Add("ManualFinish", OnManualFinishChanged);
					_changeHandlers.Add("ManualStart", OnManualStartChanged);
					_changeHandlers.Add("PercentComplete", OnPercentCompleteChanged);
					_changeHandlers.Add("RemainingDuration", OnRemainingDurationChanged);
					_changeHandlers.Add("ScheduledDuration", OnScheduledDurationChanged);
					_changeHandlers.Add("ScheduledFinish", OnScheduledFinishChanged);
					_changeHandlers.Add("ScheduledStart", OnScheduledStartChanged);
				}

				return _changeHandlers;
			}
		}

        private TimeSpan DurationResolved
        {
            get
            {
                ManualProjectDuration duration = _task.ManualDuration;
                if (duration.Type == ManualValueType.Value)
                {
                    return duration.Value.Value.Duration;
                }

                return _task.ActualDuration.Duration + _task.RemainingDuration.Duration;
            }
        }
    }
}
