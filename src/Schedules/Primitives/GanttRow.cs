using System;
using System.Windows;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Provides information about the individual task rows with a XamGantt control.
    /// </summary>
    /// <seealso cref="XamGantt.Rows"/>
    /// <seealso cref="XamGantt.ActiveRow"/>
    /// <seealso cref="GanttRowSelector"/>
    public class GanttRow : Infragistics.PropertyChangeNotifierExtended
    {
        #region Members

        private IProjectTask _task;

        #region _gridRow

        private WeakReference _gridRow;

        #endregion //_gridRow	
    
        #region Is<somestate>
        private bool _isAlternate,
                     _isActive,
                     _isSelected,
                     _isMouseOver;
        #endregion //Is<somestate>

        #region Position
        private ItemPosition? _position; 
	    #endregion //Position	

        #endregion //Members	
	
        #region Constructor

        internal GanttRow(IProjectTask task)
        {
            CoreUtilities.ValidateNotNull(task);
            _task = task;
        }
        #endregion //Constructor

        #region Properties

        #region IsActive
        /// <summary>
        /// Indicates whether a particular row is active.
        /// </summary>
        /// <seealso cref="GanttRow.IsSelected" />
        public bool IsActive
        {
            get { return _isActive; }
            internal set { this.SetField(ref _isActive, value, "IsActive"); }
        }
        #endregion //IsActive	

		#region IsAlternate

		/// <summary>
        /// Indicates whether a particular item, such as a cell, is in an alternate state for display purposes.
		/// </summary>
        public bool IsAlternate
        {
            get { return _isAlternate; }
            internal set { this.SetField(ref _isAlternate, value, "IsAlternate"); }
        }
		#endregion //IsAlternate	
	
        #region IsMouseOver
        /// <summary>
        /// Returns or sets a boolean indicating if the row is currently under the mouse
        /// </summary>
        public bool IsMouseOver
        {
            get { return _isMouseOver; }
            internal set { this.SetField(ref _isMouseOver, value, "IsMouseOver"); }
        }
        #endregion //IsMouseOver	

        #region IsSelected
        /// <summary>
        /// Indicates whether a particular row is selected.
        /// </summary>
        /// <seealso cref="GanttRow.IsActive" />
        public bool IsSelected
        {
            get { return _isSelected; }

            internal set { this.SetField(ref _isSelected, value, "IsSelected"); }
        }
        #endregion //IsSelected

        #region Task
        /// <summary>
        /// Returns the Task associated with this row.
        /// </summary>
        public IProjectTask Task
        {
            get { return _task; }
        }
        #endregion //Task

        #region GridRow

        internal Infragistics.Controls.Grids.RowBase GridRow
        {
            get { return CoreUtilities.GetWeakReferenceTargetSafe(_gridRow) as Infragistics.Controls.Grids.RowBase; }
            set
            {
                if (null == value)
                    _gridRow = null;
                else
                    _gridRow = new WeakReference(value);
            }
        }
        #endregion //GridRow	
    
        #region Position
        internal ItemPosition? Position
        {
            get { return _position; }
            set { this.SetField(ref _position, value, "Position"); }
        } 
	    #endregion //Position	

        #endregion //Properties
    }
}
