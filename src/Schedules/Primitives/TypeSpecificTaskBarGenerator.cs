/*
 * Builds and lays out the visuals of one project task inside a gantt row: a main bar (milestone,
 * summary or normal presenter), a progress bar, a deadline marker and a free slack indicator.
 * MeasureOverride reads the task's state and decides which presenters exist, creating or removing
 * them as needed. It measures each one at the width of its timescale position, gives all of them
 * the same top, middle and bottom band heights, and records the main bar's relative position with
 * the visible rows manager. ArrangeOverride maps the same dates to horizontal positions again and
 * arranges each presenter that measure left in place. Position infos of normal task presenters are
 * hooked when those presenters are added and unhooked when they are removed, so any change to them
 * invalidates measure.
 */
using System;
using System.Windows;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Generates the task bar visuals for one task. Which presenters exist depends on whether the
    /// task is a milestone, a summary or a normal task, and on its progress, deadline and slack
    /// values.
    /// </summary>
    internal class TypeSpecificTaskBarGenerator : GanttTaskBarGeneratorBase
    {
        #region Constants

        /// <summary>
        /// Minimum extent passed to every timescale GetPosition call in this class. This includes
        /// the deadline range built from a single instant.
        /// </summary>
        internal const double MinTaskBarExtent = 3;

        #endregion  // Constants

        #region Member Variables

        /// <summary>
        /// Main bar presenter. MeasureOverride picks its concrete type and discards it when the
        /// task's kind no longer matches, so the next check can create one of the right type.
        /// </summary>
        private GanttTaskPresenterBase					_barPresenter;
		/// <summary>
		/// Deadline marker. It exists only while the task has a deadline and is not hidden.
		/// ArrangeOverride may also remove it if the deadline was cleared after measure.
		/// </summary>
		private GanttTaskDeadlinePresenter				_deadlinePresenter;
		/// <summary>
		/// Progress bar. It is arranged over the main bar's rectangle, and its shaded width comes
		/// from ProgressExtent, which is set during measure.
		/// </summary>
		private GanttTaskProgressPresenter				_progressPresenter;
        /// <summary>
        /// Free slack indicator. It runs from the calculated finish to that finish plus the task's
        /// free slack.
        /// </summary>
        private GanttTaskSlackPresenter                 _slackPresenter;

        #endregion  // Member Variables

        #region Constructor

        internal TypeSpecificTaskBarGenerator( GanttRowTaskGenerator generator, IProjectTask task )
            : base( generator, task )
        {
        } 

        #endregion  // Constructor

        #region Base class overrides

            #region AddElement
        /// <summary>
        /// Only GanttNormalTaskPresenter instances have their position info hooked here, so changes
        /// to it reach OnSubObjectPropertyChanged. RemoveElement unhooks the same type.
        /// </summary>
        protected override void AddElement( UIElement element )
        {
			GanttNormalTaskPresenter presenter = element as GanttNormalTaskPresenter;

			if ( presenter != null )
				this.HookPositionInfo( presenter.PositionInfo );

            base.AddElement( element );
        } 
            #endregion // AddElement
            
            #region ArrangeOverride

        /// <summary>
        /// Each existing presenter is placed horizontally at the timescale position of its dates
        /// and spans the full height of finalRect. barArea collects the union of the arranged
        /// rectangles, and that union is the return value.
        /// </summary>
        protected override Rect ArrangeOverride( Rect finalRect )
        {
            GanttTimescaleArea timescaleArea = this.Control;            
            TimeZoneToken localTimeZoneToken = timescaleArea.LocalTimeZoneToken;
            IProjectTask task = this.Task;
            Project project = task.Project;
			// Starts empty so the IsEmpty checks below can tell that no main bar was arranged.
			Rect barArea = Rect.Empty;

            // position the main task bar. the bar area is stored into the 
            // barArea variable so that the other visuals can be 
            // arranged relative to it
            if ( this._barPresenter != null )
            {
                // The primary range is computed again here rather than carried over from measure.
                // A null range, or a range that has no timescale position, sends the bar out of
                // view.
                DateRange? barRange = GetPrimaryBarRange( task, localTimeZoneToken, timescaleArea );

                ItemPosition? position = barRange == null
                                       ? null
                                       : timescaleArea.GetPosition( barRange.Value, MinTaskBarExtent, true );

                if ( position == null )
                {
                    PanelHelper.ArrangeOutOfView( this._barPresenter );
                }
                else
                {
                    // For example, a position with Start 120 and Extent 40 in a finalRect with Y 0
                    // and Height 24 gives the rectangle (120, 0, 40, 24).
                    Rect barPosition = new Rect( position.Value.Start, finalRect.Y, position.Value.Extent, finalRect.Height );

                    this._barPresenter.Arrange( barPosition );

                    barArea = barPosition;
                }
            }
            
            // complete through bar goes inside the main task bar
            if ( this._progressPresenter != null )
            {
                // The progress presenter depends on the main bar's rectangle, so it must be
                // arranged after the bar. Without a bar it is moved out of view.
                if ( barArea.IsEmpty == true )
                {
                    PanelHelper.ArrangeOutOfView( this._progressPresenter );
                }
                else
                {
                    this._progressPresenter.Arrange( barArea );
                }
            }

            // deadline indicator shape
            if ( this._deadlinePresenter != null )
            {
                // The deadline may have been cleared since the last measure, so the marker is
                // dropped here instead of being arranged.
                if ( task.Deadline == null )
                {
                    this.RemoveElement< GanttTaskDeadlinePresenter >( ref this._deadlinePresenter );
                }
                else
                {
                    // This rounding and time zone conversion matches the deadline step in
                    // MeasureOverride, so keep the two in step when changing either one.
                    DateTime? roundedDeadline = timescaleArea.RoundToDays( task.Deadline, true );
                    DateTime raw = roundedDeadline.Value;
                    DateRange deadlineRange = new DateRange( ScheduleUtilities.ConvertFromUtc( localTimeZoneToken, raw ) );
                    ItemPosition? position = timescaleArea.GetPosition( deadlineRange, MinTaskBarExtent, true );

                    if ( position == null )
                    {
                        PanelHelper.ArrangeOutOfView( this._deadlinePresenter );
                    }
                    else
                    {
                        Rect deadlinePosition = new Rect( position.Value.Start, finalRect.Y, position.Value.Extent, finalRect.Height );

                        this._deadlinePresenter.Arrange( deadlinePosition );

                        // Widens the returned area so it covers the deadline marker as well as the
                        // bar.
                        barArea = ProjectUtilities.Union( barArea, deadlinePosition );
                    }
                }
            }

            // free slack visual
            if ( this._slackPresenter != null )
            {
                // Without a calculated finish the slack range has no start, so the indicator is
                // removed.
                DateTime? calculatedFinish = task.CalculatedFinish;

                if ( calculatedFinish == null )
                {
                    this.RemoveElement< GanttTaskSlackPresenter >( ref this._slackPresenter );
                }
                else
                {
                    // With no project there is no calculation token, and null is passed to the
                    // conversion.
                    TimeZoneToken calculationTimeZoneToken = project != null ? project.CalculationTimeZoneToken : null;
                    DateTime finish = ScheduleUtilities.ConvertFromUtc( calculationTimeZoneToken, calculatedFinish.Value );
                    ProjectDuration slack = task.FreeSlack;
                    // The slack end is found by adding the task's free slack to the finish in
                    // calculation time, using the project's date calculator.
                    DateTime slackFinish = project.DateCalculator.Add( finish, slack, task, true, false ).Value;

                    // The finish may be calculated in a time zone other than the display
                    // time zone so convert the values to utc w/r/t the calculation 
                    // token, round them and then convert them w/r/t the local timezone token.
                    if ( timescaleArea.TaskBarRoundingBehavior != GanttTaskBarRoundingBehavior.Never || calculationTimeZoneToken != localTimeZoneToken )
                    {
                        // Both ends are converted to UTC with the calculation token before
                        // rounding. When rounding is Never and the two tokens are equal, this
                        // block is skipped and the values stay in calculation time, which is then
                        // the display time.
                        finish = ScheduleUtilities.ConvertToUtc(calculationTimeZoneToken, finish);
                        slackFinish = ScheduleUtilities.ConvertToUtc(calculationTimeZoneToken, slackFinish);

                        finish = timescaleArea.RoundToDays(finish, true).Value; 
                        slackFinish = timescaleArea.RoundToDays(slackFinish, true).Value; 

                        // then convert back to the tzt used for the task bar
                        finish = ScheduleUtilities.ConvertFromUtc(localTimeZoneToken, finish);
                        slackFinish = ScheduleUtilities.ConvertFromUtc(localTimeZoneToken, slackFinish);
                    }

                    // Range from the calculated finish to the end of the free slack. It must use
                    // the same conversions as the slack step in MeasureOverride.
                    DateRange slackRange = new DateRange( finish, slackFinish ); 
                    ItemPosition? position = timescaleArea.GetPosition( slackRange, MinTaskBarExtent, true );

                    if ( position == null )
                    {
                        PanelHelper.ArrangeOutOfView( this._slackPresenter );
                    }
                    else
                    {
                        Rect slackPosition = new Rect( position.Value.Start, finalRect.Y, position.Value.Extent, finalRect.Height );

                        this._slackPresenter.Arrange( slackPosition );

                        barArea = ProjectUtilities.Union( barArea, slackPosition );
                    }
                }
            }

            // if the bar area is empty then simply return the finalRect so that anything positioned
            // relative to the task will still get a valid value
            if ( barArea.IsEmpty == true )
                return finalRect;

            // return the union of the bar and shape areas
            return barArea;
        }
            #endregion // ArrangeOverride
            
            #region MeasureOverride
        /// <summary>
        /// Decides which presenters the task needs, creating or removing each one, and measures
        /// them. It then equalizes the heights of their position info bands and stores the primary
        /// bar's relative position. It returns the bar's desired width together with the largest
        /// height among the presenters.
        /// </summary>
        protected override Size MeasureOverride( Size availableSize )
        {
            GanttTimescaleArea timescaleArea = this.Control;
            IProjectTask task = this.Task;
			ProjectView view = this.View;

			// Used below both for the IsMouseOverRow flags and to decide whether the link handles
			// are shown.
			bool isMouseOverTask = task == timescaleArea.TaskRowUnderMouse;
            TimeZoneToken localTimeZoneToken = timescaleArea.LocalTimeZoneToken;

            Project project = task.Project;
			ProjectSettings settings = project != null ? project.SettingsResolved : null;

            // remove discards the current main bar. hide also prevents a new bar from being
            // created and removes the progress, deadline and slack visuals.
            bool hide = task.IsBarHidden;
            bool remove = hide;
            DateRange? barRange = null;

			var states = this.TaskStates;
			object barHeightProperty = timescaleArea.GetValue( GanttTimescaleArea.TaskBarHeightProperty );

			// a placeholder task without a placeholder start, finish or duration is hidden
			if ( (states & (ProjectTaskStates.PlaceholderStart | ProjectTaskStates.PlaceholderFinish | ProjectTaskStates.PlaceholderDuration | ProjectTaskStates.Placeholder ) ) == ProjectTaskStates.Placeholder )
				hide = remove = true;

            // An existing bar of the wrong kind is discarded here, so the creation block below can
            // make one of the right kind.
            if ( remove == false )
            {
                // Filled by GetPrimaryBarRange. An empty range keeps the bar only when this comes
                // back true.
                bool addedTask;

                barRange = GanttTaskBarGeneratorBase.GetPrimaryBarRange( task, localTimeZoneToken, timescaleArea, out addedTask );

                if ( barRange == null )
                {
                    remove = true;
                }
                else if ( task.IsMilestone )
				{
					// True when the current bar is not a milestone presenter, including when there
					// is no bar, so a milestone bar can be created below.
					remove = this._barPresenter as GanttMilestoneTaskPresenter == null;
				}
				else
				{
					DateRange range = barRange.Value;

                    // An empty range that was not reported as added hides every visual for the
                    // task, not just the main bar.
                    if ( range.IsEmpty && addedTask == false )
                    {
                        remove = true;
                        hide = true;
                    }
					else if (task.IsSummary == true)
					{
						// A summary task keeps its bar only if the current presenter is a summary
						// presenter.
						remove = this._barPresenter as GanttSummaryTaskPresenter == null;
					}
					else if (task.IsSummary == false)
					{
						// A normal task keeps its bar only if the current presenter is a normal
						// presenter.
						remove = this._barPresenter as GanttNormalTaskPresenter == null;
					}
                }
            }
            
        	if ( remove == true )
            {
                // The field is passed by ref so it can be cleared; the null check that follows
                // depends on that.
                this.RemoveElement<GanttTaskPresenterBase>( ref this._barPresenter );
            }

			// A new bar is created only when there is none, the range is known and the task is not
			// hidden. Task is assigned before the bar is added to the elements.
			if (this._barPresenter == null && barRange != null && hide == false)
			{
				if ( task.IsMilestone )
					this._barPresenter = new GanttMilestoneTaskPresenter();
				else if ( task.IsSummary )
					this._barPresenter = new GanttSummaryTaskPresenter( );
				else
					this._barPresenter	= new GanttNormalTaskPresenter( );

				this._barPresenter.Task = task;

				this.AddElement( this._barPresenter );
			}

            Size desired                = new Size();
            Rect middleShapePosition    = Rect.Empty;
            Rect rightShapePosition     = Rect.Empty;
            Rect leftShapePosition      = Rect.Empty;

			// A bar exists only when remove was false or a bar was just created, and either case
			// requires barRange to be non-null, so reading Value here is valid.
			if (this._barPresenter != null)
			{
                DateRange range = barRange.Value;
				ItemPosition? barPosition = timescaleArea.GetPosition( range, MinTaskBarExtent, true );

                // availableSize.Width is narrowed to the bar's extent. The progress presenter is
                // later measured with this same width, while the deadline and slack steps
                // overwrite it with their own extents.
                if (barPosition != null)
				    availableSize.Width = barPosition.Value.Extent;

                this._barPresenter.TaskStates = states;
				this._barPresenter.SetValue( GanttTaskPresenterBase.BarHeightProperty, barHeightProperty );

                // The link drag areas are removed from the allowed areas when links cannot be
                // edited.
                AllowedGanttTaskDragAreaTypes taskDragStates = ProjectUtilities.GetAllowableTaskDragStates( task, this._barPresenter);

				if (this.CanEditLinks == false)
					taskDragStates &= ~( AllowedGanttTaskDragAreaTypes.StartLink | AllowedGanttTaskDragAreaTypes.FinishLink );

				GanttTaskPresenter realPresenter = this._barPresenter as GanttTaskPresenter;

                Visibility linkStartVisibility;
                Visibility linkFinishVisibility;

				// A link handle is Visible when its drag area is allowed and Collapsed otherwise.
				// The next block can override both handles.
				if ((taskDragStates & AllowedGanttTaskDragAreaTypes.StartLink) == AllowedGanttTaskDragAreaTypes.StartLink)
					linkStartVisibility = Visibility.Visible;
				else
					linkStartVisibility = Visibility.Collapsed;

				if ((taskDragStates & AllowedGanttTaskDragAreaTypes.FinishLink) == AllowedGanttTaskDragAreaTypes.FinishLink)
					linkFinishVisibility = Visibility.Visible;
				else
					linkFinishVisibility = Visibility.Collapsed;

                ProjectTask projectTask = task as ProjectTask;
                GanttTaskBarDragManager.DragOperationInfoBase dragInfo = timescaleArea.DragManager.DragInfo;
                bool isSourceTask = dragInfo != null && dragInfo.SourceTask == task;
                // Both handles become Hidden for a task that is not a ProjectTask, for a task that
                // is neither under the mouse nor the drag source, or when dependency lines are
                // turned off. Otherwise, an active link drag sets their visibility.
                if (projectTask == null || (isMouseOverTask == false && isSourceTask == false) || timescaleArea.TaskDependencyLineType == ProjectTaskDependencyLineType.None)
                {
                    linkFinishVisibility = linkStartVisibility = Visibility.Hidden;
                }
                else
                {
                    GanttTaskBarDragManager.TaskLinkDragOperationInfo linkDragInfo = dragInfo as GanttTaskBarDragManager.TaskLinkDragOperationInfo;

                    if (linkDragInfo != null)
                        linkDragInfo.GetLinkVisibility(task, out linkStartVisibility, out linkFinishVisibility);
                }

				realPresenter.ComputedFinishLinkVisibility = linkFinishVisibility;
				realPresenter.ComputedStartLinkVisibility = linkStartVisibility;

				this._barPresenter.AllowedDragAreaTypes = taskDragStates;
				this._barPresenter.IsMouseOverRow = isMouseOverTask;

				// Measured only after all state and link properties are set, so DesiredSize
				// reflects them.
				this._barPresenter.Measure( availableSize );

				desired = this._barPresenter.DesiredSize;

                var positionInfo = this._barPresenter.PositionInfo;

				// Missing position info leaves all three shape rectangles empty, and their union
				// then adds no height below.
				middleShapePosition = positionInfo == null ? Rect.Empty : positionInfo.MiddleBarPosition;
				rightShapePosition	= positionInfo == null ? Rect.Empty : positionInfo.RightShapePosition;

				// Moves the right shape past the bar width. For example, a right shape at X 2 on a
				// bar 40 wide ends up at X 42.
				if (rightShapePosition.IsEmpty == false)
					rightShapePosition.X += availableSize.Width;

				leftShapePosition	= positionInfo == null ? Rect.Empty : positionInfo.LeftShapePosition;
			}

            // Progress is shown only for a visible, non-placeholder, non-milestone task that has a
            // bar, an actual start, and a complete-through value different from that start.
            DateTime? actualStart = task.ActualStart;
            DateTime? completeThrough = task.CompleteThrough;

            // complete through bar
            if ( hide == false && actualStart != null && actualStart != completeThrough && task.IsMilestone == false 
				&& this._barPresenter != null && task.IsPlaceholder == false)
            {
                if ( this._progressPresenter == null )
                {
                    this._progressPresenter = new GanttTaskProgressPresenter();
                    this._progressPresenter.Task = task;
                    this.AddElement( this._progressPresenter );
                }

                // Sets ProgressExtent before Measure, so the presenter knows how much of the bar
                // to shade.
                InitializeProgressPresenter( this._progressPresenter, timescaleArea, localTimeZoneToken, actualStart, completeThrough );
				this._progressPresenter.TaskStates = states;
				this._progressPresenter.SetValue( GanttTaskPresenterBase.BarHeightProperty, barHeightProperty );

				this._progressPresenter.AllowedDragAreaTypes = ProjectUtilities.GetAllowableTaskDragStates( task, this._progressPresenter);
				this._progressPresenter.IsMouseOverRow = isMouseOverTask;

                this._progressPresenter.Measure( availableSize );

                Size progressDesired = this._progressPresenter.DesiredSize;

                // The row's height is the largest desired height among the presenters. Its width
                // stays that of the main bar.
                desired.Height = Math.Max( progressDesired.Height, desired.Height );
            }
            else
            {
                this.RemoveElement<GanttTaskProgressPresenter>( ref this._progressPresenter );
            }

            DateTime? deadline = task.Deadline;

            if ( hide == true || deadline == null )
            {
                this.RemoveElement< GanttTaskDeadlinePresenter >( ref this._deadlinePresenter );
            }
            else
            {
                if ( this._deadlinePresenter == null )
                {
                    this._deadlinePresenter = new GanttTaskDeadlinePresenter();
                    this._deadlinePresenter.Task = task;
                    this.AddElement( this._deadlinePresenter );
                }

                // Same rounding and conversion as the deadline step in ArrangeOverride.
                DateTime? roundedDeadline = timescaleArea.RoundToDays( task.Deadline, true );
                DateTime raw = roundedDeadline.Value;
                DateRange deadlineRange = new DateRange( ScheduleUtilities.ConvertFromUtc( localTimeZoneToken, raw ) );
                ItemPosition? deadlinePosition = timescaleArea.GetPosition( deadlineRange, MinTaskBarExtent, true );

                // The marker is measured at its own extent rather than the bar's width.
                if ( deadlinePosition != null )
                    availableSize.Width = deadlinePosition.Value.Extent;

				this._deadlinePresenter.TaskStates = states;
				this._deadlinePresenter.SetValue( GanttTaskPresenterBase.BarHeightProperty, barHeightProperty );

				this._deadlinePresenter.AllowedDragAreaTypes = ProjectUtilities.GetAllowableTaskDragStates( task, this._deadlinePresenter);
				this._deadlinePresenter.IsMouseOverRow = isMouseOverTask;

                this._deadlinePresenter.Measure( availableSize );

                Size deadlineDesired = this._deadlinePresenter.DesiredSize;

                desired.Height = Math.Max( deadlineDesired.Height, desired.Height );
            }

            // free slack indicator
			ProjectDuration freeSlack = task.FreeSlack;

            // The slack indicator needs positive free slack, a calculated finish, and slack turned
            // on in the timescale area.
            if ( hide == true || freeSlack.Duration.Ticks <= 0 || task.CalculatedFinish == null || timescaleArea.IsSlackVisible == false)
            {
                this.RemoveElement< GanttTaskSlackPresenter >( ref this._slackPresenter );
            }
            else
            {
                if ( this._slackPresenter == null )
                {
                    this._slackPresenter = new GanttTaskSlackPresenter();
                    this._slackPresenter.Task = task;
                    this.AddElement( this._slackPresenter );
                }

                TimeZoneToken calculationTimeZoneToken = project != null ? project.CalculationTimeZoneToken : null;
                TimeZoneToken finishTimeZoneToken = calculationTimeZoneToken;
                DateTime finish = ScheduleUtilities.ConvertFromUtc( finishTimeZoneToken, task.CalculatedFinish.Value );
                // The slack end is computed in calculation time, as in ArrangeOverride, before any
                // rounding or time zone change.
                DateTime slackFinish = project.DateCalculator.Add( finish, task.FreeSlack, task, true, false ).Value;

				// The finish may be calculated in a time zone other than the display
				// time zone so convert the values to utc w/r/t the calculation 
				// token, round them and then convert them w/r/t the local timezone token.
				if (timescaleArea.TaskBarRoundingBehavior != GanttTaskBarRoundingBehavior.Never || calculationTimeZoneToken != localTimeZoneToken)
				{
					finish		= ScheduleUtilities.ConvertToUtc(calculationTimeZoneToken, finish);
					slackFinish = ScheduleUtilities.ConvertToUtc(calculationTimeZoneToken, slackFinish);

					finish			= timescaleArea.RoundToDays( finish, true ).Value; 
					slackFinish		= timescaleArea.RoundToDays( slackFinish, true ).Value; 

					// then convert back to the tzt used for the task bar
					finish			= ScheduleUtilities.ConvertFromUtc(localTimeZoneToken, finish);
					slackFinish		= ScheduleUtilities.ConvertFromUtc(localTimeZoneToken, slackFinish);
				}

                DateRange slackRange = new DateRange( finish, slackFinish );
                ItemPosition? slackPosition = timescaleArea.GetPosition( slackRange, MinTaskBarExtent, true );

                if ( slackPosition != null )
                    availableSize.Width = slackPosition.Value.Extent;

				this._slackPresenter.TaskStates = states;
				this._slackPresenter.SetValue( GanttTaskPresenterBase.BarHeightProperty, barHeightProperty );

				this._slackPresenter.AllowedDragAreaTypes = ProjectUtilities.GetAllowableTaskDragStates( task, this._slackPresenter);
				this._slackPresenter.IsMouseOverRow = isMouseOverTask;

                this._slackPresenter.Measure( availableSize );

                Size slackDesired = this._slackPresenter.DesiredSize;

                desired.Height = Math.Max( slackDesired.Height, desired.Height );
            }

			// Slots for presenters that do not exist hold null, and both loops below skip them.
			var presenters = new GanttTaskPresenterBase[] { this._barPresenter, this._progressPresenter, this._slackPresenter, this._deadlinePresenter };

			// find the largest desired top, bottom and middle heights of the position infos
			double maxTopInfoHeight = 0, maxBottomInfoHeight = 0, maxMiddleInfoHeight = 0;
			// Two passes are used: the first finds the largest top, bottom and middle heights, and
			// the second sets them as minimums on every presenter. For example, a bar top of 4 and
			// a deadline top of 6 give both presenters MinHeightTop 6.
			foreach (var presenter in presenters)
			{
				GanttTaskContentPositionInfo info = presenter != null ? presenter.PositionInfo : null;

				if (info != null)
				{
					maxTopInfoHeight		= Math.Max(info.DesiredHeightTop, maxTopInfoHeight);
					maxBottomInfoHeight		= Math.Max(info.DesiredHeightBottom, maxBottomInfoHeight);
					maxMiddleInfoHeight		= Math.Max(info.DesiredHeightMiddle, maxMiddleInfoHeight);
				}
			}

			// and set the min heights on all of them
			foreach (var presenter in presenters)
			{
				GanttTaskContentPositionInfo info = presenter != null ? presenter.PositionInfo : null;

				if (info != null)
				{
					info.MinHeightTop		= maxTopInfoHeight;
					info.MinHeightBottom	= maxBottomInfoHeight;
					info.MinHeightMiddle	= maxMiddleInfoHeight;
				}
			}


			// then store the relative position of the primary bar
			if (this._barPresenter != null)
			{
				// Without position info, the stored relative position is cleared.
				var positionInfo = this._barPresenter.PositionInfo;

				if (positionInfo == null)
					this.Control.VisibleRowsManager.SetRelativePrimaryBarPosition(this.Task, null);
				else
				{
					// Changing this copy does not change the presenter's own margin.
					Thickness margin = this._barPresenter.Margin;		// get a copy 
					margin.Top		+= maxTopInfoHeight;
					margin.Bottom	+= maxBottomInfoHeight;

					// The generator's MinHeight, minus the vertical margins, never goes below 0.
					double minHeight = Math.Max(this.MinHeight - (margin.Top + margin.Bottom), 0);

					Rect totalPositionInfo = ProjectUtilities.Union(leftShapePosition, ProjectUtilities.Union(middleShapePosition, rightShapePosition));
					
					// adjust them by the min height
					double divvy = Math.Max( Math.Max( maxMiddleInfoHeight, minHeight ) - totalPositionInfo.Height, 0 );
					
					// and divvy up the positions
					margin.Top		+= divvy / 2;
					margin.Bottom	+= ( divvy - divvy / 2);

					this.Control.VisibleRowsManager.SetRelativePrimaryBarPosition(this.Task, new BarPositionInfo(leftShapePosition, middleShapePosition, rightShapePosition, margin));
				}
			}
			else
				this.Control.VisibleRowsManager.SetRelativePrimaryBarPosition(this.Task, null);

            // Stays zero-sized when there is no main bar and none of the other presenters exist.
            return desired;
        }
            #endregion // MeasureOverride

		#region OnSubObjectPropertyChanged
		/// <summary>
		/// A change to any presenter, or to a hooked position info, invalidates measure. When a
		/// presenter's PositionInfo is replaced, extraInfo is unhooked as the old value and the new
		/// one is hooked.
		/// </summary>
		internal override void OnSubObjectPropertyChanged( object dataItem, string property, object extraInfo )
		{
			base.OnSubObjectPropertyChanged(dataItem, property, extraInfo);

			if (dataItem is GanttTaskPresenterBase)
			{
				if (property == "PositionInfo")
				{
					GanttTaskPresenterBase presenter = dataItem as GanttTaskPresenterBase;

					this.UnhookPositionInfo(extraInfo as GanttTaskContentPositionInfo);
					this.HookPositionInfo(presenter.PositionInfo);
				}
				
				// invalidate the measure - the position info may suggest a different height for the row
                this.InvalidateMeasure();
			}
			else if (dataItem is GanttTaskContentPositionInfo)
			{
				// invalidate the measure - the position info may suggest a different height for the row
                this.InvalidateMeasure();
			}
		}
		#endregion // OnSubObjectPropertyChanged

		#region RemoveElement
		/// <summary>
		/// Removes the specified element
		/// </summary>
		protected override void RemoveElement<T>( ref T element )
		{
			// Mirrors AddElement by unhooking a normal presenter's position info before the base
			// removes the element.
			GanttNormalTaskPresenter presenter = element as GanttNormalTaskPresenter;

			if ( presenter != null )
				this.UnhookPositionInfo( presenter.PositionInfo );

			base.RemoveElement<T>( ref element );
		}
		#endregion //RemoveElement

		#region RemoveElements
        /// <summary>
        /// Removes all four presenters, clearing each field.
        /// </summary>
        protected override void RemoveElements()
        {
            this.RemoveElement<GanttTaskPresenterBase>( ref this._barPresenter );
            this.RemoveElement< GanttTaskDeadlinePresenter >( ref this._deadlinePresenter );
            this.RemoveElement< GanttTaskProgressPresenter >( ref this._progressPresenter );
            this.RemoveElement< GanttTaskSlackPresenter >( ref this._slackPresenter );
        }
		#endregion // RemoveElements

        #endregion  // Base class overrides

        #region Methods

            #region Internal

                #region InitializeProgressPresenter

        /// <summary>
        /// Sets the presenter's ProgressExtent to the timescale width from the rounded actual start
        /// to the complete-through date. Complete-through is rounded only when canRoundEndDate is
        /// true. A null complete-through falls back to the start, giving a zero-length range. The
        /// extent is 0 when the range has no position.
        /// </summary>
        internal static void InitializeProgressPresenter( GanttTaskProgressPresenter presenter, GanttTimescaleArea ctrl, 
            TimeZoneToken token, DateTime? actualStart, DateTime? completeThrough, bool canRoundEndDate = true )
        {
            double progressExtent = 0;

            // round the dates to determine which portion of the bar is shaded as in progress
            DateTime start = ctrl.RoundToDays( actualStart, false ).Value;
			DateTime? completeThroughValue = completeThrough;

			if (canRoundEndDate)
				completeThroughValue = ctrl.RoundToDays( completeThrough, true );

            DateRange range = new DateRange( start, completeThroughValue ?? start );
            DateRange displayRange = ScheduleUtilities.ConvertFromUtc( token, range );

            ItemPosition? progressBarPosition = ctrl.GetPosition( displayRange, MinTaskBarExtent, true );

            if ( progressBarPosition != null )
                progressExtent
                    = progressBarPosition.Value.Extent;

            presenter.ProgressExtent = progressExtent;
        } 

                #endregion  // InitializeProgressPresenter
			
                #region HookPositionInfo

		/// <summary>
		/// Registers this generator as a listener on the position info, so its changes arrive at
		/// OnSubObjectPropertyChanged. A null value is ignored.
		/// </summary>
		private void HookPositionInfo( GanttTaskContentPositionInfo position )
		{
			if ( position != null )
				position.AddListener( this, true );
		}
		#endregion // HookPositionInfo

				#region UnhookPositionInfo

		/// <summary>
		/// Counterpart of HookPositionInfo, called before a presenter is removed or its position
		/// info is replaced.
		/// </summary>
		private void UnhookPositionInfo( GanttTaskContentPositionInfo position )
		{
			if ( position != null )
				position.RemoveListener( this );
		}
		#endregion // UnhookPositionInfo

            #endregion  // Internal

        #endregion  // Methods
    }
}
