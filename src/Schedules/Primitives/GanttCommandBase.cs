using System;
using Infragistics;
using System.Windows;

using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls;
using System.Windows.Media;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;


namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Base class for Gantt commands
    /// </summary>
    public abstract class GanttCommandBase : CommandBase
    {
        #region Abstract Methods

        /// <summary>
        /// Method to perform the command in the inheriting class
        /// </summary>
        /// <param name="gantt">The <see cref="XamGantt"/> on which the command should be executed</param>
        /// <param name="parameter">The parameter associated with the command</param>
        protected abstract void ExecuteCommand(XamGantt gantt, Object parameter);

        #endregion Abstract Methods
    
        #region Base Overrides

            #region CanExecute


        public override bool CanExecute(object parameter)
        {
            return true;
        }
            #endregion CanExecute

            #region Execute

        /// <summary>
        /// Determines if the command can be performed, and performs it if it can
        /// </summary>
        /// <param name="parameter">A parameter to be used in the command.</param>
        public override void Execute(object parameter)
        {
            XamGantt gantt = this.GetGantt(parameter);

            if (gantt != null)
            {
                this.ExecuteCommand(gantt, parameter);

                if (this.CommandSource != null)
                    this.CommandSource.Handled = true;
            }

            base.Execute(parameter);
        }

            #endregion Execute

        #endregion Base Overrides

        #region Internal Methods

            #region GetGantt

        /// <summary>
        /// Returns the <see cref="XamGantt"/> associated with the command
        /// </summary>
        /// <param name="parameter">The parameter</param>
        /// <returns>A <see cref="XamGantt"/></returns>
        internal XamGantt GetGantt(object parameter)
        {
            XamGantt gantt = parameter as XamGantt;
            var commandSource = this.CommandSource;

            if (gantt == null && commandSource != null)
                gantt = commandSource.Target as XamGantt;

            if (gantt == null)
            {
                //check if it is coming from the table
                ColumnBase column = parameter as ColumnBase;
                if (column != null && column.ColumnLayout != null)
                {
                    var table = column.ColumnLayout.Grid as ProjectTableGrid;
                    if (table != null)
                    {
                        gantt = PresentationUtilities.GetTemplatedParent(table) as XamGantt;

                    }
                }
            }

            if (gantt == null && commandSource != null)
            {
                DependencyObject currentDO = commandSource.SourceElement;

                while (currentDO is ContentElement)
                    currentDO = LogicalTreeHelper.GetParent(currentDO);


                while (currentDO != null && gantt == null)
                {
                    gantt = currentDO as XamGantt;
                    if (gantt == null && currentDO is FrameworkElement)
                        gantt = (Commanding.GetCommandTarget(currentDO as FrameworkElement) as XamGantt);

                    currentDO = VisualTreeHelper.GetParent(currentDO) ?? (currentDO is FrameworkElement ? (currentDO as FrameworkElement).Parent : null);
                }
            }
            return gantt;
        }
            #endregion GetGantt

        #endregion Internal Methods
    
    
    }
}
