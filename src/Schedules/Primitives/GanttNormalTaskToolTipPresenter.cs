/*
 * Supplies the normal task tooltip, which inherits the task and state handling of the base and
 * only registers its own default style.
 */
using System.Windows;
using Infragistics.Collections;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Tool tip displayed for a normal task.
	/// </summary>
	public class GanttNormalTaskToolTipPresenter : GanttTaskToolTipPresenterBase
	{
		static GanttNormalTaskToolTipPresenter()
		{
			// Makes WPF use the style keyed by this tooltip type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttNormalTaskToolTipPresenter),
				new FrameworkPropertyMetadata(typeof(GanttNormalTaskToolTipPresenter)));
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="GanttNormalTaskToolTipPresenter"/> class
		/// </summary>
		public GanttNormalTaskToolTipPresenter()
			: base()
		{
		}
	}
}
