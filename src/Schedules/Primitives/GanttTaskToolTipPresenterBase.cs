/*
 * Serves as the common base for task tooltips. It keeps the target task in a field, listens to
 * that task's property changes, and invalidates measure whenever the task or its state flags
 * change. Derived tooltips react to specific property names by overriding
 * OnSubObjectPropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Base class for tool tips displayed over <see cref="GanttTaskPresenter"/>.
	/// </summary>
	public class GanttTaskToolTipPresenterBase : Control, IPropertyChangeListener, ITypedPropertyChangeListener<object, string>
	{
		#region Member Variables
		 
		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskToolTipPresenterBase"/> class
		/// </summary>
		protected GanttTaskToolTipPresenterBase()
		{
		} 
		#endregion //Constructor

		#region Properties

		#region Public Properties

		#region Task

		/// <summary>
		/// Identifies the <see cref="Task"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TaskProperty = DependencyPropertyUtilities.Register("Task",
			typeof(IProjectTask), typeof(GanttTaskToolTipPresenterBase),
			DependencyPropertyUtilities.CreateMetadata(null, OnTaskChanged));

		/// <summary>
		/// Backing field read by the Task getter. It is updated only in OnTaskChanged, so it
		/// follows the dependency property whether the value comes from the setter, a binding or a
		/// style.
		/// </summary>
		private IProjectTask _task;

		private static void OnTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GanttTaskToolTipPresenterBase TaskToolTipPresenter = (GanttTaskToolTipPresenterBase)d;
			// The helper receives the field by reference together with this presenter, which
			// implements the listener interface, so the stored task and the listener that receives
			// its change notifications are passed in a single call.
			ScheduleUtilities.ManageListenerHelperObj(ref TaskToolTipPresenter._task, e.NewValue as IProjectTask, TaskToolTipPresenter, true);
			// Measure is invalidated so that derived tooltips can rebuild any values that depend
			// on the task during the next layout pass.
			TaskToolTipPresenter.InvalidateMeasure();
		}

		/// <summary>
		/// Gets/sets the target <see cref="IProjectTask"/>.
		/// </summary>
		public IProjectTask Task
		{
			get
			{
				return _task;
			}
			set
			{
				this.SetValue(GanttTaskToolTipPresenterBase.TaskProperty, value);
			}
		}
		#endregion //Task

		#region TaskStates

		/// <summary>
		/// Identifies the <see cref="TaskStates"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TaskStatesProperty = DependencyPropertyUtilities.Register("TaskStates",
			typeof(ProjectTaskStates), typeof(GanttTaskToolTipPresenterBase),
			DependencyPropertyUtilities.CreateMetadata(ProjectTaskStates.None, OnTaskStatesChanged));

		private static void OnTaskStatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GanttTaskToolTipPresenterBase TaskToolTipPresenter = (GanttTaskToolTipPresenterBase)d;
			TaskToolTipPresenter.OnTaskStatesChanged((ProjectTaskStates)e.OldValue, (ProjectTaskStates)e.NewValue);
		}

		/// <summary>
		/// Derived tooltips can override this; the base only requests a new measure pass.
		/// </summary>
		internal virtual void OnTaskStatesChanged(ProjectTaskStates oldValue, ProjectTaskStates newValue)
		{
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Gets the <see cref="ProjectTaskStates"/> of the target <see cref="IProjectTask"/>.
		/// </summary>
		public ProjectTaskStates TaskStates
		{
			get
			{
				return (ProjectTaskStates)this.GetValue(GanttTaskToolTipPresenterBase.TaskStatesProperty);
			}
			set
			{
				this.SetValue(GanttTaskToolTipPresenterBase.TaskStatesProperty, value);
			}
		}
		#endregion //TaskStates

		#endregion //Public Properties 
		#endregion //Properties

		#region Event handling

		internal virtual void OnSubObjectPropertyChanged(object dataItem, string property, object extraInfo)
		{

		}

		#endregion //Event handling

		#region IPropertyChangeListener<object,string> Members

		/// <summary>
		/// Explicit interface member that forwards every notification, whatever its source object,
		/// to the overridable handler; filtering by object and by property name is left to
		/// overrides.
		/// </summary>
		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			this.OnSubObjectPropertyChanged(dataItem, property, extraInfo);
		}

		#endregion
	}
}
