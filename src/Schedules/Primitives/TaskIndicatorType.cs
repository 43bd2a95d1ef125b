/*
 * Kinds of task indicators, covering constraints, completion, notes and deadline, numbered 0
 * through 5.
 */
namespace Infragistics.Controls.Schedules.Primitives
{
    public enum TaskIndicatorType
    {
        FlexibleConstraint = 0,
        InflexibleConstraint = 1,
        ConstraintViolation = 2,
        Completed = 3,
        Notes = 4,
        Deadline = 5,
    }
}
