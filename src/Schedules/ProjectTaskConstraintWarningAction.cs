/*
 * Choices for a constraint warning: leave the constraint, modify it, or cancel.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskConstraintWarningAction
    {
        DoNotModifyConstraint = 0,
        ModifyConstraint = 1,
        Cancel = 2,
    }
}
