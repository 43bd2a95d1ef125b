using System;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Arguments for events related to changes in a project.
	/// </summary>
	/// <seealso cref="ProjectTask"/>
	public abstract class ProjectTaskEventArgs : EventArgs
	{
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTaskEventArgs"/> class.
		/// </summary>
		/// <param name="task">The task that is the target of the event.</param>
		internal ProjectTaskEventArgs(ProjectTask task)
		{
			this._task = task;
		}
		#endregion //Constructor	
        
		#region Properties
		#region Public Properties
		#region Task
		/// <summary>
		/// The task for the operation.
		/// </summary>
		public ProjectTask Task
		{
			get { return this._task; }
		}
		#endregion //Task	
		#endregion //Public Properties
		#endregion //Properties

        #region Member Variables

		private readonly ProjectTask _task;
		#endregion //Member Variables
	}
}
