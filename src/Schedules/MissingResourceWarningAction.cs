namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the action to take when an independent resource is missing from the collection.
    /// </summary>
    public enum MissingResourceWarningAction
    {
        /// <summary>
        /// Add the missing resource to the resource collection in the project.
        /// </summary>
        AddResource,

        /// <summary>
        /// Use the found resource.
        /// </summary>
        UseResource,

        /// <summary>
        /// Remove the resource association to any task.
        /// </summary>
        RemoveResource,

        /// <summary>
        /// Throw a <see cref="MissingIndependentResourceException"/>
        /// </summary>
        ThrowException,

        /// <summary>
        /// Cancel the action.
        /// </summary>
        Cancel
    }
}
