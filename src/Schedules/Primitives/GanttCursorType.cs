/*
 * Internal cursor kinds for task bar gestures, numbered 0 through 3.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
    internal enum GanttCursorType
    {
        MoveTaskBar = 0,
        ResizeTaskBarEnd = 1,
        ChangePercentComplete = 2,
        CreateDependencyLink = 3,
    }
}
