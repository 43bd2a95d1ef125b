/*
 * Placement relative to another task: first or last child, before or after it.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskRelativePosition
    {
        FirstChild = 0,
        LastChild = 1,
        BeforeTask = 2,
        AfterTask = 3,
    }
}
