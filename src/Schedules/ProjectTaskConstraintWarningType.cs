/*
 * Causes of a constraint warning, numbered 0 through 2.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskConstraintWarningType
    {
        ChangeConstraintType = 0,
        ConstraintConflictsWithSubtaskConstraint = 1,
        PossibleFutureConflict = 2,
    }
}
