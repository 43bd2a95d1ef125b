namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the operation performed by a task bar during dragging with the mouse.
    /// </summary>
    public enum GanttTaskBarDragOperation
    {
        /// <summary>
        /// While dragging, only moves the start of the task.
        /// </summary>
        MoveStartOnly,

        /// <summary>
        /// While dragging, only moves the finish of the task.
        /// </summary>
        MoveFinishOnly,

        /// <summary>
        /// While dragging, moves the task and retains its duration.
        /// </summary>
        MoveTask,

        /// <summary>
        /// While dragging, moves the deadline of the task.
        /// </summary>
        MoveDeadline,

        /// <summary>
        /// While dragging, changes the percent complete of the task.
        /// </summary>
        ChangePercentComplete,

        /// <summary>
        /// While dragging, ressizes the start and finish of the task.
        /// </summary>
        ResizeTask
    }
}
