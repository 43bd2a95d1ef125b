/*
 * Single drag area kinds numbered 0–2, unlike the flag values 1, 2 and 4.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
    public enum GanttTaskDragAreaType
    {
        MoveTaskBar = 0,
        ResizeTaskBarEnd = 1,
        ChangePercentComplete = 2,
    }
}
