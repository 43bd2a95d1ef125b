// The indicators of a task shown in the Indicators column: constraints, constraint violations, completion, notes and
// missed deadlines. Written from its caller in src/ (Project.cs builds the column's cell template around it).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Shows the <see cref="Indicators"/> of a <see cref="Task"/>; they follow the changes of the task.
	/// </summary>
	public class TaskIndicatorControl : Control
	{
		#region Member Variables

		/// <summary>
		/// Only VerifyIndicators changes this list; outside code sees it only through the read-only
		/// wrapper.
		/// </summary>
		private readonly ObservableCollection<TaskIndicatorItem> _indicators = new ObservableCollection<TaskIndicatorItem>();
		/// <summary>
		/// Created once in the constructor, so Indicators always returns the same instance and
		/// passes on the list's change notifications.
		/// </summary>
		private readonly ReadOnlyObservableCollection<TaskIndicatorItem> _indicatorsReadOnly;

		/// <summary>
		/// Identifies the <see cref="Task"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TaskProperty = DependencyPropertyUtilities.Register("Task",
			typeof(IProjectTask), typeof(TaskIndicatorControl), DependencyPropertyUtilities.CreateMetadata(null, OnTaskChanged));

		#endregion //Member Variables

		#region Constructor

		static TaskIndicatorControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskIndicatorControl), new FrameworkPropertyMetadata(typeof(TaskIndicatorControl)));
		}

		/// <summary>
		/// Initializes a new <see cref="TaskIndicatorControl"/>.
		/// </summary>
		public TaskIndicatorControl()
		{
			_indicatorsReadOnly = new ReadOnlyObservableCollection<TaskIndicatorItem>(_indicators);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the indicators of the task.
		/// </summary>
		public ReadOnlyObservableCollection<TaskIndicatorItem> Indicators
		{
			get { return _indicatorsReadOnly; }
		}

		/// <summary>
		/// Gets or sets the task whose indicators are shown.
		/// </summary>
		public IProjectTask Task
		{
			get { return (IProjectTask)this.GetValue(TaskProperty); }
			set { this.SetValue(TaskProperty, value); }
		}

		#endregion //Properties

		#region Methods

		#region OnTaskChanged
		/// <summary>
		/// Moves the weak property-changed subscription from the old task to the new one; an empty
		/// property name subscribes to every property. It then rebuilds the list, which empties it
		/// when the new task is null.
		/// </summary>
		private static void OnTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TaskIndicatorControl control = (TaskIndicatorControl)d;
			INotifyPropertyChanged oldTask = e.OldValue as INotifyPropertyChanged;
			INotifyPropertyChanged newTask = e.NewValue as INotifyPropertyChanged;

			if (oldTask != null)
				PropertyChangedEventManager.RemoveHandler(oldTask, control.OnTaskPropertyChanged, string.Empty);

			if (newTask != null)
				PropertyChangedEventManager.AddHandler(newTask, control.OnTaskPropertyChanged, string.Empty);

			control.VerifyIndicators();
		}

		/// <summary>
		/// Only properties that feed an indicator cause a rebuild. A null or empty name means all
		/// properties changed, so it rebuilds too.
		/// </summary>
		private void OnTaskPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ActualFinish":
				case "ConstraintDate":
				case "ConstraintType":
				case "Deadline":
				case "Notes":
				case "PercentComplete":
				case "ScheduledFinish":
				case "ScheduledStart":
				case null:
				case "":
					this.VerifyIndicators();
					break;
			}
		}
		#endregion //OnTaskChanged

		#region VerifyIndicators
		/// <summary>
		/// Builds the full list in a new collection and replaces the shown one only when the two
		/// differ.
		/// </summary>
		private void VerifyIndicators()
		{
			IProjectTask task = this.Task;
			var items = new Collection<TaskIndicatorItem>();

			if (task != null)
			{
				Project project = task.Project;
				TimeZoneToken token = project != null ? project.CalculationTimeZoneToken : null;
				// Dates in the descriptions are converted from UTC through the project's
				// calculation time zone; without a project the token is null.
				Func<DateTime, DateTime> toLocal = date => ScheduleUtilities.ConvertFromUtc(token, date);

				// constraint: flexible ones only push the task one way (which way depends on the direction of scheduling)
				ProjectTaskConstraintType constraint = task.ConstraintType;
				DateTime? constraintDate = task.ConstraintDate;

				// As Soon As Possible and As Late As Possible carry no date, so they get no
				// indicator; neither does any constraint whose date is missing.
				if (constraint != ProjectTaskConstraintType.AsSoonAsPossible && constraint != ProjectTaskConstraintType.AsLateAsPossible && constraintDate != null)
				{
					DateTime date = constraintDate.Value;
					DateTime start = task.ScheduledStart, finish = task.ScheduledFinish;
					// A task without a project is treated as scheduled from its start.
					bool fromStart = project == null || project.IsScheduledFromStart;
					bool isFlexible, isMet;

					switch (constraint)
					{
						case ProjectTaskConstraintType.MustStartOn: isFlexible = false; isMet = start == date; break;
						case ProjectTaskConstraintType.MustFinishOn: isFlexible = false; isMet = finish == date; break;
						case ProjectTaskConstraintType.StartNoEarlierThan: isFlexible = fromStart; isMet = start >= date; break;
						case ProjectTaskConstraintType.FinishNoEarlierThan: isFlexible = fromStart; isMet = finish >= date; break;
						case ProjectTaskConstraintType.StartNoLaterThan: isFlexible = !fromStart; isMet = start <= date; break;
						// The default case covers Finish No Later Than and any other type.
						// Example: Start No Earlier Than the 10th in a project scheduled from
						// start, with the task starting on the 12th, gives a flexible, met
						// constraint; a start on the 8th gives a violation.
						default: isFlexible = !fromStart; isMet = finish <= date; break;
					}

					// A violation takes precedence over flexibility, so a broken constraint always
					// shows as a violation.
					TaskIndicatorType type = !isMet ? TaskIndicatorType.ConstraintViolation : isFlexible ? TaskIndicatorType.FlexibleConstraint : TaskIndicatorType.InflexibleConstraint;
					string constraintName = Project.GetString("TaskConstraintType_" + constraint.ToString());

					items.Add(new TaskIndicatorItem(type, Project.GetString("TaskIndicator_" + type.ToString(), constraintName, toLocal(date))));
				}

				// The completion date is ActualFinish, or ScheduledFinish when ActualFinish is
				// null.
				if (task.PercentComplete >= 100)
					items.Add(new TaskIndicatorItem(TaskIndicatorType.Completed, Project.GetString("TaskIndicator_Completed", toLocal(task.ActualFinish ?? task.ScheduledFinish))));

				// The description of the notes indicator is the note text itself.
				if (!string.IsNullOrEmpty(task.Notes))
					items.Add(new TaskIndicatorItem(TaskIndicatorType.Notes, task.Notes));

				DateTime? deadline = task.Deadline;

				// The deadline indicator shows only when the finish is strictly after the
				// deadline; a task finishing exactly on its deadline shows none.
				if (deadline != null && task.ScheduledFinish > deadline.Value)
					items.Add(new TaskIndicatorItem(TaskIndicatorType.Deadline, Project.GetString("TaskIndicator_Deadline", toLocal(task.ScheduledFinish), toLocal(deadline.Value))));
			}

			// Compares type and description pairs in order. When they are equal, the list is left
			// alone and bound views get no change notifications.
			if (items.Select(i => Tuple.Create(i.IndicatorType, i.Description)).SequenceEqual(_indicators.Select(i => Tuple.Create(i.IndicatorType, i.Description))))
				return;

			// Clear raises a Reset, then each Add raises its own notification.
			_indicators.Clear();

			foreach (TaskIndicatorItem item in items)
				_indicators.Add(item);
		}
		#endregion //VerifyIndicators

		#endregion //Methods
	}
}
