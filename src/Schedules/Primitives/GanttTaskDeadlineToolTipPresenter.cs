/*
 * Supplies the deadline tooltip, which inherits the task and state handling of the base and only
 * registers its own default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Tool tip displayed for a task deadline.
	/// </summary>
	public class GanttTaskDeadlineToolTipPresenter : GanttTaskToolTipPresenterBase
	{
		static GanttTaskDeadlineToolTipPresenter()
		{
			// Makes WPF use the style keyed by this tooltip type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDeadlineToolTipPresenter),
				new FrameworkPropertyMetadata(typeof(GanttTaskDeadlineToolTipPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskDeadlineToolTipPresenter"/> class
		/// </summary>
		public GanttTaskDeadlineToolTipPresenter()
			: base()
		{
		}
	}
}
