/*
 * Ways to align a shape against a task bar edge, numbered 0 through 3.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
    public enum GanttTaskBarShapeAlignment
    {
        OverEdge = 0,
        InsideEdge = 1,
        InsideEdgeReserveSpace = 2,
        OutsideEdge = 3,
    }
}
