namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Identifies a property of a <see cref="ProjectDate"/>, whose value has changed.
    /// </summary>
    public enum ProjectDateProperty
    {
        /// <summary>
        /// Specifies that the Start property has changed.
        /// </summary>
        Start,

        /// <summary>
        /// Specifies that the Finish property has changed.
        /// </summary>
        Finish
    }
}
