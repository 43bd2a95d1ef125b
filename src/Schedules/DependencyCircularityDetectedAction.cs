namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the action to take when circular dependency is detected.
    /// </summary>
    public enum DependencyCircularityDetectedAction
    {
        /// <summary>
        /// Throws a <see cref="ProjectDependencyCircularityException"/>
        /// </summary>
        ThrowException,

        /// <summary>
        /// Removes the dependency that would create the circular dependency.
        /// </summary>
        RemoveDependency
    }
}
