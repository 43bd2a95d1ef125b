/*
 * Constraint kinds for a project task, numbered 0 through 7, each tagged with a description
 * attribute.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTaskConstraintType
    {
        /// <summary>
        /// Each description key is TaskConstraintType_ followed by the member name, so keep the two
        /// matched when adding or renaming members.
        /// </summary>
        [Infragistics.SRDescription("TaskConstraintType_AsSoonAsPossible")]
        AsSoonAsPossible = 0,
        [Infragistics.SRDescription("TaskConstraintType_AsLateAsPossible")]
        AsLateAsPossible = 1,
        [Infragistics.SRDescription("TaskConstraintType_MustStartOn")]
        MustStartOn = 2,
        [Infragistics.SRDescription("TaskConstraintType_MustFinishOn")]
        MustFinishOn = 3,
        [Infragistics.SRDescription("TaskConstraintType_StartNoEarlierThan")]
        StartNoEarlierThan = 4,
        [Infragistics.SRDescription("TaskConstraintType_StartNoLaterThan")]
        StartNoLaterThan = 5,
        [Infragistics.SRDescription("TaskConstraintType_FinishNoEarlierThan")]
        FinishNoEarlierThan = 6,
        [Infragistics.SRDescription("TaskConstraintType_FinishNoLaterThan")]
        FinishNoLaterThan = 7,
    }
}
