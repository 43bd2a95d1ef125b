namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Determines the action to take when actual values are lost.
    /// </summary>
    public enum ActualValuesLostWarningAction
    {
        /// <summary>
        /// Allow the actual values to be lost. 
        /// </summary>
        Allow,

        /// <summary>
        /// Cancel the action.
        /// </summary>
        Cancel
    }
}
