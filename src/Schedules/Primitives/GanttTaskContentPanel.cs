/*
 * Lays out a task bar: a left and a right end shape plus any number of other children, called
 * adorners, which sit inside, beside, above or below the bar. MeasureOverride measures every child
 * and records the widest side adorners and tallest top and bottom adorners in _adornerExtents. It
 * also publishes the shape rectangles, the middle bar rectangle and the per-band desired heights
 * to a GanttTaskContentPositionInfo. ArrangeOverride reads those extents back, raises the top and
 * bottom bands to the minimum heights held in the same position info, then places the shapes first
 * and the adorners relative to them, so arrange depends on a prior measure. The shapes also live
 * in Children and are skipped in both adorner loops. MinHeight changes on the position info re-run
 * only arrange, while location, bar height and shape changes re-run measure.
 */
using Infragistics.Controls.Schedules.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A panel used to position task bar shapes around a task bar in the <see cref="XamGantt"/> control.
	/// </summary>
	public class GanttTaskContentPanel : Panel
	{
		#region Member Variables

		/// <summary>
		/// Widest Left and Right adorner widths and tallest Top and Bottom adorner heights from the
		/// last measure pass; ArrangeOverride reads this instead of recomputing it.
		/// </summary>
		private Thickness _adornerExtents;
		/// <summary>
		/// Routes change notifications from _positionInfo back to this panel's
		/// OnSubObjectPropertyChanged.
		/// </summary>
		private PropertyChangeListener<GanttTaskContentPanel> _listener;
		/// <summary>
		/// Written at the end of each MeasureOverride, and its MinHeightTop and MinHeightBottom are
		/// read by ArrangeOverride; other code reaches it through PositionInfo.
		/// </summary>
		private GanttTaskContentPositionInfo _positionInfo;

		#endregion // Member Variables

		#region Constructor

		/// <summary>
		/// Creates an instance of <see cref="GanttTaskContentPanel"/>.
		/// </summary>
		public GanttTaskContentPanel()
		{
			_listener = new PropertyChangeListener<GanttTaskContentPanel>(this, OnSubObjectPropertyChanged, false);
			_positionInfo = new GanttTaskContentPositionInfo();
			// Once the listener is registered, any code that sets a MinHeight value on the
			// position info makes this panel re-arrange.
			_positionInfo.AddListener(_listener, false);
		}

		#endregion // Constructor

		#region Base class overrides

		#region ArrangeOverride

        /// <summary>
        /// See <see cref="FrameworkElement.ArrangeOverride(Size)"/> for details.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Works on a copy of the measured extents and raises only top and bottom to the
            // position info's minimums, so a band can be taller than any adorner in it; e.g. a
            // measured Top of 0 with MinHeightTop 8 gives a top band of 8.
            Thickness adornerExtents = _adornerExtents;
            adornerExtents.Bottom = Math.Max(adornerExtents.Bottom, _positionInfo.MinHeightBottom);
            adornerExtents.Top = Math.Max(adornerExtents.Top, _positionInfo.MinHeightTop);

            // The middle area is whatever height remains after both bands, clamped at 0; e.g. a
            // height of 30 with top 8 and bottom 6 leaves 16.
            double middleAreaHeight = Math.Max(finalSize.Height - (adornerExtents.Top + adornerExtents.Bottom), 0);

            // The bar fills the middle area unless BarHeight is finite; NaN or infinity falls back
            // to the middle area height, while the default of 12 overrides it.
            double barHeight = middleAreaHeight;
            double designatedBarHeight = this.BarHeight;

            if (!double.IsNaN(designatedBarHeight) && !double.IsInfinity(designatedBarHeight))
                barHeight = designatedBarHeight;

            // Centres the bar vertically in the middle area; e.g. middle 16 and bar 12 gives an
            // offset of 2, so the bar's top lands at 8 + 2 = 10. A bar taller than the area gives
            // a negative offset and overflows equally above and below.
            double barOffsetY = (middleAreaHeight - barHeight) / 2.0;

            FrameworkElement leftShape = this.LeftShape;
            FrameworkElement rightShape = this.RightShape;

            // The horizontal span left for default adorners after any InsideEdgeReserveSpace
            // shapes take their width out of it.
            Rect occupiedSpace = new Rect(0, 0, finalSize.Width, finalSize.Height);
            // Union of the visible shape rectangles, used to anchor side, top and bottom adorners;
            // it stays Empty when no shape is visible.
            Rect middleBarRect = Rect.Empty;

            // A non-empty middle bar rectangle is produced by measure only when a default adorner
            // existed; in that case top and bottom adorners stay centred on the full panel width.
            bool specialMiddleBarPosition = !_positionInfo.MiddleBarPosition.IsEmpty;

            if (leftShape != null)
            {
                // The left shape starts at x = 0 at the bar's vertical slot with its desired
                // width; InsideEdge keeps that position.
                Rect leftRect = new Rect(
                    0,
                    adornerExtents.Top + barOffsetY,
                    leftShape.DesiredSize.Width,
                    barHeight);

                switch (this.LeftShapeAlignment)
                {
                    case GanttTaskBarShapeAlignment.InsideEdge:
                        // Already the default value.
                        break;
                    // OutsideEdge puts the shape wholly left of the panel's origin.
                    case GanttTaskBarShapeAlignment.OutsideEdge:
                        leftRect.X = -leftShape.DesiredSize.Width;
                        break;
                    // OverEdge straddles the left edge; e.g. a width of 10 gives X = -5.
                    case GanttTaskBarShapeAlignment.OverEdge:
                        leftRect.X = -leftShape.DesiredSize.Width / 2.0;
                        break;
                    // Reserving space shifts occupiedSpace right and narrows it; e.g. a width of
                    // 100 with a 10 wide shape leaves X 10 and Width 90. The Right edge stays at
                    // 100 unless the width clamps at 0.
                    case GanttTaskBarShapeAlignment.InsideEdgeReserveSpace:
                        occupiedSpace.X += leftRect.Width;
                        occupiedSpace.Width = Math.Max(occupiedSpace.Width - leftRect.Width, 0.0);
                        break;
                }

                // Shapes are arranged even when collapsed, but only visible ones extend
                // middleBarRect.
                leftShape.Arrange(leftRect);

                if (leftShape.Visibility != Visibility.Collapsed)
                    middleBarRect = ProjectUtilities.Union(middleBarRect, leftRect);
            }

            if (rightShape != null)
            {
                Rect rightRect = new Rect(
                    0,
                    adornerExtents.Top + barOffsetY,
                    rightShape.DesiredSize.Width,
                    barHeight);

                // Right positions are measured from occupiedSpace.Right; with a width of 100 and a
                // 10 wide shape, InsideEdge gives X 90, OverEdge 95 and OutsideEdge 100.
                switch (this.RightShapeAlignment)
                {
                    case GanttTaskBarShapeAlignment.InsideEdge:
                        rightRect.X = (occupiedSpace.Right - rightShape.DesiredSize.Width);
                        break;
                    case GanttTaskBarShapeAlignment.OverEdge:
                        rightRect.X = (occupiedSpace.Right - rightShape.DesiredSize.Width / 2);
                        break;
                    case GanttTaskBarShapeAlignment.OutsideEdge:
                        rightRect.X = occupiedSpace.Right;
                        break;
                    // Narrows occupiedSpace from the right so default adorners stop where the
                    // right shape begins.
                    case GanttTaskBarShapeAlignment.InsideEdgeReserveSpace:
                        rightRect.X = (occupiedSpace.Right - rightShape.DesiredSize.Width);
                        occupiedSpace.Width = Math.Max(occupiedSpace.Width - rightRect.Width, 0.0);
                        break;
                }

                rightShape.Arrange(rightRect);

                if (rightShape.Visibility != Visibility.Collapsed)
                    middleBarRect = ProjectUtilities.Union(middleBarRect, rightRect);
            }

            // Every child other than the two shapes is an adorner; the shapes are in Children too
            // because OnShapePropertyChanged adds them.
            foreach (UIElement adorner in this.Children)
            {
                if (adorner == leftShape || adorner == rightShape)
                    continue;

                GanttTaskBarAdornerLocation? location = GetAdornerLocation(adorner);
                Rect arrangeRect;
                // An adorner with no location is a default adorner: it spans occupiedSpace
                // horizontally and takes the bar's vertical slot and height.
                if (location == null)
                {
                    arrangeRect = new Rect(occupiedSpace.X, adornerExtents.Top + barOffsetY, occupiedSpace.Width, barHeight);
                }
                else
                {
                    switch (location)
                    {
                        // Inside adorners cover the whole middle area across the full width,
                        // ignoring bar height and reserved space, so they stack on one another.
                        case GanttTaskBarAdornerLocation.Inside:
                            arrangeRect = new Rect(0, adornerExtents.Top, finalSize.Width, middleAreaHeight);
                            break;
                        // Placed in a band of the measured Left width just left of x = 0, then
                        // shifted by the union's X so it sits left of the leftmost visible shape;
                        // e.g. width 20 beside a 10 wide OverEdge shape gives X = -20 + -5 = -25.
                        case GanttTaskBarAdornerLocation.Left:
                            arrangeRect = new Rect(
                                -adornerExtents.Left,
                                adornerExtents.Top,
                                adornerExtents.Left,
                                middleAreaHeight);

                            if (!middleBarRect.IsEmpty)
                                arrangeRect.X += middleBarRect.X;
                            break;
                        // Right, and any value not matched above, sits just past the panel's right
                        // edge, or just past the rightmost visible shape when there is one.
                        case GanttTaskBarAdornerLocation.Right:
                        default:
                            arrangeRect = new Rect(
                                finalSize.Width,
                                adornerExtents.Top,
                                adornerExtents.Right,
                                middleAreaHeight);

                            if (!middleBarRect.IsEmpty)
                                arrangeRect.X = middleBarRect.Right;
                            break;
                        // Top adorners are centred across the panel in the top band; without a
                        // measured middle bar they centre over the shapes' union instead. E.g. a
                        // union from -5 to 105 and a 30 wide adorner gives X = -5 + (110 - 30) / 2
                        // = 35.
                        case GanttTaskBarAdornerLocation.Top:
                            arrangeRect = new Rect(
                                (finalSize.Width - adorner.DesiredSize.Width) / 2,
                                0,
                                adorner.DesiredSize.Width,
                                adornerExtents.Top);

                            if (!specialMiddleBarPosition && !middleBarRect.IsEmpty)
                                arrangeRect.X = middleBarRect.X + (middleBarRect.Width - arrangeRect.Width) / 2;
                            break;
                        // Bottom adorners follow the Top rule but sit in the band starting at
                        // finalSize.Height minus the bottom extent.
                        case GanttTaskBarAdornerLocation.Bottom:
                            arrangeRect = new Rect(
                                (finalSize.Width - adorner.DesiredSize.Width) / 2,
                                finalSize.Height - adornerExtents.Bottom,
                                adorner.DesiredSize.Width,
                                adornerExtents.Bottom);

                            if (!specialMiddleBarPosition && !middleBarRect.IsEmpty)
                                arrangeRect.X = middleBarRect.X + (middleBarRect.Width - arrangeRect.Width) / 2;
                            break;
                    }
                }

                adorner.Arrange(arrangeRect);
            }

            // Returns the full final size; children placed at negative X or past the width draw
            // outside the panel's bounds.
            return finalSize;
        }
		#endregion // ArrangeOverride

        #region MeasureOverride

        /// <summary>
        /// See <see cref="FrameworkElement.MeasureOverride(Size)"/> for details.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Reserved space for the shapes on the left and right.
            double leftMeasuredWidth = 0.0;
            // Both reserved widths stay 0 except for InsideEdgeReserveSpace shapes, and they are
            // added to the desired width at the end.
            double rightMeasuredWidth = 0.0;
            // Content size before the top and bottom bands are added.
            Size extents = new Size();
            double designatedBarHeight = this.BarHeight;

            FrameworkElement leftShape = this.LeftShape;
            FrameworkElement rightShape = this.RightShape;

            // These three values become the DesiredHeight values on the position info.
            double maxTopHeight = 0, // The max height of those adorners placed at the top.
                maxMiddleHeight = 0, // The max height of those adorners placed in the middle or no specific placement.
                maxBottomHeight = 0; // The max height of those adorners placed at the bottom.

            // Shape rectangles hold X relative to their own edge and get their height only after
            // all children are measured; a missing or collapsed shape leaves its rectangle Empty.
            Rect leftRect = Rect.Empty;
            Rect rightRect = Rect.Empty;
            Rect middleBarRect = Rect.Empty;

            if (leftShape != null)
            {
                // Shapes get unlimited width and BarHeight as their height limit.
                leftShape.Measure(new Size(double.PositiveInfinity, designatedBarHeight));

                // Collapsed shapes are measured but add no rectangle and no height.
                if (leftShape.Visibility != Visibility.Collapsed)
                {
                    Size leftDesiredSize = leftShape.DesiredSize;

                    switch (this.LeftShapeAlignment)
                    {
                        // Left shape X relative to the left edge: 0 for both inside modes, -width
                        // for OutsideEdge, and -width/2 for OverEdge.
                        case GanttTaskBarShapeAlignment.InsideEdge:
                            leftRect = new Rect(0, 0, leftDesiredSize.Width, 0);
                            break;
                        case GanttTaskBarShapeAlignment.InsideEdgeReserveSpace:
                            leftRect = new Rect(0, 0, leftDesiredSize.Width, 0);
                            leftMeasuredWidth = leftDesiredSize.Width;
                            // Reserving width narrows availableSize, so adorners measured later
                            // get less room; e.g. 100 becomes 90 for a 10 wide shape.
                            availableSize.Width = Math.Max(availableSize.Width - leftDesiredSize.Width, 0);
                            break;
                        case GanttTaskBarShapeAlignment.OutsideEdge:
                            leftRect = new Rect(-leftDesiredSize.Width, 0, leftDesiredSize.Width, 0);
                            break;
                        case GanttTaskBarShapeAlignment.OverEdge:
                            double xOffset = leftDesiredSize.Width / 2;
                            leftRect = new Rect(-xOffset, 0, leftDesiredSize.Width, 0);
                            break;
                    }

                    // A visible shape's height counts toward both the middle band and the content
                    // height.
                    maxMiddleHeight = Math.Max(leftDesiredSize.Height, maxMiddleHeight);
                    extents.Height = Math.Max(leftDesiredSize.Height, extents.Height);
                }
            }

            if (rightShape != null)
            {
                rightShape.Measure(new Size(double.PositiveInfinity, designatedBarHeight));

                if (rightShape.Visibility != Visibility.Collapsed)
                {
                    Size rightDesiredSize = rightShape.DesiredSize;

                    // Right shape X relative to the right edge: -width for both inside modes, 0
                    // for OutsideEdge, and -width/2 for OverEdge.
                    switch (this.RightShapeAlignment)
                    {
                        case GanttTaskBarShapeAlignment.InsideEdge:
                            rightRect = new Rect(-rightDesiredSize.Width, 0, rightDesiredSize.Width, 0);
                            break;
                        case GanttTaskBarShapeAlignment.InsideEdgeReserveSpace:
                            rightRect = new Rect(-rightDesiredSize.Width, 0, rightDesiredSize.Width, 0);
                            rightMeasuredWidth = rightDesiredSize.Width;
                            availableSize.Width = Math.Max(availableSize.Width - rightDesiredSize.Width, 0);
                            break;
                        case GanttTaskBarShapeAlignment.OutsideEdge:
                            rightRect = new Rect(0, 0, rightDesiredSize.Width, 0);
                            break;
                        case GanttTaskBarShapeAlignment.OverEdge:
                            double xOffset = rightDesiredSize.Width / 2;
                            rightRect = new Rect(-xOffset, 0, rightDesiredSize.Width, 0);
                            break;
                    }
                   
                    maxMiddleHeight = Math.Max(rightDesiredSize.Height, maxMiddleHeight);
                    extents.Height = Math.Max(rightDesiredSize.Height, extents.Height);
                }
            }

            // Side, top and bottom adorners get unlimited width and the available height, so their
            // own desired width decides how far they reach outside the bar.
            Size versionOfSizeThatAllowsShapesOnLeftAndRightSideToClipOntoParentsExtents = new Size(double.PositiveInfinity, availableSize.Height);

            Thickness adornerExtents = new Thickness();

            // Set once any visible child has no location; it gates the BarHeight floor and the
            // middle bar rectangle below.
            bool hadDefaultAdorner = false;

            // if known, constrain the height of the whole content area.
            Size measuringSize = availableSize;
            // When BarHeight is not NaN, default adorners are measured with it as their height
            // limit.
            if (!double.IsNaN(designatedBarHeight))
                measuringSize.Height = designatedBarHeight;

            // The shapes were measured above and are skipped here.
            foreach (UIElement adorner in this.Children)
            {
                if (adorner == leftShape || adorner == rightShape)
                    continue;

                GanttTaskBarAdornerLocation? location = GetAdornerLocation(adorner);
                if (location == null)
                {
                    // If there is a custom height for the bar height, 
                    // we don't want to allow the default adorners to influnce the desired height because the value for designated bar height
                    // and available size height are essentially the same as is.
                    adorner.Measure(measuringSize);
                }
                else
                {
                    // Inside adorners get the available size, already narrowed by reserved shape
                    // widths.
                    if (location == GanttTaskBarAdornerLocation.Inside)
                    {
                        // Allow inside adorners to measure themselves at the available size
                        // as they are meant to sit right on top of each other.
                        adorner.Measure(availableSize);
                    }
                    else
                    {
                        // Allow height to vary based on desired height.
                        adorner.Measure(versionOfSizeThatAllowsShapesOnLeftAndRightSideToClipOntoParentsExtents);
                    }
                }

                Visibility visibility = adorner.Visibility;

                // Collapsed adorners are still measured but add nothing to any extent.
                if (visibility == Visibility.Collapsed)
                    continue;

                Size adornerDesiredSize = adorner.DesiredSize;

                if (location == null)
                {
                    // A default adorner sets the content width and height and the middle band
                    // height.
                    hadDefaultAdorner = true;

                    extents.Width = Math.Max(adornerDesiredSize.Width, extents.Width);
                    extents.Height = Math.Max(adornerDesiredSize.Height, extents.Height);

                    maxMiddleHeight = Math.Max(adornerDesiredSize.Height, maxMiddleHeight);
                }
                else
                {
                    switch (location)
                    {
                        case GanttTaskBarAdornerLocation.Inside:
                            maxMiddleHeight = Math.Max(adornerDesiredSize.Height, maxMiddleHeight);
                            break;
                        case GanttTaskBarAdornerLocation.Left:
                            // Left and Right adorners widen their side extent and add their height
                            // to the middle band, but their width never enters the desired width
                            // because they are placed outside the panel.
                            adornerExtents.Left = Math.Max(adornerDesiredSize.Width, adornerExtents.Left);

                            maxMiddleHeight = Math.Max(adornerDesiredSize.Height, maxMiddleHeight);
                            break;
                        case GanttTaskBarAdornerLocation.Right:
                            adornerExtents.Right = Math.Max(adornerDesiredSize.Width, adornerExtents.Right);

                            maxMiddleHeight = Math.Max(adornerDesiredSize.Height, maxMiddleHeight);
                            break;
                        case GanttTaskBarAdornerLocation.Top:
                            // Top and Bottom heights feed both the band extents and the published
                            // desired heights, which hold the same maximum.
                            maxTopHeight = Math.Max(adornerDesiredSize.Height, maxTopHeight);
                            adornerExtents.Top = Math.Max(adornerDesiredSize.Height, adornerExtents.Top);
                            break;
                        case GanttTaskBarAdornerLocation.Bottom:
                            maxBottomHeight = Math.Max(adornerDesiredSize.Height, maxBottomHeight);
                            adornerExtents.Bottom = Math.Max(adornerDesiredSize.Height, adornerExtents.Bottom);
                            break;
                    }
                }
            }

            // We need to let the designated bar height continue to guide the desired height of the middle area
            if (hadDefaultAdorner && !double.IsNaN(designatedBarHeight))
            {
                // With a default adorner and a BarHeight that is not NaN, the content and middle
                // heights are at least the bar height.
                extents.Height = Math.Max(designatedBarHeight, extents.Height);
                maxMiddleHeight = Math.Max(designatedBarHeight, maxMiddleHeight);
            }

            // The middle bar rectangle starts after the left reserved width and uses the content
            // height; it stays Empty without a default adorner, which in arrange switches top and
            // bottom adorners back to centring over the shapes.
            if (hadDefaultAdorner)
                middleBarRect = new Rect(leftMeasuredWidth, 0, Math.Max(availableSize.Width - (leftMeasuredWidth + rightMeasuredWidth), 0), extents.Height);

            // Need to make sure all desired heights take the desired bar height under account.
            if (!leftRect.IsEmpty)
                leftRect.Height = Math.Max(extents.Height, leftRect.Height);
            if (!rightRect.IsEmpty)
                rightRect.Height = Math.Max(extents.Height, rightRect.Height);

            // The content height is at least the tallest middle item and, when BarHeight is
            // finite, at least BarHeight as well.
            extents.Height = Math.Max(maxMiddleHeight, extents.Height);
            if (!double.IsNaN(designatedBarHeight) && !double.IsInfinity(designatedBarHeight))
            {
                extents.Height = Math.Max(designatedBarHeight, extents.Height);
            }

            // Stored before the bands are added so ArrangeOverride can split the final height back
            // into top, middle and bottom.
            _adornerExtents = adornerExtents;

            // E.g. content 12 with bands of 8 and 6 gives a desired height of 26; the width is the
            // widest default adorner plus the reserved shape widths.
            extents.Height += adornerExtents.Top + adornerExtents.Bottom;
            extents.Width += leftMeasuredWidth + rightMeasuredWidth;

            // Publishes the results; the panel's own listener reacts only to MinHeight names, so
            // these writes do not start another layout pass here.
            _positionInfo.LeftShapePosition = leftRect;
            _positionInfo.RightShapePosition = rightRect;
            _positionInfo.MiddleBarPosition = middleBarRect;

            _positionInfo.DesiredHeightBottom = maxBottomHeight;
            _positionInfo.DesiredHeightTop = maxTopHeight;
            _positionInfo.DesiredHeightMiddle = maxMiddleHeight;

            return extents;
        }
        #endregion // MeasureOverride

        #endregion // Base class overrides

        #region AdornerLocation Attached Property

		/// <summary>
		/// Identifies the <see cref="AdornerLocation"/> attached dependency property.
		/// </summary>
        public static readonly DependencyProperty AdornerLocationProperty = DependencyPropertyUtilities.RegisterAttached("AdornerLocation",
            typeof(GanttTaskBarAdornerLocation?),
            typeof(GanttTaskContentPanel),
            DependencyPropertyUtilities.CreateMetadata(
            (GanttTaskBarAdornerLocation?)null, OnAdornerLocationChanged));

		/// <summary>
		/// Gets the value of the <see cref="AdornerLocation"/> attached property for a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="d">The object to get the property value from.</param>
		/// <returns>The value of the AdornerLocation property.</returns>
        public static GanttTaskBarAdornerLocation? GetAdornerLocation(DependencyObject d)
        {
            // A null location marks a default adorner, which both layout passes treat as the bar
            // itself.
            return (GanttTaskBarAdornerLocation?)d.GetValue(AdornerLocationProperty);
        }

		/// <summary>
		/// Sets the value of the AdornerLocation attached property to a specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="d">The object to set the property value on.</param>
		/// <param name="value"></param>
        public static void SetAdornerLocation(DependencyObject d, GanttTaskBarAdornerLocation? value)
        {
            d.SetValue(AdornerLocationProperty, value);
        }

        private static void OnAdornerLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            // Only re-measures when the element's direct visual parent is a GanttTaskContentPanel;
            // otherwise the change has no effect here.
            GanttTaskContentPanel panel = element != null ? VisualTreeHelper.GetParent(element) as GanttTaskContentPanel : null;
            if (panel != null)
                panel.InvalidateMeasure();
        }

        #endregion // AdornerLocation Attached Property

        #region BarHeight Property

		/// <summary>
		/// Identifies the <see cref="BarHeight"/> dependency property.
		/// </summary>
        public static readonly DependencyProperty BarHeightProperty = DependencyPropertyUtilities.Register("BarHeight",
            typeof(double),
            typeof(GanttTaskContentPanel),
            DependencyPropertyUtilities.CreateMetadata(
            12.0, OnBarHeightChanged));

		/// <summary>
		/// Gets or sets the height of the task bar.
		/// </summary>
		/// <remarks>Explicitly sets a height for the task bar regardless of the amount of space allocated to the panel.</remarks>
        public double BarHeight
        {
            get { return (double)this.GetValue(BarHeightProperty); }
            set { this.SetValue(BarHeightProperty, value); }
        }

        private static void OnBarHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GanttTaskContentPanel ctrl = (GanttTaskContentPanel)d;
            // Bar height feeds both passes, so a change re-measures.
            ctrl.InvalidateMeasure();
        }

        #endregion // BarHeight Property

        #region LeftShape Property

		/// <summary>
		/// Identifies the <see cref="LeftShape"/> dependency property.
		/// </summary>
        public static readonly DependencyProperty LeftShapeProperty = DependencyPropertyUtilities.Register("LeftShape",
            typeof(FrameworkElement),
            typeof(GanttTaskContentPanel),
            DependencyPropertyUtilities.CreateMetadata(
            null, OnShapePropertyChanged));

		/// <summary>
		/// Gets or sets the framework element that will be displayed on the left side of a task bar.
		/// </summary>
        public FrameworkElement LeftShape
        {
            get { return (FrameworkElement)this.GetValue(LeftShapeProperty); }
            set { this.SetValue(LeftShapeProperty, value); }
        }

        #endregion // LeftShape Property

        #region LeftShapeAlignment Property

		/// <summary>
		/// Identifies the <see cref="LeftShapeAlignment"/> dependency property.
		/// </summary>
        public static readonly DependencyProperty LeftShapeAlignmentProperty = DependencyPropertyUtilities.Register("LeftShapeAlignment",
            typeof(GanttTaskBarShapeAlignment),
            typeof(GanttTaskContentPanel),
            DependencyPropertyUtilities.CreateMetadata(
            GanttTaskBarShapeAlignment.OverEdge, OnShapePropertyChanged));

		/// <summary>
		/// Gets or sets the alignment of the left shape.
		/// </summary>
        public GanttTaskBarShapeAlignment LeftShapeAlignment
        {
            get { return (GanttTaskBarShapeAlignment)this.GetValue(LeftShapeAlignmentProperty); }
            set { this.SetValue(LeftShapeAlignmentProperty, value); }
        }

        #endregion // LeftShapeAlignment Property

        #region RightShape Property

		/// <summary>
		/// Identifies the <see cref="RightShape"/> dependency property.
		/// </summary>
        public static readonly DependencyProperty RightShapeProperty = DependencyPropertyUtilities.Register("RightShape",
            typeof(FrameworkElement),
            typeof(GanttTaskContentPanel),
            DependencyPropertyUtilities.CreateMetadata(
            null, OnShapePropertyChanged));

		/// <summary>
		/// Gets or sets the framework element that will be displayed on the right side of a task bar.
		/// </summary>
        public FrameworkElement RightShape
        {
            get { return (FrameworkElement)this.GetValue(RightShapeProperty); }
            set { this.SetValue(RightShapeProperty, value); }
        }

        #endregion // RightShape Property

        #region RightShapeAlignment Property

		/// <summary>
		/// Identifies the <see cref="RightShapeAlignment"/> dependency property.
		/// </summary>
        public static readonly DependencyProperty RightShapeAlignmentProperty = DependencyPropertyUtilities.Register("RightShapeAlignment",
            typeof(GanttTaskBarShapeAlignment),
            typeof(GanttTaskContentPanel),
            DependencyPropertyUtilities.CreateMetadata(
            GanttTaskBarShapeAlignment.OverEdge, OnShapePropertyChanged));

		/// <summary>
		/// Gets or sets the alignment of the right shape.
		/// </summary>
        public GanttTaskBarShapeAlignment RightShapeAlignment
        {
            get { return (GanttTaskBarShapeAlignment)this.GetValue(RightShapeAlignmentProperty); }
            set { this.SetValue(RightShapeAlignmentProperty, value); }
        }

		#region Property Change Handler Registration
		/// <summary>
		/// Shared by both shape properties and both alignment properties.
		/// </summary>
		private static void OnShapePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GanttTaskContentPanel panel = (GanttTaskContentPanel)d;

            // The shape elements are kept as children of the panel, the old one removed and the
            // new one added, so they take part in layout and rendering; an alignment change skips
            // this step.
            if (e.Property == GanttTaskContentPanel.LeftShapeProperty || e.Property == GanttTaskContentPanel.RightShapeProperty)
            {
                if (e.OldValue != null)
                    panel.Children.Remove(e.OldValue as UIElement);

                if (e.NewValue != null)
                    panel.Children.Add(e.NewValue as UIElement);
            }

            // Every shape or alignment change alters measured widths and rectangles, so a full
            // re-measure is needed.
            panel.InvalidateMeasure();
        }
		#endregion

        #endregion // RightShapeAlignment Property

		#region Sub Object Property Change Handlers
		/// <summary>
		/// Only MinHeight changes on this panel's own position info matter, and arrange alone reads
		/// the minimums, so re-arranging is enough; other property names are ignored.
		/// </summary>
		private void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
        {
			var positionInfo = this._positionInfo;

			if (dataItem == positionInfo)
			{
				switch (propertyName)
				{
                    case "MinHeightTop":
                    case "MinHeightBottom":
                    case "MinHeightMiddle":
						this.InvalidateArrange();
						break;
				}
			}
        }

		/// <summary>
		/// Static adapter handed to the listener, forwarding to the instance handler.
		/// </summary>
		private static void OnSubObjectPropertyChanged(GanttTaskContentPanel owner, object dataItem, string propertyName, object extraInfo)
		{
			owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
        }
		#endregion // Sub Object Property Change Handlers

		#region PositionInfo
		/// <summary>
		/// Exposes the position info to XamGantt
		/// </summary>
		internal GanttTaskContentPositionInfo PositionInfo
		{
			// Gives other code the live object that measure writes to and arrange reads minimums
			// from.
			get { return _positionInfo; }
		}
		#endregion // PositionInfo
    }

	#region GanttTaskContentPositionInfo

	/// <summary>
	/// Holds the measured positions and desired heights of the parts of a task bar.
	/// </summary>
	internal class GanttTaskContentPositionInfo : PropertyChangeNotifierExtended
	{
		#region Member Variables

        /// <summary>
        /// Shape rectangles hold X relative to their own edge; the middle bar rectangle is Empty
        /// unless the last measure saw a default adorner.
        /// </summary>
        private Rect _leftShapePosition;
        private Rect _rightShapePosition;
        private Rect _middleBarPosition;

        /// <summary>
        /// Desired heights of the top band, middle area and bottom band from the last measure.
        /// </summary>
        private double _desiredHeightTop;
        private double _desiredHeightMiddle;
        private double _desiredHeightBottom;

        /// <summary>
        /// Set from outside the panel; ArrangeOverride uses the top and bottom values as floors for
        /// the band heights.
        /// </summary>
        private double _minHeightTop;
        private double _minHeightMiddle;
        private double _minHeightBottom; 
		#endregion //Member Variables

		#region Constructor
		internal GanttTaskContentPositionInfo()
		{
            // All three rectangles start Empty, so arrange sees no middle bar until a measure
            // finds a default adorner.
            _leftShapePosition = _rightShapePosition = _middleBarPosition = Rect.Empty;
		} 
		#endregion //Constructor

        public Rect LeftShapePosition
        {
            get { return this._leftShapePosition; }
            // Setters pass the property name, which is the string OnSubObjectPropertyChanged
            // switches on.
            internal set { SetField(ref _leftShapePosition, value, "LeftShapePosition"); }
        }

        public Rect MiddleBarPosition
        {
            get { return this._middleBarPosition; }
            internal set { SetField(ref _middleBarPosition, value, "MiddleBarPosition"); }
        }

        public Rect RightShapePosition
        {
            get { return this._rightShapePosition; }
            internal set { SetField(ref _rightShapePosition, value, "RightShapePosition"); }
        }

        public double DesiredHeightTop
        {
            get { return this._desiredHeightTop; }
            internal set { SetField(ref _desiredHeightTop, value, "DesiredHeightTop"); }
        }

        public double DesiredHeightMiddle
        {
            get { return this._desiredHeightMiddle; }
            internal set { SetField(ref _desiredHeightMiddle, value, "DesiredHeightMiddle"); }
        }

        public double DesiredHeightBottom
        {
            get { return this._desiredHeightBottom; }
            internal set { SetField(ref _desiredHeightBottom, value, "DesiredHeightBottom"); }
        }

        public double MinHeightTop
        {
            get { return this._minHeightTop; }
            // Changing MinHeightTop, MinHeightMiddle or MinHeightBottom re-arranges the owning
            // panel through its listener.
            internal set { SetField(ref _minHeightTop, value, "MinHeightTop"); }
        }

        public double MinHeightMiddle
        {
            get { return this._minHeightMiddle; }
            internal set { SetField(ref _minHeightMiddle, value, "MinHeightMiddle"); }
        }

        public double MinHeightBottom
        {
            get { return this._minHeightBottom; }
            internal set { SetField(ref _minHeightBottom, value, "MinHeightBottom"); }
        }
	}

	#endregion // GanttTaskContentPositionInfo
}
