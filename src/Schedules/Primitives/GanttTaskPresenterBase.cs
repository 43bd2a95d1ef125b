// The base of the elements that draw the parts of a task bar in the chart (bar, progress, slack, deadline): the
// task and its states, the drag areas allowed, the positions of the bar's shapes, and the start of a drag.
// Written from its callers in src/ (TypeSpecificTaskBarGenerator.cs, GanttTaskBarDragManager.cs,
// GanttDragLayerGenerator.cs, GanttTaskDragAreaBase.cs, ProjectUtilities.cs, XamGantt.*.cs and the automation peers).
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.AutomationPeers;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Base class for the elements that show a part of a task bar. The shapes of the bar are laid out by the
	/// <see cref="GanttTaskContentPanel"/> of the template, named <b>ContentPanel</b>. Pressing the mouse on a
	/// <see cref="GanttTaskDragAreaBase"/> of the template starts the drag of its kind.
	/// </summary>
	[TemplatePart(Name = PartContentPanel, Type = typeof(GanttTaskContentPanel))]
	public abstract class GanttTaskPresenterBase : Control, ISupportPropertyChangeNotifications
	{
		#region Member Variables

		internal const string PartContentPanel = "ContentPanel";

		private readonly PropertyChangeListenerList _listeners = new PropertyChangeListenerList();
		private GanttTaskContentPositionInfo _positionInfo;
		private Size _lastMeasureSize;

		private static readonly DependencyPropertyKey AllowedDragAreaTypesPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("AllowedDragAreaTypes",
			typeof(AllowedGanttTaskDragAreaTypes), typeof(GanttTaskPresenterBase), AllowedGanttTaskDragAreaTypes.None, null);

		/// <summary>
		/// Identifies the read-only <see cref="AllowedDragAreaTypes"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AllowedDragAreaTypesProperty = AllowedDragAreaTypesPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="BarHeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BarHeightProperty = DependencyPropertyUtilities.Register("BarHeight",
			typeof(double), typeof(GanttTaskPresenterBase), DependencyPropertyUtilities.CreateMetadata(12.0));

		private static readonly DependencyPropertyKey IsDragPreviewPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("IsDragPreview",
			typeof(bool), typeof(GanttTaskPresenterBase), KnownBoxes.FalseBox, null);

		/// <summary>
		/// Identifies the read-only <see cref="IsDragPreview"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsDragPreviewProperty = IsDragPreviewPropertyKey.DependencyProperty;

		internal static readonly DependencyPropertyKey IsDragSourcePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("IsDragSource",
			typeof(bool), typeof(GanttTaskPresenterBase), KnownBoxes.FalseBox, null);

		/// <summary>
		/// Identifies the read-only <see cref="IsDragSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsDragSourceProperty = IsDragSourcePropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey IsMouseOverRowPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("IsMouseOverRow",
			typeof(bool), typeof(GanttTaskPresenterBase), KnownBoxes.FalseBox, null);

		/// <summary>
		/// Identifies the read-only <see cref="IsMouseOverRow"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMouseOverRowProperty = IsMouseOverRowPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey TaskAdornmentVisibilityPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TaskAdornmentVisibility",
			typeof(Visibility), typeof(GanttTaskPresenterBase), KnownBoxes.VisibilityVisibleBox, null);

		/// <summary>
		/// Identifies the read-only <see cref="TaskAdornmentVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TaskAdornmentVisibilityProperty = TaskAdornmentVisibilityPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey TaskPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Task",
			typeof(IProjectTask), typeof(GanttTaskPresenterBase), null, null);

		/// <summary>
		/// Identifies the read-only <see cref="Task"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TaskProperty = TaskPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey TaskStatesPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TaskStates",
			typeof(ProjectTaskStates), typeof(GanttTaskPresenterBase), ProjectTaskStates.None, OnTaskStatesChanged);

		/// <summary>
		/// Identifies the read-only <see cref="TaskStates"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TaskStatesProperty = TaskStatesPropertyKey.DependencyProperty;

		#endregion //Member Variables

		#region Constructor

		internal GanttTaskPresenterBase()
		{
		}

		#endregion //Constructor

		#region Base class overrides

		/// <summary>
		/// Takes the position info of the template's content panel.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			GanttTaskContentPanel panel = this.GetTemplateChild(PartContentPanel) as GanttTaskContentPanel;
			GanttTaskContentPositionInfo oldValue = _positionInfo;

			_positionInfo = panel != null ? panel.PositionInfo : null;

			if (oldValue != _positionInfo)
				_listeners.OnPropertyValueChanged(this, "PositionInfo", oldValue);
		}

		/// <summary>
		/// Returns a <see cref="GanttTaskPresenterBaseAutomationPeer"/>.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new GanttTaskPresenterBaseAutomationPeer(this);
		}

		/// <summary>
		/// Remembers the size given before measuring.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			_lastMeasureSize = constraint;
			return base.MeasureOverride(constraint);
		}

		/// <summary>
		/// Starts a drag when the mouse is pressed on an enabled drag area of the template.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			if (e.Handled || this.IsDragPreview)
				return;

			GanttTaskDragAreaBase area = PresentationUtilities.GetVisualAncestor<GanttTaskDragAreaBase>(e.OriginalSource as DependencyObject, null, this);

			if (area != null && area.IsEnabled && this.InitiateDrag(e.GetPosition(this), area.CurrentAreaType))
				e.Handled = true;
		}

		#endregion //Base class overrides

		#region Properties

		/// <summary>
		/// Returns the kinds of drags that the task allows from this element.
		/// </summary>
		public AllowedGanttTaskDragAreaTypes AllowedDragAreaTypes
		{
			get { return (AllowedGanttTaskDragAreaTypes)this.GetValue(AllowedDragAreaTypesProperty); }
			internal set { this.SetValue(AllowedDragAreaTypesPropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets the height of the bar.
		/// </summary>
		public double BarHeight
		{
			get { return (double)this.GetValue(BarHeightProperty); }
			set { this.SetValue(BarHeightProperty, value); }
		}

		// the resource string that names the element for automation; {0} is the task's name
		internal abstract string DefaultAutomationNameResourceId { get; }

		/// <summary>
		/// Returns true for the copy shown while the task is dragged.
		/// </summary>
		public bool IsDragPreview
		{
			get { return (bool)this.GetValue(IsDragPreviewProperty); }
			internal set { this.SetValue(IsDragPreviewPropertyKey, value); }
		}

		/// <summary>
		/// Returns true while this element is being dragged.
		/// </summary>
		public bool IsDragSource
		{
			get { return (bool)this.GetValue(IsDragSourceProperty); }
			internal set { this.SetValue(IsDragSourcePropertyKey, value); }
		}

		/// <summary>
		/// Returns true while the mouse is over the row of the task.
		/// </summary>
		public bool IsMouseOverRow
		{
			get { return (bool)this.GetValue(IsMouseOverRowProperty); }
			internal set { this.SetValue(IsMouseOverRowPropertyKey, value); }
		}

		internal Size LastMeasureSize
		{
			get { return _lastMeasureSize; }
		}

		// the positions of the shapes of the bar, from the template's content panel
		internal GanttTaskContentPositionInfo PositionInfo
		{
			get { return _positionInfo; }
		}

		/// <summary>
		/// Returns the task shown.
		/// </summary>
		public IProjectTask Task
		{
			get { return (IProjectTask)this.GetValue(TaskProperty); }
			internal set { this.SetValue(TaskPropertyKey, value); }
		}

		/// <summary>
		/// Returns the visibility of the adornments of the bar, such as its drag areas; collapsed for drag previews.
		/// </summary>
		public Visibility TaskAdornmentVisibility
		{
			get { return (Visibility)this.GetValue(TaskAdornmentVisibilityProperty); }
			internal set { this.SetValue(TaskAdornmentVisibilityPropertyKey, value); }
		}

		/// <summary>
		/// Returns the states of the task.
		/// </summary>
		public ProjectTaskStates TaskStates
		{
			get { return (ProjectTaskStates)this.GetValue(TaskStatesProperty); }
			internal set { this.SetValue(TaskStatesPropertyKey, value); }
		}

		#endregion //Properties

		#region Methods

		#region CloneForDragOperation
		/// <summary>
		/// Returns a new element of the same type showing the same task the same way.
		/// </summary>
		internal GanttTaskPresenterBase CloneForDragOperation()
		{
			var clone = (GanttTaskPresenterBase)Activator.CreateInstance(this.GetType(), true);

			clone.Task = this.Task;
			clone.TaskStates = this.TaskStates;
			clone.BarHeight = this.BarHeight;
			clone.AllowedDragAreaTypes = this.AllowedDragAreaTypes;
			clone._lastMeasureSize = _lastMeasureSize;

			Style style = this.ReadLocalValue(StyleProperty) as Style;
			if (style != null)
				clone.Style = style;

			GanttTaskPresenter bar = this as GanttTaskPresenter;
			if (bar != null)
			{
				((GanttTaskPresenter)clone).ComputedStartLinkVisibility = bar.ComputedStartLinkVisibility;
				((GanttTaskPresenter)clone).ComputedFinishLinkVisibility = bar.ComputedFinishLinkVisibility;
			}

			GanttTaskProgressPresenter progress = this as GanttTaskProgressPresenter;
			if (progress != null)
				((GanttTaskProgressPresenter)clone).ProgressExtent = progress.ProgressExtent;

			return clone;
		}
		#endregion //CloneForDragOperation

		#region InitiateDrag
		/// <summary>
		/// Starts a drag of the kind <paramref name="areaType"/> from <paramref name="point"/> (relative to this
		/// element) through the gantt; an automation peer moves by <paramref name="deltaX"/> and
		/// <paramref name="deltaY"/> at once. Returns whether the drag started.
		/// </summary>
		internal bool InitiateDrag(Point point, AllowedGanttTaskDragAreaTypes areaType, bool isForAutomationPeer = false, double deltaX = 0, double deltaY = 0)
		{
			GanttTimescaleArea area = PresentationUtilities.GetVisualAncestor<GanttTimescaleArea>(this);

			if (area == null)
				return false;

			XamGantt gantt = area.Gantt;

			if (gantt != null)
				return gantt.BeginDrag(this, areaType, point, isForAutomationPeer, deltaX, deltaY);

			return isForAutomationPeer
				? area.DragManager.PerformAutomationDrag(this, areaType, point, deltaX, deltaY)
				: area.DragManager.BeginDrag(this, areaType, point, false);
		}
		#endregion //InitiateDrag

		#region OnTaskStatesChanged
		private static void OnTaskStatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((GanttTaskPresenterBase)d).OnTaskStatesChanged((ProjectTaskStates)e.OldValue, (ProjectTaskStates)e.NewValue);
		}

		/// <summary>
		/// Called when <see cref="TaskStates"/> changed.
		/// </summary>
		internal virtual void OnTaskStatesChanged(ProjectTaskStates oldValue, ProjectTaskStates newValue)
		{
		}
		#endregion //OnTaskStatesChanged

		#endregion //Methods

		#region ISupportPropertyChangeNotifications

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			_listeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			_listeners.Remove(listener);
		}

		#endregion //ISupportPropertyChangeNotifications
	}
}
