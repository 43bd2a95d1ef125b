/*
 * The start or finish end of a task, used as a dependency drag area.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
    public enum GanttTaskDependencyDragAreaType
    {
        Start = 0,
        Finish = 1,
    }
}
