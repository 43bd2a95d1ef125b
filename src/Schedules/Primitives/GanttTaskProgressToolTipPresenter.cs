/*
 * Supplies the progress tooltip, which inherits the task and state handling of the base and only
 * registers its own default style.
 */
using System.Windows;
using Infragistics.Collections;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Tool tip displayed for progress.
	/// </summary>
	public class GanttTaskProgressToolTipPresenter : GanttTaskToolTipPresenterBase
	{
		static GanttTaskProgressToolTipPresenter()
		{
			// Makes WPF use the style keyed by this tooltip type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskProgressToolTipPresenter),
				new FrameworkPropertyMetadata(typeof(GanttTaskProgressToolTipPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskProgressToolTipPresenter"/> class
		/// </summary>
		public GanttTaskProgressToolTipPresenter()
			: base()
		{
		}
	}
}
