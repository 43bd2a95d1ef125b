/*
 * Exposes a task bar presenter to UI Automation as a Custom control whose class name is the
 * presenter's runtime type name. When no automation name is set, the name comes from
 * Project.GetString. That call is given the presenter's DefaultAutomationNameResourceId and the
 * task's TaskName, so screen readers announce the task by name.
 */
using System;
using System.Text;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;

namespace Infragistics.AutomationPeers
{
    /// <summary>
	/// Exposes <see cref="GanttTaskPresenterBase"/> types to UI automation.
	/// </summary>
	public class GanttTaskPresenterBaseAutomationPeer : FrameworkElementAutomationPeer
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of <see cref="GanttTaskPresenterBaseAutomationPeer"/>.
		/// </summary>
		/// <param name="owner">The <see cref="GanttTaskPresenterBase"/> to expose.</param>
		public GanttTaskPresenterBaseAutomationPeer(GanttTaskPresenterBase owner)
			: base(owner)
		{
		}

		#endregion // Constructor

		#region Base class overrides

		#region GetAutomationControlTypeCore

		/// <summary>
		/// Returns the control type for this peer.
		/// </summary>
		/// <returns>Custom</returns>
		/// <seealso cref="AutomationPeer.GetAutomationControlTypeCore"/>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
		}

		#endregion // GetAutomationControlTypeCore

		#region GetClassNameCore

		/// <summary>
		/// Returns the class name of the object that is associated with <see cref="GanttTaskPresenterBase"/>
		/// </summary>
		/// <returns>The class name of the <see cref="GanttTaskPresenterBase"/></returns>
		/// <seealso cref="Infragistics.Controls.Schedules.Primitives.GanttTaskPresenterBase"/>
		/// <seealso cref="AutomationPeer.GetClassNameCore"/>
		protected override string GetClassNameCore()
		{
			// Runtime type name, so each derived presenter reports its own class.
			return this.Owner.GetType().Name;
		}

		#endregion // GetClassNameCore

		#region GetNameCore

		/// <summary>
		/// Returns the name of an element that is associated with this <see cref="GanttTaskPresenterBase"/>
		/// </summary>
		/// <returns>The class name of the element that is associated with this automation peer</returns>
		/// <seealso cref="Infragistics.Controls.Schedules.Primitives.GanttTaskPresenterBase"/>
		/// <seealso cref="AutomationPeer.GetNameCore"/>
		protected override string GetNameCore()
		{
			string name = base.GetNameCore();

			// An explicitly set automation name always wins; the task-based name is used only when
			// that name is null or empty.
			if (String.IsNullOrEmpty(name))
			{
				GanttTaskPresenterBase taskPresenter = this.Owner as GanttTaskPresenterBase;

				IProjectTask task = taskPresenter.Task;
				
				// With no task bound, the name stays the null or empty value returned by the base
				// peer.
				if (task != null)
					name = Project.GetString(taskPresenter.DefaultAutomationNameResourceId, task.TaskName);
			}
			return name;
		}

        #endregion // GetNameCore

        #endregion // Base class overrides
	}
}
