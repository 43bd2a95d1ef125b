namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Identifies a property of a <see cref="ProjectResource"/>, whose value has changed.
    /// </summary>
    public enum ProjectResourceProperty
    {
        /// <summary>
        /// Specifies that the <see cref="ProjectResource.UniqueId"/> property changed.
        /// </summary>
        UniqueId,

        /// <summary>
        /// Specifies that the <see cref="ProjectResource.DisplayName"/> property changed.
        /// </summary>
        DisplayName
    }
}
