/*
 * Supplies the slack tooltip, which inherits the task and state handling of the base and only
 * registers its own default style.
 */
using System.Windows;
using Infragistics.Collections;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Tool tip displayed for slack.
	/// </summary>
	public class GanttTaskSlackToolTipPresenter : GanttTaskToolTipPresenterBase
	{
		static GanttTaskSlackToolTipPresenter()
		{
			// Makes WPF use the style keyed by this tooltip type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskSlackToolTipPresenter),
				new FrameworkPropertyMetadata(typeof(GanttTaskSlackToolTipPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskSlackToolTipPresenter"/> class
		/// </summary>
		public GanttTaskSlackToolTipPresenter()
			: base()
		{
		}
	}
}
