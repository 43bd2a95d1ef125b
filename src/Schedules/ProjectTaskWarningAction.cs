/*
 * Continue or cancel after a general task warning.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskWarningAction
    {
        Continue = 0,
        Cancel = 1,
    }
}
