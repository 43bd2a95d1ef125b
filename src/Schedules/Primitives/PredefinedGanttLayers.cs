using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
    #region PredefinedGanttLayers Class

    /// <summary>
    /// Defines the layers used within the gantt view.
    /// </summary>
    internal static class PredefinedGanttLayers
    {
        #region Static Fields
        private static Infragistics.Controls.Primitives.ElementLayerInfo _ganttRows;
        private static Infragistics.Controls.Primitives.ElementLayerInfo _taskDependencyLines;
        #endregion    // Static Fields

        #region Ids
        /// <summary>
        /// The id of the <see cref="GanttRows"/> layer. 
        /// </summary>
        public const string GanttRowsId = "GanttRows";
        /// <summary>
        /// The id of the <see cref="TaskDependencyLines"/> layer. 
        /// </summary>
        public const string TaskDependencyLinesId = "TaskDependencyLines";
        #endregion //Ids

        #region Layers
        /// <summary>
        /// A layer in which one or more parts of a gantt view row is displayed. 
        /// <para/>
        /// <seealso cref="Infragistics.Controls.Primitives.ElementLayerInfo"/>
        /// </summary>
        public static Infragistics.Controls.Primitives.ElementLayerInfo GanttRows { get { return _ganttRows; } }

        /// <summary>
        /// A layer in which the task dependency lines are displayed. 
        /// <para/>
        /// <seealso cref="Infragistics.Controls.Primitives.ElementLayerInfo"/>
        /// </summary>
        public static Infragistics.Controls.Primitives.ElementLayerInfo TaskDependencyLines { get { return _taskDependencyLines; } }
        #endregion //Layers

        #region Static Constructor
        static PredefinedGanttLayers()
        {
            _ganttRows = new Infragistics.Controls.Primitives.ElementLayerInfo(GanttRowsId,
                new string[]{ 
                    "SpecialRanges",
                    "Bars",
                    "NonWorkingTime",
                }, new string[]{ 
                    "Background",
                }, new string[]{ 
                    "DragLayer"
                }, new string[] { 
                    "Bars"
                });

            _taskDependencyLines = new Infragistics.Controls.Primitives.ElementLayerInfo(TaskDependencyLinesId,
                new string[]{ 
                    "SpecialLines",
                }, new string[] { 
                    "Bars"
                });
        }
        #endregion //Static Constructor
    }
    #endregion //PredefinedGanttLayers Class
}
