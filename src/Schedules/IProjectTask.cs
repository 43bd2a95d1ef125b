namespace Infragistics.Controls.Schedules
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Represents a task in a project.
    /// </summary>
    public interface IProjectTask
    {
        /// <summary>
        /// Gets or sets the actual duration.
        /// </summary>
        ProjectDuration ActualDuration { get; set; }

        /// <summary>
        /// Gets or sets a DateTime value that specifies the actual finish of the task.
        /// </summary>
        DateTime? ActualFinish { get; set; }

        /// <summary>
        /// Gets or sets a DateTime value that specifies the actual start of the task.
        /// </summary>
        DateTime? ActualStart { get; set; }

        /// <summary>
        /// Gets a DateTime value that specifies the calculated finish of the task after all constraints and links are applied.
        /// </summary>
        [Browsable(false)]
        DateTime? CalculatedFinish { get; }

        /// <summary>
        /// Gets a DateTime value that specifies the calculated start of the task after all constraints and links are applied.
        /// </summary>
        [Browsable(false)]
        DateTime? CalculatedStart { get; }

        /// <summary>
        /// Gets a DateTime value that specifies the date through which the task is complete.
        /// </summary>
        DateTime? CompleteThrough { get; }

        /// <summary>
        /// Gets or sets the constraint date.
        /// </summary>
        DateTime? ConstraintDate { get; set; }

        /// <summary>
        /// Gets or sets the constraint type.
        /// </summary>
        ProjectTaskConstraintType ConstraintType { get; set; }

        /// <summary>
        /// Gets or sets the deadline for the task.
        /// </summary>
        DateTime? Deadline { get; set; }

        /// <summary>
        /// Gets or sets the display format of the durations.
        /// </summary>
        [Browsable(false)]
        ProjectDurationFormat DurationFormat { get; set; }

        /// <summary>
        /// Gets a DateTime value that specifies the earliest possible finish of a task with respect to its links,
        /// actual durations and remaining durations while considering other start constraints but disregarding the start or finish constraints of its late limits, and the task deadline.
        /// </summary>
        DateTime? EarlyFinish { get; }

        /// <summary>
        /// Gets a DateTime value that specifies the earliest possible start of a task with respect to its links,
        /// actual durations and remaining durations while considering other start constraints but disregarding the start or finish constraints of its late limits, and the task deadline.
        /// </summary>
        DateTime? EarlyStart { get; }

        /// <summary>
        /// Gets a value that specifies the difference between the scheduled and late finish of the task. Its value is derived from the scheduled and late finish values.
        /// </summary>
        ProjectDuration FinishSlack { get; }

        /// <summary>
        /// Gets a value that specifies the spare time available between the finish of the task and the start of its successors.
        /// </summary>
        ProjectDuration FreeSlack { get; }

        /// <summary>
        /// Gets the identifier of the task in the Project. 
        /// </summary>
        int? Id { get; }

        /// <summary>
        /// Gets or sets whether the task is active.
        /// </summary>
        [DefaultValue(true)]
        bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets whether the task bar is hidden.
        /// </summary>
        bool IsBarHidden { get; set; }

        /// <summary>
        /// Gets flag, whether the task is critical.
        /// </summary>
        bool IsCritical { get; }

        /// <summary>
        /// Gets or sets the flag determining whether the values are estimated.
        /// </summary>
        bool IsEstimated { get; set; }

        /// <summary>
        /// Gets or sets whether the task is expanded.
        /// </summary>
        /// <remarks>
        /// A task is expanded if its subtasks can be viewed.
        /// </remarks>
        [Browsable(false)]
        bool IsExpanded { get; set; }

        /// <summary>
        /// True to identify the task as manual, otherwise schedule calculation engine considers the task as automatic.
        /// </summary>
        [DefaultValue(true)]
        bool IsManual { get; set; }

        /// <summary>
        /// Gets or sets a value that considers the task as a marked task so that the application can apply a unique display or effect to it. 
        /// </summary>
        bool IsMarked { get; set; }

        /// <summary>
        /// Gets or sets a value that determines whether the task has equal start and finish dates.
        /// </summary>
        bool IsMilestone { get; set; }

        /// <summary>
        /// Returns True if the task is a placeholder used to represent an unloaded task.
        /// </summary>
        bool IsPlaceholder { get; }

        /// <summary>
        /// Returns true if the task is read-only, i.e. if the <see cref="Project"/> containing it is read-only.
        /// </summary>
        [Browsable(false)]
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets whether the task is a summary task.
        /// </summary>
        bool IsSummary { get; }

        /// <summary>
        /// Gets a DateTime value that specifies the latest allowable finish of a task with respect to its links and deadline 
        /// without extending the duration of other tasks, the end of the project, or the deadline.
        /// </summary>
        DateTime? LateFinish { get; }

        /// <summary>
        /// Gets a DateTime value that specifies the latest allowable start of a task with respect to its links and deadline 
        /// without extending the duration of other tasks, the end of the project, or the deadline.
        /// </summary>
        DateTime? LateStart { get; }

        /// <summary>
        /// Gets or sets the manual duration of the task.
        /// </summary>
        ManualProjectDuration ManualDuration { get; set; }

        /// <summary>
        /// Gets or sets the manual finish value.
        /// </summary>
        ManualDateTime ManualFinish { get; set; }

        /// <summary>
        /// Gets or sets the manual start value.
        /// </summary>
        ManualDateTime ManualStart { get; set; }

        /// <summary>
        /// Gets or sets the Notes of the task.
        /// </summary>
        string Notes { get; set; }

        /// <summary>
        /// Gets the outline level of the task which specifies the level of indenting of the task in the tree view of a Project Planner where 
        /// Tasks with lower levels precede the subtasks.
        /// </summary>
        /// <remarks>
        /// The OutlineLevel property of a task specifies the level of outlining of the tasks. The value zero indicates that the task is the summary 
        /// task of the project. The value one indicates that the task is a summary task or a task that belongs to the summary tasks of the project.
        /// The value two indicates that the task is a summary task or a task that belongs to the summary tasks of the tasks which have the outlining 
        /// level one, and so on...
        /// </remarks>
        int OutlineLevel { get; }

        /// <summary>
        /// Gets or sets the PercentComplete value of the task.
        /// </summary>
        decimal PercentComplete { get; set; }

        /// <summary>
        /// Gets or sets a string, which serves as an ID list representing tasks preceding the current task.
        /// </summary>
        string PredecessorsIdText { get; set; }

        /// <summary>
        /// Gets the Project that the task was created from, or null if the task has not been created from a Project.
        /// </summary>
        [Browsable(false)]
        Project Project { get; }

        /// <summary>
        /// Gets or sets the remaining duration.
        /// </summary>
        ProjectDuration RemainingDuration { get; set; }

        /// <summary>
        /// Gets a collection of Resources.
        /// </summary>
        [Browsable(false)]
        ProjectTaskResourceCollection Resources { get; }

        /// <summary>
        /// Gets or sets a string of Resource information (i.e. Resource Names).
        /// </summary>
        string ResourcesText { get; set; }

        /// <summary>
        /// Gets or sets the scheduled duration.
        /// </summary>
        ProjectDuration ScheduledDuration { get; set; }

        /// <summary>
        /// Gets or sets a DateTime value that specifies the scheduled finish of the task.
        /// </summary>
        DateTime ScheduledFinish { get; set; }

        /// <summary>
        /// Gets or sets a DateTime value that specifies the scheduled start of the task.
        /// </summary>
        DateTime ScheduledStart { get; set; }

        /// <summary>
        /// Gets a value that specifies the difference between the scheduled and late starts of the task.
        /// </summary>
        ProjectDuration StartSlack { get; }

        /// <summary>
        /// Gets or sets a string that serves as an ID List representing tasks succeeding the current task.
        /// </summary>
        string SuccessorsIdText { get; set; }

        /// <summary>
        /// Gets or sets the Name of the task.
        /// </summary>
        string TaskName { get; set; }

        /// <summary>
        /// Gets a collection of Tasks, which represent child tasks of this summary task. 
        /// </summary>
        [Browsable(false)]
        IEnumerable<IProjectTask> Tasks { get; }

        /// <summary>
        /// Gets a value that specifies the spare time available between the finish of a task with respect to its links, actual durations, 
        /// remaining durations and late limits, while considering the start or finish constraints of the task, project deadline, or the deadline of the task. 
        /// This sets the bounds over which a task can float with regard to its calculated early and late limits without affecting the end of the project.
        /// </summary>
        ProjectDuration TotalSlack { get; }
    }
}
