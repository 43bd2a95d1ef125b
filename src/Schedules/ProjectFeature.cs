namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Represents the feature of the project.
    /// </summary>
    internal enum ProjectFeature
    {
        /// <summary>
        /// Indicates the project can have manual tasks.
        /// </summary>
        ManualTasks,

        /// <summary>
        /// Indicates the project can have tasks with percent complete property.
        /// </summary>
        PercentComplete,

        /// <summary>
        /// Indicates the project can have the tasks with predecessors.
        /// </summary>
        Predecessors,

        /// <summary>
        /// Indicates the proejct can have tasks with estimated duration property.
        /// </summary>
        EstimatedTaskDurations,

        /// <summary>
        /// Indicates the tasks in the project can have resources.
        /// </summary>
        Resources,
    }
}
