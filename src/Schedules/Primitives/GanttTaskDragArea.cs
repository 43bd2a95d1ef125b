/*
 * Makes a templated control whose AreaType property picks which kind of task-bar drag area it is,
 * and keeps the base class's CurrentAreaType derived from it. The value is mapped through
 * ProjectUtilities.GetAllowableTaskDragStates once in the constructor for the default, and again
 * in the change callback whenever AreaType changes, so CurrentAreaType always follows the latest
 * AreaType.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Represents a draggable area on a <see cref="GanttTaskPresenter"/> that can resize the start or finish of a task or move it.
	/// </summary>
	/// <remarks>
	/// <para class="body">A <see cref="GanttTaskDragArea"/> object provides a means for a <see cref="XamGantt"/> or <see cref="GanttTaskPresenter"/> to provide a way for end-users to move or resize a timtask on a <see cref="GanttView"/>. 
	/// </para>
	/// <para class="body">To ensure that it can provide the functionality it exposes the various <b>GanttTaskDragArea</b>objects avaialble should be children of a <see cref="GanttTaskPresenter"/>. This control will take responsibility for providing the proper support for the purpose of laying out the dragable objects, monitoring the status of the tasks and providing the necessary mouse capture logic.
	/// </para> 
	/// </remarks>
	public class GanttTaskDragArea : GanttTaskDragAreaBase
	{
		#region Dependency Properties

		/// <summary>
		/// Identifies the <see cref="AreaType"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreaTypeProperty;


		static GanttTaskDragArea()
		{
			// Registered with MoveTaskBar as the default and OnAreaTypeChanged as the callback;
			// after construction, that callback is the only place that keeps CurrentAreaType in
			// step with AreaType.
			AreaTypeProperty = DependencyPropertyUtilities.Register("AreaType",
				typeof(GanttTaskDragAreaType), typeof(GanttTaskDragArea),
				DependencyPropertyUtilities.CreateMetadata(
					GanttTaskDragAreaType.MoveTaskBar,
					new PropertyChangedCallback(GanttTaskDragArea.OnAreaTypeChanged))
			);


			// Points the default style lookup at this type, so a theme style keyed to
			// GanttTaskDragArea supplies the template rather than a style for the base class.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(GanttTaskDragArea), new FrameworkPropertyMetadata(
					typeof(GanttTaskDragArea)));

		}

		#endregion //Dependency Properties

		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="GanttTaskDragArea"/>.
		/// </summary>
		public GanttTaskDragArea()
		{
			// WPF does not raise the change callback for a property's default value, so without
			// this line CurrentAreaType would not reflect the MoveTaskBar default until AreaType
			// was first set to something else.
			this.CurrentAreaType = Infragistics.Controls.Schedules.ProjectUtilities.GetAllowableTaskDragStates(this.AreaType);
		}
		#endregion //Constructor

		#region Event Handlers

		/// <summary>
		/// Runs on every effective change of AreaType, whether it comes from a local value, a style
		/// or a binding, and recomputes CurrentAreaType with the same mapping the constructor uses.
		/// </summary>
		private static void OnAreaTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GanttTaskDragArea instance = (GanttTaskDragArea)d;
			instance.CurrentAreaType = Infragistics.Controls.Schedules.ProjectUtilities.GetAllowableTaskDragStates(instance.AreaType);
		}

		#endregion //Event Handlers

		#region Properties

		#region Public Properties

		#region AreaType

		/// <summary>
		/// Gets/sets the type of <see cref="GanttTaskDragArea"/>.
		/// </summary>
		/// <seealso cref="AreaTypeProperty"/>
		public GanttTaskDragAreaType AreaType
		{
			get
			{
				return (GanttTaskDragAreaType)this.GetValue(GanttTaskDragArea.AreaTypeProperty);
			}
			set
			{
				this.SetValue(GanttTaskDragArea.AreaTypeProperty, value);
			}
		}

		#endregion //AreaType	

		#endregion //Public Properties		
	
		#endregion //Properties	
	}
}
