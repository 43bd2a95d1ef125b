using System;
using Infragistics;
using System.Windows;
using System.Windows.Input;

using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Grids.Primitives;


namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Command source to expose <see cref="GanttCommand"/> commands in attributes/markup.
    /// </summary>
    public class GanttCommandSource : CommandSource
    {


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GanttCommandSource()
        {
            // This is a major performance hit that is being taken
            // since the NotifyCanExecuteChanged method forces a re-evaluation of the
            // CanExecute method of all commands registered with the Commanding class.
            // Set a thread static value so that if someone else already has a delayed
            // call to notify then we do not need to queue another notification.
            // 
            if (_pendingNotifyCanExecute == null)
                _pendingNotifyCanExecute = this.Dispatcher.BeginInvoke(new System.Threading.SendOrPostCallback(DelayedCanExecuteChanged), new object[] { null });
        }
        #endregion Constructor

        #region CommandType

        /// <summary>
        /// Gets/sets the <see cref="GanttCommandId"/> that identifies the command to perform.
        /// </summary>
        public GanttCommandId CommandType
        {
            get;
            set;
        }

        #endregion CommandType

        #region Base Class Overrides

        #region ResolveCommand

        /// <summary>
        /// Returns the command to perform
        /// </summary>
        /// <returns>A <see cref="GanttCommand"/>.</returns>
        protected override ICommand ResolveCommand()
        {
            return new GanttCommand(this.CommandType);
        }

        #endregion ResolveCommand
        #endregion Base Class Overrides

        #region Private Members

        // We really do not need to cause global re-evaluation
        // of all command CanExecute's at the time  of the property change. We can
        // set a thread static flag to indicate that someone has posted a message to
        // cause a cleaup and only have 1 delayed notification. Once the notification
        // is processed then the flag is reset so that any new notifications that may
        // come in become delayed. Adding this flag also simplifies the DelayedCanExecuteChanged
        // method so that it always calls the notify method (so that we don't have to 
        // do an if check in the DelayedCanExecuteChanged method). Since all we are
        // doing is resetting the field then this check was not needed. In the 
        // DelayedCanExecuteChanged we always go ahead and cause the re-evaluation.


        [ThreadStatic()]
        private static System.Windows.Threading.DispatcherOperation _pendingNotifyCanExecute;

        private static void DelayedCanExecuteChanged(object param)
        {
            _pendingNotifyCanExecute = null;

            CommandSourceManager.NotifyCanExecuteChanged(typeof(GanttCommand));
        }
        #endregion Private Members
    }
}


#region XamGanttCommand

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Gantt Command
    /// </summary>
    /// <seealso cref="GanttCommandId"/>
    public class GanttCommand : GanttCommandBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandType">Identifies a gantt command</param>
        /// <seealso cref="GanttCommandId"/>
        public GanttCommand(GanttCommandId commandType)
        {
            _commandType = commandType;
        }
        #endregion //Constructor	
    
        #region Base Class Overrides

            #region CanExecute

        /// <summary>
        /// Returns true of the command can be executed
        /// </summary>
        /// <param name="parameter">May specify the <see cref="XamGantt"/> for which to execute the command; otherwise the command source is used to retrieve the <see cref="XamGantt"/>.</param>
        /// <returns>True if the command can be executed.</returns>
        public override bool CanExecute(object parameter)
        {
            XamGantt gantt = this.GetGantt(parameter);

            if (gantt == null)
                return true;
            
            // Verify with the XamGantt
            return gantt.CanExecuteCommand(_commandType, parameter);
        }
            #endregion CanExecute	
    
            #region ExecuteCommand

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="gantt">The <see cref="XamGantt"/> on which to perform the command.</param>
        /// <param name="parameter">Extra information associated with the command.</param>
        /// <seealso cref="GanttCommandBase.Execute"/>
        protected override void ExecuteCommand(XamGantt gantt, object parameter)
        {
            CommandSource commandSource = this.CommandSource;
            gantt.ExecuteCommand(_commandType, parameter, 
                commandSource != null ? commandSource.SourceElement : null, true);
        }
            #endregion ExecuteCommand	
    
        #endregion //Base Class Overrides

        #region Member Variables

        private GanttCommandId _commandType;

        #endregion //Member Variables


    }
}
#endregion //XamGanttCommand
