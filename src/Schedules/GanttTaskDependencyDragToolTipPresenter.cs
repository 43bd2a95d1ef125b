/*
 * Content of the tooltip shown while a dependency is dragged between tasks. It exposes the source
 * and target details as read-only dependency properties that templates can bind to, while the
 * setters stay internal so that only code in this assembly fills them in. Its layout overrides
 * remember the largest size it has been arranged at and keep asking for at least that much. The
 * tooltip therefore does not shrink as the target text changes during a drag, though the available
 * size still caps its growth.
 */
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Collections;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Custom content for the ToolTip while dragging a dependency
    /// </summary>
    public class GanttTaskDependencyDragToolTipPresenter : Control
    {
        #region Member Variables

        /// <summary>
        /// The largest width and height seen in any arrange, tracked separately. Both start at zero
        /// and never decrease while the control lives.
        /// </summary>
        private Size _maxArrangeSize;

        #endregion // Member Variables

        #region Dependency Properties

        #region SourceLabel

        /// <summary>
        /// Registered read-only: setting a value needs this private key, while the public
        /// identifier below allows reading and binding. All the keys in this class follow the same
        /// pattern.
        /// </summary>
        private static readonly DependencyPropertyKey SourceLabelPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("SourceLabel",
            typeof(string), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="SourceLabel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceLabelProperty = SourceLabelPropertyKey.DependencyProperty;

        #endregion //SourceLabel

        #region SourceAreaType

        /// <summary>
        /// Non-nullable, with Start as its default, so a presenter that has not been filled in
        /// reports Start as its source.
        /// </summary>
        private static readonly DependencyPropertyKey SourceAreaTypePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("SourceAreaType",
            typeof(GanttTaskDependencyDragAreaType), typeof(GanttTaskDependencyDragToolTipPresenter),
            GanttTaskDependencyDragAreaType.Start, null);

        /// <summary>
        /// Identifies the <see cref="SourceAreaType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceAreaTypeProperty = SourceAreaTypePropertyKey.DependencyProperty;

        #endregion //SourceAreaType

        #region SourceTask

        /// <summary>
        /// Holds the task object itself; SourceTaskIdText holds its identifier formatted
        /// separately.
        /// </summary>
        private static readonly DependencyPropertyKey SourceTaskPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("SourceTask",
            typeof(IProjectTask), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="SourceTask"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceTaskProperty = SourceTaskPropertyKey.DependencyProperty;

        #endregion //SourceTask

        #region SourceTaskIdText

        private static readonly DependencyPropertyKey SourceTaskIdTextPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("SourceTaskIdText",
            typeof(string), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="SourceTaskIdText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceTaskIdTextProperty = SourceTaskIdTextPropertyKey.DependencyProperty;


        #endregion //SourceTaskIdText

        #region TargetAreaType

        /// <summary>
        /// Nullable, with a null default, so a presenter without a target reports no area type
        /// instead of Start.
        /// </summary>
        private static readonly DependencyPropertyKey TargetAreaTypePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TargetAreaType",
            typeof(GanttTaskDependencyDragAreaType?), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TargetAreaType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetAreaTypeProperty = TargetAreaTypePropertyKey.DependencyProperty;

        #endregion //TargetAreaType

        #region TargetLinkType

        /// <summary>
        /// Also nullable with a null default, so a missing link type is a distinct value rather
        /// than one of the link types.
        /// </summary>
        private static readonly DependencyPropertyKey TargetLinkTypePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TargetLinkType",
            typeof(ProjectTaskLinkType?), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TargetLinkType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetLinkTypeProperty = TargetLinkTypePropertyKey.DependencyProperty;

        #endregion //TargetLinkType

        #region TargetLabel

        private static readonly DependencyPropertyKey TargetLabelPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TargetLabel",
            typeof(string), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TargetLabel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetLabelProperty = TargetLabelPropertyKey.DependencyProperty;

        #endregion //TargetLabel

        #region TargetTask

        /// <summary>
        /// Holds the target task object; its formatted identifier is stored in TargetTaskIdText.
        /// </summary>
        private static readonly DependencyPropertyKey TargetTaskPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TargetTask",
            typeof(IProjectTask), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TargetTask"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetTaskProperty = TargetTaskPropertyKey.DependencyProperty;

        #endregion //TargetTask

        #region TargetTaskIdText

        private static readonly DependencyPropertyKey TargetTaskIdTextPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TargetTaskIdText",
            typeof(string), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TargetTaskIdText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetTaskIdTextProperty = TargetTaskIdTextPropertyKey.DependencyProperty;

        #endregion //TargetTaskIdText

        #region Title

        /// <summary>
        /// Read-only like the others; only code in this assembly can set it.
        /// </summary>
        private static readonly DependencyPropertyKey TitlePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Title",
            typeof(string), typeof(GanttTaskDependencyDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = TitlePropertyKey.DependencyProperty;

        #endregion //Title

        #endregion //Dependency Properties

        #region Constructor

        static GanttTaskDependencyDragToolTipPresenter()
        {
            // Lets the default template be found by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDependencyDragToolTipPresenter), new FrameworkPropertyMetadata(typeof(GanttTaskDependencyDragToolTipPresenter)));
        }

        /// <summary>
        /// Initializes an instance of the <see cref="GanttTaskDependencyDragToolTipPresenter"/> class.
        /// </summary>
        public GanttTaskDependencyDragToolTipPresenter()
        {
            
        } 
        #endregion //Constructor

        #region Base class overrides

        /// <summary>
        /// Records the largest arranged size before the base arrange; MeasureOverride then uses it
        /// as a floor.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _maxArrangeSize.Width = Math.Max(finalSize.Width, _maxArrangeSize.Width);
            _maxArrangeSize.Height = Math.Max(finalSize.Height, _maxArrangeSize.Height);

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Raises each dimension of the measured size up to the recorded maximum, but never past
        /// the available size. Example: after an earlier arrange at 200 wide, content that now
        /// wants 150 gets 200 when 300 is available, and 180 when 180 is available.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size desired = base.MeasureOverride(availableSize);
            
            // A dimension already at or above the recorded maximum is returned exactly as the base
            // measured it.
            if (desired.Width < _maxArrangeSize.Width)
            {
                // With infinite available size, Math.Min returns the recorded maximum, so the
                // floor applies in full.
                desired.Width = Math.Min(_maxArrangeSize.Width, availableSize.Width);
            }

            if (desired.Height < _maxArrangeSize.Height)
            {
                desired.Height = Math.Min(_maxArrangeSize.Height, availableSize.Height);
            }

            return desired;
        }

        #endregion //Base class overrides

        #region Public Properties

        #region SourceLabel
        /// <summary>
        /// Gets the value indicating the text of the label on the drag 'source'
        /// </summary>
        /// <seealso cref="SourceLabelProperty"/>
        public string SourceLabel
        {
            get { return (string)this.GetValue(GanttTaskDependencyDragToolTipPresenter.SourceLabelProperty); }
            // The internal setter writes through the private key; to code outside this assembly,
            // the property can only be read.
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.SourceLabelPropertyKey, value); }
        }
        #endregion //SourceLabel

        #region SourceAreaType
        /// <summary>
        /// Gets the <see cref="GanttTaskDependencyDragAreaType"/> of the drag 'source'
        /// </summary>
        /// <seealso cref="SourceAreaTypeProperty"/>
        public GanttTaskDependencyDragAreaType SourceAreaType
        {
            // A plain cast is enough here, because the property always holds a value and defaults
            // to Start.
            get { return (GanttTaskDependencyDragAreaType)this.GetValue(GanttTaskDependencyDragToolTipPresenter.SourceAreaTypeProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.SourceAreaTypePropertyKey, value); }
        }
        #endregion //SourceAreaType

        #region SourceTask
        /// <summary>
        /// Gets the task that serves as the drag 'source'
        /// </summary>
        /// <seealso cref="SourceTaskProperty"/>
        public IProjectTask SourceTask
        {
            get { return (IProjectTask)this.GetValue(GanttTaskDependencyDragToolTipPresenter.SourceTaskProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.SourceTaskPropertyKey, value); }
        }
        #endregion //SourceTask

        #region SourceTaskIdText
        /// <summary>
        /// Gets the formatted ID of the source task
        /// </summary>
        /// <seealso cref="SourceTaskIdTextProperty"/>
        public string SourceTaskIdText
        {
            get { return (string)this.GetValue(GanttTaskDependencyDragToolTipPresenter.SourceTaskIdTextProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.SourceTaskIdTextPropertyKey, value); }
        }
        #endregion //SourceTaskIdText

        #region TargetAreaType
        /// <summary>
        /// Gets the <see cref="GanttTaskDependencyDragAreaType"/> of the drag 'target'
        /// </summary>
        /// <seealso cref="TargetAreaTypeProperty"/>
        public GanttTaskDependencyDragAreaType? TargetAreaType
        {
            // Cast to the nullable type so that the null default comes back as null instead of
            // failing to unbox.
            get { return (GanttTaskDependencyDragAreaType?)this.GetValue(GanttTaskDependencyDragToolTipPresenter.TargetAreaTypeProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.TargetAreaTypePropertyKey, value); }
        }
        #endregion //TargetAreaType

        #region TargetLinkType
        /// <summary>
        /// Gets the <see cref="ProjectTaskLinkType"/> representing the link about to be added
        /// </summary>
        /// <seealso cref="TargetLinkTypeProperty"/>
        public ProjectTaskLinkType? TargetLinkType
        {
            // Returns null until a link type is set, because the default value is null.
            get { return (ProjectTaskLinkType?)this.GetValue(GanttTaskDependencyDragToolTipPresenter.TargetLinkTypeProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.TargetLinkTypePropertyKey, value); }
        }
        #endregion //TargetLinkType

        #region TargetLabel
        /// <summary>
        /// Gets the value indicating the text of the label on the drag 'target'
        /// </summary>
        /// <seealso cref="TargetLabelProperty"/>
        public string TargetLabel
        {
            get { return (string)this.GetValue(GanttTaskDependencyDragToolTipPresenter.TargetLabelProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.TargetLabelPropertyKey, value); }
        }
        #endregion //TargetLabel

        #region TargetTask
        /// <summary>
        /// Gets the task that serves as the current target of the drag
        /// </summary>
        /// <seealso cref="TargetTaskProperty"/>
        public IProjectTask TargetTask
        {
            get { return (IProjectTask)this.GetValue(GanttTaskDependencyDragToolTipPresenter.TargetTaskProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.TargetTaskPropertyKey, value); }
        }
        #endregion //TargetTask

        #region TargetTaskIdText
        /// <summary>
        /// Gets the formatted ID of the target task
        /// </summary>
        /// <seealso cref="TargetTaskIdTextProperty"/>
        public string TargetTaskIdText
        {
            get { return (string)this.GetValue(GanttTaskDependencyDragToolTipPresenter.TargetTaskIdTextProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.TargetTaskIdTextPropertyKey, value); }
        }
        #endregion //TargetTaskIdText

        #region Title
        /// <summary>
        /// Gets the title of the tooltip
        /// </summary>
        /// <seealso cref="TitleProperty"/>
        public string Title
        {
            get { return (string)this.GetValue(GanttTaskDependencyDragToolTipPresenter.TitleProperty); }
            internal set { this.SetValue(GanttTaskDependencyDragToolTipPresenter.TitlePropertyKey, value); }
        }
        #endregion //Title

        #endregion //Public Properties
    }
}
