/*
 * Supplies the milestone variant of the task bar, which adds no behaviour of its own and only
 * points WPF at its own default style, while the shared visibility rules, including the milestone
 * branch that checks for this exact type, live in GanttTaskPresenter.
 */
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Controls;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A standard visual for a Milestone task.
	/// </summary>
    public class GanttMilestoneTaskPresenter : GanttTaskPresenter
	{
        #region Constructor 

        static GanttMilestoneTaskPresenter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttMilestoneTaskPresenter),
				new FrameworkPropertyMetadata(typeof(GanttMilestoneTaskPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttMilestoneTaskPresenter"/> class
		/// </summary>
		public GanttMilestoneTaskPresenter()
			: base()
		{
		} 

        #endregion //Constructor

	}
}
