/*
 * Identifies project view settings, numbered 0 through 8, from Key and TableKey to the timescale
 * and highlighting options.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectViewProperty
    {
        Key = 0,
        AreSummaryTasksVisible = 1,
        AreCriticalTasksHighlighted = 2,
        SortedColumns = 3,
        IsOutlineStructurePreservedWhenSorting = 4,
        TableKey = 5,
        Timescale = 6,
        IsSlackVisible = 7,
        NonWorkingTimeHighlightStyle = 8,
    }
}
