/*
 * Draws the preview shown while a task bar or a dependency link is dragged in the gantt timescale
 * area. The layer always listens to the area's drag manager; while DragInfo is non-null it also
 * listens to the visible rows manager and the timescale manager, and relevant changes invalidate
 * measure. MeasureOverride chooses the preview: a bar drag creates or reuses a copy of the dragged
 * bar and sizes it, a link drag delegates to a TaskLinkGenerator, and anything else tears both
 * down. ArrangeOverride then places the bar from the drag manager's target date and the task's row
 * position, and lets the link generator arrange itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Contains elements for showing TaskBar and TaskDependency elements are being dragged.
    /// </summary>
    internal class GanttDragLayerGenerator : ElementLayer<TimescaleAreaBase>
    {
        #region Member Variables

        /// <summary>
        /// Mirrors whether the drag manager holds DragInfo; MeasureOverride ignores DragInfo while
        /// this is false.
        /// </summary>
        private bool _isInDrag;
        /// <summary>
        /// The preview bar is either a copy of the source element or a new progress presenter, and
        /// it is held in the view's children. It is null when no bar drag is shown.
        /// </summary>
        private GanttTaskPresenterBase _draggedBarElement;
        /// <summary>
        /// Created lazily on the first link-drag measure and dropped again by RemoveLinkElement.
        /// </summary>
        private TaskLinkGenerator _linkGenerator;
        /// <summary>
        /// One listener serves several subscriptions: the drag manager for the object's lifetime,
        /// and the rows and timescale managers only while dragging.
        /// </summary>
        private PropertyChangeListener<GanttDragLayerGenerator> _itemsListener;
        /// <summary>
        /// Width used for the last Measure of the preview bar; ArrangeOverride reuses it for resize
        /// drags so that arrange matches measure.
        /// </summary>
        private Size _lastBarMeasureSize;

        #endregion //Member Variables

        #region Constructor

        public GanttDragLayerGenerator(GanttTimescaleArea ganttArea, ElementLayerInfo layerInfo)
            : base(ganttArea, new XamlElementLayerView<TimescaleAreaBase>(), layerInfo)
        {
            // Subscribing to the drag manager here is what lets IsInDrag follow DragInfo; Dispose
            // removes this subscription.
            _itemsListener = new PropertyChangeListener<GanttDragLayerGenerator>(this, OnSubObjectPropertyChanged, false);
            ganttArea.DragManager.AddListener(_itemsListener, true);
        }

        #endregion //Constructor	
    
        #region Base Class Overrides

            #region ArrangeOverride

        protected internal override Rect ArrangeOverride(Size finalSize)
        {
            // returnVal starts as the full final rect and only grows to include the bar and link
            // bounds, so the result covers the parent even when nothing is dragged.
            Rect parentFinalBounds = new Rect(0, 0, finalSize.Width, finalSize.Height);
            Rect returnVal = parentFinalBounds;
            if (null != _draggedBarElement)
            {
                bool isArranged = false;
                GanttTimescaleArea ganttArea = this.Gantt;
                IProjectTask task = _draggedBarElement.Task;
                VisibleRowsManager rowsManager = ganttArea.VisibleRowsManager;
                // Null when the task's row is not among the visible rows; the bar is then moved
                // out of view instead of arranged.
                ItemPosition? rowPosition = rowsManager.GetRowPosition(task);
                if (rowPosition.HasValue)
                {
                    var dragManager = ganttArea.DragManager;
                    // Without a target date the bar is not positioned and falls through to
                    // ArrangeOutOfView.
                    if (dragManager.TargetDateTime.HasValue)
                    {
                        var localTzToken = task.Project.CalculationTimeZoneToken;
                        var targetDateTime = dragManager.TargetDateTime;


                        // A bar element is kept only by the bar-drag branch of MeasureOverride;
                        // the other branches remove it, which is why this cast targets the
                        // bar-drag info.
                        var dragInfo = dragManager.DragInfo as GanttTaskBarDragManager.TaskBarDragOperationInfo;
                        var sourceTzToken = dragInfo.LocalTimeZoneToken;
                        var sourceExtent = dragInfo.SourceElementExtent;
                        ItemPosition? barPos;

                        // Each case turns the target date into a horizontal ItemPosition. Example:
                        // for MoveFinishOnly with the target date at x=500 and a source extent of
                        // 120, the bar is placed at 380 with width 120, so its right edge follows
                        // the target.
                        switch (dragInfo.DragTypeInternal)
                        {
                            case GanttTaskBarDragOperation.MoveFinishOnly:
                                barPos = ganttArea.GetPosition(new DateRange(targetDateTime.Value), 0, true);
                                barPos = new ItemPosition(barPos.Value.Start - sourceExtent, sourceExtent);
                                break;
                            // default falls into the MoveStartOnly body: the bar's left edge sits
                            // at the target date and keeps the source width.
                            default:
                            case GanttTaskBarDragOperation.MoveStartOnly:
                                barPos = ganttArea.GetPosition(new DateRange(targetDateTime.Value), 0, true);
                                barPos = new ItemPosition(barPos.Value.Start, sourceExtent);
                                break;
                            // A percent-complete drag does not move the bar; it stays on the
                            // task's own primary range, and only the progress measured inside it
                            // changes.
                            case GanttTaskBarDragOperation.ChangePercentComplete:
                                DateRange? barRange = GanttTaskBarGeneratorBase.GetPrimaryBarRange(task, sourceTzToken, ganttArea);
                                barPos = ganttArea.GetPosition(barRange.Value, 0, true);
                                break;
                            // The left edge comes from the range that runs from the current start
                            // to the target date. The width comes from _lastBarMeasureSize, which
                            // measure computed for that same range.
                            case GanttTaskBarDragOperation.ResizeTask:
                                DateRange? tentativeRange = GanttTaskBarGeneratorBase.GetPrimaryBarRange(task, sourceTzToken, ganttArea);
                                barPos = ganttArea.GetPosition(new DateRange(tentativeRange.Value.Start, targetDateTime.Value), 0, true);
                                barPos = new ItemPosition(barPos.Value.Start, _lastBarMeasureSize.Width);
                                break;
                        }


                        // The vertical placement and height come from the task's row position.
                        Rect finalRect = new Rect(barPos.Value.Start, rowPosition.Value.Start, barPos.Value.Extent, rowPosition.Value.Extent);
                        _draggedBarElement.Arrange(finalRect);
                        returnVal.Union(finalRect);
                        isArranged = true;
                    }
                }

                // The element stays in the view's children and is only placed out of view until a
                // visible row and a target date are both available.
                if (!isArranged)
                    PanelHelper.ArrangeOutOfView(_draggedBarElement);
            }

            if (_linkGenerator != null)
            {
                // Links are arranged against the parent bounds, not the bar rect, and their bounds
                // are unioned into the result.
                Rect linkBounds = _linkGenerator.Arrange(parentFinalBounds);
                returnVal = ProjectUtilities.Union(linkBounds, returnVal);
            }

            return returnVal;
        }

            #endregion //ArrangeOverride

            #region MeasureOverride

        protected internal override Size MeasureOverride(Size availableSize)
        {
            GanttTimescaleArea ganttArea = this.Gantt;
            // Outside a drag, DragInfo is treated as null even if the manager still holds one, so
            // the final branch removes both previews.
            GanttTaskBarDragManager.DragOperationInfoBase dragInfo = this._isInDrag ? ganttArea.DragManager.DragInfo : null;

            // Only one preview type exists at a time: switching to a bar drag drops the link
            // generator, and switching to a link drag drops the bar.
            if (dragInfo is GanttTaskBarDragManager.TaskBarDragOperationInfo)
            {
                this.RemoveLinkElement();
                this.MeasureOverride(dragInfo as GanttTaskBarDragManager.TaskBarDragOperationInfo);
            }
            else if (dragInfo is GanttTaskBarDragManager.TaskLinkDragOperationInfo)
            {
                this.RemoveBarElement();
                this.MeasureOverride(dragInfo as GanttTaskBarDragManager.TaskLinkDragOperationInfo, availableSize);
            }
            else
            {
                this.RemoveBarElement();
                this.RemoveLinkElement();
            }

            // The layer requests no size of its own; all placement happens in ArrangeOverride
            // against the final size.
            return default(Size);
        }

        private void MeasureOverride(GanttTaskBarDragManager.TaskLinkDragOperationInfo dragInfo, Size availableSize)
        {
            GanttTimescaleArea ganttArea = this.Gantt;
            GanttTaskBarDragManager dragManager = ganttArea.DragManager;
            ProjectTaskDependency targetDependency = dragManager.TargetDependency;

            if (_linkGenerator == null)
                _linkGenerator = new TaskLinkGenerator(this);

            // When the drag manager has a target dependency, that dependency is drawn; otherwise a
            // line runs from the source task to the pointer.
            if (targetDependency != null)
            {
                _linkGenerator.Measure(availableSize, ganttArea.TaskDependencyLineType, targetDependency, this.CreateLinkElement);
                return;
            }

            // TargetPoint is in timescale-area coordinates, so it is transformed into the layer's
            // view before the line is measured.
            Point sourcePoint = ganttArea
                .TransformToVisual(this.ToView())
                .Transform(dragManager.TargetPoint);

            // The boolean argument tells the generator whether the drag began on the task's start
            // area.
            _linkGenerator.Measure(
                availableSize,
                ganttArea.TaskDependencyLineType,
                dragInfo.SourceTask as ProjectTask,
                dragInfo.DragType == GanttTaskDependencyDragAreaType.Start,
                sourcePoint, this.CreateLinkElement
            );
        }

        private void MeasureOverride(GanttTaskBarDragManager.TaskBarDragOperationInfo dragInfo)
        {
            GanttTimescaleArea ganttArea = this.Gantt;
            GanttTaskBarDragManager dragManager = ganttArea.DragManager;
            IProjectTask task = dragInfo.SourceTask;
            var barInitialMeasureSize = default(Size);


            // isCloned marks a freshly created preview, which triggers the position-info copy
            // after measuring.
            bool isCloned = false;
            if (null == _draggedBarElement)
            {
                GanttTaskPresenterBase originalElement = dragInfo.SourceElement;
                // InitializeProgressPresenter below receives the preview cast to
                // GanttTaskProgressPresenter. When the source is some other presenter, a new
                // progress presenter is built from the source's task, states and bar height
                // instead of a clone.
                if (dragInfo.DragTypeInternal == GanttTaskBarDragOperation.ChangePercentComplete && !(originalElement is GanttTaskProgressPresenter))
                {
                    
                    _draggedBarElement = new GanttTaskProgressPresenter()
                    {
                        Task = task,
                        TaskStates = originalElement.TaskStates,
                        BarHeight = originalElement.BarHeight,
                    };
                }
                else
                {
                    _draggedBarElement = originalElement.CloneForDragOperation();
                }
                // The preview is excluded from hit testing, shows no adornments and is flagged as
                // a drag preview.
                _draggedBarElement.IsHitTestVisible = false;
                _draggedBarElement.TaskAdornmentVisibility = Visibility.Collapsed;
                _draggedBarElement.IsDragPreview = true;
                // The size starts from the element's last measure size; the switch below replaces
                // only the width, and only for percent and resize drags.
                barInitialMeasureSize = _draggedBarElement.LastMeasureSize;
                this.ToView().Children.Add(_draggedBarElement);
                isCloned = true;
            }
            else
            {
                barInitialMeasureSize = _draggedBarElement.LastMeasureSize;
            }

            switch (dragInfo.DragTypeInternal)
            {
                default:
                    break;

                case GanttTaskBarDragOperation.ChangePercentComplete:

                    // TargetDateTime is in the drag's local time zone and is converted to UTC;
                    // with no target, the task's stored CompleteThrough is used instead.
                    DateTime? actualUtcCompleteThrough = dragManager.TargetDateTime;

                    if (actualUtcCompleteThrough.HasValue)
                        actualUtcCompleteThrough = ScheduleUtilities.ConvertToUtc(dragInfo.LocalTimeZoneToken, actualUtcCompleteThrough.Value);
                    else
                        actualUtcCompleteThrough = task.CompleteThrough;

                    // Progress is drawn from the actual start when known, otherwise from the
                    // calculated start.
                    var dragStart = task.ActualStart ?? task.CalculatedStart;
                    // With neither a target nor a stored completion date there is nothing to draw,
                    // so the preview is removed.
                    if (!actualUtcCompleteThrough.HasValue)
                    {
                        RemoveBarElement();
                    }
                    else
                    {
                        TypeSpecificTaskBarGenerator.InitializeProgressPresenter(_draggedBarElement as GanttTaskProgressPresenter, ganttArea, dragInfo.LocalTimeZoneToken, dragStart, actualUtcCompleteThrough.Value, false);
                        var currRange = GanttTaskBarGeneratorBase.GetPrimaryBarRange(task, dragInfo.LocalTimeZoneToken, ganttArea);
                        // The width becomes the pixel extent of the task's primary range; if that
                        // range or its position is missing, the preview is removed.
                        ItemPosition? itemPosition = (currRange == null) ? null : ganttArea.GetPosition(currRange.Value, 3.0, true);
                        if (itemPosition != null)
                            barInitialMeasureSize.Width = itemPosition.Value.Extent;
                        else
                            RemoveBarElement();
                    }
                    break;

                case GanttTaskBarDragOperation.ResizeTask:

                    // The resize keeps the current start and ends the range at the target date.
                    // Example: a range from day 1 to day 5 dragged to day 8 becomes day 1 to day
                    // 8, and that range's pixel extent becomes the measure width.
                    DateRange? newRange = GanttTaskBarGeneratorBase.GetPrimaryBarRange(task, dragInfo.LocalTimeZoneToken, ganttArea);
                    if (dragManager.TargetDateTime != null)
                    {
                        newRange = new DateRange(newRange.Value.Start, dragManager.TargetDateTime.Value);
                    }
                    ItemPosition? itemPos = (newRange == null)
                        ? null
                        : ganttArea.GetPosition(newRange.Value, 3.0, true);

                    if (itemPos.HasValue)
                        barInitialMeasureSize.Width = itemPos.Value.Extent;
                    else
                        RemoveBarElement();

                    break;
            }

            // RemoveBarElement inside the switch can null the preview, in which case measuring is
            // skipped.
            if (null != _draggedBarElement)
            {
                // Saved before measuring so the resize case in ArrangeOverride uses the same
                // width.
                _lastBarMeasureSize = barInitialMeasureSize;
                _draggedBarElement.Measure(barInitialMeasureSize);

                if(isCloned)
                {
                    // For a new preview only, the source's minimum top, bottom and middle heights
                    // are copied onto the preview's position info after the first Measure. The
                    // preview is then measured again so the copied values apply.
                    GanttTaskContentPositionInfo toCopy = dragInfo.SourceElement.PositionInfo;
                    GanttTaskContentPositionInfo target = _draggedBarElement.PositionInfo;
                    if (toCopy != null && target != null)
                    {
                        target.MinHeightTop = toCopy.MinHeightTop;
                        target.MinHeightBottom = toCopy.MinHeightBottom;
                        target.MinHeightMiddle = toCopy.MinHeightMiddle;

                        _draggedBarElement.Measure(barInitialMeasureSize);
                    }
                }                
            }

        }

        #endregion //MeasureOverride	

        #endregion //Base Class Overrides

        #region Properties

        /// <summary>
        /// The constructor only accepts a GanttTimescaleArea as the view model, so this cast
        /// returns that same object.
        /// </summary>
        private GanttTimescaleArea Gantt
        {
            get { return ViewModel as GanttTimescaleArea; }
        }

        private bool IsInDrag
        {
            get { return _isInDrag; }
            set
            {
                // The setter acts only on a real change, so it never adds the same listener twice.
                if (value != _isInDrag)
                {
                    _isInDrag = value;

                    ISupportPropertyChangeNotifications visibleRowsManager = this.Gantt.VisibleRowsManager;
                    ISupportPropertyChangeNotifications timescaleManager = this.Gantt.TimescaleManager;

                    // While dragging, row changes and visible date range changes must re-measure
                    // the preview; when the drag ends these subscriptions are dropped.
                    if (value)
                    {
                        visibleRowsManager.AddListener(_itemsListener, true);
                        timescaleManager.AddListener(_itemsListener, true);
                    }
                    else
                    {
                        visibleRowsManager.RemoveListener(_itemsListener);
                        timescaleManager.RemoveListener(_itemsListener);
                    }

                    // Entering or leaving a drag reruns measure, which builds or removes the
                    // previews.
                    this.InvalidateMeasure();
                }
            }
        }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Factory handed to the link generator so that every line element it creates is marked as
        /// a drag preview.
        /// </summary>
        private GanttTaskDependencyPresenter CreateLinkElement()
        {
            return new GanttTaskDependencyPresenter()
            {
                IsDragPreview = true
            };
        }

        /// <summary>
        /// Maps notifications to re-measures. DragInfo toggles IsInDrag, TargetDateTime matters
        /// only for bar drags, and TargetDependency and TargetPoint matter only for link drags. A
        /// row's Position, a row-list collection change and VisibleDateRange invalidate in any
        /// drag.
        /// </summary>
        private void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
        {
            if (dataItem is GanttTaskBarDragManager)
            {
                GanttTaskBarDragManager dragManager = dataItem as GanttTaskBarDragManager;
                switch (propertyName)
                {
                    case "DragInfo":
                        this.IsInDrag = null != dragManager.DragInfo;
                        break;

                    case "TargetDateTime":
                        if (dragManager.DragInfo is GanttTaskBarDragManager.TaskBarDragOperationInfo)
                            this.InvalidateMeasure();
                        break;
                    case "TargetDependency":
                    case "TargetPoint":
                        if (dragManager.DragInfo is GanttTaskBarDragManager.TaskLinkDragOperationInfo)
                            this.InvalidateMeasure();
                        break;
                }
            }
            else if (dataItem is GanttRow)
            {
                switch (propertyName)
                {
                    case "Position":
                        this.InvalidateMeasure();
                        break;
                }
            }
            else if (dataItem is System.Collections.Generic.IList<GanttRow>)
            {
                // For the row list, only collection-change notifications count; other
                // notifications from it are ignored.
                if (extraInfo is NotifyCollectionChangedEventArgs)
                    this.InvalidateMeasure();
            }
            else if (dataItem is TimescaleManager)
            {
                switch (propertyName)
                {
                    case "VisibleDateRange":
                        this.InvalidateMeasure();
                        break;
                }
            }
        }
        /// <summary>
        /// Owner-first form that forwards to the instance handler, matching the owner-typed
        /// listener built in the constructor.
        /// </summary>
        private static void OnSubObjectPropertyChanged(GanttDragLayerGenerator owner, object dataItem, string propertyName, object extraInfo)
        {
            owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
        }

        private void RemoveBarElement()
        {
            // Does nothing when no preview exists; otherwise the field is cleared and the element
            // leaves the view's children.
            GanttTaskPresenterBase bar = _draggedBarElement;
            if (null != bar)
            {
                _draggedBarElement = null;
                this.ToView().Children.Remove(bar);
            }
        }

        private void RemoveLinkElement()
        {
            TaskLinkGenerator linkGenerator = _linkGenerator;

            if (null != linkGenerator)
            {
                // The field is cleared so the next link drag builds a new generator; the old one
                // is then told it was removed.
                _linkGenerator = null;

                linkGenerator.OnRemoved();
            }
        }
        #endregion //Methods

        #region Base class Override
        public override void Dispose()
        {
            // Removing the drag manager listener stops DragInfo notifications. Setting IsInDrag to
            // false then detaches the rows and timescale listeners if a drag was active.
            this.Gantt.DragManager.RemoveListener(_itemsListener);
            this.IsInDrag = false;
            base.Dispose();
        }
        #endregion
    }
}
