namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the type of circular dependency encountered.
    /// </summary>
    public enum DependencyCircularityType
    {
        /// <summary>
        /// The task depends on itself.
        /// </summary>
        TaskDependsOnSelf,

        /// <summary>
        /// The task depends on a task that depends on it.
        /// </summary>
        TaskDependsOnDependent,

        /// <summary>
        /// The task depends on one of its descendant tasks.
        /// </summary>
        TaskDependsOnDescendant,

        /// <summary>
        /// A chain of dependencies between tasks forms a circle.
        /// </summary>
        CircularDependency,
    }
}
