/*
 * Where an adorner sits relative to a task bar: one of four sides, or inside.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
    public enum GanttTaskBarAdornerLocation
    {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3,
        Inside = 4,
    }
}
