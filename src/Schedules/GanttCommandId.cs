namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Identifies a command of the gantt control.
    /// </summary>
    public enum GanttCommandId
    {
        /// <summary>
        /// Not a command.
        /// </summary>
        NotACommand = 0,

        /// <summary>
        /// Indents the task.
        /// </summary>
        IndentTask = 1,

        /// <summary>
        /// Outdents the task.
        /// </summary>
        OutdentTask = 2,

        /// <summary>
        /// Changes the task to manually scheduled.
        /// </summary>
        ChangeTaskToManual = 3,

        /// <summary>
        /// Changes the task to automatically scheduled.
        /// </summary>
        ChangeTaskToAutomatic = 4,

        /// <summary>
        /// Hides the subtasks.
        /// </summary>
        HideSubtasks = 5,

        /// <summary>
        /// Shows the subtasks.
        /// </summary>
        ShowSubtasks = 6,

        /// <summary>
        /// Clears the sort.
        /// </summary>
        ClearSort = 7,

        /// <summary>
        /// Scrolls to the start of the project.
        /// </summary>
        ScrollToProjectStart = 8,

        /// <summary>
        /// Scrolls to the finish of the project.
        /// </summary>
        ScrollToProjectFinish = 9,

        /// <summary>
        /// Scrolls to the start of the task.
        /// </summary>
        ScrollToTaskStart = 10,

        /// <summary>
        /// Scrolls to the finish of the task.
        /// </summary>
        ScrollToTaskFinish = 11,

        /// <summary>
        /// Scrolls to the next timescale item.
        /// </summary>
        ScrollToNextTimescaleItem = 12,

        /// <summary>
        /// Scrolls to the previous timescale item.
        /// </summary>
        ScrollToPreviousTimescaleItem = 13,

        /// <summary>
        /// Scrolls to the next timescale page.
        /// </summary>
        ScrollToNextTimescalePage = 14,

        /// <summary>
        /// Scrolls to the previous timescale page.
        /// </summary>
        ScrollToPreviousTimescalePage = 15,

        /// <summary>
        /// Changes the task to inactive.
        /// </summary>
        ChangeTaskToInactive = 16,

        /// <summary>
        /// Changes the task to active.
        /// </summary>
        ChangeTaskToActive = 17,

        /// <summary>
        /// Toggles whether the task is active.
        /// </summary>
        ToggleTaskActive = 18,

        /// <summary>
        /// Hides the column.
        /// </summary>
        HideColumn = 19,

        /// <summary>
        /// Inserts a column.
        /// </summary>
        InsertColumn = 20,

        /// <summary>
        /// Deletes the task.
        /// </summary>
        DeleteTask = 21,

        /// <summary>
        /// Inserts a task.
        /// </summary>
        InsertTask = 22,

        /// <summary>
        /// Adds a task.
        /// </summary>
        AddTask = 23,

        /// <summary>
        /// Adds a subtask.
        /// </summary>
        AddSubtask = 24,

        /// <summary>
        /// Deletes the link.
        /// </summary>
        DeleteLink = 25,

        /// <summary>
        /// Changes the table of the view.
        /// </summary>
        ChangeViewTable = 26,

        /// <summary>
        /// Calculates the project.
        /// </summary>
        CalculateProject = 27,

        /// <summary>
        /// Respects the links.
        /// </summary>
        RespectLinks = 28,

        /// <summary>
        /// Cancels the dragging of a task bar.
        /// </summary>
        CancelTaskBarDrag = 29,

        /// <summary>
        /// Enters edit mode.
        /// </summary>
        EnterEditMode = 30,

        /// <summary>
        /// Exits edit mode and accepts the changes.
        /// </summary>
        ExitEditModeAndAcceptChanges = 31,

        /// <summary>
        /// Exits edit mode and discards the changes.
        /// </summary>
        ExitEditModeAndDiscardChanges = 32,
    }
}
