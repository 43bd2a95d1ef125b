/*
 * Drives mouse and automation drags on a Gantt timescale area: moving, resizing or changing the
 * progress of task bars and deadlines, and drawing dependency links between tasks. The public
 * BeginDrag picks a bar or a link operation and builds a drag info object holding the info tip,
 * the cursor helper and the scroll timers. It then captures the mouse and hooks the move,
 * button-up and lost-capture handlers. Each move or scroll tick goes through ProcessDrag, which
 * clamps the point, auto-scrolls at the edges and computes either a rounded target date or a
 * candidate dependency, raising the gantt's dragging event for bars. Changes to the target
 * properties refresh the info tip, and EndDrag unhooks, releases capture and then writes the date,
 * percent, duration or new dependency unless the drag was cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Infragistics;
using Infragistics.Collections;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Menus.Primitives;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Holds at most one drag at a time in DragInfo; the Target properties describe what a drop
	/// would apply and are cleared when the drag ends.
	/// </summary>
	internal class GanttTaskBarDragManager : PropertyChangeNotifierExtended
	{

		#region Member Variables

		/// <summary>
		/// Area whose coordinates, mouse capture, events and date mapping every drag uses; set once
		/// by the constructor.
		/// </summary>
		private GanttTimescaleArea _timescaleArea;

		/// <summary>
		/// Null when no drag is active; EndDrag returns at once in that case, so repeated ends do
		/// nothing.
		/// </summary>
		private DragOperationInfoBase _dragInfo;
		/// <summary>
		/// Local display date of the current bar drag; null when the pointer maps to no date or the
		/// drop would change nothing.
		/// </summary>
		private DateTime? _targetDateTime;
		/// <summary>
		/// Dependency a link drag would add if dropped now; null while the pointer is over no valid
		/// target end.
		/// </summary>
		private ProjectTaskDependency _targetDependency;
		private Point _targetPoint;


		#endregion // Member Variables

		#region Constructor

		internal GanttTaskBarDragManager(GanttTimescaleArea timescaleArea)
		{
			_timescaleArea = timescaleArea;
		}

		#endregion // Constructor

		#region Base class overrides

		/// <summary>
		/// A change of TargetDateTime or TargetDependency reported by this object re-syncs the info
		/// tip; other properties and other senders go straight to the base handler.
		/// </summary>
		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if (sender == this)
			{
				switch (property)
				{
					case "TargetDateTime":
					case "TargetDependency":
						this.VerifyInfoTipContent();
						break;
				}
			}

			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}

		#endregion // Base class overrides

		#region Properties

		#region DragInfo

		/// <summary>
		/// Non-null only between a successful start and EndDrag; callers of ProcessDrag compare it
		/// against a saved reference to detect that the drag ended meanwhile.
		/// </summary>
		internal DragOperationInfoBase DragInfo
		{
			get { return _dragInfo; }
			private set { this.SetField(ref _dragInfo, value, "DragInfo"); }
		}

		#endregion // DragInfo

		#region TargetDateTime

		internal DateTime? TargetDateTime
		{
			get { return _targetDateTime; }
			private set { this.SetField(ref _targetDateTime, value, "TargetDateTime"); }
		}

		#endregion // TargetDateTime

		#region TargetDependency

		internal ProjectTaskDependency TargetDependency
		{
			get { return _targetDependency; }
			set { this.SetField(ref _targetDependency, value, "TargetDependency"); }
		}

		#endregion // TargetDependency

		#region TargetPoint

		/// <summary>
		/// Last raw pointer position in timescale area coordinates, updated after every processed
		/// move.
		/// </summary>
		internal Point TargetPoint
		{
			get { return _targetPoint; }
			set { this.SetField(ref _targetPoint, value, "TargetPoint"); }
		}

		#endregion // TargetPoint

		#endregion // Properties

		#region Methods

		#region Public

		#region BeginDrag

		/// <summary>
		/// Entry point for mouse and automation drags. Returns false with no side effects when the
		/// presenter has no task, the area has no timescale or the area type is None. Bar area
		/// types go to the GanttTaskDragAreaType overload and the two link types to the dependency
		/// overload. The result tells the caller whether a drag is now active.
		/// </summary>
		internal bool BeginDrag(GanttTaskPresenterBase sourceElement, AllowedGanttTaskDragAreaTypes areaType, Point sourceElementPoint, bool isForAutomationPeer = false)
		{
			Infragistics.Controls.Schedules.IProjectTask task = sourceElement.Task;
			if (task == null || _timescaleArea.Timescale == null)
				return false;

			switch (areaType)
			{
				case AllowedGanttTaskDragAreaTypes.None:
					return false;
				case AllowedGanttTaskDragAreaTypes.MoveTaskBar:
					return this.BeginDrag(sourceElement, GanttTaskDragAreaType.MoveTaskBar, sourceElementPoint, isForAutomationPeer);
				case AllowedGanttTaskDragAreaTypes.ChangePercentComplete:
					return this.BeginDrag(sourceElement, GanttTaskDragAreaType.ChangePercentComplete, sourceElementPoint, isForAutomationPeer);
				case AllowedGanttTaskDragAreaTypes.ResizeTaskBarEnd:
					return this.BeginDrag(sourceElement, GanttTaskDragAreaType.ResizeTaskBarEnd, sourceElementPoint, isForAutomationPeer);
				case AllowedGanttTaskDragAreaTypes.StartLink:
					return this.BeginDrag(sourceElement, GanttTaskDependencyDragAreaType.Start, sourceElementPoint, isForAutomationPeer);
				case AllowedGanttTaskDragAreaTypes.FinishLink:
					return this.BeginDrag(sourceElement, GanttTaskDependencyDragAreaType.Finish, sourceElementPoint, isForAutomationPeer);
			}

			// Reached only for area type values not handled above.
			return false;
		}

		#endregion // BeginDrag

		#region BeginDrag(GanttTaskPresenterBase, GanttTaskDependencyDragAreaType, Point)

		/// <summary>
		/// Starts a dependency drag from the start or finish handle of a task. Unlike bar drags it
		/// raises no starting event and never marks the source element as drag source; a link is
		/// only proposed once the pointer is over another task.
		/// </summary>
		private bool BeginDrag(GanttTaskPresenterBase sourceElement, GanttTaskDependencyDragAreaType areaType, Point sourceElementPoint, bool isForAutomationPeer)
		{
			Infragistics.Controls.Schedules.IProjectTask task = sourceElement.Task;

			Infragistics.Controls.Schedules.XamGantt gantt = _timescaleArea.Gantt;
			if (gantt == null)
				return false;

			// Focus gantt.
			if (!PresentationUtilities.Focus(gantt))
				return false;

			// The mouse-down point is mapped into timescale area space because both the info tip
			// anchor and the mouse-down date are computed there.
			Point timescalePoint = sourceElement.TransformToVisual(_timescaleArea).Transform(sourceElementPoint);
			DateTime? sourcePointDateTime = _timescaleArea.GetPosition(timescalePoint.X);

			// When the task's row is realized, the full-width band of that row becomes the info
			// tip's excluded rect, so the tip is placed relative to the row rather than covering
			// it; otherwise the rect stays empty.
			ItemPosition? itemPos = _timescaleArea.VisibleRowsManager.GetRowPosition(task);
			Rect infoTipExcludedRect = Rect.Empty;
			if (itemPos != null)
			{
				// The item position is already constrained by the height of the viewport so we don't need 
				// to adjust based on the scrolled position of the container.
				var view = _timescaleArea.ContentLayerManager.Container.ToView();
				var itemPoint = view.TransformToVisual(_timescaleArea).Transform(new Point(0, itemPos.Value.Start));
				double itemTop = itemPoint.Y;
				infoTipExcludedRect = new Rect(0, itemTop, _timescaleArea.ActualWidth, itemPos.Value.Extent);
			}

			// The title starts as the generic start or finish text; VerifyInfoTipContent replaces
			// it with a link-type title once a target is found and restores it when the target is
			// lost.
			string title = areaType == GanttTaskDependencyDragAreaType.Start ? "TaskBarDragDependencyToolTip_StartTitle" : "TaskBarDragDependencyToolTip_FinishTitle";
			
			GanttTaskDependencyDragToolTipPresenter infoTipContent = new GanttTaskDependencyDragToolTipPresenter
			{
				SourceTask = task,
				SourceLabel = Project.GetString(areaType == GanttTaskDependencyDragAreaType.Start ? "TaskBarDragDependencyToolTip_FromStartLabel" : "TaskBarDragDependencyToolTip_FromFinishLabel"),
				SourceAreaType = areaType,
				SourceTaskIdText = Project.GetString("TaskBarDragDependencyToolTip_TaskId", task.Id),
				TargetLabel = Project.GetString("TaskBarDragDependencyToolTip_ToUnknownLabel"),
				Title = Project.GetString(title)
			};

			var infoTip = new InfoTipHelper(infoTipContent, _timescaleArea, _timescaleArea.RootPanel, infoTipExcludedRect, timescalePoint, InfoTipPlacement.LeftOfExclusionAndAboveMouse);

			var cursorHelper = new CustomCursorHelper(_timescaleArea, true);
			// Automation drags keep an empty cursor helper, and InitiateDragHelper never shows it
			// for them.
			if (!isForAutomationPeer)
				GanttCursors.InitializeCursorHelper(ProjectUtilities.GetAllowableTaskDragStates(areaType), cursorHelper);

			TaskLinkDragOperationInfo dragInfo = new TaskLinkDragOperationInfo(areaType, this, gantt, task, sourceElement, sourceElementPoint, sourcePointDateTime,
				infoTip, infoTipContent, _timescaleArea.LocalTimeZoneToken, cursorHelper, isForAutomationPeer);
			return this.InitiateDragHelper(sourceElement, timescalePoint, dragInfo);
		}

		#endregion // BeginDrag(GanttTaskPresenterBase, GanttTaskDependencyDragAreaType, Point)

		#region BeginDrag(GanttTaskPresenterBase, GanttTaskDragAreaType, Point)

		/// <summary>
		/// Starts a bar drag. dragType is the operation reported to the gantt's starting, dragging
		/// and completed events, while dragTypeInternal decides which task field the drop writes
		/// and how the date is adjusted and rounded. The visibility locals choose which rows the
		/// info tip shows. Any presenter and area combination not handled returns false before the
		/// starting event fires.
		/// </summary>
		private bool BeginDrag(GanttTaskPresenterBase sourceElement, GanttTaskDragAreaType areaType, Point sourceElementPoint, bool isForAutomationPeer)
		{
			IProjectTask task = sourceElement.Task;
			ProjectTaskStates taskState = sourceElement.TaskStates;

			TimeSpan originalCalendarDuration = TimeSpan.Zero;
			Infragistics.Controls.Schedules.GanttTaskBarDragOperation dragType, dragTypeInternal;
			Visibility computedTaskStartVisibility = Visibility.Visible, computedTaskFinishVisibility = Visibility.Visible, computedTaskDurationVisibility = Visibility.Collapsed, computedTaskDeadlineVisibility = Visibility.Collapsed, computedTaskCompleteThroughVisibility = Visibility.Collapsed;
			// A deadline marker can only be moved; the tip shows the deadline alone.
			if (sourceElement is GanttTaskDeadlinePresenter)
			{
				if (areaType != GanttTaskDragAreaType.MoveTaskBar)
					return false;

				dragType = dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline;
				computedTaskDeadlineVisibility = Visibility.Visible;
				computedTaskFinishVisibility = computedTaskStartVisibility = computedTaskDurationVisibility = Visibility.Collapsed;
			}
			else if (sourceElement is GanttTaskProgressPresenter)
			{
				if (areaType != GanttTaskDragAreaType.ChangePercentComplete)
					return false;

				dragType = dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete;
				computedTaskCompleteThroughVisibility = Visibility.Visible;
				computedTaskDurationVisibility = computedTaskStartVisibility = computedTaskFinishVisibility = Visibility.Collapsed;
			}
			else if (sourceElement is GanttTaskPresenter)
			{
				computedTaskFinishVisibility = computedTaskStartVisibility = Visibility.Visible;

				// With a placeholder start only the finish can be moved, so a move drag edits the
				// finish; a placeholder finish is the mirror case. Both reject resize and progress
				// drags.
				if ((taskState & ProjectTaskStates.PlaceholderStart) == ProjectTaskStates.PlaceholderStart)
				{
					if (areaType != GanttTaskDragAreaType.MoveTaskBar)
						return false;

					dragType = dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly;
					computedTaskFinishVisibility = Visibility.Collapsed;
				}
				else if ((taskState & ProjectTaskStates.PlaceholderFinish) == ProjectTaskStates.PlaceholderFinish)
				{
					if (areaType != GanttTaskDragAreaType.MoveTaskBar)
						return false;

					dragType = dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly;
					computedTaskStartVisibility = Visibility.Collapsed;
				}
				else if (task.IsMilestone)
				{
					if (areaType != GanttTaskDragAreaType.MoveTaskBar)
						return false;

					dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly;
					dragType = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveTask;
					computedTaskStartVisibility = Visibility.Collapsed;
				}
				else
				{
					switch (areaType)
					{
						// Moving a whole task edits one end internally: the finish for projects
						// scheduled from finish, otherwise the start. The tip shifts the other end
						// by the original calendar span.
						case GanttTaskDragAreaType.MoveTaskBar:
							dragType = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveTask;
							if (task.Project != null && task.Project.IsScheduledFromStart == false)
								dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly;
							else
								dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly;
							break;
						case GanttTaskDragAreaType.ChangePercentComplete:
							computedTaskFinishVisibility = computedTaskStartVisibility = computedTaskDurationVisibility = Visibility.Collapsed;
							computedTaskCompleteThroughVisibility = Visibility.Visible;
							dragType = dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete;
							break;
						case GanttTaskDragAreaType.ResizeTaskBarEnd:
							computedTaskStartVisibility = Visibility.Collapsed;
							computedTaskDurationVisibility = Visibility.Visible;
							dragType = dragTypeInternal = Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask;
							break;
						default:
							return false;
					}

					// Recorded only for normal tasks; VerifyInfoTipContent uses it to move the
					// opposite end in the tip, and the zero value kept for placeholders,
					// milestones and deadlines leaves that end at its stored value.
					originalCalendarDuration = (task.CalculatedFinish.Value).Subtract(task.CalculatedStart.Value);
				}
			}
			else
				return false;

			Infragistics.Controls.Schedules.XamGantt gantt = _timescaleArea.Gantt;
			if (gantt == null)
				return false;

			// Fire TaskBarDragStarting.
			GanttTaskBarDragStartingEventArgs dragEventArgs = new GanttTaskBarDragStartingEventArgs(task, dragType);
			// Handlers can cancel here, before focus, capture or any visual change happens.
			gantt.OnTaskBarDragStarting(dragEventArgs);

			// If cancelled, return.
			if (dragEventArgs.Cancel)
				return false;

			// Focus gantt.
			if (!PresentationUtilities.Focus(gantt))
				return false;

			// The Y of this point is kept as OriginalTimescaleAreaMouseDownY for the vertical
			// drift check in ProcessDrag.
			Point timescalePoint = sourceElement.TransformToVisual(_timescaleArea).Transform(sourceElementPoint);
			var sourcePointDateTime = _timescaleArea.GetPosition(timescalePoint.X);

			ItemPosition? itemPos = _timescaleArea.VisibleRowsManager.GetRowPosition(task);
			Rect infoTipExcludedRect = Rect.Empty;
			if (itemPos != null)
			{
				// The item position is already constrained by the height of the viewport so we don't need 
				// to adjust based on the scrolled position of the container.
				var view = _timescaleArea.ContentLayerManager.Container.ToView();
				var itemPoint = view.TransformToVisual(_timescaleArea).Transform(new Point(0, itemPos.Value.Start));
				double itemTop = itemPoint.Y;
				infoTipExcludedRect = new Rect(0, itemTop, _timescaleArea.ActualWidth, itemPos.Value.Extent);
			}

			// Create element to preview.
			GanttTaskPresenterBase taskPreviewElement = sourceElement.CloneForDragOperation();
			// The clone is display-only: it takes no hit tests and hides task adornments.
			taskPreviewElement.IsHitTestVisible = false;
			taskPreviewElement.TaskAdornmentVisibility = Visibility.Collapsed;
			// Binding the progress extent to the clone's own width makes the preview of a progress
			// bar draw filled across its whole width.
			if (taskPreviewElement is GanttTaskProgressPresenter)
				((GanttTaskProgressPresenter)taskPreviewElement).SetBinding(GanttTaskProgressPresenter.ProgressExtentProperty, new Binding { Path = new PropertyPath("ActualWidth"), RelativeSource = new RelativeSource(RelativeSourceMode.Self) });

			// If the bar has only one end shape and no middle bar, constrain size of taskPreviewElement.
			var posInfo = sourceElement.PositionInfo;
			if (posInfo != null)
			{
				// Example: a bar drawn only as a right end shape of width 12 gets a preview capped
				// at 12 and left aligned, instead of stretching.
				if (posInfo.MiddleBarPosition.IsEmpty && (posInfo.LeftShapePosition.IsEmpty != posInfo.RightShapePosition.IsEmpty))
				{
					taskPreviewElement.MaxWidth = (posInfo.LeftShapePosition.IsEmpty ? posInfo.RightShapePosition : posInfo.LeftShapePosition).Width;
					taskPreviewElement.HorizontalAlignment = HorizontalAlignment.Left;
				}
			}

			// Title key precedence: deadline, then progress, milestone, project summary, summary
			// and finally plain task.
			string title;
			if (dragType == Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline)
				title = "TaskBarDragToolTip_DeadlineTitle";
			else if (sourceElement is GanttTaskProgressPresenter)
				title = "TaskBarDragToolTip_ProgressTitle";
			else if (task.IsMilestone)
				title = "TaskBarDragToolTip_MilestoneTitle";
			else if ((taskState & ProjectTaskStates.ProjectSummary) == ProjectTaskStates.ProjectSummary)
				title = "TaskBarDragToolTip_ProjectSummaryTitle";
			else if ((taskState & ProjectTaskStates.Summary) == ProjectTaskStates.Summary)
				title = "TaskBarDragToolTip_SummaryTitle";
			else
				title = "TaskBarDragToolTip_TaskTitle";

			// The tip starts from the task's current manual values; VerifyInfoTipContent
			// overwrites the fields the drag changes as the target date moves.
			GanttTaskDragToolTipPresenter infoTipContent = new GanttTaskDragToolTipPresenter
			{
				Task = task,
				TaskStates = taskState,
				TaskStart = task.ManualStart.Value,
				TaskFinish = task.ManualFinish.Value,
				TaskDeadline = task.Deadline,
				TaskPreviewElement = taskPreviewElement,
				DragOperation = dragType,
				Title = Project.GetString(title),
				ComputedTaskDeadlineVisibility = computedTaskDeadlineVisibility,
				ComputedTaskFinishVisibility = computedTaskFinishVisibility,
				ComputedTaskStartVisibility = computedTaskStartVisibility,
				ComputedTaskCompleteThroughVisibility = computedTaskCompleteThroughVisibility,
				ComputedTaskDurationVisibility = computedTaskDurationVisibility,
				TaskDuration = task.ManualDuration.Value,
				TaskCompleteThrough = task.CompleteThrough
			};

			var infoTip = new InfoTipHelper(infoTipContent, _timescaleArea, _timescaleArea.RootPanel, infoTipExcludedRect, timescalePoint, InfoTipPlacement.AboveExclusionAndLeftOfMouse);

			var cursorHelper = new CustomCursorHelper(_timescaleArea, true);
			if (!isForAutomationPeer)
				GanttCursors.InitializeCursorHelper(areaType, cursorHelper);

			// EndDrag clears this flag through the property key on commit, on cancel and when
			// capture fails.
			sourceElement.IsDragSource = true;

			TaskBarDragOperationInfo dragInfo = new TaskBarDragOperationInfo(this, gantt, task, sourceElement, sourceElementPoint, sourceElement.ActualWidth, dragType, dragTypeInternal, sourcePointDateTime,
				infoTip, infoTipContent, originalCalendarDuration, _timescaleArea.LocalTimeZoneToken, cursorHelper, isForAutomationPeer, timescalePoint.Y);
			return this.InitiateDragHelper(sourceElement, timescalePoint, dragInfo);
		}

		#endregion // BeginDrag(GanttTaskPresenterBase, GanttTaskDragAreaType, Point)

		#region CancelDrag

		/// <summary>
		/// Ends the active drag without applying changes and releases capture; does nothing if no
		/// drag is active.
		/// </summary>
		internal void CancelDrag()
		{
			this.EndDrag(true, true);
		}

		#endregion // CancelDrag

		#region PerformAutomationDrag

		/// <summary>
		/// Runs a whole drag in one call for UI automation. It begins with isForAutomationPeer set,
		/// so no info tip, cursor or scroll timers are used, processes a single move to the
		/// mouse-down point offset by deltaX and deltaY, then commits. Returns false if the source
		/// cannot be transformed into the timescale area or the drag does not start.
		/// </summary>
		internal bool PerformAutomationDrag(GanttTaskPresenterBase sourceElement, AllowedGanttTaskDragAreaTypes areaType, Point mouseDownPoint, double deltaX, double deltaY)
		{
			GeneralTransform transform;
			if (!PresentationUtilities.TryTransformToRoot(sourceElement, _timescaleArea, out transform))
				return false;

			if (!this.BeginDrag(sourceElement, areaType, mouseDownPoint, isForAutomationPeer: true))
				return false;

			// Example: mouse down at (10, 5) in an element placed at (200, 40) in the area, with
			// deltaX 50 and deltaY 0, processes the point (260, 45).
			Point pt = transform.Transform(mouseDownPoint);
			pt.X += deltaX;
			pt.Y += deltaY;

			DragOperationInfoBase dragInfo = this.DragInfo;

			this.ProcessDrag(dragInfo, pt);

			// ProcessDrag can end the drag itself, for example when a dragging handler cancels, so
			// the commit only runs if the same drag is still active.
			if (this.DragInfo == dragInfo)
				this.EndDrag(cancel: false, releaseCapture: true);

			return true;
		}

		#endregion // PerformAutomationDrag

		#endregion // Public

		#region Private

		#region AdjustBarDragDateBeforeRounding

		/// <summary>
		/// Turns the pointer date into the date of the bar edge being moved, so grabbing a bar in
		/// its middle does not jump that edge to the pointer. Example: a bar 100 px wide grabbed at
		/// x = 30 with one hour per pixel gives +70 hours for MoveFinishOnly (right edge) and -30
		/// hours for MoveStartOnly or MoveDeadline (left edge). Resize and progress drags keep the
		/// pointer date. The caller passes a non-null date.
		/// </summary>
		private DateTime? AdjustBarDragDateBeforeRounding(TaskBarDragOperationInfo dragInfo, DateTime? currentPointDate)
		{
			// for the finish of the task we want the time which is closer 
			// to the end point - so factor in the element's actual width
			switch (dragInfo.DragTypeInternal)
			{
				case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly:
					currentPointDate = currentPointDate.Value.Add(TimeSpan.FromTicks(
		(long)((dragInfo.SourceElementExtent - dragInfo.SourceElementPoint.X) * _timescaleArea.PreferredTicksPerPixel)));
					break;
				case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly:
				case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline:
					currentPointDate = currentPointDate.Value.Add(TimeSpan.FromTicks(
		(long)(-dragInfo.SourceElementPoint.X * _timescaleArea.PreferredTicksPerPixel)));
					break;
			}
			return currentPointDate;
		}

		#endregion // AdjustBarDragDateBeforeRounding

		#region ConstrainDragBarDate


		/// <summary>
		/// Keeps the date in range for resize and progress drags; other types pass through.
		/// isDisplayDate rounds the progress limits to whole days first, and every limit is a UTC
		/// task value converted to the drag's local zone before comparing.
		/// </summary>
		private DateTime? ConstrainDragBarDate(TaskBarDragOperationInfo dragInfo, DateTime? localDate, Infragistics.Controls.Schedules.IProjectTask task, bool isDisplayDate)
		{
			switch (dragInfo.DragTypeInternal)
			{
				case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask:
					// A resize cannot end before the task start; the lower bound is the earlier of
					// the day-rounded start and the exact start, so rounding never raises it above
					// the real start.
					DateTime? taskStart = _timescaleArea.RoundToDays(task.CalculatedStart, isFinish: false);

					if (taskStart != null)
						localDate = ScheduleUtilities.Max(localDate.Value, ScheduleUtilities.ConvertFromUtc(dragInfo.LocalTimeZoneToken, ScheduleUtilities.Min(taskStart.Value, task.CalculatedStart.Value)));
					break;
				case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete:
					// Progress is clamped to the task's start and finish; for example a drop two
					// days after the finish yields the finish itself.
					DateTime? start = task.CalculatedStart, finish = task.CalculatedFinish;
					if (isDisplayDate)
					{
						start = _timescaleArea.RoundToDays(start, false);
						finish = _timescaleArea.RoundToDays(finish, true);
					}
					if (start != null)
						localDate = ScheduleUtilities.Max(localDate.Value, ScheduleUtilities.ConvertFromUtc(dragInfo.LocalTimeZoneToken, start.Value));
					if (finish != null)
						localDate = ScheduleUtilities.Min(localDate.Value, ScheduleUtilities.ConvertFromUtc(dragInfo.LocalTimeZoneToken, finish.Value));
					break;
			}

			return localDate;
		}

		#endregion // ConstrainDragBarDate

		#region EndDrag

		/// <summary>
		/// Order matters: handlers are unhooked before capture is released, so the resulting
		/// lost-capture event does not re-enter as a cancel. DragInfo and the targets are cleared
		/// before the info tip is disposed, so refreshes triggered by the clears find no drag. The
		/// targets are read first because clearing them loses them.
		/// </summary>
		private void EndDrag(bool cancel, bool releaseCapture)
		{
			DragOperationInfoBase dragInfo = this.DragInfo;
			if (dragInfo == null)
				return;

			this.HookEvents(false);

			if (releaseCapture)
				_timescaleArea.ReleaseMouseCapture();

			dragInfo.StopTimers();

			DateTime? targetDate = this.TargetDateTime;
			ProjectTaskDependency dependency = this.TargetDependency;

			this.DragInfo = null;
			this.TargetDateTime = null;
			this.TargetDependency = null;

			dragInfo.InfoTip.Dispose();
			dragInfo.CursorHelper.Clear();

			// The subtype-specific ending runs last, after the shared UI has been torn down.
			if (dragInfo is TaskBarDragOperationInfo)
				this.EndDrag(cancel, dragInfo as TaskBarDragOperationInfo, targetDate);
			else if (dragInfo is TaskLinkDragOperationInfo)
				this.EndDrag(cancel, dragInfo as TaskLinkDragOperationInfo, dependency);
		}

		/// <summary>
		/// Adds the found dependency to the source task's successors only when the drop commits on
		/// a valid target; a cancel or a drop off any target adds nothing and raises no event.
		/// </summary>
		private void EndDrag(bool cancel, TaskLinkDragOperationInfo dragInfo, ProjectTaskDependency dependency)
		{
			if (!cancel && dependency != null)
			{
				Infragistics.Controls.Schedules.ProjectTask sourceTask = dragInfo.SourceTask as Infragistics.Controls.Schedules.ProjectTask;
				sourceTask.Successors.Add(dependency);
				XamGantt gantt = _timescaleArea.Gantt;
				if (gantt != null)
					gantt.OnTaskDependencyDragCompletedInternal(new GanttTaskDependencyDragCompletedEventArgs(dependency));
			}
		}

		/// <summary>
		/// Always raises TaskBarDragCompleted, with the cancelled flag set when the drag was
		/// cancelled or had no target date; the task's fields are only written for a finished drag.
		/// </summary>
		private void EndDrag(bool cancel, TaskBarDragOperationInfo dragInfo, DateTime? targetDate)
		{
			// Get the target date from the dragInfo, in case this event came from an automation peer
			// where we never set TargetDateTime
			targetDate = dragInfo.NewDateTime;

			bool isFinishedDrag = !cancel && targetDate != null;

			IProjectTask task = dragInfo.SourceTask;

			// Clear the IsDragSource flag.
			dragInfo.SourceElement.ClearValue(GanttTaskPresenterBase.IsDragSourcePropertyKey);

			// Assign drag values.
			if (isFinishedDrag)
			{
				Project project = task.Project;

				// The value to assign to the task.
				DateTime dateTime = ScheduleUtilities.ConvertToUtc(dragInfo.LocalTimeZoneToken, targetDate.Value);

				switch (dragInfo.DragTypeInternal)
				{
					case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline:
						task.Deadline = dateTime;
						break;
					case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly:
						task.ManualStart = dateTime;
						break;
					case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly:
						// For a start-scheduled task with no placeholders, a finish move becomes a
						// new start: the task's total (actual plus remaining) duration is
						// subtracted from the drop date in the project time zone through the
						// project's date calculator, and that start is written instead of the
						// finish. Other tasks just get the finish.
						if (task.GetPlaceholderState() == ProjectTaskStates.None && project.IsScheduledFromStart)
						{
							var timeZoneToken = project.CalculationTimeZoneToken;
							var dateTimeInProjectTz = ScheduleUtilities.ConvertFromUtc(timeZoneToken, dateTime);
							var totalDuration = new ProjectDuration(task.ActualDuration.Duration.Add(task.RemainingDuration.Duration), task.DurationFormat, task.IsEstimated);
							DateTime? newStart = project.DateCalculator.Subtract(dateTimeInProjectTz, totalDuration, task, true, false);
							task.ManualStart = ScheduleUtilities.ConvertToUtc(timeZoneToken, newStart.Value);
						}
						else
							task.ManualFinish = dateTime;
						break;
					case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete:
						// Example: with a scheduled duration of 40 hours and a date-calculator
						// duration of 10 hours from the calculated start to the drop, percent
						// complete is 10 * 100 / 40 = 25. Drops at or before the start give 0, at
						// or after the finish 100, and the ratio is clamped to 0..100.
						var timeZoneToken1 = project.CalculationTimeZoneToken;
						// The position in the timeZoneToken timezone where the mouse was dropped.
						var dateTimeInProjectTz1 = ScheduleUtilities.ConvertFromUtc(timeZoneToken1, dateTime);
						var calculatedStart = ScheduleUtilities.ConvertFromUtc(timeZoneToken1, task.CalculatedStart.Value);
						var calculatedFinish = ScheduleUtilities.ConvertFromUtc(timeZoneToken1, task.CalculatedFinish.Value);

						Decimal percentComplete;
						if (dateTimeInProjectTz1 <= calculatedStart)
							percentComplete = 0;
						else if (dateTimeInProjectTz1 >= calculatedFinish)
							percentComplete = 100;
						else
						{
							TimeSpan dragDuration = project.DateCalculator.Subtract(dateTimeInProjectTz1, calculatedStart, task, true, false).Value.Duration;
							percentComplete = dragDuration.Ticks * (Decimal)100 / task.ScheduledDuration.Duration.Ticks;
							percentComplete = Math.Max(Math.Min(percentComplete, 100), 0);
						}
						
						task.PercentComplete = percentComplete;
						break;
					case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask:
						// Manual tasks with a real duration get a new finish no earlier than the
						// calculated start; other tasks take the duration computed during
						// ProcessDrag as their manual duration.
						var isPlaceholderDuration = ((task.GetPlaceholderState() & ProjectTaskStates.PlaceholderDuration) == ProjectTaskStates.PlaceholderDuration);
						if (task.IsManual && !isPlaceholderDuration)
						{
							if (dateTime < task.CalculatedStart)
							{
								dateTime = task.CalculatedStart.Value;
							}

							task.ManualFinish = dateTime;
						}
						else
							task.ManualDuration = (ManualProjectDuration)dragInfo.DragDuration;
						break;
				}
			}
			

			// Fire TaskBarDragCompleted.
			dragInfo.Gantt.OnTaskBarDragCompleted(new GanttTaskBarDragCompletedEventArgs(task, dragInfo.DragType, !isFinishedDrag));
		}

		#endregion // EndDrag

		#region GetMiddleWorkingTime

		/// <summary>
		/// Finds the time of day halfway through the total working time of a day. Example: ranges
		/// 09:00-12:00 and 13:00-18:00 total 8 hours, so half is 4; the first range holds 3,
		/// leaving 1, and the result is 14:00. Null uses the default ranges; an empty list never
		/// enters the second loop and returns TimeSpan.Zero.
		/// </summary>
		private static TimeSpan GetMiddleWorkingTime(IList<TimeRange> workingTimes)
		{
			if (workingTimes == null)
				workingTimes = ProjectCalendar.DefaultWorkingTimeRanges;

			long totalTics = 0;
			foreach (TimeRange range in workingTimes)
				totalTics += range.End.Subtract(range.Start).Ticks;

			// Integer division rounds the half down to whole ticks.
			long remaining = totalTics / 2;
			foreach (TimeRange range in workingTimes)
			{
				long duration = range.End.Subtract(range.Start).Ticks;
				// Using <= makes a midpoint that falls exactly on a range end resolve to that end;
				// for 08:00-12:00 and 13:00-17:00 the result is 12:00, not 13:00.
				if (remaining <= duration)
					return range.Start.Add(TimeSpan.FromTicks(remaining));
				remaining -= duration;
			}

			return TimeSpan.Zero;
		} 

		#endregion // GetMiddleWorkingTime

		#region HookEvents

		/// <summary>
		/// Subscribes or unsubscribes all three timescale handlers together; InitiateDragHelper
		/// hooks them and EndDrag unhooks them.
		/// </summary>
		private void HookEvents(bool hook)
		{
			if (!hook)
			{
				_timescaleArea.LostMouseCapture -= this.OnTimescaleLostMouseCapture;
				_timescaleArea.MouseMove -= this.OnTimescaleMouseMove;
				_timescaleArea.MouseLeftButtonUp -= this.OnTimescaleLeftMouseButtonUp;
			}
			else
			{
				_timescaleArea.LostMouseCapture += this.OnTimescaleLostMouseCapture;
				_timescaleArea.MouseMove += this.OnTimescaleMouseMove;
				_timescaleArea.MouseLeftButtonUp += this.OnTimescaleLeftMouseButtonUp;
			}
		}

		#endregion // HookEvents

		#region InitiateDragHelper

		/// <summary>
		/// Makes dragInfo the active drag and hooks the handlers before capturing, so any event
		/// raised during capture already sees the drag. If capture fails the drag is cancelled
		/// without releasing capture and false is returned.
		/// </summary>
		private bool InitiateDragHelper(GanttTaskPresenterBase sourceElement, Point timescaleAreaPoint, DragOperationInfoBase dragInfo)
		{
			this.DragInfo = dragInfo;
			dragInfo.CurrentPoint = timescaleAreaPoint;

			this.HookEvents(true);

			bool captured = _timescaleArea.CaptureMouse();
			if (!captured)
			{
				this.EndDrag(true, false);
				return false;
			}

			// The check covers a drag ended during capture; only a live, non-automation drag shows
			// the info tip and cursor template.
			if (this.DragInfo == dragInfo && !dragInfo.IsForAutomationPeer)
			{
				dragInfo.InfoTip.Show();
				dragInfo.CursorHelper.ShowTemplate();
			}

			// Return some indication to the caller if the drag was not able to be initiated 
			// so we don't try to end a drag that was never started.
			return this.DragInfo != null; 
		}

		#endregion // InitiateDragHelper

		#region OnTimescaleLeftMouseButtonUp

		/// <summary>
		/// Releasing the left button commits the drag.
		/// </summary>
		private void OnTimescaleLeftMouseButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.EndDrag(false, true);
		}

		#endregion // OnTimescaleLeftMouseButtonUp

		#region OnTimescaleMouseMove

		private void OnTimescaleMouseMove(object sender, MouseEventArgs e)
		{
			if (this.DragInfo == null)
				return;

			var localInfo = this.DragInfo;
			this.ProcessDrag(localInfo, e);
		}

		#endregion // OnTimescaleMouseMove

		#region OnTimescaleLostMouseCapture

		/// <summary>
		/// Losing capture cancels the drag; capture is already gone, so it is not released again.
		/// </summary>
		private void OnTimescaleLostMouseCapture(object sender, MouseEventArgs e)
		{
			this.EndDrag(true, false);
		} 

		#endregion // OnTimescaleLostMouseCapture

		#region ProcessDrag

		/// <summary>
		/// Keeps the mouse args so scroll timer ticks can re-run the drag with the last pointer,
		/// whose position is re-read against the scrolled area.
		/// </summary>
		private void ProcessDrag(DragOperationInfoBase dragInfo, MouseEventArgs e)
		{
			if (dragInfo == null)
				return;

			dragInfo.MouseMoveArgs = e;

			var pt = e.GetPosition(_timescaleArea);
			this.ProcessDrag(dragInfo, pt);
		} 

		/// <summary>
		/// Shared per-move step: clamps the pointer to the timescale width and to the content
		/// panel's vertical extent, running an auto-scroll timer while the pointer is at or past an
		/// edge and stopping it once back inside or when scrolling in that direction is not
		/// allowed. Automation drags are neither clamped nor scrolled.
		/// </summary>
		private void ProcessDrag(DragOperationInfoBase dragInfo, Point timescaleRelativePt)
		{
			if (dragInfo == null)
				return;

			double relativeScreenX = timescaleRelativePt.X;
			double relativeScreenY = timescaleRelativePt.Y;

			bool stopScrollTimescale = (!dragInfo.AllowScrollHorizontally);
			if (!stopScrollTimescale && !dragInfo.IsForAutomationPeer)
			{
				// Example: in an area 600 wide, x = -15 is clamped to 0 and scrolls back, x = 640
				// is clamped to 600 and scrolls forward, and x = 300 stops the timer.
				if (relativeScreenX <= 0)
				{
					relativeScreenX = 0;
					dragInfo.StartTimescaleScrollTimer(forward: false);
				}
				else if (relativeScreenX >= _timescaleArea.ActualWidth)
				{
					relativeScreenX = _timescaleArea.ActualWidth;
					dragInfo.StartTimescaleScrollTimer(forward: true);
				}
				else
					stopScrollTimescale = true;
			}
			if (stopScrollTimescale)
				dragInfo.StopTimescaleScrollTimer();

			bool stopScrollTimeline = (!dragInfo.AllowScrollVertically);
			if (!stopScrollTimeline && !dragInfo.IsForAutomationPeer)
			{
				if (relativeScreenY <= dragInfo.TimescaleAreaRootPanelTop)
				{
					relativeScreenY = dragInfo.TimescaleAreaRootPanelTop;
					dragInfo.StartVerticalScrollTimer(scrollDown: false);
				}
				else if (relativeScreenY >= dragInfo.TimescaleAreaRootPanelBottom)
				{
					relativeScreenY = dragInfo.TimescaleAreaRootPanelBottom;
					dragInfo.StartVerticalScrollTimer(scrollDown: true);
				}
				else
					stopScrollTimeline = true;
			}
			if (stopScrollTimeline)
				dragInfo.StopVerticalScrollTimer();

			// CurrentPoint keeps the raw pointer, while the bar and link handlers receive the
			// clamped point.
			dragInfo.CurrentPoint = timescaleRelativePt;
			Point constrainedPoint = new Point(relativeScreenX, relativeScreenY);

			if (dragInfo is TaskBarDragOperationInfo)
				this.ProcessDrag(dragInfo as TaskBarDragOperationInfo, constrainedPoint);
			else if (dragInfo is TaskLinkDragOperationInfo)
				this.ProcessDrag(dragInfo as TaskLinkDragOperationInfo, constrainedPoint);

			this.TargetPoint = dragInfo.CurrentPoint;

			// Cursor updates need real mouse args, which automation drags never provide.
			if (dragInfo.MouseMoveArgs != null)
				dragInfo.CursorHelper.ProcessMouseMove(dragInfo.MouseMoveArgs);
		}

		/// <summary>
		/// Finds a target task under the raw pointer in the bars layer and picks which of its ends
		/// to link to. A drag area under the pointer decides directly; otherwise the target's
		/// allowed ends decide, and when both are allowed the half of the bar under the pointer
		/// picks. The source task and items that are not ProjectTask never become targets.
		/// </summary>
		private void ProcessDrag(TaskLinkDragOperationInfo dragInfo, Point constrainedPoint)
		{
			Point timescaleRelativePt = dragInfo.CurrentPoint;

			var barsLayer = _timescaleArea.ContentLayerManager.GetLayer(PredefinedTimescaleLayers.Bars).ToView();
			var barsRelativePt = _timescaleArea.TransformToVisual(barsLayer).Transform(timescaleRelativePt);
			var newElement = PresentationUtilities.GetVisualDescendantFromRelativePoint<GanttTaskPresenter>(barsLayer, barsRelativePt, null);

			GanttTaskDependencyDragAreaType? areaType = null;
			var targetTask = newElement != null ? newElement.Task as Infragistics.Controls.Schedules.ProjectTask : null;
			if (newElement != null && targetTask != dragInfo.SourceTask)
			{
				var elementRelativePt = barsLayer.TransformToVisual(newElement).Transform(barsRelativePt);
				GanttTaskDependencyDragArea area = PresentationUtilities.GetVisualDescendantFromRelativePoint<GanttTaskDependencyDragArea>(newElement, elementRelativePt, null);

				
				if (area != null)
					areaType = area.AreaType;
				else
				{
					Visibility startVisibility, finishVisibility;
					dragInfo.GetLinkVisibility(targetTask, out startVisibility, out finishVisibility);

					// When exactly one end is allowed it is chosen wherever the pointer is on the
					// bar; when neither is allowed no area is set and the dependency is cleared.
					if (startVisibility != finishVisibility)
					{
						areaType = GanttTaskDependencyDragAreaType.Finish;
						if (startVisibility == Visibility.Visible)
							areaType = GanttTaskDependencyDragAreaType.Start;
					}
					else if (startVisibility == Visibility.Visible)
					{
						// The row's dependency link rect is preferred; the element's own bounds in
						// container space are the fallback.
						var bounds = _timescaleArea.VisibleRowsManager.GetDependencyLinkRect(targetTask, true);

						var container = _timescaleArea.ContentLayerManager.Container;
						if (container != null)
						{
							if (bounds == null)
							{
								try
								{
									bounds = newElement.TransformToVisual(container.ToView()).TransformBounds(new Rect(0, 0, newElement.ActualWidth, newElement.ActualHeight));
								}
								catch (InvalidOperationException)
								{
									// thrown when the elements aren't connected to an HWND
								}
							}


							if (bounds != null)
							{
								var targetBounds = bounds.Value;
								var pt = _timescaleArea.TransformToVisual(container.ToView()).Transform(dragInfo.CurrentPoint);
								// Example: bounds with Left 100 and Width 80 put the midpoint at
								// 140, so x = 120 means Start and x = 150 Finish, swapped for
								// right-to-left layout.
								bool startHalf = pt.X < targetBounds.Left + targetBounds.Width / 2;
								// If the layout is right to left, we need to reverse the use of the start and finish and the sides of the element.
								if (container.ToView().FlowDirection == FlowDirection.RightToLeft)
									startHalf = !startHalf;

								areaType = startHalf ? GanttTaskDependencyDragAreaType.Start : GanttTaskDependencyDragAreaType.Finish;
							}
						}
					}
				}
			}

			// CreateDependency returns null for the source task, so that case also clears the
			// target.
			if (targetTask != null && areaType != null)
				this.TargetDependency = dragInfo.CreateDependency(targetTask, areaType.Value);
			else
				this.TargetDependency = null;
		}

		/// <summary>
		/// Maps the clamped X to a date, moves it to the dragged bar edge, rounds it to the
		/// smallest visible band unless Control is held, and constrains it. NewDateTime receives
		/// the rounded value, which EndDrag writes, and TargetDateTime the unrounded display value.
		/// A pointer over no date leaves both null and raises no dragging event.
		/// </summary>
		private void ProcessDrag(TaskBarDragOperationInfo dragInfo, Point constrainedPoint)
		{
			// Get the mouse position in the timeline.
			double constrainedScreenX = constrainedPoint.X;
			DateTime? timelineDateTime = _timescaleArea.GetPosition(constrainedScreenX);

			// Initialize the current date time value.
			DateTime? currentPointDate = timelineDateTime;
			// Date changes within this distance of the mouse down position are ignored.
			var verticalDropThreshold = TimeSpan.FromTicks(3 * (long)_timescaleArea.PreferredTicksPerPixel);

			var sourceTask = dragInfo.SourceTask;
			var project = sourceTask.Project;
			DateTime? targetDate = currentPointDate;
			if (currentPointDate != null)
			{
				// Adjust the date before rounding it
				currentPointDate = this.AdjustBarDragDateBeforeRounding(dragInfo, currentPointDate);
				targetDate = currentPointDate;

				if (dragInfo.SmallestIntervalBand != null && PresentationUtilities.IsModifierPressed(ModifierKeys.Control, ModifierKeys.None) == false)
				{
					// According to the smallest timeline interval, round
					// the task drag value to approximate it.
					currentPointDate = RoundBarDateForBand(dragInfo, currentPointDate, project);
				}

				// The rounded value is constrained against exact task dates and the display value
				// against day-rounded ones.
				currentPointDate = this.ConstrainDragBarDate(dragInfo, currentPointDate, sourceTask, false);
				targetDate = this.ConstrainDragBarDate(dragInfo, targetDate, sourceTask, true);

				// The date is dropped, meaning the drop changes nothing, when the pointer strays
				// 50 px or more vertically on a drag that cannot scroll vertically, or when the
				// pointer's timeline date lies strictly within three pixels of the mouse-down
				// date.
				bool isBeyondVerticalThreshold = currentPointDate == null;
				if (isBeyondVerticalThreshold == false)
				{
					if (dragInfo.AllowScrollVertically == false && Math.Abs(dragInfo.CurrentPoint.Y - dragInfo.OriginalTimescaleAreaMouseDownY) >= TaskBarDragOperationInfo.VerticalDragThreshold)
					{
						isBeyondVerticalThreshold = true;
					}
					else if (dragInfo.MouseDownDateTime != null && new DateRange(dragInfo.MouseDownDateTime.Value.Add(verticalDropThreshold.Negate()), dragInfo.MouseDownDateTime.Value.Add(verticalDropThreshold)).ContainsExclusive(timelineDateTime.Value))
					{
						isBeyondVerticalThreshold = true;
					}
				}
				if (isBeyondVerticalThreshold)
					currentPointDate = null;

				// Handlers see the pointer's timeline date and the proposed date; they can replace
				// the proposed value or cancel, which ends the drag at once.
				var args = new GanttTaskBarDraggingEventArgs(dragInfo.SourceTask, dragInfo.DragType, timelineDateTime.Value, currentPointDate);
				dragInfo.Gantt.OnTaskBarDragging(args);

				currentPointDate = args.NewDateTime;

				if (args.Cancel)
				{
					this.CancelDrag();
					return;
				}
				else if (!currentPointDate.HasValue)
				{
					targetDate = currentPointDate;
					dragInfo.DragDuration = null;
				}
				else
				{
					// For a resize the duration from the calculated start to the new date is
					// computed in the project's calculation time zone; when the new date is not
					// after the start, the start is replaced by the new date so both ends are
					// equal.
					if (dragInfo.DragTypeInternal == Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask)
					{
						var tempDate = currentPointDate;
						var timeZoneToken = project.CalculationTimeZoneToken;
						if (timeZoneToken != dragInfo.LocalTimeZoneToken)
						{
							tempDate = ScheduleUtilities.ConvertToUtc(dragInfo.LocalTimeZoneToken, tempDate.Value);
							tempDate = ScheduleUtilities.ConvertFromUtc(timeZoneToken, tempDate.Value);
						}
						DateTime finish = ScheduleUtilities.ConvertFromUtc(timeZoneToken, sourceTask.CalculatedStart.Value);

						if (finish >= tempDate.GetValueOrDefault())
							finish = tempDate.GetValueOrDefault();
						dragInfo.DragDuration = project.DateCalculator.Subtract(tempDate.Value, finish, sourceTask, true, false);
					}
				}
			}

			// NewDateTime is assigned before TargetDateTime because the info tip refresh raised by
			// a TargetDateTime change reads NewDateTime.
			dragInfo.NewDateTime = currentPointDate;
			this.TargetDateTime = targetDate;
		}

		#endregion // ProcessDrag

		#region RoundBarDateForBand

		/// <summary>
		/// Snaps a local date to the smallest visible timescale band. Second, minute and
		/// single-hour bands floor to the second or minute; multi-hour bands take the ceiling hour
		/// for deadline and resize drags and the floor hour otherwise, so 10:40 becomes 11:00 or
		/// 10:00. Day bands and larger units place the date on the project's default start or
		/// finish time.
		/// </summary>
		private static DateTime? RoundBarDateForBand(TaskBarDragOperationInfo dragInfo, DateTime? currentPointDate, Project project)
		{
			TimescaleBandBase smallestIntervalBand = dragInfo.SmallestIntervalBand;
			if (smallestIntervalBand == null)
				return currentPointDate;

			// Perform rounding based on the smallest interval visible.
			switch (smallestIntervalBand.UnitResolved)
			{
				case TimescaleUnit.Seconds:
					currentPointDate = currentPointDate.Value.Date.AddSeconds(Math.Floor(currentPointDate.Value.TimeOfDay.TotalSeconds));
					break;
				case TimescaleUnit.Minutes:
					currentPointDate = currentPointDate.Value.Date.AddMinutes(Math.Floor(currentPointDate.Value.TimeOfDay.TotalMinutes));
					break;
				case TimescaleUnit.Hours:
					if (smallestIntervalBand.UnitCountResolved == 1)
						currentPointDate = currentPointDate.Value.Date.AddMinutes(Math.Floor(currentPointDate.Value.TimeOfDay.TotalMinutes));
					else
					{
						switch (dragInfo.DragTypeInternal)
						{
							case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline:
							case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask:
								currentPointDate = currentPointDate.Value.Date.AddHours(Math.Ceiling(currentPointDate.Value.TimeOfDay.TotalHours));
								break;
							default:
							case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete:
							case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly:
							case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly:
							case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveTask:
								currentPointDate = currentPointDate.Value.Date.AddHours(Math.Floor(currentPointDate.Value.TimeOfDay.TotalHours));
								break;
						}
					}
					break;
				case TimescaleUnit.Days:
					// The band unit containing the date, aligned to the anchor date, is the base
					// for day rounding.
					DateRange range = smallestIntervalBand.GetStart(currentPointDate.Value, dragInfo.AnchorDate, dragInfo.TimescaleInfo);
					var settings = project.SettingsResolved;
					switch (dragInfo.DragTypeInternal)
					{
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete:
							currentPointDate = range.Start.Date.Add(settings.DefaultFinishTime);
							break;
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly:
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline:
							currentPointDate = range.Start.Date.Add(settings.DefaultFinishTime);
							break;
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly:
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveTask:
							currentPointDate = range.Start.Date.Add(settings.DefaultStartTime);
							break;
						// A resize past the unit's middle snaps to the default finish time on the
						// range end's date; before it, to the middle of that day's working time,
						// or, when the drag and project time zones differ, to half the default
						// start-to-finish span after midnight (start 08:00 and finish 17:00 give
						// 04:30).
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask:
							DateTime temp = ScheduleUtilities.GetNonInclusiveEnd(range.End).Date;
							DateTime middle = range.Start.AddTicks(ProjectUtilities.GetDuration(range).Ticks / 2);
							if (currentPointDate >= middle)
								currentPointDate = temp.Add(settings.DefaultFinishTime);
							else if (dragInfo.LocalTimeZoneToken != project.CalculationTimeZoneToken)
								currentPointDate = temp.AddTicks(Math.Abs(settings.DefaultFinishTime.Subtract(settings.DefaultStartTime).Ticks / 2));
							else
							{
								IList<TimeRange> workingTimes = DateCalculator.GetWorkingTimes(temp, dragInfo.Owner._timescaleArea.ProjectWorkingTimeCache, true);
								currentPointDate = temp.Add(GetMiddleWorkingTime(workingTimes));
							} 
							break;
					}
					break;
				// Units larger than days snap to a whole date: midnight for progress, the default
				// finish or start time for the moved end, and the next midnight for resize.
				default:
					switch (dragInfo.DragTypeInternal)
					{
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ChangePercentComplete:
							currentPointDate = currentPointDate.Value.Date;
							break;
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveFinishOnly:
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveDeadline:
							currentPointDate = currentPointDate.Value.Date.Add(project.SettingsResolved.DefaultFinishTime);
							break;
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveStartOnly:
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.MoveTask:
							currentPointDate = currentPointDate.Value.Date.Add(project.SettingsResolved.DefaultStartTime);
							break;
						case Infragistics.Controls.Schedules.GanttTaskBarDragOperation.ResizeTask:
							currentPointDate = currentPointDate.Value.Date.AddDays(1);
							break;
					}
					break;
			}

			return currentPointDate;
		}

		#endregion // RoundBarDateForBand

		#region VerifyInfoTipContent

		/// <summary>
		/// Pushes the active drag's current state into its info tip. For bar drags the local
		/// NewDateTime is converted to UTC, and a null value falls back to the task's current
		/// value. Example: a start moved to Tuesday 08:00 with an original span of two days shows a
		/// finish of Thursday 08:00.
		/// </summary>
		private void VerifyInfoTipContent()
		{
			var taskDragInfo = this.DragInfo as TaskBarDragOperationInfo;
			if (taskDragInfo != null)
			{
				DateTime? localTargetDate = taskDragInfo.NewDateTime;
				if (localTargetDate.HasValue)
					localTargetDate = ScheduleUtilities.ConvertToUtc(taskDragInfo.LocalTimeZoneToken, localTargetDate.Value);

				switch (taskDragInfo.DragTypeInternal)
				{
					case GanttTaskBarDragOperation.MoveDeadline:
						taskDragInfo.InfoTipContent.TaskDeadline = localTargetDate ?? taskDragInfo.SourceTask.Deadline;
						break;
					case GanttTaskBarDragOperation.MoveStartOnly:
						taskDragInfo.InfoTipContent.TaskStart = localTargetDate ?? taskDragInfo.SourceTask.ManualStart.Value;
						// A zero span, as kept for placeholder tasks, leaves the finish at its
						// stored value.
						if (taskDragInfo.OriginalCalendarDuration.Ticks != 0)
							taskDragInfo.InfoTipContent.TaskFinish = localTargetDate != null ? localTargetDate.Value.Add(taskDragInfo.OriginalCalendarDuration) : taskDragInfo.SourceTask.ManualFinish.Value;
						break;
					case GanttTaskBarDragOperation.MoveFinishOnly:
						taskDragInfo.InfoTipContent.TaskFinish = localTargetDate ?? taskDragInfo.SourceTask.ManualFinish.Value;
						if (taskDragInfo.OriginalCalendarDuration.Ticks != 0)
							taskDragInfo.InfoTipContent.TaskStart = localTargetDate != null ? localTargetDate.Value.Subtract(taskDragInfo.OriginalCalendarDuration) : taskDragInfo.SourceTask.ManualStart.Value;
						break;
					case GanttTaskBarDragOperation.ChangePercentComplete:
						taskDragInfo.InfoTipContent.TaskCompleteThrough = localTargetDate ?? taskDragInfo.SourceTask.CompleteThrough ?? taskDragInfo.SourceTask.CalculatedStart;
						break;
					case GanttTaskBarDragOperation.ResizeTask:
						taskDragInfo.InfoTipContent.TaskFinish = localTargetDate ?? taskDragInfo.SourceTask.CalculatedFinish;
						taskDragInfo.InfoTipContent.TaskDuration = taskDragInfo.DragDuration;
						break;
				}

				return;
			}

			var linkDragInfo = this.DragInfo as TaskLinkDragOperationInfo;
			// For link drags the target fields either go back to the unknown label with the start
			// or finish title, or are filled from the dependency, with the title key built from
			// the link type name.
			if (linkDragInfo != null)
			{
				ProjectTaskDependency dependency = this.TargetDependency;
				GanttTaskDependencyDragToolTipPresenter infoTipContent = linkDragInfo.InfoTipContent;
				if (dependency == null)
				{
					infoTipContent.TargetTask = null;
					infoTipContent.TargetAreaType = null;
					infoTipContent.TargetLabel = Project.GetString("TaskBarDragDependencyToolTip_ToUnknownLabel");
					infoTipContent.TargetLinkType = null;
					infoTipContent.TargetTaskIdText = null;
					infoTipContent.Title = Project.GetString(linkDragInfo.DragType == GanttTaskDependencyDragAreaType.Start ? "TaskBarDragDependencyToolTip_StartTitle" : "TaskBarDragDependencyToolTip_FinishTitle");
				}
				else
				{
					ProjectTask targetTask = dependency.To;
					GanttTaskDependencyDragAreaType targetAreaType = linkDragInfo.GetTargetAreaType(dependency.Link);

					infoTipContent.TargetTask = targetTask;
					infoTipContent.TargetAreaType = targetAreaType;
					infoTipContent.TargetLabel = Project.GetString(targetAreaType == GanttTaskDependencyDragAreaType.Start ? "TaskBarDragDependencyToolTip_ToStartLabel" : "TaskBarDragDependencyToolTip_ToFinishLabel");
					infoTipContent.TargetLinkType = dependency.Link;
					infoTipContent.TargetTaskIdText = Project.GetString("TaskBarDragDependencyToolTip_TaskId", targetTask.Id);
					infoTipContent.Title = Project.GetString(String.Format("TaskBarDragDependencyToolTip_{0}Title", dependency.Link));
				}

				return;
			}
		}

		#endregion // VerifyInfoTipContent

		#endregion // Private

		#endregion // Methods

		#region Class DragOperationInfoBase

		/// <summary>
		/// State of one drag: source element and task, mouse-down position and date, info tip,
		/// cursor helper, local time zone and the two auto-scroll timers, each timer created on
		/// first use. The vertical clamping limits are taken once, at construction, from the
		/// content container's bounds in timescale area coordinates.
		/// </summary>
		internal abstract class DragOperationInfoBase
		{
			internal readonly Infragistics.Controls.Schedules.XamGantt Gantt;
			internal readonly GanttTaskBarDragManager Owner;
			internal readonly Infragistics.Controls.Schedules.IProjectTask SourceTask;
			internal readonly GanttTaskPresenterBase SourceElement;
			internal readonly Point SourceElementPoint;
			internal readonly DateTime? MouseDownDateTime;
			internal readonly InfoTipHelper InfoTip;
			/// <summary>
			/// Raw pointer in timescale area coordinates, written by InitiateDragHelper and by
			/// every ProcessDrag.
			/// </summary>
			internal Point CurrentPoint;

			private DispatcherTimer _timescaleScrollTimer;
			private bool _scrollTimescaleBack;


			/// <summary>
			/// Last mouse args, reused by timer ticks; stays null for automation drags.
			/// </summary>
			internal MouseEventArgs MouseMoveArgs;
			internal readonly Infragistics.Controls.Schedules.TimeZoneToken LocalTimeZoneToken;
			internal readonly CustomCursorHelper CursorHelper;
			private DispatcherTimer _verticalScrollTimer;
			private bool _scrollUp;

			internal readonly double TimescaleAreaRootPanelTop;
			internal readonly double TimescaleAreaRootPanelBottom;

			/// <summary>
			/// Set by the subclasses: bar drags scroll only horizontally, link drags in both
			/// directions.
			/// </summary>
			internal bool AllowScrollHorizontally;
			internal bool AllowScrollVertically;

			internal readonly bool IsForAutomationPeer;

			internal DragOperationInfoBase(GanttTaskBarDragManager owner, Infragistics.Controls.Schedules.XamGantt gantt, Infragistics.Controls.Schedules.IProjectTask sourceTask, GanttTaskPresenterBase sourceElement,
				Point sourceElementPoint, DateTime? mouseDownDateTime,
				InfoTipHelper infoTip, Infragistics.Controls.Schedules.TimeZoneToken localToken, CustomCursorHelper cursorHelper, bool isForAutomationPeer)
			{
				this.SourceTask = sourceTask;
				this.SourceElement = sourceElement;
				this.SourceElementPoint = sourceElementPoint;
				this.MouseDownDateTime = mouseDownDateTime;
				this.InfoTip = infoTip;

				this.Owner = owner;
				this.LocalTimeZoneToken = localToken;
				this.CursorHelper = cursorHelper;
				this.Gantt = gantt;

				this.IsForAutomationPeer = isForAutomationPeer;

				GanttTimescaleArea timescaleArea = this.Owner._timescaleArea;

				IElementLayerContainer<TimescaleAreaBase> container = timescaleArea.ContentLayerManager.Container;
				// The limits default to the whole area height when there is no container or its
				// bounds cannot be computed.
				double top = 0, bottom = timescaleArea.ActualHeight;

				if (container != null)
				{
					// Since the container is not released when it is cached we have to be prepared to find
					// cases where we can't transform from the child to the parent so we should guard against it.
					try
					{
						var rootPanel = container.ToView();

						var bounds = rootPanel.TransformToVisual(timescaleArea).TransformBounds(new Rect(0, 0, rootPanel.ActualWidth, rootPanel.ActualHeight));
						top = bounds.Top;
						bottom = bounds.Bottom;
					}
					catch
					{
						// ignore
					}
				}

				this.TimescaleAreaRootPanelTop = top;
				this.TimescaleAreaRootPanelBottom = bottom; 
			}

			/// <summary>
			/// The direction is updated on every call, but the interval is only computed when the
			/// timer is not already running. The interval in seconds is the smallest visible
			/// range's width in pixels divided by 400, or 0.1 by default. Example: a one-day range
			/// at one hour per pixel is 24 px wide, so ticks come every 0.06 s.
			/// </summary>
			internal void StartTimescaleScrollTimer(bool forward)
			{
				if (this.IsForAutomationPeer)
					return;

				_scrollTimescaleBack = !forward;

				if (_timescaleScrollTimer == null)
				{
					_timescaleScrollTimer = new DispatcherTimer();
					_timescaleScrollTimer.Tick += OnTimescaleScrollTimerTick;
				}

				if (_timescaleScrollTimer.IsEnabled == false)
				{
					double interval = 0.1;
					var timescaleMgr = this.Owner._timescaleArea.TimescaleManager;
					if (timescaleMgr != null && timescaleMgr.VisibleDateRange != null)
					{
						// base the interval on the width of the smallest range visible.
						DateRange? smallestRange = timescaleMgr.GetSmallestRange(timescaleMgr.VisibleDateRange.Value.Start);

						if (smallestRange != null)
						{
							double ticks = ProjectUtilities.GetDuration(smallestRange.Value).Ticks / this.Owner._timescaleArea.PreferredTicksPerPixel;
							interval = ticks / 400;
						}
					}

					_timescaleScrollTimer.Interval = TimeSpan.FromSeconds(interval);
					_timescaleScrollTimer.Start();
				}
			}

			internal void StopTimescaleScrollTimer()
			{
				if (_timescaleScrollTimer != null)
					_timescaleScrollTimer.Stop();
			}

			/// <summary>
			/// Each tick scrolls one timescale item through the gantt command, or one line through
			/// the scroll info when there is no gantt, then re-runs the drag with the last mouse
			/// args so the target follows the scrolled content. If the command fails, the drag is
			/// not re-run on that tick.
			/// </summary>
			private void OnTimescaleScrollTimerTick(object sender, EventArgs e)
			{
				var timescaleMgr = this.Owner._timescaleArea.TimescaleManager;
				if (timescaleMgr != null)
				{
					var gantt = this.Owner._timescaleArea.Gantt;
					if (gantt != null)
					{
						GanttCommandId command = _scrollTimescaleBack ? GanttCommandId.ScrollToPreviousTimescaleItem : GanttCommandId.ScrollToNextTimescaleItem;
						if (!gantt.ExecuteCommand(command, null, this.Owner._timescaleArea, true))
						{
							return;
						}
					}
					else
					{
						ScrollInfoAmount amount = _scrollTimescaleBack ? ScrollInfoAmount.LineUp : ScrollInfoAmount.LineDown;
						timescaleMgr.ScrollInfo.Scroll(amount);
					}

					// We still need to process the current dragging operation
					this.Owner.ProcessDrag(this, this.MouseMoveArgs);
				}
			}

			/// <summary>
			/// Unlike the horizontal timer, the interval is a fixed 80 ms.
			/// </summary>
			internal void StartVerticalScrollTimer(bool scrollDown)
			{
				if (this.IsForAutomationPeer)
					return;

				_scrollUp = !scrollDown;

				if (_verticalScrollTimer == null)
				{
					_verticalScrollTimer = new DispatcherTimer();
					_verticalScrollTimer.Tick += OnVerticalScrollTimerTick;
				}
				if (_verticalScrollTimer.IsEnabled == false)
				{
					_verticalScrollTimer.Interval = TimeSpan.FromMilliseconds(80);
					_verticalScrollTimer.Start();
				}
			}

			/// <summary>
			/// Each tick moves the vertical value by one in the chosen direction and lays the area
			/// out before re-running the drag, so hit testing sees the scrolled rows. Without a
			/// touch helper it only re-runs the drag.
			/// </summary>
			private void OnVerticalScrollTimerTick(object sender, EventArgs e)
			{
				GanttTimescaleArea timescale = this.Owner._timescaleArea;
				var helper = timescale.TimelineTouchHelper;
				if (helper != null)
				{
					helper.VerticalValue += _scrollUp ? -1 : 1;
					timescale.UpdateLayout();
				}

				this.Owner.ProcessDrag(this, this.MouseMoveArgs);
			}

			internal void StopVerticalScrollTimer()
			{
				if (_verticalScrollTimer != null)
					_verticalScrollTimer.Stop();
			}

			/// <summary>
			/// Called by EndDrag so no tick can re-run a finished drag.
			/// </summary>
			internal void StopTimers()
			{                           
				this.StopTimescaleScrollTimer();
				this.StopVerticalScrollTimer();
			}
		}

		#endregion // Class DragOperationInfoBase

		#region Class TaskBarDragOperationInfo

		/// <summary>
		/// Bar drag state: the two drag types, the source element width and mouse-down Y for edge
		/// and drift checks, the calendar span for the tip, the band, timescale info and anchor
		/// date used for rounding, and the changing NewDateTime and DragDuration.
		/// </summary>
		internal class TaskBarDragOperationInfo : DragOperationInfoBase
		{
			/// <summary>
			/// Vertical drift in pixels at or beyond which ProcessDrag drops the date of a drag
			/// that does not scroll vertically.
			/// </summary>
			internal const double VerticalDragThreshold = 50.0;
			internal readonly double SourceElementExtent;
			internal readonly Infragistics.Controls.Schedules.GanttTaskBarDragOperation DragType;
			internal readonly Infragistics.Controls.Schedules.GanttTaskBarDragOperation DragTypeInternal;
			internal readonly TimeSpan OriginalCalendarDuration;
			/// <summary>
			/// Set only for resize drags; null whenever the proposed date is null.
			/// </summary>
			internal Infragistics.Controls.Schedules.ProjectDuration? DragDuration;
			internal readonly GanttTaskDragToolTipPresenter InfoTipContent;
			internal readonly TimescaleBandBase SmallestIntervalBand;
			internal readonly TimescaleInfo TimescaleInfo;
			internal readonly DateTime AnchorDate;
			/// <summary>
			/// Local date that EndDrag applies; null means no change.
			/// </summary>
			internal DateTime? NewDateTime;
			
			internal readonly double OriginalTimescaleAreaMouseDownY;

			internal TaskBarDragOperationInfo(GanttTaskBarDragManager owner, Infragistics.Controls.Schedules.XamGantt gantt, Infragistics.Controls.Schedules.IProjectTask sourceTask, GanttTaskPresenterBase sourceElement,
				Point sourceElementPoint, double sourceElementExtent, Infragistics.Controls.Schedules.GanttTaskBarDragOperation dragType, Infragistics.Controls.Schedules.GanttTaskBarDragOperation dragTypeInternal, DateTime? mousedDownDateTime,
				InfoTipHelper infoTip, GanttTaskDragToolTipPresenter infoTipContent, TimeSpan originalCalendarDuration, Infragistics.Controls.Schedules.TimeZoneToken localToken, CustomCursorHelper cursorHelper, bool isForAutomationPeer,
				double originalTimescaleAreaMouseDownY)
				: base(owner, gantt, sourceTask, sourceElement, sourceElementPoint, mousedDownDateTime, infoTip, localToken, cursorHelper, isForAutomationPeer)
			{
				this.AllowScrollHorizontally = true;

				this.SourceElementExtent = sourceElementExtent;
				this.DragType = dragType;
				this.DragTypeInternal = dragTypeInternal;
				this.InfoTipContent = infoTipContent;
				this.OriginalCalendarDuration = originalCalendarDuration;
				this.OriginalTimescaleAreaMouseDownY = originalTimescaleAreaMouseDownY;

				var timescaleMgr = owner._timescaleArea.TimescaleManager;
				// Falls back to current-culture timescale info when no manager provides one.
				this.TimescaleInfo = (timescaleMgr != null ? timescaleMgr.TimescaleInfo : null) ?? TimescaleInfo.CurrentCulture;

				var timescale = owner._timescaleArea.Timescale;
				this.SmallestIntervalBand = timescale != null ? timescale.SmallestIntervalBand : null;

				this.AnchorDate = TimescaleManager.GetAnchorDate(timescaleMgr, this.SmallestIntervalBand);

			}
		}

		#endregion // Class TaskBarDragOperationInfo

		#region Class TaskLinkDragOperationInfo

		/// <summary>
		/// Link drag state: the end of the source the drag started from, the tip content, and a
		/// per-target cache of allowed ends that lives as long as the drag.
		/// </summary>
		internal class TaskLinkDragOperationInfo : DragOperationInfoBase
		{
			internal readonly GanttTaskDependencyDragAreaType DragType;
			internal readonly GanttTaskDependencyDragToolTipPresenter InfoTipContent;

			private Dictionary<IProjectTask, Tuple<Visibility, Visibility>> _cachedAllowStates;

			internal TaskLinkDragOperationInfo(GanttTaskDependencyDragAreaType dragType, GanttTaskBarDragManager owner, Infragistics.Controls.Schedules.XamGantt gantt, Infragistics.Controls.Schedules.IProjectTask sourceTask, GanttTaskPresenterBase sourceElement,
				Point sourceElementPoint, DateTime? mouseDownDateTime,
				InfoTipHelper infoTip, GanttTaskDependencyDragToolTipPresenter infoTipContent, Infragistics.Controls.Schedules.TimeZoneToken localToken, CustomCursorHelper cursorHelper, bool isForAutomationPeer)
				: base(owner, gantt, sourceTask, sourceElement, sourceElementPoint, mouseDownDateTime, infoTip, localToken, cursorHelper, isForAutomationPeer)
			{
				this.AllowScrollVertically = 
				this.AllowScrollHorizontally = true;

				this.DragType = dragType;
				this.InfoTipContent = infoTipContent;

				_cachedAllowStates = new Dictionary<IProjectTask, Tuple<Visibility, Visibility>>();
			}

			/// <summary>
			/// Maps the source end and target end to a link type: finish to start gives
			/// FinishToStart, start to start StartToStart, start to finish StartToFinish, finish to
			/// finish FinishToFinish. Returns null when the target is the source.
			/// </summary>
			internal Infragistics.Controls.Schedules.ProjectTaskDependency CreateDependency(Infragistics.Controls.Schedules.ProjectTask target, GanttTaskDependencyDragAreaType targetArea)
			{
				if (this.SourceTask == target)
					return null;

				bool sourceIsStart = this.DragType == GanttTaskDependencyDragAreaType.Start;
				Infragistics.Controls.Schedules.ProjectTaskLinkType link = (targetArea == GanttTaskDependencyDragAreaType.Start) ?
					(sourceIsStart ? Infragistics.Controls.Schedules.ProjectTaskLinkType.StartToStart : Infragistics.Controls.Schedules.ProjectTaskLinkType.FinishToStart) :
					(sourceIsStart ? Infragistics.Controls.Schedules.ProjectTaskLinkType.StartToFinish : Infragistics.Controls.Schedules.ProjectTaskLinkType.FinishToFinish);

				return new Infragistics.Controls.Schedules.ProjectTaskDependency(this.SourceTask as Infragistics.Controls.Schedules.ProjectTask, target, link);
			}

			/// <summary>
			/// Computes each target's allowed ends once per drag, so hovering over the same bar
			/// again does not re-check the predecessor rules.
			/// </summary>
			internal void GetLinkVisibility(Infragistics.Controls.Schedules.IProjectTask targetTask, out Visibility startVisibility, out Visibility finishVisibility)
			{
				Tuple<Visibility, Visibility> linkVisibility;
				if (!_cachedAllowStates.TryGetValue(targetTask, out linkVisibility))
				{
					CalculateLinkVisibility(targetTask, out startVisibility, out finishVisibility);
					linkVisibility = Tuple.Create(startVisibility, finishVisibility);
					_cachedAllowStates[targetTask] = linkVisibility;
				}

				startVisibility = linkVisibility.Item1;
				finishVisibility = linkVisibility.Item2;
			}

			/// <summary>
			/// Inverse of the target choice in CreateDependency: links ending in Finish point at
			/// the target's finish, all others at its start.
			/// </summary>
			internal GanttTaskDependencyDragAreaType GetTargetAreaType(Infragistics.Controls.Schedules.ProjectTaskLinkType linkType)
			{
				switch (linkType)
				{
					case Infragistics.Controls.Schedules.ProjectTaskLinkType.FinishToFinish:
					case Infragistics.Controls.Schedules.ProjectTaskLinkType.StartToFinish:
						return GanttTaskDependencyDragAreaType.Finish;
					default:
						return GanttTaskDependencyDragAreaType.Start;
				}
			}

			/// <summary>
			/// A target that is not a ProjectTask allows neither end; the source itself shows only
			/// the end the drag began from; any other task allows each end whose dependency its
			/// predecessor collection accepts.
			/// </summary>
			private void CalculateLinkVisibility(Infragistics.Controls.Schedules.IProjectTask task, out Visibility startVisibility, out Visibility finishVisibility)
			{
				ProjectTask targetTask = task as ProjectTask;
				if (targetTask == null)
				{
					startVisibility = finishVisibility = Visibility.Collapsed;
					return;
				}

				bool checkStart = this.DragType == GanttTaskDependencyDragAreaType.Start;
				if (targetTask == this.SourceTask)
				{
					if (checkStart)
					{
						startVisibility = Visibility.Visible;
						finishVisibility = Visibility.Collapsed;
					}
					else
					{
						finishVisibility = Visibility.Visible;
						startVisibility = Visibility.Collapsed;
					}

					return;
				}

				startVisibility = finishVisibility = Visibility.Visible;

				if (!targetTask.Predecessors.CanItemBeAdded(this.CreateDependency(targetTask, GanttTaskDependencyDragAreaType.Start)))
					startVisibility = Visibility.Collapsed;

				if (!targetTask.Predecessors.CanItemBeAdded(this.CreateDependency(targetTask, GanttTaskDependencyDragAreaType.Finish)))
					finishVisibility = Visibility.Collapsed;
			}
		}

		#endregion // Class TaskLinkDragOperationInfo
	}
}
