namespace Infragistics.Controls.Schedules
{
    using System;

    /// <summary>
    /// Identifies the states of the gantt control.
    /// </summary>
    [Flags]
    public enum GanttStates : long
    {
        /// <summary>
        /// In edit mode.
        /// </summary>
        IsInEditMode = 1,

        /// <summary>
        /// Has a project.
        /// </summary>
        Project = 1 << 1,

        /// <summary>
        /// Has a project task.
        /// </summary>
        ProjectTask = 1 << 2,

        /// <summary>
        /// Has project tasks.
        /// </summary>
        ProjectTasks = 1 << 3,

        /// <summary>
        /// A task bar is being dragged.
        /// </summary>
        IsDraggingTaskBar = 1 << 4,

        /// <summary>
        /// The project is read-only.
        /// </summary>
        ProjectIsReadOnly = 1 << 5,

        /// <summary>
        /// Has selected rows.
        /// </summary>
        SelectedRows = 1 << 6,

        /// <summary>
        /// Has selected cells.
        /// </summary>
        SelectedCells = 1 << 7,

        /// <summary>
        /// Has selected columns.
        /// </summary>
        SelectedColumns = 1 << 8,

        /// <summary>
        /// Has an active cell.
        /// </summary>
        ActiveCell = 1 << 9,

        /// <summary>
        /// All states.
        /// </summary>
        All = 0xFFFFFFFF,
    }
}
