/*
 * Builds and places the visual for one task dependency link in a Gantt timescale, either between
 * two task bars or from a task to a point while a link is dragged. Measure does the work: it gets
 * row-based rectangles for the tasks from the visible-rows manager, creates or reuses a single
 * GanttTaskDependencyPresenter in the viewport panel, computes connection points and cap
 * rotations, routes the path geometry with small arcs, and sets Canvas positions for the lines and
 * caps. Arrange relies on the line and cap rectangles stored by Measure, so Measure must run
 * first. Geometry is kept between passes while the from-to delta and line type stay the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Holds at most one presenter, added to the panel that the element layer returned from ToView;
	/// the rectangles and cache fields carry results from Measure to Arrange and to the next
	/// Measure.
	/// </summary>
	internal class TaskLinkGenerator
	{
		/// <summary>
		/// Supplies the viewport panel and the view model holding the visible rows.
		/// </summary>
		private ElementLayer<TimescaleAreaBase> _generator;
		/// <summary>
		/// Panel that currently contains _presenter; RemoveElement uses it to take the presenter
		/// out again.
		/// </summary>
		private Panel _panel;

		private GanttTaskDependencyPresenter _presenter;
		/// <summary>
		/// fromPt minus toPt from the last dependency measure; together with _lineType it decides
		/// whether the existing path geometry can be kept.
		/// </summary>
		private Point? _lastLineDelta;
		/// <summary>
		/// Origin for the lines: top-left is fromPt and the size is the absolute from-to
		/// difference; Arrange adds its X and Y to the geometry bounds, so geometry is treated as
		/// relative to this origin.
		/// </summary>
		private Rect _lineRect;
		private Rect _startRect;
		private Rect _endRect;
		/// <summary>
		/// Line type used in the last measure; reset to None when elements are removed so the next
		/// comparison fails.
		/// </summary>
		private ProjectTaskDependencyLineType _lineType;


		/// <summary>
		/// Every later Measure reads the panel and view model through this generator, so it is
		/// validated as non-null here.
		/// </summary>
		public TaskLinkGenerator(ElementLayer<TimescaleAreaBase> generator)
		{
			CoreUtilities.ValidateNotNull(generator);

			_generator = generator;
		}

		/// <summary>
		/// Arranges the presenter in finalRect and then widens the rect to cover the lines and
		/// caps. Example: finalRect (0,0,100,20), line bounds (0,0,50,40) and _lineRect at (80,10)
		/// give a translated line rect (80,10,50,40) and a result of (0,0,130,50). With no
		/// presenter, finalRect comes back unchanged.
		/// </summary>
		internal Rect Arrange(Rect finalRect)
		{
			if (null != _presenter)
			{
				_presenter.Arrange(finalRect);

				foreach (Path path in _presenter.GetLines())
				{
					Rect encompassingRect = path.Data.Bounds;
					encompassingRect.X += _lineRect.X;
					encompassingRect.Y += _lineRect.Y;
					finalRect.Union(encompassingRect);
				}

				if (null != _presenter.StartCap)
				{
					finalRect.Union(_startRect);
				}

				if (null != _presenter.EndCap)
				{
					finalRect.Union(_endRect);
				}
			}

			return finalRect;
		}

		/// <summary>
		/// Takes the presenter out of its panel and resets the panel and line type.
		/// </summary>
		internal void OnRemoved()
		{
			RemoveElements();
		}

		/// <summary>
		/// Measures a dependency link with a default presenter.
		/// </summary>
		internal Size Measure(Size availableSize, ProjectTaskDependencyLineType lineType, ProjectTaskDependency dependency)
		{
			return this.Measure(availableSize, lineType, dependency, () =>
			{
				return new GanttTaskDependencyPresenter();
			});
		}

		/// <summary>
		/// A link leaves the start of the source bar for StartToFinish and StartToStart, and leaves
		/// its finish otherwise. No target point is passed, so this is never treated as a drag; a
		/// null dependency leads the private Measure to remove the elements.
		/// </summary>
		internal Size Measure(Size availableSize, ProjectTaskDependencyLineType lineType, ProjectTaskDependency dependency, Func<GanttTaskDependencyPresenter> creator)
		{
			ProjectTask fromTask = (null == dependency) ? null : dependency.From;
			bool fromStart = (null != dependency) ? (dependency.Link == ProjectTaskLinkType.StartToFinish || dependency.Link == ProjectTaskLinkType.StartToStart) : false;

			return this.Measure(availableSize, lineType, dependency, fromTask, fromStart, null, creator);
		}

		/// <summary>
		/// Drag form: no dependency exists yet, and the link runs from fromTask to the viewport
		/// point toPoint.
		/// </summary>
		internal Size Measure(Size availableSize, ProjectTaskDependencyLineType lineType, ProjectTask fromTask, bool fromStart, Point toPoint, Func<GanttTaskDependencyPresenter> creator)
		{
			return this.Measure(availableSize, lineType, null, fromTask, fromStart, toPoint, creator);
		}

		/// <summary>
		/// Always returns an empty Size; its work is side effects on the presenter, its lines and
		/// caps, and the cached rectangles used by Arrange.
		/// </summary>
		private Size Measure(Size availableSize,
			ProjectTaskDependencyLineType lineType,
			ProjectTaskDependency dependency,
			ProjectTask fromTask,
			bool fromStart,
			Point? toPoint,
			Func<GanttTaskDependencyPresenter> creator
			)
		{
			Panel panelTimescaleViewport = _generator.ToView();
			// A drag link has no dependency but has both a source task and a target point.
			bool isDragLink = dependency == null && fromTask != null && toPoint != null;
			ProjectTask toTask = (null != dependency) ? dependency.To : null;

			// Nothing is drawn without a panel, with line type None, or for a real dependency that
			// is null or has either bar hidden.
			if (null == panelTimescaleViewport ||
				lineType == ProjectTaskDependencyLineType.None ||
				(!isDragLink && (null == dependency || dependency.From.IsBarHidden || dependency.To.IsBarHidden)))
			{ 
				RemoveElements();
			}
			else
			{
				// A presenter that belongs to a different panel is removed so that a new one is
				// created in the current panel; _panel is assigned after this because
				// RemoveElements clears it.
				if (panelTimescaleViewport != _panel)
				{
					RemoveElements();
				}
				_panel = panelTimescaleViewport;

				// Need to create the presenter so that the size of the LineStart and LineEnd
				// dependency presenter templates can be calculated.
				GanttTimescaleArea vm = _generator.ViewModel as GanttTimescaleArea;
				VisibleRowsManager rows = vm.VisibleRowsManager;
				// With toPoint, the target is a zero-size rect at that point.
				Rect? fromRect = rows.GetDependencyLinkRect(fromTask, true);
				Rect? toRect = (null != toTask) ? rows.GetDependencyLinkRect(toTask, true) : new Rect(toPoint.Value.X, toPoint.Value.Y, 0, 0);

				// If either rectangle cannot be obtained, the link is removed instead of being
				// drawn toward a stale position.
				if (!fromRect.HasValue || !toRect.HasValue)
				{
					RemoveElements();
					return new Size();
				}

				// Infinite size lets the presenter and its lines measure to their natural sizes.
				Size presenterSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
				// The presenter is created once through the factory, and later passes only swap
				// its Dependency.
				if (null == _presenter)
				{
					_presenter = creator();
					_presenter.Dependency = dependency;
					panelTimescaleViewport.Children.Add(_presenter);
				}
				else
				{
					_presenter.Dependency = dependency;
				}
				_presenter.Measure(presenterSize);

				Path[] lines = _presenter.GetLines();

				// GetLines may return null, which counts as zero segments. The first line receives
				// the built geometry and any other lines share it.
				int numSegments = (null != lines) ? lines.Length : 0;
				Path path = (numSegments > 0) ? lines.First() : null;

				FrameworkElement start = _presenter.StartCap;
				FrameworkElement end = _presenter.EndCap;

				// Direct routing is passed only for real dependencies; drag links always route
				// with isStraight false.
				bool isStraight = lineType == ProjectTaskDependencyLineType.Direct;

				// These aren't 6 just because the elements seem a bit darker starting at 3.
				Size extraArcSize = new Size(3, 3);

				// Cap desired sizes shift the connection points away from the bars and size the
				// cap rectangles.
				Size startResultSize = ProjectUtilities.GetDesiredSize(start);
				Size endResultSize = ProjectUtilities.GetDesiredSize(end);

				// when dragging a link
				Rect? toMiddle = (null != toTask) ? rows.GetDependencyLinkRect(toTask, false) : toRect;

				// If the view model constrains the combined rect, the three rects are pulled
				// horizontally inside it so off-screen ends are drawn at the visible edge.
				Rect betweenRect = ProjectUtilities.Union(fromRect.Value, toRect.Value);

				if (vm.TryConstrainRect(ref betweenRect))
				{
					this.TryShiftLinkRect(betweenRect, ref fromRect);
					this.TryShiftLinkRect(betweenRect, ref toRect);
					this.TryShiftLinkRect(betweenRect, ref toMiddle);
				}

				Point fromPt, toPt;
				double extraStart;
				double extraEnd;
				double startRotation;
				double endRotation;
				Point startCapPoint;
				Point endCapPoint;

				if (null != dependency)
				{
					GetConnectionPoints(dependency.Link,
						fromRect.Value, toRect.Value, toMiddle,
						extraArcSize, isStraight,
						startResultSize, endResultSize,
						out fromPt, out toPt,
						out extraStart, out extraEnd,
						out startRotation, out endRotation,
						out startCapPoint, out endCapPoint
						);
				}
				else
				{
					// A drag is routed as StartToStart when it began at the bar start and as
					// FinishToStart otherwise.
					GetConnectionPoints(fromStart ? ProjectTaskLinkType.StartToStart : ProjectTaskLinkType.FinishToStart,
						fromRect.Value, toRect.Value, toMiddle,
						extraArcSize, false,
						startResultSize, endResultSize,
						out fromPt, out toPt,
						out extraStart, out extraEnd,
						out startRotation, out endRotation,
						out startCapPoint, out endCapPoint
						);

					// when dragging a link, we don't have an arrow head so the start point of the
					// last segment is at the destination row which has the effect of the 
					// end of the segment not appearing to touch the destination cell/row while dragging
					// the link so calculate an end point pointing perpendicular to the direction
					// of the link and back outside of the row a bit
					if (endResultSize.Width != 0 || endResultSize.Height != 0)
					{
						// first find the angle of the line
						endRotation = Math.Atan2(toPt.Y - fromPt.Y, toPt.X - fromPt.X) * 180 / Math.PI;

						// rotate a point that is half the width left of center and then compare where it lands
						Point center = new Point(endResultSize.Width / 2.0, 0);
						// Example: with endRotation 90 and cap width 8, center (4,0) rotates to
						// (0,4), so the offset below is (4,-4); with endRotation 0 the offset is
						// zero.
						Point rotatedCenter = RotatePoint(endRotation, center);

						// use that result to offset the top-left by the difference
						Point offset = new Point(center.X - rotatedCenter.X, center.Y - rotatedCenter.Y);
						endCapPoint.X += offset.X;
						endCapPoint.Y += offset.Y;

						// then rotate a point yanked forward the full width of the arrow head (because it is a rectangle)
						Point rotatedFarFromCenter = RotatePoint(endRotation, new Point(-endResultSize.Width, 0));

						// and apply that position to the toPt to get the start of the last segment
						toPt = new Point(toRect.Value.X + rotatedFarFromCenter.X, toRect.Value.Y + rotatedFarFromCenter.Y);
					}
				}

				// Stored for Arrange and used below for the Canvas positions of the caps.
				_startRect = new Rect(startCapPoint.X, startCapPoint.Y, startResultSize.Width, startResultSize.Height);
				_endRect = new Rect(endCapPoint.X, endCapPoint.Y, endResultSize.Width, endResultSize.Height);
				_lineRect = new Rect(fromPt.X, fromPt.Y,
					Math.Abs(fromPt.X - toPt.X), Math.Abs(fromPt.Y - toPt.Y));

				// Each cap is rotated around its own center to face along the link at that end.
				InitializeRotation(start, startRotation, startResultSize);
				InitializeRotation(end, endRotation, endResultSize);

				if (null != dependency)
				{
					Point rotatedDelta = new Point(fromPt.X - toPt.X, fromPt.Y - toPt.Y);

					// store resultant line points so we know of the path translation/size settle
					// whereas the line points are constant per task dependency
					// Added a check for null on the Data property.
					//
					if (null != path && null != path.Data && _lastLineDelta.HasValue)
					{
						// Geometry is kept only when the delta matches the previous one within
						// AreClose and the line type is the same; otherwise every line loses its
						// Data and the block below rebuilds it.
						if (CoreUtilities.AreClose(rotatedDelta.X, _lastLineDelta.Value.X) && CoreUtilities.AreClose(rotatedDelta.Y, _lastLineDelta.Value.Y)
							&& lineType == _lineType)
						{
							// leave data
						}
						else
						{
							// clear out data until measure pass
							// We don't dispose anymore which makes it easier to recycle during scrolling
							// and the replaced data will be used in Measure.
							//
							foreach (Path pathToClear in lines)
								pathToClear.Data = null;
						}
					}
					// Recorded after the comparison so the next measure compares against this
					// pass.
					_lastLineDelta = rotatedDelta;
					_lineType = lineType;

					// update path
					if (null != path && null == path.Data)
					{
						Path insertPath = path;
						// Row positions give the vertical extent of each row; when absent, the
						// task rect widened by one unit on each side is used.
						ItemPosition? fromPosition = rows.GetRowPosition(dependency.From);
						ItemPosition? toPosition = rows.GetRowPosition(dependency.To);

						Path f;
						// Rows that overlap vertically need the detour route; other rows use the
						// direct route for the link type.
						if (IntersectsVertically(fromRect.Value, toRect.Value))
						{
							f = CreateIntersectingLine(dependency.Link,
								extraArcSize,
								(null == fromPosition) ? fromRect.Value.Top - 1 : fromPosition.Value.Start,
								(null == fromPosition) ? fromRect.Value.Bottom + 1 : fromPosition.Value.End,
								(null == toPosition) ? toRect.Value.Top - 1 : toPosition.Value.Start,
								(null == toPosition) ? toRect.Value.Bottom + 1 : toPosition.Value.End,
								fromRect.Value,
								toRect.Value,
								fromPt,
								toPt,
								extraStart,
								extraEnd
								);
						}
						else
						{
							f = CreateNonIntersectingLine(dependency.Link,
								isStraight,
								extraArcSize,
								(null == fromPosition) ? fromRect.Value.Top - 1 : fromPosition.Value.Start,
								(null == fromPosition) ? fromRect.Value.Bottom + 1 : fromPosition.Value.End,
								fromPt,
								toPt,
								extraStart,
								extraEnd
								);
						}

						// Moves the new geometry into the presenter's template path.
						TransferPathData(insertPath, f);

						// This wasn't necessary before since the path was disposed when we unused it.
						//
						if (path.Data.CanFreeze)
							path.Data.Freeze();

						// The remaining segments share the same frozen geometry and are measured
						// so they pick it up.
						for (int i = 1; i < numSegments; i++)
						{
							// Since we don't dispose the original path we can just use the same
							// path for the data and ask the element to measure itself.
							//
							// Clone is a bit expensive so lets try to be somewhat lighter.
							lines[i].Data = path.Data;
							lines[i].Measure(presenterSize);
						}
					}
				}
				else
				{
					// don't reuse data unless start and end segments stay the same
					_lastLineDelta = new Point(-10000, -10000);
					// Drag lines are always rebuilt, and this delta makes the next dependency
					// comparison fail.
					_lineType = lineType;

					// A drag link is a single straight segment from fromPt to toPt.
					if (numSegments > 0)
					{
						Path insertPath = path;
						LinePathBuilder builder = new LinePathBuilder(fromPt, true);
						builder.AddLine(toPt);
						Path f = builder.CreatePath();

						TransferPathData(insertPath, f);

						// This wasn't necessary before since the path was disposed when we unused it.
						//
						if (path.Data.CanFreeze)
							path.Data.Freeze();

						for (int i = 1; i < numSegments; i++)
						{
							// Since we don't dispose the original path we can just use the same
							// path for the data and ask the element to measure itself.
							//
							// Clone is a bit expensive so lets try to be somewhat lighter.
							lines[i].Data = path.Data;
							lines[i].Measure(presenterSize);
						}
					}
				}

				// All lines share the _lineRect origin, the same one Arrange adds to the geometry
				// bounds.
				if (numSegments > 0)
				{
					foreach (Path line in lines)
					{
						Canvas.SetLeft(line, _lineRect.Left);
						Canvas.SetTop(line, _lineRect.Top);
					}
				}

				if (null != start)
				{
					Canvas.SetLeft(start, _startRect.Left);
					Canvas.SetTop(start, _startRect.Top);
				}

				if (null != end)
				{
					Canvas.SetLeft(end, _endRect.Left);
					Canvas.SetTop(end, _endRect.Top);
				}

				// Measured again so the new geometry and positions are reflected in its desired
				// size.
				_presenter.Measure(presenterSize);
			}

			// Every path through this method returns an empty Size.
			return new Size();
		}

		/// <summary>
		/// Arc size is half the stroke thickness but at least 3; for example, thickness 10 gives 5
		/// by 5 and thickness 2 gives 3 by 3.
		/// </summary>
		private static Size CalculateArcSize(double strokeThickness)
		{
			double val = Math.Max(strokeThickness / 2d, 3d);
			return new Size(val, val);
		}

		/// <summary>
		/// Routes a link between rows that overlap vertically. The path runs out on a horizontal
		/// stub, arcs out of the row band, runs vertically just past the farther edge of both rows,
		/// moves horizontally toward the target, comes back vertically and enters toPt
		/// horizontally. Up or down is chosen by IsAbove.
		/// </summary>
		private static Path CreateIntersectingLine(ProjectTaskLinkType linkType, Size arcSize, double baselineAboveFrom, double baselineBelowFrom, double baselineAboveTo, double baselineBelowTo, Rect from, Rect to, Point fromPt, Point toPt, double extraHorizontalFrom, double extraHorizontalTo)
		{
			var builder = new LinePathBuilder(fromPt, true);

			// Equal Y counts as above, so links on one level detour downward.
			bool isPath1Above = IsAbove(fromPt, toPt);

			builder.AddLineHorizontal(fromPt.X + extraHorizontalFrom);

			// Start-side links turn left out of the stub and finish-side links turn right.
			switch (linkType)
			{
				case ProjectTaskLinkType.StartToFinish:
				case ProjectTaskLinkType.StartToStart:
					if (isPath1Above)
						builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
					else
						builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
					break;
				case ProjectTaskLinkType.FinishToFinish:
				case ProjectTaskLinkType.FinishToStart:
					if (isPath1Above)
						builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
					else
						builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
					break;
			}

			// The vertical leg stops one unit beyond the outer row edge, less one arc height, and
			// is clamped so it never goes back past the current Y.
			if (isPath1Above)
				builder.AddLineVertical(Math.Max(Math.Max(baselineBelowFrom, baselineBelowTo) + 1 - arcSize.Height, builder.CurrentPoint.Y));
			else
				builder.AddLineVertical(Math.Min(Math.Min(baselineAboveFrom, baselineAboveTo) - 1 + arcSize.Height, builder.CurrentPoint.Y));

			// Picks whether the target stub lies to the right of the source stub after both extra
			// offsets.
			if (fromPt.X + extraHorizontalFrom < toPt.X + extraHorizontalTo)
			{
				if (isPath1Above)
					builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
				else
					builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);

				switch (linkType)
				{
					case ProjectTaskLinkType.FinishToFinish:
					case ProjectTaskLinkType.StartToFinish:
						builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X + extraHorizontalTo));
						break;
					case ProjectTaskLinkType.FinishToStart:
					case ProjectTaskLinkType.StartToStart:
						// Start-side targets stop two arc widths short, because the following two
						// arcs each add one width and so land on toPt.X plus extraHorizontalTo.
						builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X + extraHorizontalTo - arcSize.Width * 2));
						break;
				}

				if (isPath1Above)
				{
					builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
					builder.AddLineVertical(Math.Min(builder.CurrentPoint.Y, toPt.Y + arcSize.Height));
				}
				else
				{
					builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
					builder.AddLineVertical(Math.Max(builder.CurrentPoint.Y, toPt.Y - arcSize.Height));
				}
			}
			else
			{
				if (isPath1Above)
					builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
				else
					builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);

				switch (linkType)
				{
					case ProjectTaskLinkType.FinishToFinish:
					case ProjectTaskLinkType.StartToFinish:
						builder.AddLineHorizontal(Math.Min(builder.CurrentPoint.X, toPt.X + extraHorizontalTo + arcSize.Width * 2));
						break;

					case ProjectTaskLinkType.FinishToStart:
					case ProjectTaskLinkType.StartToStart:
						builder.AddLineHorizontal(Math.Min(builder.CurrentPoint.X, toPt.X + extraHorizontalTo));
						break;
				}

				if (isPath1Above)
				{
					builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
					builder.AddLineVertical(Math.Min(builder.CurrentPoint.Y, toPt.Y + arcSize.Height));
				}
				else
				{
					builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
					builder.AddLineVertical(Math.Max(builder.CurrentPoint.Y, toPt.Y - arcSize.Height));
				}
			}

			// The last arc turns toward the side being entered: leftward into a finish end,
			// rightward into a start end.
			switch (linkType)
			{
				case ProjectTaskLinkType.FinishToFinish:
				case ProjectTaskLinkType.StartToFinish:
					if (isPath1Above)
						builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
					else
						builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
					break;
				case ProjectTaskLinkType.FinishToStart:
				case ProjectTaskLinkType.StartToStart:
					if (isPath1Above)
						builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
					else
						builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
					break;
			}

			// Ends exactly at the target connection point.
			builder.AddLineHorizontal(toPt.X);
			return builder.CreatePath();
		}

		/// <summary>
		/// Routes a link between rows that do not overlap vertically, with one shape per link type.
		/// baselineAboveFrom and baselineBelowFrom bound the detours that run along the source row
		/// edge; arcs round every corner.
		/// </summary>
		private static Path CreateNonIntersectingLine(ProjectTaskLinkType linkType, bool isStraight, Size arcSize, double baselineAboveFrom, double baselineBelowFrom, Point fromPt, Point toPt, double extraHorizontalFrom, double extraHorizontalTo)
		{
			var builder = new LinePathBuilder(fromPt, true);
			bool fromPtIsAbove = IsAbove(fromPt, toPt);

			switch (linkType)
			{
				// Runs right to the farther of the two right-hand stubs, turns toward the target
				// row, and comes back left into toPt.
				case ProjectTaskLinkType.FinishToFinish:
					if (fromPt.X + extraHorizontalFrom < toPt.X + extraHorizontalTo)
						builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X + extraHorizontalTo));
					else
						builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, fromPt.X + extraHorizontalFrom));

					if (fromPtIsAbove)
					{
						builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
						builder.AddLineVertical(toPt.Y - arcSize.Height);
						builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
					}
					else
					{
						builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
						builder.AddLineVertical(toPt.Y + arcSize.Height);
						builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
					}

					builder.AddLineHorizontal(toPt.X);
					break;
				case ProjectTaskLinkType.FinishToStart:

					// A left-moving stub (negative extra) is skipped, so this link never starts by
					// going back over the bar.
					if (extraHorizontalFrom > 0)
						builder.AddLineHorizontal(fromPt.X + extraHorizontalFrom);

					if (!isStraight)
					{
						if (fromPtIsAbove)
						{
							builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
							Point pt = builder.CurrentPoint;

							// If the first arc already reaches the target start less one arc, the
							// path detours along the source row edge back to the target stub.
							// Example: fromPt.X 200, arc 3, toPt.X 100 and no extras give 203 >=
							// 97, so it detours.
							if (pt.X >= toPt.X - arcSize.Width + extraHorizontalTo)
							{
								builder.AddLineVertical(Math.Max(baselineBelowFrom - arcSize.Height, builder.CurrentPoint.Y));
								builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
								builder.AddLineHorizontal(Math.Min(toPt.X + extraHorizontalTo, builder.CurrentPoint.X));
								builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
							}

							builder.AddLineVertical(Math.Max(builder.CurrentPoint.Y, toPt.Y - arcSize.Height));
							builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
							builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X));
						}
						else
						{
							builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
							Point pt = builder.CurrentPoint;

							if (pt.X >= toPt.X - arcSize.Width + extraHorizontalTo)
							{
								builder.AddLineVertical(Math.Min(baselineAboveFrom + arcSize.Height, builder.CurrentPoint.Y));
								builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
								builder.AddLineHorizontal(Math.Min(toPt.X + extraHorizontalTo, builder.CurrentPoint.X));
								builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
							}

							builder.AddLineVertical(Math.Min(builder.CurrentPoint.Y, toPt.Y + arcSize.Height));
							builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
							builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X));
						}
					}
					else
					{
						// Direct routing: a source stub right of the target stub gets the same
						// detour; otherwise the path turns straight down or up at toPt.X, which
						// GetConnectionPoints may have moved to the top or bottom of the target.
						if (fromPt.X + extraHorizontalFrom > toPt.X + extraHorizontalTo)
						{
							if (fromPtIsAbove)
							{
								builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
								builder.AddLineVertical(Math.Max(baselineBelowFrom - arcSize.Height, builder.CurrentPoint.Y));
								builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
								builder.AddLineHorizontal(toPt.X + extraHorizontalTo);
								builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
								builder.AddLineVertical(toPt.Y - arcSize.Height);
								builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
							}
							else
							{
								builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
								builder.AddLineVertical(Math.Min(baselineAboveFrom + arcSize.Height, builder.CurrentPoint.Y));
								builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
								builder.AddLineHorizontal(toPt.X + extraHorizontalTo);
								builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
								builder.AddLineVertical(toPt.Y + arcSize.Height);
								builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
							}

							builder.AddLineHorizontal(toPt.X);
						}
						else
						{
							// Stops one arc width before toPt.X so the turning arc lands on it.
							if (fromPt.X < toPt.X)
								builder.AddLineHorizontal(Math.Max(toPt.X - arcSize.Width, builder.CurrentPoint.X));

							if (fromPtIsAbove)
							{
								builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
								builder.AddLineVertical(Math.Max(toPt.Y, builder.CurrentPoint.Y));
							}
							else
							{
								builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
								builder.AddLineVertical(Math.Min(toPt.Y, builder.CurrentPoint.Y));
							}
						}
					}

					break;
				case ProjectTaskLinkType.StartToStart:
					// Leaves leftward by the start stub.
					builder.AddLineHorizontal(fromPt.X + extraHorizontalFrom);

					if (fromPt.X + extraHorizontalFrom > toPt.X + extraHorizontalTo)
					{
						// The row-edge detour is used only when the source stub is more than two
						// arc widths right of the target stub and routing is not straight.
						if (!isStraight && fromPt.X - arcSize.Width * 2 + extraHorizontalFrom > toPt.X + extraHorizontalTo)
						{
							if (fromPtIsAbove)
							{
								builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
								builder.AddLineVertical(Math.Max(baselineBelowFrom - arcSize.Height, builder.CurrentPoint.Y));
								builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
							}
							else
							{
								builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
								builder.AddLineVertical(Math.Min(baselineAboveFrom + arcSize.Height, builder.CurrentPoint.Y));
								builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
							}
						}

						builder.AddLineHorizontal(Math.Min(toPt.X + extraHorizontalTo, builder.CurrentPoint.X));
					}

					if (fromPtIsAbove)
					{
						builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
						builder.AddLineVertical(toPt.Y - arcSize.Height);
						builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
					}
					else
					{
						builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
						builder.AddLineVertical(toPt.Y + arcSize.Height);
						builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
					}

					builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X));
					break;
				case ProjectTaskLinkType.StartToFinish:
					// Leaves leftward and turns vertically toward the row edge before deciding how
					// to reach the right-hand target stub.
					builder.AddLineHorizontal(fromPt.X + extraHorizontalFrom);

					if (fromPtIsAbove)
					{
						builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
						builder.AddLineVertical(Math.Max(baselineBelowFrom - arcSize.Height, builder.CurrentPoint.Y));
					}
					else
					{
						builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
						builder.AddLineVertical(Math.Min(baselineAboveFrom + arcSize.Height, builder.CurrentPoint.Y));
					}

					{
						Point pt = builder.CurrentPoint;

						// Under two arc widths of room: loops right to the target stub; three or
						// more widths: moves left to two widths past it; between two and three
						// widths: no horizontal move.
						if (pt.X < toPt.X + extraHorizontalTo + (arcSize.Width * 2))
						{
							if (fromPtIsAbove)
								builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
							else
								builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);

							builder.AddLineHorizontal(Math.Max(builder.CurrentPoint.X, toPt.X + extraHorizontalTo));

							if (fromPtIsAbove)
								builder.AddCurve(arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
							else
								builder.AddCurve(arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
						}
						else
						{
							Point pt2 = builder.CurrentPoint;

							if (pt2.X >= toPt.X + extraHorizontalTo + (arcSize.Width * 3))
							{
								if (fromPtIsAbove)
									builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
								else
									builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);

								builder.AddLineHorizontal(Math.Min(builder.CurrentPoint.X, toPt.X + extraHorizontalTo + arcSize.Width * 2));

								if (fromPtIsAbove)
									builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Counterclockwise);
								else
									builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Clockwise);
							}
						}

						// Final vertical run to one arc short of the target row, then an arc and
						// horizontal run leftward into the finish end.
						if (fromPtIsAbove)
						{
							builder.AddLineVertical(Math.Max(builder.CurrentPoint.Y, toPt.Y - arcSize.Height));
							builder.AddCurve(-arcSize.Width, arcSize.Height, SweepDirection.Clockwise);
						}
						else
						{
							builder.AddLineVertical(Math.Min(builder.CurrentPoint.Y, toPt.Y + arcSize.Height));
							builder.AddCurve(-arcSize.Width, -arcSize.Height, SweepDirection.Counterclockwise);
						}

						builder.AddLineHorizontal(toPt.X);
					}
					break;
			}

			return builder.CreatePath();
		}

		/// <summary>
		/// Computes start and end points, stub extras, cap angles and cap positions. Start-side
		/// points sit left of the bar by the cap width at mid-height with angle 180, and
		/// finish-side points sit right of it with angle 0 at the start. Extras make each stub at
		/// least 3 long: cap width 1 gives 2, and cap width 8 gives 0; the sign is negative on the
		/// left side.
		/// </summary>
		private static void GetConnectionPoints(
			ProjectTaskLinkType linkType,
			Rect from,
			Rect to,
			Rect? middleOnly,
			Size arcSize,
			bool isStraight,
			Size startCapSize, Size endCapSize,
			out Point fromPt, out Point toPt, out double extraStart, out double extraEnd,
			out double startAngle, out double endAngle, out Point startCapPoint, out Point endCapPoint
			)
		{
			switch (linkType)
			{
				case ProjectTaskLinkType.StartToFinish:
				case ProjectTaskLinkType.StartToStart:
					extraStart = -Math.Max(3 - startCapSize.Width, 0);
					fromPt = new Point(from.Left - startCapSize.Width, from.Top + from.Height / 2);
					startCapPoint = new Point(fromPt.X, fromPt.Y - startCapSize.Height / 2);
					startAngle = 180;
					break;
				case ProjectTaskLinkType.FinishToFinish:
				case ProjectTaskLinkType.FinishToStart:
				default:
					extraStart = Math.Max(3 - startCapSize.Width, 0);
					fromPt = new Point(from.Right + startCapSize.Width, from.Top + from.Height / 2);
					startCapPoint = new Point(from.Right, fromPt.Y - startCapSize.Height / 2);
					startAngle = 0;
					break;
			}

			// Finish-end targets are entered from the right with the cap at 180 degrees; start-end
			// targets are entered from the left at 0.
			switch (linkType)
			{
				case ProjectTaskLinkType.FinishToFinish:
				case ProjectTaskLinkType.StartToFinish:
					extraEnd = Math.Max(3 - endCapSize.Width, 0);
					toPt = new Point(to.Right + endCapSize.Width, to.Top + to.Height / 2);
					endCapPoint = new Point(to.Right, toPt.Y - endCapSize.Height / 2);
					endAngle = 180;
					break;
				case ProjectTaskLinkType.FinishToStart:
				case ProjectTaskLinkType.StartToStart:
				default:
					extraEnd = -Math.Max(3 - endCapSize.Width, 0);
					toPt = new Point(to.Left - endCapSize.Width, to.Top + to.Height / 2);
					endCapPoint = new Point(toPt.X, toPt.Y - endCapSize.Height / 2);
					endAngle = 0;
					break;
			}

			// Direct FinishToStart with no vertical overlap and enough room before the target
			// start ends on the top or bottom edge instead, at the left of middleOnly, or of to
			// when middleOnly is null or empty.
			if (isStraight && linkType == ProjectTaskLinkType.FinishToStart)
			{
				var center = (middleOnly == null || middleOnly.Value.IsEmpty) ? to : middleOnly.Value;

				if (!IntersectsVertically(from, to) && fromPt.X + arcSize.Width + extraStart <= center.Left)
				{
					extraEnd = 0;

					if (fromPt.Y < toPt.Y)
					{
						toPt = new Point(center.Left, to.Top - endCapSize.Width);
						// The half-width and (height minus width)/2 shifts account for the cap
						// turning 90 degrees about its center, which swaps its visual width and
						// height.
						endCapPoint = new Point(toPt.X - endCapSize.Width / 2f, toPt.Y - (endCapSize.Height - endCapSize.Width) / 2);
						endAngle = 90;
					}
					else
					{
						toPt = new Point(center.Left, to.Bottom + endCapSize.Width);
						endCapPoint = new Point(toPt.X - endCapSize.Width / 2f, to.Bottom - (endCapSize.Height - endCapSize.Width) / 2);
						endAngle = -90;
					}
				}
			}
		}

		/// <summary>
		/// Rotates about the center of the element's own size.
		/// </summary>
		private void InitializeRotation(FrameworkElement element, double angle, Size elementSize)
		{
			InitializeRotation(element, angle, elementSize, new Point(elementSize.Width / 2, elementSize.Height / 2));
		}

		/// <summary>
		/// Reuses an existing RotateTransform; any other RenderTransform is replaced. A null
		/// element is ignored.
		/// </summary>
		private void InitializeRotation(FrameworkElement element, double angle, Size elementSize, Point centerPoint)
		{
			if (null != element)
			{
				RotateTransform xform = element.RenderTransform as RotateTransform;

				if (null == xform)
					element.RenderTransform = xform = new RotateTransform();

				xform.CenterX = centerPoint.X;
				xform.CenterY = centerPoint.Y;
				xform.Angle = angle;
			}
		}

		/// <summary>
		/// Intersects to with a rect spanning to's horizontal range and from's vertical range,
		/// which tests only the vertical overlap. Example: from Y 0–20 with to Y 10–30 has height
		/// 10, so true; to Y 20–40 only touches, so false.
		/// </summary>
		private static bool IntersectsVertically(Rect from, Rect to)
		{
			Rect intersecting = new Rect(to.X, from.Y, to.Width, from.Height);
			intersecting.Intersect(to);
			return !intersecting.IsEmpty && CoreUtilities.GreaterThan(intersecting.Height, 0);
		}

		/// <summary>
		/// Equal Y counts as above.
		/// </summary>
		private static bool IsAbove(Point fromPt, Point toPt)
		{
			return fromPt.Y <= toPt.Y;
		}

		/// <summary>
		/// Normalized rect spanning the two points, whatever their order.
		/// </summary>
		private static Rect RectFromPoints(Point point1, Point point2)
		{
			double left = Math.Min(point1.X, point2.X);
			double top = Math.Min(point1.Y, point2.Y);
			double width = Math.Abs(point2.X - point1.X);
			double height = Math.Abs(point2.Y - point1.Y);

			return new Rect(left, top, width, height);
		}

		/// <summary>
		/// The field is cleared before the removal, which uses _panel, the panel the element was
		/// added to.
		/// </summary>
		private void RemoveElement<T>(ref T member) where T : FrameworkElement
		{
			if (null != member)
			{
				T element = member;
				member = null;
				_panel.Children.Remove(element);
			}
		}

		/// <summary>
		/// Afterwards Arrange does nothing because _presenter is null; the cached rectangles and
		/// _lastLineDelta are left as they are.
		/// </summary>
		private void RemoveElements()
		{
			RemoveElement(ref _presenter);
			_panel = null;
			_lineType = ProjectTaskDependencyLineType.None;
		}

		/// <summary>
		/// Standard 2D rotation by degrees; (1,0) at 90 becomes approximately (0,1), which appears
		/// clockwise because screen Y grows downward.
		/// </summary>
		private static Point RotatePoint(double angle, Point pt)
		{
			double angleRad = angle * Math.PI / 180;
			double sinAngle = Math.Sin(angleRad);
			double cosAngle = Math.Cos(angleRad);

			return new Point(pt.X * cosAngle - pt.Y * sinAngle, pt.X * sinAngle + pt.Y * cosAngle);
		}

		internal static void TransferPathData(Path targetPath, Path sourcePath)
		{
			// let's not clone since that's a bit expensive in terms of time and memory allocation
			// and just grab the data since the lifetime of the paths is short
			Geometry data = sourcePath.Data;
			// After the call only the target path holds the geometry.
			sourcePath.Data = null;
			targetPath.Data = data;
		}

		/// <summary>
		/// Clips a rect horizontally into screenRect and leaves its vertical extent alone; null
		/// stays null. A rect wholly outside becomes a 10-wide sliver just outside the near edge.
		/// Example: screen 100–500 turns X 20 W 50 into X 90 W 10, and X 450 W 150 into X 450 W 50.
		/// </summary>
		private void TryShiftLinkRect(Rect screenRect, ref Rect? rect)
		{
			if (null == rect)
				return;

			Rect r = rect.Value;

			if (r.Right <= screenRect.Left)
			{
				r.X = screenRect.Left - 10;
				r.Width = 10;
			}
			else if (r.Left >= screenRect.Right)
			{
				r.X = screenRect.Right;
				r.Width = 10;
			}
			else
			{
				Rect r2 = r;
				r2.Intersect(screenRect);

				if (!r2.IsEmpty)
				{
					r.X = r2.X;
					r.Width = r2.Width;
				}
			}

			rect = r;
		}
	}
}
