/*
 * Shows a tooltip-style preview while a task bar is dragged: a title, a visual of the task, and
 * its start, finish, duration, deadline and complete-through values, each with its own visibility,
 * plus the drag operation under way. Nearly all of these are read-only dependency properties with
 * internal setters. Code elsewhere in the assembly fills them in as the drag proceeds, and the
 * template only binds to them; only Task and TaskStates are publicly settable. Layout keeps a
 * running maximum of every arranged size, and MeasureOverride never reports less than that maximum
 * within the space offered. As a result, the preview grows to fit longer values but does not
 * shrink back while the instance lives.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Controls;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Collections;
using Infragistics.Controls;
using System.Windows.Automation.Peers;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// A special view that presents a preview of task dragging.
    /// </summary>
#region Infragistics Source Cleanup (Region)








#endregion // Infragistics Source Cleanup (Region)


    public class GanttTaskDragToolTipPresenter : Control
    {
        #region Constants

#region Infragistics Source Cleanup (Region)
#region DefaultStyleKey

#endregion
#region MemberConstants



#endregion
#region Obsolete
#endregion
#region Unobsolete

#endregion 
#endregion

        #endregion // Constants

        #region Members

        /// <summary>
        /// Largest width and height this instance has been arranged at, tracked per dimension. It
        /// starts at 0 by 0 as the default Size and never decreases, since ArrangeOverride only
        /// raises it.
        /// </summary>
        private Size _maxArrangeSize;

        #endregion // Members

        #region Dependency Properties

#region Infragistics Source Cleanup (Region)
#region DependencyPropertyDeclarations

#endregion
#region Dependency Properties

#region ComputedTaskCompleteThroughVisibility

        /// <summary>
        /// Complete-through, deadline and duration visibilities default to Collapsed, while finish
        /// and start default to Visible. Until code sets them, only the start and finish values are
        /// shown.
        /// </summary>
        private static readonly DependencyPropertyKey ComputedTaskCompleteThroughVisibilityPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("ComputedTaskCompleteThroughVisibility", typeof(Visibility), typeof(GanttTaskDragToolTipPresenter), KnownBoxes.VisibilityCollapsedBox, null);

        /// <summary>
        /// Identifies the <see cref="ComputedTaskCompleteThroughVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedTaskCompleteThroughVisibilityProperty = ComputedTaskCompleteThroughVisibilityPropertyKey.DependencyProperty;



#endregion //ComputedTaskCompleteThroughVisibility
#region ComputedTaskDeadlineVisibility

        /// <summary>
        /// Each visibility is its own read-only property rather than being derived from whether the
        /// matching value is null. A value can therefore be set while its visibility stays
        /// Collapsed, and a visibility can be Visible while its value is still null.
        /// </summary>
        private static readonly DependencyPropertyKey ComputedTaskDeadlineVisibilityPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("ComputedTaskDeadlineVisibility", typeof(Visibility), typeof(GanttTaskDragToolTipPresenter), KnownBoxes.VisibilityCollapsedBox, null);

        /// <summary>
        /// Identifies the <see cref="ComputedTaskDeadlineVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedTaskDeadlineVisibilityProperty = ComputedTaskDeadlineVisibilityPropertyKey.DependencyProperty;



#endregion //ComputedTaskDeadlineVisibility
#region ComputedTaskDurationVisibility

        /// <summary>
        /// Duration visibility starts Collapsed like the deadline and complete-through
        /// visibilities; only internal code holding this key can show it.
        /// </summary>
        private static readonly DependencyPropertyKey ComputedTaskDurationVisibilityPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("ComputedTaskDurationVisibility", typeof(Visibility), typeof(GanttTaskDragToolTipPresenter), KnownBoxes.VisibilityCollapsedBox, null);

        /// <summary>
        /// Identifies the <see cref="ComputedTaskDurationVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedTaskDurationVisibilityProperty = ComputedTaskDurationVisibilityPropertyKey.DependencyProperty;



#endregion //ComputedTaskDurationVisibility
#region ComputedTaskFinishVisibility

        /// <summary>
        /// Defaults to Visible, unlike the three visibilities above, so the finish value is shown
        /// unless internal code collapses it.
        /// </summary>
        private static readonly DependencyPropertyKey ComputedTaskFinishVisibilityPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("ComputedTaskFinishVisibility", typeof(Visibility), typeof(GanttTaskDragToolTipPresenter), KnownBoxes.VisibilityVisibleBox, null);

        /// <summary>
        /// Identifies the <see cref="ComputedTaskFinishVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedTaskFinishVisibilityProperty = ComputedTaskFinishVisibilityPropertyKey.DependencyProperty;



#endregion //ComputedTaskFinishVisibility
#region ComputedTaskStartVisibility

        /// <summary>
        /// Also defaults to Visible, pairing with the finish visibility as the two values shown by
        /// default.
        /// </summary>
        private static readonly DependencyPropertyKey ComputedTaskStartVisibilityPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("ComputedTaskStartVisibility", typeof(Visibility), typeof(GanttTaskDragToolTipPresenter), KnownBoxes.VisibilityVisibleBox, null);

        /// <summary>
        /// Identifies the <see cref="ComputedTaskStartVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedTaskStartVisibilityProperty = ComputedTaskStartVisibilityPropertyKey.DependencyProperty;



#endregion //ComputedTaskStartVisibility
#region DragOperation

        /// <summary>
        /// Defaults to MoveTask, so a preview whose DragOperation was never set reports a move.
        /// </summary>
        private static readonly DependencyPropertyKey DragOperationPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("DragOperation", typeof(GanttTaskBarDragOperation), typeof(GanttTaskDragToolTipPresenter), GanttTaskBarDragOperation.MoveTask, null);

        /// <summary>
        /// Identifies the <see cref="DragOperation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DragOperationProperty = DragOperationPropertyKey.DependencyProperty;



#endregion //DragOperation
#region Task
        /// <summary>
        /// Identifies the <see cref="Task"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskProperty = DependencyPropertyUtilities.Register("Task",
            typeof(IProjectTask),
            typeof(GanttTaskDragToolTipPresenter),
            DependencyPropertyUtilities.CreateMetadata((PropertyChangedCallback)null));


#endregion //Task
#region TaskCompleteThrough

        /// <summary>
        /// The date values are nullable and default to null, so template bindings receive null
        /// until the internal setters run.
        /// </summary>
        private static readonly DependencyPropertyKey TaskCompleteThroughPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("TaskCompleteThrough", typeof(DateTime?), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TaskCompleteThrough"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskCompleteThroughProperty = TaskCompleteThroughPropertyKey.DependencyProperty;



#endregion //TaskCompleteThrough
#region TaskDeadline

        /// <summary>
        /// Deadline follows the same pattern: a nullable date starting at null, written only
        /// through this key.
        /// </summary>
        private static readonly DependencyPropertyKey TaskDeadlinePropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("TaskDeadline", typeof(DateTime?), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TaskDeadline"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskDeadlineProperty = TaskDeadlinePropertyKey.DependencyProperty;



#endregion //TaskDeadline
#region TaskDuration

        /// <summary>
        /// Duration uses a nullable ProjectDuration and also defaults to null.
        /// </summary>
        private static readonly DependencyPropertyKey TaskDurationPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("TaskDuration", typeof(ProjectDuration?), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TaskDuration"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskDurationProperty = TaskDurationPropertyKey.DependencyProperty;



#endregion //TaskDuration
#region TaskFinish

        private static readonly DependencyPropertyKey TaskFinishPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("TaskFinish", typeof(DateTime?), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TaskFinish"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskFinishProperty = TaskFinishPropertyKey.DependencyProperty;



#endregion //TaskFinish
#region TaskPreviewElement

        /// <summary>
        /// Defaults to null, so the template has no task visual to show until internal code assigns
        /// an element.
        /// </summary>
        private static readonly DependencyPropertyKey TaskPreviewElementPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("TaskPreviewElement", typeof(UIElement), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TaskPreviewElement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskPreviewElementProperty = TaskPreviewElementPropertyKey.DependencyProperty;



#endregion //TaskPreviewElement
#region TaskStart

        /// <summary>
        /// Start date, nullable with a null default like the other dates, written only through this
        /// key.
        /// </summary>
        private static readonly DependencyPropertyKey TaskStartPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("TaskStart", typeof(DateTime?), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="TaskStart"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskStartProperty = TaskStartPropertyKey.DependencyProperty;



#endregion //TaskStart
#region TaskStates
        /// <summary>
        /// Identifies the <see cref="TaskStates"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TaskStatesProperty = DependencyPropertyUtilities.Register("TaskStates",
            typeof(ProjectTaskStates),
            typeof(GanttTaskDragToolTipPresenter),
            DependencyPropertyUtilities.CreateMetadata(ProjectTaskStates.None));


#endregion //TaskStates
#region Title

        /// <summary>
        /// Title is read-only with a null default, so its text comes only from code inside the
        /// assembly.
        /// </summary>
        private static readonly DependencyPropertyKey TitlePropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("Title", typeof(string), typeof(GanttTaskDragToolTipPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = TitlePropertyKey.DependencyProperty;



#endregion //Title

#endregion
#region Unobsolete

#endregion 
#endregion

        #endregion //Dependency Properties

        #region Constructor

#region Infragistics Source Cleanup (Region)
#region MemberVariables

#endregion
#region Constructor

        static GanttTaskDragToolTipPresenter()
        {
            // Points the default style key at this type so WPF applies the theme style keyed by
            // GanttTaskDragToolTipPresenter.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDragToolTipPresenter), new FrameworkPropertyMetadata(typeof(GanttTaskDragToolTipPresenter)));
        }

#endregion
#region Properties

        #region Public

#region ComputedTaskCompleteThroughVisibility

        /// <summary>
        /// Gets the computed visibility of the task's CompleteThrough value.
        /// </summary>
        public Visibility ComputedTaskCompleteThroughVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ComputedTaskCompleteThroughVisibilityProperty);
            }
            // Internal setters like this one write through the private key; outside the assembly
            // the property can only be read, and a SetValue on the public identifier fails because
            // it is read-only.
            internal set
            {
                this.SetValue(ComputedTaskCompleteThroughVisibilityPropertyKey, value);
            }
        }


#endregion //ComputedTaskCompleteThroughVisibility
#region ComputedTaskDeadlineVisibility

        /// <summary>
        /// Gets the computed visibility of the task's deadline value.
        /// </summary>
        public Visibility ComputedTaskDeadlineVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ComputedTaskDeadlineVisibilityProperty);
            }
            internal set
            {
                this.SetValue(ComputedTaskDeadlineVisibilityPropertyKey, value);
            }
        }


#endregion //ComputedTaskDeadlineVisibility
#region ComputedTaskDurationVisibility

        /// <summary>
        /// Gets the computed visibility of the task's duration value.
        /// </summary>
        public Visibility ComputedTaskDurationVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ComputedTaskDurationVisibilityProperty);
            }
            internal set
            {
                this.SetValue(ComputedTaskDurationVisibilityPropertyKey, value);
            }
        }


#endregion //ComputedTaskDurationVisibility
#region ComputedTaskFinishVisibility

        /// <summary>
        /// Gets the computed visibility of the task's Finish value.
        /// </summary>
        public Visibility ComputedTaskFinishVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ComputedTaskFinishVisibilityProperty);
            }
            internal set
            {
                this.SetValue(ComputedTaskFinishVisibilityPropertyKey, value);
            }
        }


#endregion //ComputedTaskFinishVisibility
#region ComputedTaskStartVisibility

        /// <summary>
        /// Gets the computed visibility of the task's Start value.
        /// </summary>
        public Visibility ComputedTaskStartVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ComputedTaskStartVisibilityProperty);
            }
            internal set
            {
                this.SetValue(ComputedTaskStartVisibilityPropertyKey, value);
            }
        }


#endregion //ComputedTaskStartVisibility
#region DragOperation

        /// <summary>
        /// Gets the drag operation that is being performed.
        /// </summary>
        public GanttTaskBarDragOperation DragOperation
        {
            get
            {
                return (GanttTaskBarDragOperation)this.GetValue(DragOperationProperty);
            }
            internal set
            {
                this.SetValue(DragOperationPropertyKey, value);
            }
        }


#endregion //DragOperation
#region Task

        /// <summary>
        /// Gets/sets the object being dragged.
        /// </summary>
        /// <seealso cref="TaskProperty"/>
        public IProjectTask Task
        {
            get
            {
                // Task has no change callback, so reading it reflects only what was assigned,
                // independent of the separately set date and duration values.
                return (IProjectTask)this.GetValue(TaskProperty);
            }
            set
            {
                // Setting Task does not update TaskStart, TaskFinish, TaskDuration or the other
                // values; they must be written separately through their internal setters.
                this.SetValue(TaskProperty, value);
            }
        }


#endregion //Task
#region TaskCompleteThrough

        /// <summary>
        /// Gets the task's CompleteThrough value.
        /// </summary>
        public DateTime? TaskCompleteThrough
        {
            get
            {
                // A null stored value casts to a null DateTime?, which is the state before
                // anything is assigned.
                return (DateTime?)this.GetValue(TaskCompleteThroughProperty);
            }
            internal set
            {
                this.SetValue(TaskCompleteThroughPropertyKey, value);
            }
        }


#endregion //TaskCompleteThrough
#region TaskDeadline

        /// <summary>
        /// Gets the task's deadline value.
        /// </summary>
        public DateTime? TaskDeadline
        {
            get
            {
                return (DateTime?)this.GetValue(TaskDeadlineProperty);
            }
            internal set
            {
                this.SetValue(TaskDeadlinePropertyKey, value);
            }
        }


#endregion //TaskDeadline
#region TaskDuration

        /// <summary>
        /// Gets the task's duration value.
        /// </summary>
        public ProjectDuration? TaskDuration
        {
            get
            {
                // Unboxes to a nullable ProjectDuration, null until a duration is written.
                return (ProjectDuration?)this.GetValue(TaskDurationProperty);
            }
            internal set
            {
                this.SetValue(TaskDurationPropertyKey, value);
            }
        }


#endregion //TaskDuration
#region TaskFinish
        
        /// <summary>
        /// Gets the task's Finish value.
        /// </summary>
        public DateTime? TaskFinish
        {
            get
            {
                return (DateTime?)this.GetValue(TaskFinishProperty);
            }
            internal set
            {
                this.SetValue(TaskFinishPropertyKey, value);
            }
        }


#endregion //TaskFinish
#region TaskPreviewElement

        /// <summary>
        /// Gets a preview of the task being dragged.
        /// </summary>
        public UIElement TaskPreviewElement
        {
            get
            {
                return (UIElement)this.GetValue(TaskPreviewElementProperty);
            }
            internal set
            {
                this.SetValue(TaskPreviewElementPropertyKey, value);
            }
        }


#endregion //TaskPreviewElement
#region TaskStart
        
        /// <summary>
        /// Gets the task's start value.
        /// </summary>
        public DateTime? TaskStart
        {
            get
            {
                return (DateTime?)this.GetValue(TaskStartProperty);
            }
            internal set
            {
                this.SetValue(TaskStartPropertyKey, value);
            }
        }


#endregion //TaskStart
#region TaskStates

        /// <summary>
        /// Gets/sets the states of the task.
        /// </summary>
        /// <seealso cref="TaskStatesProperty"/>
        public ProjectTaskStates TaskStates
        {
            get
            {
                // Enum unboxing; the value is ProjectTaskStates.None unless a caller or binding
                // has set it.
                return (ProjectTaskStates)this.GetValue(TaskStatesProperty);
            }
            set
            {
                // A plain writable property with no change callback, so new states affect only
                // what the template binds to it.
                this.SetValue(TaskStatesProperty, value);
            }
        }


#endregion //TaskStates
#region Title

        /// <summary>
        /// Gets the title to be displayed in the tool tip-like display.
        /// </summary>
        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }
            internal set
            {
                this.SetValue(TitlePropertyKey, value);
            }
        }



#endregion //Title
        #endregion //Public

        #region Internal



        #endregion //Internal

        #region Private



        #endregion //Private

#region Unobsolete
#endregion Unobsolete


#endregion 
#endregion
        #endregion //Properties

        #region Methods

        #region Public
#region Infragistics Source Cleanup (Region)


        #region ArrangeOverride

        /// <summary>
        /// Arranges the content of this element and remembers the largest size it has been arranged at.
        /// </summary>
        /// <param name="finalSize">The <see cref="T:System.Windows.Size"/> that represents the final computed size used by a parent element to arrange this element.</param>
        /// <returns>
        /// The <see cref="T:System.Windows.Size"/> that represents the arranged size of this element.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each dimension grows independently. For example, arranged at 120 by 40 and then at
            // 90 by 60, the stored maximum becomes 120 by 60. The maximum is recorded before the
            // base arrange, and finalSize is passed through unchanged.
            _maxArrangeSize.Width = Math.Max(finalSize.Width, _maxArrangeSize.Width);
            _maxArrangeSize.Height = Math.Max(finalSize.Height, _maxArrangeSize.Height);
            return base.ArrangeOverride(finalSize);
        }

        #endregion
        #region MeasureOverride

        /// <summary>
        /// Measures the content of this element, never reporting less than the largest size arranged so far within the available size.
        /// </summary>
        /// <param name="availableSize">The <see cref="T:System.Windows.Size"/> that represents the available size that is given by the parent element.</param>
        /// <returns>
        /// <see cref="T:System.Windows.Size"/> that represents the desired size of this element.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The base measure runs first and gives the content's natural size; only the
            // dimensions smaller than the stored maximum are then raised.
            Size measured = base.MeasureOverride(availableSize);

            // Before any arrange the maximum is 0 by 0, so the first measure returns the base
            // result untouched.
            if (measured.Width < _maxArrangeSize.Width)
            {
                // Clamped to the available width. For example, with a maximum of 120, content of
                // 90 and 100 available, the width becomes 100. When the available width is
                // unbounded, Math.Min returns the maximum itself.
                measured.Width = Math.Min(_maxArrangeSize.Width, availableSize.Width);
            }
            // Same rule for height. A measured height already at or above the maximum is returned
            // as the base computed it, even if it exceeds the available height.
            if (measured.Height < _maxArrangeSize.Height)
            {
                measured.Height = Math.Min(_maxArrangeSize.Height, availableSize.Height);
            }

            // Because the maximum only grows, the reported size never falls below an earlier
            // arranged size that still fits, which keeps the preview from shrinking as its values
            // change during a drag.
            return measured;
        }

        #endregion

#endregion
        #endregion //Public

        #region Private



        #endregion //Private

#region Unobsolete
#endregion Unobsolete


        #endregion //Methods
    }
}
