namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Identifies a property of a <see cref="ProjectColumn"/>, whose value has changed.
    /// </summary>
    public enum ProjectColumnProperty
    {
        /// <summary>
        /// Id property changed.
        /// </summary>
        Id,

        /// <summary>
        /// Key property changed.
        /// </summary>
        Key,

        /// <summary>
        /// AllowHide property changed.
        /// </summary>
        AllowHide,

        /// <summary>
        /// AllowMove property changed.
        /// </summary>
        AllowMove,

        /// <summary>
        /// AllowResize property changed.
        /// </summary>
        AllowResize,

        /// <summary>
        /// AllowShow property changed.
        /// </summary>
        AllowShow,

        /// <summary>
        /// HeaderTemplate property changed.
        /// </summary>
        HeaderTemplate,

        /// <summary>
        /// HeaderText property changed.
        /// </summary>
        HeaderText,

        /// <summary>
        /// HeaderTextHorizontalAlignment property changed.
        /// </summary>
        HeaderTextHorizontalAlignment,

        /// <summary>
        /// HeaderTextVerticalAlignment property changed.
        /// </summary>
        HeaderTextVerticalAlignment,

        /// <summary>
        /// IsReadOnly property changed.
        /// </summary>
        IsReadOnly,

        /// <summary>
        /// MaxWidth property changed.
        /// </summary>
        MaxWidth,

        /// <summary>
        /// MinWidth property changed.
        /// </summary>
        MinWidth,

        /// <summary>
        /// Width property changed.
        /// </summary>
        Width,
    }
}
