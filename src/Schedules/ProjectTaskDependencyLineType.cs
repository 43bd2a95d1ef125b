/*
 * How dependency lines are drawn: none, indirect or direct.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskDependencyLineType
    {
        None = 0,
        Indirect = 1,
        Direct = 2,
    }
}
