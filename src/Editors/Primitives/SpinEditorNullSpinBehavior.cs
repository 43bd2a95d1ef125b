namespace Infragistics.Controls.Editors.Primitives
{
    /// <summary>
    /// Enumeration specifying the behavior to take when attempting to spin a SpinValueEditor with a null Value.
    /// </summary>
    /// <seealso cref="Infragistics.Controls.Editors.Primitives.SpinValueEditorControlBase.NullSpinBehavior" />
    public enum SpinEditorNullSpinBehavior
    {
        /// <summary>
        /// Disables spinning on the value
        /// </summary>
        DisableSpin = 0,

        /// <summary>
        /// Sets the value to the Minimum or Maximum when spinning in the respective direction.
        /// </summary>
        UseMinimumOrMaximum = 1,

        /// <summary>
        /// Sets the value to the NullSpinValue
        /// </summary>
        /// <seealso cref="Infragistics.Controls.Editors.Primitives.SpinValueEditorControlBase.NullSpinValue" />
        UseNullSpinValue = 2
    }
}
