namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Identifies the area of the gantt control for which a context menu is shown.
    /// </summary>
    public enum GanttContextMenuArea
    {
        /// <summary>
        /// A column header.
        /// </summary>
        ColumnHeader = 0,

        /// <summary>
        /// A row.
        /// </summary>
        Row = 1,

        /// <summary>
        /// The row selector header.
        /// </summary>
        RowSelectorHeader = 2,

        /// <summary>
        /// A cell.
        /// </summary>
        Cell = 3,

        /// <summary>
        /// A task.
        /// </summary>
        Task = 4,

        /// <summary>
        /// A task dependency.
        /// </summary>
        TaskDependency = 5,

        /// <summary>
        /// The grid.
        /// </summary>
        Grid = 6,

        /// <summary>
        /// The timescale header.
        /// </summary>
        TimescaleHeader = 7,

        /// <summary>
        /// A timescale band header.
        /// </summary>
        TimescaleBandHeader = 8,

        /// <summary>
        /// The timescale area.
        /// </summary>
        TimescaleArea = 9,
    }
}
