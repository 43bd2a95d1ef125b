/*
 * Supplies the milestone tooltip, which inherits the task and state handling of the base and only
 * registers its own default style.
 */
using System.Windows;
using Infragistics.Collections;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Tool tip displayed for a milestone task.
	/// </summary>
	public class GanttMilestoneTaskToolTipPresenter : GanttTaskToolTipPresenterBase
	{
		static GanttMilestoneTaskToolTipPresenter()
		{
			// Makes WPF use the style keyed by this tooltip type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttMilestoneTaskToolTipPresenter),
				new FrameworkPropertyMetadata(typeof(GanttMilestoneTaskToolTipPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttMilestoneTaskToolTipPresenter"/> class
		/// </summary>
		public GanttMilestoneTaskToolTipPresenter()
			: base()
		{
		}
	}
}
