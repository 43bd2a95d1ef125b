/*
 * Draws one dependency link of the Gantt chart as a templated control whose look comes entirely
 * from its template and visual states. OnApplyTemplate collects up to five line paths, a start
 * cap, an end cap and a root canvas from the template and stores them in fields. The internal
 * EndCap, StartCap and GetLines accessors hand those fields to other code in the assembly. Mouse
 * enter and leave flip a private hover flag. Every state change goes through ChangeVisualState,
 * which sets one state in the DragStates group from IsDragPreview and one in the CommonStates
 * group from the hover flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Controls;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Collections;
using Infragistics.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Shapes;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// A special view of a task dependency that is used in the Gantt view.
    /// </summary>
#region Infragistics Source Cleanup (Region)


        [System.Windows.TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]


        [System.Windows.TemplateVisualState(Name = "Dragging", GroupName = "DragStates")]


        [System.Windows.TemplateVisualState(Name = "NotDragging", GroupName = "DragStates")]


        [System.Windows.TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]


        [System.Windows.TemplatePart(Name = "StartCap", Type = typeof(System.Windows.FrameworkElement))]


        [System.Windows.TemplatePart(Name = "Line1", Type = typeof(System.Windows.Shapes.Path))]


        [System.Windows.TemplatePart(Name = "Line2", Type = typeof(System.Windows.Shapes.Path))]


        [System.Windows.TemplatePart(Name = "EndCap", Type = typeof(System.Windows.FrameworkElement))]


        [System.Windows.TemplatePart(Name = "RootPanel", Type = typeof(System.Windows.Controls.Canvas))]



#endregion // Infragistics Source Cleanup (Region)


    public class GanttTaskDependencyPresenter : Control
    {
        #region Constants

#region Infragistics Source Cleanup (Region)
#region DefaultStyleKey

#endregion
#region MemberConstants

        /// <summary>
        /// Template part names. The line parts are found by appending 1 to 5 to PartLineStart, so
        /// the template must name them Line1 through Line5.
        /// </summary>
        private const string PartStartCap = "StartCap";
        private const string PartEndCap = "EndCap";
        private const string PartLineStart = "Line";
        private const string PartRootPanel = "RootPanel";

#endregion
#region Obsolete

#endregion
#region Unobsolete

#endregion 
#endregion

        #endregion // Constants

        #region Members

        /// <summary>
        /// A shared zero-length array, so _lines, and hence GetLines, is never null before a
        /// template is applied or when the template has no line parts.
        /// </summary>
        private static readonly Path[] EmptyPaths = new Path[0];
        
        /// <summary>
        /// Set in OnApplyTemplate. Each stays null until then, and also when the template lacks the
        /// part or the part is not of the expected type, so callers of StartCap and EndCap must
        /// check for null.
        /// </summary>
        private FrameworkElement _startCap;
        private FrameworkElement _endCap;
        private Canvas _rootPanel;
        /// <summary>
        /// Hover flag kept by OnMouseEnter and OnMouseLeave and read only by ChangeVisualState to
        /// choose between MouseOver and Normal.
        /// </summary>
        private bool _isMouseOver;
        private Path[] _lines = EmptyPaths;

        #endregion // Members

        #region Dependency Properties

#region Infragistics Source Cleanup (Region)
#region DependencyPropertyDeclarations

#endregion
#region Dependency
        /// <summary>
        /// Identifies the <see cref="Dependency"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DependencyProperty = DependencyPropertyUtilities.Register("Dependency",
            typeof(ProjectTaskDependency),
            typeof(GanttTaskDependencyPresenter),
            DependencyPropertyUtilities.CreateMetadata(null, OnDependencyChanged));


#endregion //Dependency
#region IsDragPreview

        /// <summary>
        /// Read-only key: only code holding it, here the internal setter of IsDragPreview, can
        /// change the value, which defaults to false. No change callback is given, so a new value
        /// reaches the visual states only on the next template apply or mouse enter or leave.
        /// </summary>
        private static readonly DependencyPropertyKey IsDragPreviewPropertyKey =
            DependencyPropertyUtilities.RegisterReadOnly("IsDragPreview", typeof(bool), typeof(GanttTaskDependencyPresenter), KnownBoxes.FalseBox, null);

        /// <summary>
        /// Identifies the <see cref="IsDragPreview"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDragPreviewProperty = IsDragPreviewPropertyKey.DependencyProperty;



#endregion //IsDragPreview
#region Unobsolete

#endregion 
#endregion

        #endregion //Dependency Properties

        #region Constructor

#region Infragistics Source Cleanup (Region)
#region MemberVariables

#endregion
#region Constructor

        static GanttTaskDependencyPresenter()
        {
            // Points the default style key at this type so WPF uses the theme style keyed by
            // GanttTaskDependencyPresenter, which supplies the template and its named parts.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDependencyPresenter), new FrameworkPropertyMetadata(typeof(GanttTaskDependencyPresenter)));
        }

#endregion
#region Properties

        #region Public

#region Dependency

        /// <summary>
        /// Gets/sets the dependency that is being presented.
        /// </summary>
        /// <seealso cref="DependencyProperty"/>
        public ProjectTaskDependency Dependency
        {
            get
            {
                return (ProjectTaskDependency)this.GetValue(DependencyProperty);
            }
            set
            {
                this.SetValue(DependencyProperty, value);
            }
        }


#endregion //Dependency
#region IsDragPreview

        /// <summary>
        /// Indicates whether the presenter is currently being dragged.
        /// </summary>
        public bool IsDragPreview
        {
            get
            {
                return (bool)this.GetValue(IsDragPreviewProperty);
            }
            internal set
            {
                this.SetValue(IsDragPreviewPropertyKey, value);
            }
        }



#endregion //IsDragPreview
        #endregion //Public

        #region Internal



        #endregion //Internal

        #region Private

        /// <summary>
        /// Exposes the template parts found in OnApplyTemplate to code in the same assembly; they
        /// return null until a template with those parts has been applied.
        /// </summary>
        internal FrameworkElement EndCap
        {
            get { return _endCap; }
        }

        internal FrameworkElement StartCap
        {
            get { return _startCap; }
        }

        #endregion //Private

#region Unobsolete
#endregion Unobsolete


#endregion 
#endregion
        #endregion //Properties

        #region Methods

        #region Public
#region Infragistics Source Cleanup (Region)

        #region OnApplyTemplate

        /// <summary>
        /// Invoked when the template has been applied. Hooks up all the template items.
        /// </summary>
        /// <seealso cref="FrameworkElement.OnApplyTemplate"/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var lines = new List<Path>();
            // Probes Line1 to Line5 and keeps only those present and of type Path, so the array is
            // compacted. For example, with Line1 and Line3 in the template, _lines has two entries
            // and Line3 sits at index 1.
            for (int i = 1; i <= 5; i++)
            {
                Path line = GetTemplateChild(PartLineStart + i) as Path;
                if (line != null)
                {
                    lines.Add(line);
                }
            }

            // Replaces the previous array outright, so parts from an earlier template are dropped
            // when the template changes.
            _lines = lines.ToArray();

            _endCap = GetTemplateChild(PartEndCap) as FrameworkElement;
            _startCap = GetTemplateChild(PartStartCap) as FrameworkElement;
            _rootPanel = GetTemplateChild(PartRootPanel) as Canvas;

            // Transitions are off here so a newly applied template shows the current drag and
            // hover states at once instead of animating into them.
            ChangeVisualState(false);
        }

        #endregion //OnApplyTemplate

        #region OnMouseEnter

        /// <summary>
        /// Invoked when the <see cref="E:Control.MouseEnter"/> event is raised.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The flag is set before the update so ChangeVisualState sees the new hover state;
            // mouse-driven changes use transitions.
            _isMouseOver = true;
            this.UpdateVisualState();
        }

        #endregion //OnMouseEnter
        
        #region OnMouseLeave

        /// <summary>
        /// Invoked when the <see cref="E:Control.MouseLeave"/> event is raised.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseOver = false;
            this.UpdateVisualState();
        }
        
        #endregion //OnMouseLeave

#endregion
        #endregion //Public

        #region Internal

        #region GetLines

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller writing into it alters what
        /// later callers see. The array is empty, not null, before a template is applied.
        /// </summary>
        internal Path[] GetLines()
        {
            return _lines;
        }

        #endregion //GetLines

        #endregion //Internal

        #region Private
#region Infragistics Source Cleanup (Region)

        
#region OnDependencyChanged

        private static void OnDependencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GanttTaskDependencyPresenter instance = (GanttTaskDependencyPresenter)d;
        }


#endregion //OnDependencyChanged

        #region ChangeVisualState

        private void ChangeVisualState(bool useTransitions)
        {
            // Both state groups are set on every call, so the drag and hover states stay
            // independent. VisualStateUtilities receives Dragging first and NotDragging second,
            // while the non-dragging case goes straight to VisualStateManager.
            if (this.IsDragPreview)
            {
                VisualStateUtilities.GoToState(this, useTransitions, "Dragging", "NotDragging");
            }
            else
            {
                VisualStateManager.GoToState(this, "NotDragging", useTransitions);
            }
      
            // Same pattern for the CommonStates group, driven by the private hover flag rather
            // than by a dependency property.
            if (_isMouseOver)
                VisualStateUtilities.GoToState(this, useTransitions, "MouseOver", "Normal");
            else
                VisualStateManager.GoToState(this, "Normal", useTransitions);
        }

        #endregion //ChangeVisualState

        #region UpdateVisualState

        private void UpdateVisualState()
        {
            // Mouse-driven updates animate; only OnApplyTemplate calls ChangeVisualState without
            // transitions.
            this.ChangeVisualState(true);
        }

        #endregion //UpdateVisualState

#endregion
        #endregion //Private

#region Unobsolete
#endregion Unobsolete


        #endregion //Methods
    }
}
