/*
 * A dependency drag handle whose public AreaType selects which end of the task it represents.
 * ProjectUtilities.GetAllowableTaskDragStates turns that type into the base class's current area
 * type, which then sets the cursor and the enabled state.
 */
using System.Windows;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// An element used to determine where a <see cref="GanttTaskDependencyDragArea"/> should start.
    /// </summary>
    public class GanttTaskDependencyDragArea : GanttTaskDragAreaBase
    {
        #region Member Variables

        /// <summary>
        /// Identifies the <see cref="AreaType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AreaTypeProperty = DependencyPropertyUtilities.Register("AreaType",
            typeof(GanttTaskDependencyDragAreaType), typeof(GanttTaskDependencyDragArea),
            DependencyPropertyUtilities.CreateMetadata(GanttTaskDependencyDragAreaType.Start, OnAreaTypeChanged));

        #endregion // Member Variables

        #region Constructor

        static GanttTaskDependencyDragArea()
        {
            // Points the default style key at this type, so its default template is found by type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDependencyDragArea), new FrameworkPropertyMetadata(typeof(GanttTaskDependencyDragArea)));
        }

        /// <summary>
        /// Initializes a new <see cref="GanttTaskDependencyDragArea"/>
        /// </summary>
        public GanttTaskDependencyDragArea()
        {
            // WPF does not raise the changed callback for a property's default value, so the
            // constructor seeds the current area type from the default Start.
            this.CurrentAreaType = ProjectUtilities.GetAllowableTaskDragStates(this.AreaType);
        } 

        #endregion //Constructor

        #region Event Handlers

        #region OnAreaTypeChanged

        private static void OnAreaTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GanttTaskDependencyDragArea dragArea = (GanttTaskDependencyDragArea)d;

            // Keeps CurrentAreaType in step with every later change to AreaType.
            dragArea.CurrentAreaType = ProjectUtilities.GetAllowableTaskDragStates(dragArea.AreaType);
        }

        #endregion //OnAreaTypeChanged

        #endregion //Event Handlers

        #region Properties

        #region Public Properties

        #region AreaType
        /// <summary>
        /// Returns or sets a value which control which relations of the dependency are retained while dragging.
        /// </summary>
        /// <seealso cref="AreaTypeProperty"/>
        public GanttTaskDependencyDragAreaType AreaType
        {
            get { return (GanttTaskDependencyDragAreaType)this.GetValue(GanttTaskDependencyDragArea.AreaTypeProperty); }
            set { this.SetValue(GanttTaskDependencyDragArea.AreaTypeProperty, value); }
        }
        #endregion //AreaType

        #endregion //Public Properties

        #endregion //Properties
    }
}
