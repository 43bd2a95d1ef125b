using System;
using System.Collections.Generic;

namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Provides selection change notification for grids in the gantt via the <see cref="XamGantt.GridSelectionChanged"/> event. The notification includes a generic argument that permits identification of the grid responsible for this event.
    /// </summary>
    /// <typeparam name="T">Type of the grid raising this event. Though this parameter doesn't appear to be used, it serves to permit top level notification of the event with a specific grid identification.</typeparam>
    public class GanttGridSelectionChangedEventArgs<T> : EventArgs	
    {
        private IList<T> _previouslySelectedItems;
        private IList<T> _newSelectedItems;

        internal GanttGridSelectionChangedEventArgs(IList<T> previouslySelectedItems, IList<T> newSelectedItems)
        {
            _previouslySelectedItems = previouslySelectedItems;
            _newSelectedItems = newSelectedItems;
        }


        /// <summary>
        /// Gets the collection of previously selected items. <see cref="IList"/>
        /// </summary>
        public IList<T> PreviouslySelectedItems { get { return _previouslySelectedItems; } }

        /// <summary>
        /// Gets the collection of newly selected items. <see cref="IList"/>
        /// </summary>
        public IList<T> NewSelectedItems { get { return _newSelectedItems; } }
    }

	/// <summary>
	/// The event data that is passed to the <see cref="Infragistics.Controls.Schedules.GanttTimescaleArea.TaskBarDragStarting"/> event.
	/// </summary>
    public class GanttTaskBarDragStartingEventArgs : EventArgs 
    {
        private IProjectTask _task;
        private bool _cancel;
		private GanttTaskBarDragOperation _dragOperation;

        internal GanttTaskBarDragStartingEventArgs(IProjectTask task, GanttTaskBarDragOperation dragOperation)
		{
            CoreUtilities.ValidateNotNull(task, "task");
			_task = task;
			_dragOperation = dragOperation;
		}

		/// <summary>
		/// Gets or sets a value indicating whether to cancel the drag operation.
		/// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

		/// <summary>
		/// Gets the operation of the current drag mode. 
		/// </summary>
		public GanttTaskBarDragOperation DragOperation
		{
			get { return _dragOperation; }
		}

		/// <summary>
		/// Gets the task that has been selected for drag.
		/// </summary>
		public IProjectTask Task
		{
			get { return _task; }
		}
	}

	/// <summary>
	/// The event data that is passed to the <see cref="Infragistics.Controls.Schedules.GanttTimescaleArea.TaskBarDragging"/> event.
	/// </summary>
    public class GanttTaskBarDraggingEventArgs : EventArgs
    {
        private IProjectTask _task;
        private bool _cancel;
		private GanttTaskBarDragOperation _dragOperation;
        private DateTime _dropDateTime;
        private DateTime? _newDateTime;

        internal GanttTaskBarDraggingEventArgs(IProjectTask task, GanttTaskBarDragOperation dragOperation, DateTime dropDateTime, DateTime? newDateTime)
		{
            CoreUtilities.ValidateNotNull(task, "task");
			_task = task;
			_dragOperation = dragOperation;
            _dropDateTime = dropDateTime;
            _newDateTime = newDateTime;
		}

		/// <summary>
		/// Gets or sets a value indicating whether to cancel the drag operation.
		/// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

		/// <summary>
		/// Gets the operation of the current drag mode. 
		/// </summary>
		public GanttTaskBarDragOperation DragOperation
		{
			get { return _dragOperation; }
		}

        /// <summary>
        /// Gets the drag target date.
        /// </summary>
        /// <seealso cref="TaskBarDragCompleted"/>
        /// <seealso cref="DropDateTime"/>
        /// <seealso cref="NewDateTime"/>
        public DateTime DropDateTime
        {
            get { return _dropDateTime; }
        }

        /// <summary>
        /// Gets or sets the date to be used as the target of the task drag operation.
        /// </summary>
        /// <remarks>
        /// <para class="body">The value is defaulted to the same date contained in the <see cref="DropDateTime"/> property but may be modified by the client to any valid <see cref="DateTime"/>.</para>
        /// </remarks>
        /// <seealso cref="DropDateTime"/>
        /// <seealso cref="TaskBarDragCompleted"/>
        /// <seealso cref="DropDateTime"/>
        /// <seealso cref="NewDateTime"/>
        public DateTime? NewDateTime
        {
            get { return _newDateTime; }
            set { _newDateTime = value; }
        }

		/// <summary>
		/// Gets the task that is being dragged.
		/// </summary>
		public IProjectTask Task
		{
			get { return _task; }
		}
	}

	/// <summary>
	/// The event data that is passed to the <see cref="Infragistics.Controls.Schedules.GanttTimescaleArea.TaskBarDragCompleted"/> event.
	/// </summary>	
    public class GanttTaskBarDragCompletedEventArgs : EventArgs 
    {
        private IProjectTask _task;
        private bool _cancelled;
		private GanttTaskBarDragOperation _dragOperation;

        internal GanttTaskBarDragCompletedEventArgs(IProjectTask task, GanttTaskBarDragOperation dragOperation, bool cancelled)
		{
            CoreUtilities.ValidateNotNull(task, "task");
			_task = task;
            _cancelled = cancelled;
			_dragOperation = dragOperation;
		}

		/// <summary>
		/// Gets a value indicating whether the drag operation was cancelled.
		/// </summary>
        public bool Cancelled { get { return _cancelled; } }

		/// <summary>
		/// Gets the drag operation of the completed drag.
		/// </summary>
        public GanttTaskBarDragOperation DragOperation
		{
			get { return _dragOperation; }
		}

		/// <summary>
		/// Gets the task that has been dragged.
		/// </summary>
		public IProjectTask Task
		{
			get { return _task; }
		}
	}

    /// <summary>
    /// The event data that is passed to the <see cref="GanttTimescaleArea.TaskDependencyDragCompleted"/> event.
    /// </summary>
    internal class GanttTaskDependencyDragCompletedEventArgs : EventArgs
    {
        private ProjectTaskDependency _dependency;

        internal GanttTaskDependencyDragCompletedEventArgs(ProjectTaskDependency dependency)
        {
            _dependency = dependency;
        }

        /// <summary>
        /// Gets the task dependency  that has been dragged. This may be null when task dependency is cancelled.
        /// </summary>
        public ProjectTaskDependency Dependency
        {
            get { return _dependency; }
        }
    }
}
