/*
 * Computes the extra tooltip data for summary tasks. It produces flags for whether the start,
 * finish and duration differ between scheduled and calculated values, plus early or late texts for
 * start and finish. Results are computed lazily in MeasureOverride and cached behind a dirty flag,
 * which is raised when the target task reports a change to one of eight date or duration properties.
 * InitializeDifferenceText turns one date pair into text, using the project's date calculator when
 * the task belongs to a project and a plain elapsed-day span otherwise.
 */
using System;
using System.Text;
using System.Windows;
using Infragistics.Collections;
using System.Windows.Controls;
using Infragistics.Controls.Grids;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Tool tip displayed for a <see cref="GanttSummaryTaskPresenter"/>.
	/// </summary>
	public class GanttSummaryTaskToolTipPresenter : GanttTaskToolTipPresenterBase
	{
		#region Member Variables

		/// <summary>
		/// Dirty flag for the cached difference values. It starts true so the first measure pass
		/// computes them, and VerifyDifferenceInfo resets it before doing any work.
		/// </summary>
		private bool _recalculateDifferences = true;

		/// <summary>
		/// Private keys make the five results read-only outside this class; only
		/// VerifyDifferenceInfo and InitializeDifferenceText write them.
		/// </summary>
		private static readonly DependencyPropertyKey HasDurationDifferencePropertyKey;
		private static readonly DependencyPropertyKey HasFinishDifferencePropertyKey;
		private static readonly DependencyPropertyKey HasStartDifferencePropertyKey;
		private static readonly DependencyPropertyKey FinishDifferenceTextPropertyKey;
		private static readonly DependencyPropertyKey StartDifferenceTextPropertyKey; 
		#endregion //Member Variables

		#region Properties

		#region Public Properties

		#region HasDurationDifference

		/// <summary>
		/// Identifies the <see cref="HasDurationDifference"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HasDurationDifferenceProperty;

		/// <summary>
		/// Gets a value indiucating if there is a difference between the calculated duration and scheduledDuration for the <see cref="GanttTaskToolTipPresenterBase.Task"/>.
		/// </summary>
		public bool HasDurationDifference
		{
			get
			{
				return (bool)this.GetValue(GanttSummaryTaskToolTipPresenter.HasDurationDifferenceProperty);
			}
			private set
			{
				this.SetValue(GanttSummaryTaskToolTipPresenter.HasDurationDifferencePropertyKey, value);
			}
		}
		#endregion //HasDurationDifference

		#region HasFinishDifference

		/// <summary>
		/// Identifies the <see cref="HasFinishDifference"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HasFinishDifferenceProperty;

		/// <summary>
		/// Gets a value indicating if there is a difference between the calculated and scheduled dates for the <see cref="GanttTaskToolTipPresenterBase.Task"/>.
		/// </summary>
		public bool HasFinishDifference
		{
			get
			{
				return (bool)this.GetValue(GanttSummaryTaskToolTipPresenter.HasFinishDifferenceProperty);
			}
			private set
			{
				this.SetValue(GanttSummaryTaskToolTipPresenter.HasFinishDifferencePropertyKey, value);
			}
		}
		#endregion //HasFinishDifference

		#region HasStartDifference

		/// <summary>
		/// Identifies the <see cref="HasStartDifference"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HasStartDifferenceProperty;

		/// <summary>
		/// Gets a value indicating if there is a difference between the calculated and scheduled dates for the <see cref="GanttTaskToolTipPresenterBase.Task"/>.
		/// </summary>
		public bool HasStartDifference
		{
			get
			{
				return (bool)this.GetValue(GanttSummaryTaskToolTipPresenter.HasStartDifferenceProperty);
			}
			private set
			{
				this.SetValue(GanttSummaryTaskToolTipPresenter.HasStartDifferencePropertyKey, value);
			}
		}
		#endregion //HasStartDifference

		#region FinishDifferenceText

		/// <summary>
		/// Identifies the <see cref="FinishDifferenceText"/> dependency property
		/// </summary>
		public static readonly DependencyProperty FinishDifferenceTextProperty;

		/// <summary>
		/// Gets a string which displays info about the difference between the calculated and scheduled dates of <see cref="GanttTaskToolTipPresenterBase.Task"/>.
		/// </summary>
		public string FinishDifferenceText
		{
			get
			{
				return (string)this.GetValue(GanttSummaryTaskToolTipPresenter.FinishDifferenceTextProperty);
			}
			private set
			{
				this.SetValue(GanttSummaryTaskToolTipPresenter.FinishDifferenceTextPropertyKey, value);
			}
		}
		#endregion //FinishDifferenceText

		#region StartDifferenceText

		/// <summary>
		/// Identifies the <see cref="StartDifferenceText"/> dependency property
		/// </summary>
		public static readonly DependencyProperty StartDifferenceTextProperty;

		/// <summary>
		/// Gets a string which displays info about the difference between the calculated and scheduled dates of <see cref="GanttTaskToolTipPresenterBase.Task"/>.
		/// </summary>
		public string StartDifferenceText
		{
			get
			{
				return (string)this.GetValue(GanttSummaryTaskToolTipPresenter.StartDifferenceTextProperty);
			}
			private set
			{
				this.SetValue(GanttSummaryTaskToolTipPresenter.StartDifferenceTextPropertyKey, value);
			}
		}
		#endregion //StartDifferenceText

		#endregion //Public Properties 

		#endregion //Properties

		#region Constructor

		/// <summary>
		/// The three flags default to false and the two texts to null, so clearing a value means no
		/// difference and no text. Each public identifier is taken from its key right after
		/// registration.
		/// </summary>
		static GanttSummaryTaskToolTipPresenter()
		{
			GanttSummaryTaskToolTipPresenter.HasDurationDifferencePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("HasDurationDifference", typeof(bool), typeof(GanttSummaryTaskToolTipPresenter),
				KnownBoxes.FalseBox, null);
			GanttSummaryTaskToolTipPresenter.HasDurationDifferenceProperty = GanttSummaryTaskToolTipPresenter.HasDurationDifferencePropertyKey.DependencyProperty;
			GanttSummaryTaskToolTipPresenter.HasFinishDifferencePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("HasFinishDifference", typeof(bool), typeof(GanttSummaryTaskToolTipPresenter),
				KnownBoxes.FalseBox, null);
			GanttSummaryTaskToolTipPresenter.HasFinishDifferenceProperty = GanttSummaryTaskToolTipPresenter.HasFinishDifferencePropertyKey.DependencyProperty;
			GanttSummaryTaskToolTipPresenter.HasStartDifferencePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("HasStartDifference", typeof(bool), typeof(GanttSummaryTaskToolTipPresenter),
				KnownBoxes.FalseBox, null);
			GanttSummaryTaskToolTipPresenter.HasStartDifferenceProperty = GanttSummaryTaskToolTipPresenter.HasStartDifferencePropertyKey.DependencyProperty;
			GanttSummaryTaskToolTipPresenter.FinishDifferenceTextPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("FinishDifferenceText", typeof(string), typeof(GanttSummaryTaskToolTipPresenter),
				null, null);
			GanttSummaryTaskToolTipPresenter.FinishDifferenceTextProperty = GanttSummaryTaskToolTipPresenter.FinishDifferenceTextPropertyKey.DependencyProperty;
			GanttSummaryTaskToolTipPresenter.StartDifferenceTextPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("StartDifferenceText", typeof(string), typeof(GanttSummaryTaskToolTipPresenter),
				null, null);
			GanttSummaryTaskToolTipPresenter.StartDifferenceTextProperty = GanttSummaryTaskToolTipPresenter.StartDifferenceTextPropertyKey.DependencyProperty;

			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttSummaryTaskToolTipPresenter),
				new FrameworkPropertyMetadata(typeof(GanttSummaryTaskToolTipPresenter)));
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="GanttSummaryTaskToolTipPresenter"/> class
		/// </summary>
		public GanttSummaryTaskToolTipPresenter()
			: base()
		{
		}
		#endregion //Constructor

		#region Methods

		#region Base class overrides

		/// <summary>
		/// Returns the desired size of the element.
		/// </summary>
		/// <param name="availableSize">Size available.</param>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Differences are refreshed here rather than on each notification, so several property
			// changes before the next layout pass cost a single recalculation.
			this.VerifyDifferenceInfo();

			return base.MeasureOverride(availableSize);
		}

		internal override void OnSubObjectPropertyChanged(object dataItem, string property, object extraInfo)
		{
			// Only notifications whose source is the current task, compared by reference, can mark
			// the cache dirty; every notification still reaches the base handler.
			if (dataItem == this.Task)
			{
				switch (property)
				{
					case "ScheduledStart":
					case "ScheduledFinish":
					case "CalculatedStart":
					case "CalculatedFinish":
					case "ManualDuration":
					case "ScheduledDuration":
					case "ActualDuration":
					case "RemainingDuration":
						// Each of these eight names feeds an input of VerifyDifferenceInfo, so the
						// cache is marked dirty and measure is invalidated to run it again; other
						// names leave the cache as it is.
						this._recalculateDifferences = true;
						this.InvalidateMeasure();
						break;

				}
			}

			base.OnSubObjectPropertyChanged(dataItem, property, extraInfo);
		}
		#endregion //Base class overrides 

		#region Private Methods

		private void InitializeDifferenceText(IProjectTask task, DateTime? calculated, DateTime scheduled, bool isStartValue, String earlyResourceName, String lateResourceName, DependencyPropertyKey propertyKey)
		{
			// Without a calculated value there is nothing to compare, so the text is cleared to
			// its null default, while the caller has already set the matching Has flag to true.
			if (calculated.HasValue == false)
			{
				this.ClearValue(propertyKey);
				return;
			}

			string stringResourceId;
			ProjectDuration? diff;
			Project project = task.Project;

			// A calculated date before the scheduled one uses the late resource name; any other
			// case, including equal dates, uses the early one. For example, scheduled on day 5 and
			// calculated on day 3 picks lateResourceName and passes the scheduled date first to
			// the subtraction.
			if (calculated.HasValue && (calculated < scheduled))
			{
				stringResourceId = lateResourceName;
				// With a project, its DateCalculator does the subtraction and receives the start
				// flag and its inverse. Without one, the span from calculated to scheduled is
				// negated and wrapped as elapsed days, not estimated.
				diff = project != null ? project.DateCalculator.Subtract(scheduled, calculated, task, isStartValue, !isStartValue) 
					: new ProjectDuration((scheduled - calculated.Value).Negate(), ProjectDurationFormat.ElapsedDays, false); 
			}
			else
			{
				stringResourceId = earlyResourceName;
				// The early branch swaps the argument order for the calculator. The fallback keeps
				// scheduled minus calculated, which is zero or negative here because calculated is
				// not earlier; for example, calculated on day 7 against scheduled on day 5 gives
				// minus two elapsed days.
				diff = project != null ? project.DateCalculator.Subtract(calculated, scheduled, task, isStartValue, !isStartValue) 
					: new ProjectDuration(scheduled - calculated.Value, ProjectDurationFormat.ElapsedDays, false); 
			}

			// Only a duration already marked estimated is passed through ToggleEstimated; a
			// non-estimated duration or a null result is formatted as it is.
			if (diff.HasValue && diff.Value.IsEstimated)
				diff = diff.Value.ToggleEstimated();

			// The chosen resource string is formatted with the difference and stored in the
			// property named by the caller's key, so one method fills either the start text or the
			// finish text.
			this.SetValue(propertyKey, Project.GetString(stringResourceId, diff)); 
		}

		private void VerifyDifferenceInfo()
		{
			if (this._recalculateDifferences == false)
				return;

			// The flag is reset before the work, so each raised flag leads to at most one
			// recalculation.
			this._recalculateDifferences = false;

			IProjectTask task = this.Task;

			// With no task, all five results return to their defaults: no differences and no
			// texts.
			if (task == null)
			{
				ClearValue(GanttSummaryTaskToolTipPresenter.HasStartDifferencePropertyKey);
				ClearValue(GanttSummaryTaskToolTipPresenter.HasFinishDifferencePropertyKey);
				ClearValue(GanttSummaryTaskToolTipPresenter.HasDurationDifferencePropertyKey);

				ClearValue(GanttSummaryTaskToolTipPresenter.StartDifferenceTextPropertyKey);
				ClearValue(GanttSummaryTaskToolTipPresenter.FinishDifferenceTextPropertyKey);
				return;
			}

			DateTime? calculatedStart = task.CalculatedStart;
			DateTime scheduledStart = task.ScheduledStart;
			DateTime? calculatedFinish = task.CalculatedFinish;
			DateTime scheduledFinish = task.ScheduledFinish;

			// The actual duration is the sum of ActualDuration and RemainingDuration, kept in the
			// task's duration format and estimated state. For example, two days actual plus three
			// days remaining gives five days, which against a scheduled five days raises no
			// duration difference.
			ProjectDuration actualDuration = new ProjectDuration(task.ActualDuration.Duration.Add(task.RemainingDuration.Duration), task.DurationFormat, task.IsEstimated);
			ProjectDuration scheduledDuration = task.ScheduledDuration;

			// A start counts as matching only when a calculated value exists and equals the
			// scheduled one. A missing calculated start therefore sets HasStartDifference to true,
			// while InitializeDifferenceText clears the text.
			if (calculatedStart.HasValue && calculatedStart == scheduledStart)
			{
				ClearValue(GanttSummaryTaskToolTipPresenter.HasStartDifferencePropertyKey);
				ClearValue(GanttSummaryTaskToolTipPresenter.StartDifferenceTextPropertyKey);
			}
			else
			{
				SetValue(GanttSummaryTaskToolTipPresenter.HasStartDifferencePropertyKey, KnownBoxes.TrueBox);
				InitializeDifferenceText(task, calculatedStart, scheduledStart, true, "SummaryTaskToolTip_StartEarly", "SummaryTaskToolTip_StartLate", GanttSummaryTaskToolTipPresenter.StartDifferenceTextPropertyKey);
			}

			if (calculatedFinish.HasValue && calculatedFinish == scheduledFinish)
			{
				ClearValue(GanttSummaryTaskToolTipPresenter.HasFinishDifferencePropertyKey);
				ClearValue(GanttSummaryTaskToolTipPresenter.FinishDifferenceTextPropertyKey);
			}
			else
			{
				SetValue(GanttSummaryTaskToolTipPresenter.HasFinishDifferencePropertyKey, KnownBoxes.TrueBox);
				InitializeDifferenceText(task, calculatedFinish, scheduledFinish, false, "SummaryTaskToolTip_FinishEarly", "SummaryTaskToolTip_FinishLate", GanttSummaryTaskToolTipPresenter.FinishDifferenceTextPropertyKey);
			}

			// A duration difference only sets a flag; no text is produced for it.
			if (actualDuration == scheduledDuration)
			{
				ClearValue(GanttSummaryTaskToolTipPresenter.HasDurationDifferencePropertyKey);
			}
			else
			{
				SetValue(GanttSummaryTaskToolTipPresenter.HasDurationDifferencePropertyKey, KnownBoxes.TrueBox);
			}
		} 
		#endregion //Private Methods

		#region Internal Methods 
		#endregion //Internal Methods

		#endregion //Methods

	}
}
