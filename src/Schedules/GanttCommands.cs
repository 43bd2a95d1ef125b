using System;
using System.Windows;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Event arguments for events raised after a command was executed.
	/// </summary>
	/// <seealso cref="ProjectGanttView.CommandExecuted"/>
	public class GanttCommandExecutedEventArgs : EventArgs
	{
		#region Member Variables

		private readonly GanttCommandId _command;
		private readonly object _commandParameter;
		private readonly FrameworkElement _sourceElement;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new <see cref="GanttCommandExecutedEventArgs"/> instance.
		/// </summary>
		/// <param name="command">The command that was executed.</param>
		/// <param name="commandParameter">The command parameter assocciated with the command.</param>
		/// <param name="sourceElement">The element that was used to execute the command</param>
		internal GanttCommandExecutedEventArgs(GanttCommandId command, object commandParameter, FrameworkElement sourceElement)
		{
			this._command = command;
			this._commandParameter = commandParameter;
			this._sourceElement = sourceElement;
		}
		#endregion //Constructor
		#region Properties
		#region Command

		/// <summary>
		/// The identifier for the command.
		/// </summary>
		/// <seealso cref="ProjectGanttView.CommandExecuted"/>
		public GanttCommandId Command
		{
			get { return this._command; }
		}
		#endregion //Command

		#region CommandParameter

		/// <summary>
		/// The optional parameter associated with the command.
		/// </summary>
		/// <seealso cref="ProjectGanttView.CommandExecuted"/>
		public object CommandParameter
		{
			get { return this._commandParameter; }
		}
		#endregion //CommandParameter

		#region SourceElement

		/// <summary>
		/// The <see cref="FrameworkElement"/> that invoked the command.
		/// </summary>
		/// <seealso cref="ProjectGanttView.CommandExecuted"/>
		public FrameworkElement SourceElement
		{
			get { return this._sourceElement; }
		}
		#endregion //SourceElement
		#endregion //Properties
	}

	/// <summary>
	/// Event arguments for events raised before a command is executed.
	/// </summary>
	public class GanttCommandExecutingEventArgs : Infragistics.CancellableEventArgs
	{
		#region Member Variables

		private readonly GanttCommandId _command;
		private readonly object _commandParameter;
		private readonly FrameworkElement _sourceElement;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new <see cref="GanttCommandExecutingEventArgs"/> instance.
		/// </summary>
		/// <param name="command">The command that is being executed.</param>
		/// <param name="commandParameter">The command parameter assocciated with the command.</param>
		/// <param name="sourceElement">The element that is being used to execute the command</param>
		internal GanttCommandExecutingEventArgs(GanttCommandId command, object commandParameter, FrameworkElement sourceElement)
		{
			this._command = command;
			this._commandParameter = commandParameter;
			this._sourceElement = sourceElement;
		}
		#endregion //Constructor

		#region Properties
		
		#region Command

		/// <summary>
		/// The identifier for the command.
		/// </summary>
		/// <seealso cref="ProjectGanttView.CommandExecuting"/>
		public GanttCommandId Command
		{
			get { return this._command; }
		}
		#endregion //Command

		#region CommandParameter

		/// <summary>
		/// The optional parameter associated with the command.
		/// </summary>
		/// <seealso cref="ProjectGanttView.CommandExecuting"/>
		public object CommandParameter
		{
			get { return this._commandParameter; }
		}
		#endregion //CommandParameter

		#region SourceElement

		/// <summary>
		/// The <see cref="FrameworkElement"/> that invoked the command.
		/// </summary>
		/// <seealso cref="ProjectGanttView.CommandExecuting"/>
		public FrameworkElement SourceElement
		{
			get { return this._sourceElement; }
		}
		#endregion //SourceElement
		#endregion //Properties
	}
}
