/*
 * Builds one open, unfilled figure of straight and arc segments into a StreamGeometry and wraps it
 * in a Path. The constructor opens the context and begins the figure. Each Add call appends a
 * stroked segment and advances CurrentPoint. CreatePath closes the context once, after which any
 * Add call throws InvalidOperationException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Primitives
{
    internal class LinePathBuilder
    {
        StreamGeometry _streamGeometry;
        StreamGeometryContext _context;
        bool _isOpen = true;
        Point _initialPoint;
        Point _currentPoint;
        /// <summary>
        /// When true, the figure starts at (0,0) and every emitted point is shifted by the starting
        /// point, while CurrentPoint stays in the caller's coordinates; e.g. start (50,20) and
        /// AddLine((70,20)) emits LineTo (20,0).
        /// </summary>
        bool _isRelativeToZero;

        internal LinePathBuilder(Point startingPoint, bool relativeToZero)
        {
            this._streamGeometry = new StreamGeometry();
            this._context = this._streamGeometry.Open();
            this._context.BeginFigure(relativeToZero ? new Point() : startingPoint, false, false);
            this._currentPoint = startingPoint;
            this._initialPoint = startingPoint;
            this._isRelativeToZero = relativeToZero;
        }

        internal Point CurrentPoint
        {
            get { return this._currentPoint; }
        }

        public void AddLine(Point targetPt)
        {
            this.VerifyCanChange();

            // A target equal to the current point adds no segment, so no zero-length line enters
            // the geometry.
            if (targetPt != this._currentPoint)
            {
                Point newPoint = targetPt;
                Point actualTargetPoint = this._isRelativeToZero ? new Point(newPoint.X - this._initialPoint.X, newPoint.Y - this._initialPoint.Y) : newPoint;
                this._context.LineTo(actualTargetPoint, true, false);
                this._currentPoint = newPoint;
            }
        }

        public void AddLineHorizontal(double targetX)
        {
            this.VerifyCanChange();

            // Only X changes; the line keeps the current Y, and an unchanged X adds nothing.
            if (targetX != this._currentPoint.X)
            {
                Point newPoint = new Point(targetX, this._currentPoint.Y);
                Point actualTargetPoint = this._isRelativeToZero ? new Point(newPoint.X - this._initialPoint.X, newPoint.Y - this._initialPoint.Y) : newPoint;
                this._context.LineTo(actualTargetPoint, true, false);
                this._currentPoint = newPoint;
            }
        }

        public void AddLineVertical(double targetY)
        {
            this.VerifyCanChange();

            if (targetY != this._currentPoint.Y)
            {
                Point newPoint = new Point(this._currentPoint.X, targetY);
                Point actualTargetPoint = this._isRelativeToZero ? new Point(newPoint.X - this._initialPoint.X, newPoint.Y - this._initialPoint.Y) : newPoint;
                this._context.LineTo(actualTargetPoint, true, false);
                this._currentPoint = newPoint;
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "We have to use the 'Double' for the painting methods.")]
        public void AddCurve(double horizontalOffset, double verticalOffset, SweepDirection sweep)
        {
            this.VerifyCanChange();

            // Unlike the line methods, the arc is always added, even for zero offsets. The end is
            // the current point plus the offsets and the radii are their absolute values, with no
            // rotation and the small arc; e.g. current (10,10) with offsets (5,-5) gives end
            // (15,5) and radii (5,5).
            Point newTargetPoint = new Point(this._currentPoint.X + horizontalOffset, this._currentPoint.Y + verticalOffset);
            Point adjustedTargetPoint = this._isRelativeToZero ? new Point(newTargetPoint.X - this._initialPoint.X, newTargetPoint.Y - this._initialPoint.Y) : newTargetPoint;
            Size size = new Size(Math.Abs(horizontalOffset), Math.Abs(verticalOffset));
            this._context.ArcTo(adjustedTargetPoint, size, 0, false, sweep, true, false);
            this._currentPoint = newTargetPoint;
        }

        public Path CreatePath()
        {
            // Closing happens only once, so CreatePath can be called again; each call returns a
            // new Path over the same geometry.
            if (this._isOpen)
            {
                this._isOpen = false;
                this._context.Close();
            }

            return new Path()
            {
                Data = this._streamGeometry
            };
        }

        private void VerifyCanChange()
        {
            if (this._isOpen == false)
                throw new InvalidOperationException();
        }
    }
}
