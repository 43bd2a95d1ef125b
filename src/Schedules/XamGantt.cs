/*
 * Hosts a task grid and a timescale chart side by side for one project and keeps them wired
 * together. The constructor builds the helpers, and the timescale manager comes first because
 * several helpers take its ScrollInfo. OnApplyTemplate moves the grid and chart into the new
 * template panels and rebinds the scroll bars. Project, view and template changes do not update
 * the control directly. Instead they set bits in _flags through QueueInvalidation, and VerifyState
 * processes those bits later; IsVerifyStateNeeded reports whether any are still pending.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Collections;
using Infragistics.AutomationPeers;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.Licensing;
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A control for simplifying the visualization, comprehension, analysis, and modification of project schedules.
	/// </summary>
	[LicenseProvider(typeof(UltraLicenseProvider))]
	[UltraLicense("XamGantt")]
	[StyleTypedProperty(Property = "ExpansionIndicatorStyle", StyleTargetType = typeof(ExpansionIndicator))]
	[StyleTypedProperty(Property = "ManualValueTextBlockStyle", StyleTargetType = typeof(TextBlock))]
	[TemplatePart(Name = PartChartHorizontalScrollBar, Type = typeof(ScrollBar))]
	[TemplatePart(Name = PartChartSite, Type = typeof(Panel))]
	[TemplatePart(Name = PartGridChartSplitter, Type = typeof(ProjectGridSplitter))]
	[TemplatePart(Name = PartGridHorizontalScrollBar, Type = typeof(ScrollBar))]
	[TemplatePart(Name = PartGridSite, Type = typeof(Panel))]
	[TemplatePart(Name = PartVerticalScrollBar, Type = typeof(ScrollBar))]
	public partial class XamGantt : ProjectControlBase, ICommandTarget
	{
		#region Member Variables

		/// <summary>
		/// Template part names used both by the TemplatePart attributes and by GetTemplateChild in
		/// OnApplyTemplate. A template that lacks a part gives null for it, and the scroll bar
		/// fields are null-checked for that case.
		/// </summary>
		private const string PartGridSite = "GridSite";
		private const string PartChartSite = "ChartSite";
		private const string PartGridChartSplitter = "GridChartSplitter";
		private const string PartGridHorizontalScrollBar = "GridHorizontalScrollBar";
		private const string PartChartHorizontalScrollBar = "ChartHorizontalScrollBar";
		private const string PartVerticalScrollBar = "VerticalScrollBar";

		/// <summary>
		/// Stays null when LicenseManager.Validate throws FileNotFoundException, which the
		/// constructor swallows, or when its result is not an UltraLicense.
		/// </summary>
		private UltraLicense _license;
		private Panel _gridSite;
		private Panel _chartSite;
		/// <summary>
		/// OnApplyTemplate detaches this field's value from the old site but attaches the Grid
		/// property's value to the new one; _chart and Chart are handled the same way.
		/// </summary>
		private ProjectTableGrid _grid;
		private GanttTimescaleArea _chart;
		private ProjectGridSplitter _gridChartSplitter;
		private ScrollBar _gridScrollBar;
		private ScrollBar _chartScrollBar;
		private ScrollBar _verticalScrollBar;
		private GanttCommandsHelper _commands;
		private GanttTimescaleManager _timescaleManager;
		private ContextMenuHelper _contextMenuHelper;
		private UnusedTableColumns _unusedTaskColumns;
		private SelectedProjectTaskCollection _selectedTasks;
		/// <summary>
		/// Connects the timescale manager's ScrollInfo to the chart's horizontal scroll bar. The
		/// bar is only assigned in OnApplyTemplate, and visibility changes go through
		/// VerifyTimelineVisibility.
		/// </summary>
		private ScrollBarInfoMediator _timelineScrollBarAdapter;
		/// <summary>
		/// Desired extents cached per task; the cache is cleared each time the template is applied.
		/// </summary>
		private ExtentTracker<IProjectTask> _rowDesiredExtents;
		private WeakReference _lastGridActiveCellBeforeMouseDown;
		private Point? _lastGridUnhandledMouseDownPoint;
		private AdapterNotifyCollection<GanttGridCell, Cell> _selectedCells;
		private AdapterNotifyCollection<GanttGridRow, Row> _selectedRows;
		private AdapterNotifyCollection<GanttGridColumn, Column> _selectedColumns;
		private BindingCache _bindingCache;
		private WeakReference _fallbackTimescale;
		private GridScrollInfoTouchHelper _chartTouchHelper;
		private ScrollBarToScrollInfoManager _verticalScrollInfoManager;
		private GanttGridCellChangedEventArgs _nextCellChangedArgs;
		/// <summary>
		/// Column settings keyed by their ColumnKey and compared with
		/// Project.KeyCollectionComparer; the constructor registers the control's Listener on this
		/// collection.
		/// </summary>
		private KeyedObservableCollection<ProjectKeyedColumnSettings, string> _columnSettings;
		private ProjectColumnSettings _defaultColumnSettings;
		private ExtendedScrollArrowHelper _timelineScrollArrowHelper;
		/// <summary>
		/// Starts with every verify-state bit set, so the first VerifyState does a full pass and
		/// IsVerifyStateNeeded stays true until those bits are cleared.
		/// </summary>
		private InternalFlags _flags = InternalFlags.AllVerifyStateFlags;

		#endregion // Member Variables

		#region Dependency Properties

		public static readonly DependencyProperty ActiveCellProperty;
		public static readonly DependencyProperty ActiveColumnProperty;
		public static readonly DependencyProperty ActiveRowProperty;
		/// <summary>
		/// Read-only pattern: the key stays private, so only this class can set the value, while
		/// the public DependencyProperty lets callers read it and bind to it.
		/// </summary>
		private static readonly DependencyPropertyKey AreSelectedTasksActivePropertyKey;
		public static readonly DependencyProperty AreSelectedTasksActiveProperty;
		private static readonly DependencyPropertyKey AreSelectedTasksManualPropertyKey;
		public static readonly DependencyProperty AreSelectedTasksManualProperty;
		public static readonly DependencyProperty ChartWidthProperty;
		public static readonly DependencyProperty ContextMenuProviderProperty;
		private static readonly DependencyPropertyKey ContextMenuProviderResolvedPropertyKey;
		public static readonly DependencyProperty ContextMenuProviderResolvedProperty;
		public static readonly DependencyProperty DefaultColumnSettingsProperty;
		public static readonly DependencyProperty ExpansionIndicatorStyleProperty;
		public static readonly DependencyProperty GridWidthProperty;
		public static readonly DependencyProperty ManualValueTextBlockStyleProperty;
		private static readonly DependencyPropertyKey TablePropertyKey;
		public static readonly DependencyProperty TableProperty;
		public static readonly DependencyProperty TaskBarHeightProperty;
		public static readonly DependencyProperty TaskBarRoundingBehaviorProperty;
		public static readonly DependencyProperty TaskDependencyLineTypeProperty;
		public static readonly DependencyProperty TaskModeResourceProviderProperty;
		private static readonly DependencyPropertyKey TimescaleResolvedPropertyKey;
		public static readonly DependencyProperty TimescaleResolvedProperty;
		private static readonly DependencyPropertyKey ViewPropertyKey;
		public static readonly DependencyProperty ViewProperty;
		public static readonly DependencyProperty ViewKeyProperty;
		public static readonly DependencyProperty ViewSettingsProperty;
		public static readonly DependencyProperty VisibleDateRangeProperty;
		private static readonly DependencyPropertyKey CollectionViewPropertyKey;
		internal static readonly DependencyProperty CollectionViewProperty;
		private static readonly DependencyProperty GridActiveItemProperty;
		private static readonly DependencyProperty GridScrollBarVisibilityProperty;

		#endregion // Dependency Properties

		#region Constructor

		/// <summary>
		/// Registers every dependency property. The defaults here are ChartWidth and GridWidth at
		/// 1* each (equal weight), TaskBarHeight 12, Direct dependency lines, rounding
		/// WhenProjectTimeZoneMatchesLocal, and a visible grid scroll bar.
		/// </summary>
		static XamGantt()
		{
			// The active cell, column and row are nullable and default to null, meaning nothing is
			// active until one is set; each change goes to its own callback.
			ActiveCellProperty = DependencyPropertyUtilities.Register("ActiveCell", typeof(GanttGridCell?), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnActiveCellChanged)));
			ActiveColumnProperty = DependencyPropertyUtilities.Register("ActiveColumn", typeof(GanttGridColumn?), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnActiveColumnChanged)));
			ActiveRowProperty = DependencyPropertyUtilities.Register("ActiveRow", typeof(GanttGridRow?), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnActiveRowChanged)));
			AreSelectedTasksActivePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("AreSelectedTasksActive", typeof(bool?), typeof(XamGantt), null, null);
			AreSelectedTasksActiveProperty = AreSelectedTasksActivePropertyKey.DependencyProperty;
			AreSelectedTasksManualPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("AreSelectedTasksManual", typeof(bool?), typeof(XamGantt), null, null);
			AreSelectedTasksManualProperty = AreSelectedTasksManualPropertyKey.DependencyProperty;
			// Same 1-star default as GridWidth, so neither side starts with more weight.
			ChartWidthProperty = DependencyPropertyUtilities.Register("ChartWidth", typeof(GridLength), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(new GridLength(1d, GridUnitType.Star)));
			ContextMenuProviderProperty = DependencyPropertyUtilities.Register("ContextMenuProvider", typeof(GanttContextMenuProvider), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnContextMenuProviderChanged)));
			ContextMenuProviderResolvedPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ContextMenuProviderResolved", typeof(GanttContextMenuProvider), typeof(XamGantt), null, new PropertyChangedCallback(OnContextMenuProviderResolvedChanged));
			ContextMenuProviderResolvedProperty = ContextMenuProviderResolvedPropertyKey.DependencyProperty;
			DefaultColumnSettingsProperty = DependencyPropertyUtilities.Register("DefaultColumnSettings", typeof(ProjectColumnSettings), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnDefaultColumnSettingsChanged)));
			ExpansionIndicatorStyleProperty = DependencyPropertyUtilities.Register("ExpansionIndicatorStyle", typeof(Style), typeof(XamGantt), null, null);
			GridWidthProperty = DependencyPropertyUtilities.Register("GridWidth", typeof(GridLength), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(new GridLength(1d, GridUnitType.Star)));
			ManualValueTextBlockStyleProperty = DependencyPropertyUtilities.Register("ManualValueTextBlockStyle", typeof(Style), typeof(XamGantt), null, null);
			// Table, View, TimescaleResolved and CollectionView are read-only, so only this class
			// can set them through their keys, and their callbacks run on each change.
			TablePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Table", typeof(ProjectTable), typeof(XamGantt), null, new PropertyChangedCallback(OnTableChanged));
			TableProperty = TablePropertyKey.DependencyProperty;
			TaskBarHeightProperty = DependencyPropertyUtilities.Register("TaskBarHeight", typeof(double), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(12d, new PropertyChangedCallback(OnTaskBarHeightChanged)));
			TaskBarRoundingBehaviorProperty = DependencyPropertyUtilities.Register("TaskBarRoundingBehavior", typeof(GanttTaskBarRoundingBehavior), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(GanttTaskBarRoundingBehavior.WhenProjectTimeZoneMatchesLocal, new PropertyChangedCallback(OnTaskBarRoundingBehaviorChanged)));
			TaskDependencyLineTypeProperty = DependencyPropertyUtilities.Register("TaskDependencyLineType", typeof(ProjectTaskDependencyLineType), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(ProjectTaskDependencyLineType.Direct, new PropertyChangedCallback(OnTaskDependencyLineTypeChanged)));
			TaskModeResourceProviderProperty = DependencyPropertyUtilities.Register("TaskModeResourceProvider", typeof(ProjectTaskModeResourceProvider), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnTaskModeResourceProviderChanged)));
			TimescaleResolvedPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("TimescaleResolved", typeof(TimescaleBase), typeof(XamGantt), null, new PropertyChangedCallback(OnTimescaleResolvedChanged));
			TimescaleResolvedProperty = TimescaleResolvedPropertyKey.DependencyProperty;
			ViewPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("View", typeof(ProjectView), typeof(XamGantt), null, new PropertyChangedCallback(OnViewChanged));
			ViewProperty = ViewPropertyKey.DependencyProperty;
			ViewKeyProperty = DependencyPropertyUtilities.Register("ViewKey", typeof(string), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnViewKeyChanged)));
			ViewSettingsProperty = DependencyPropertyUtilities.Register("ViewSettings", typeof(ProjectViewSettings), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnViewSettingsChanged)));
			VisibleDateRangeProperty = DependencyPropertyUtilities.Register("VisibleDateRange", typeof(DateRange?), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnVisibleDateRangeChanged)));
			CollectionViewPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("CollectionView", typeof(ProjectTaskCollectionView), typeof(XamGantt), null, new PropertyChangedCallback(OnCollectionViewChanged));
			CollectionViewProperty = CollectionViewPropertyKey.DependencyProperty;
			GridActiveItemProperty = DependencyPropertyUtilities.Register("GridActiveItem", typeof(object), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnGridActiveItemChanged)));
			GridScrollBarVisibilityProperty = DependencyPropertyUtilities.Register("GridScrollBarVisibility", typeof(Visibility), typeof(XamGantt), DependencyPropertyUtilities.CreateMetadata(KnownBoxes.VisibilityVisibleBox, new PropertyChangedCallback(OnGridScrollBarVisibilityChanged)));

			// Points the default style lookup at XamGantt itself rather than the base type, and
			// registers the type with the theme manager.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(XamGantt), new FrameworkPropertyMetadata(typeof(XamGantt)));
			Infragistics.Themes.ThemeManager.RegisterControl(typeof(XamGantt));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XamGantt"/> class.
		/// </summary>
		public XamGantt()
		{
			// Only FileNotFoundException is caught. Any other exception from Validate, such as
			// LicenseException for an invalid license, propagates out of the constructor.
			try
			{
				this._license = System.ComponentModel.LicenseManager.Validate(typeof(XamGantt), this) as UltraLicense;
			}
			catch (System.IO.FileNotFoundException) { }

			this._commands = new GanttCommandsHelper();
			// Must be created before the scroll bar mediator, the arrow helper and the touch
			// helper below, because all of them take _timescaleManager.ScrollInfo.
			this._timescaleManager = new GanttTimescaleManager(this);

			this._rowDesiredExtents = new ExtentTracker<IProjectTask>();
			// No scroll bar yet; OnApplyTemplate attaches it once the template part exists.
			this._timelineScrollBarAdapter = new ScrollBarInfoMediator(this._timescaleManager.ScrollInfo) { ScrollBarVisibilityAction = this.VerifyTimelineVisibility };
			_contextMenuHelper = new ContextMenuHelper(this);
			this._unusedTaskColumns = new UnusedTableColumns(this);
			_selectedTasks = new SelectedProjectTaskCollection(this);

			this._bindingCache = new BindingCache(this);

			this._verticalScrollInfoManager = new ScrollBarToScrollInfoManager();
			// Extended arrow actions are forwarded to OnChartScrollBarExtendedAction. This helper
			// gets the same scroll bar adapter as the mediator in OnApplyTemplate.
			_timelineScrollArrowHelper = new ExtendedScrollArrowHelper((action, amountHandled) => OnChartScrollBarExtendedAction(action, amountHandled))
			{
				ScrollInfo = _timescaleManager.ScrollInfo
			};

			// The first two arguments give the key's property name and a selector that reads
			// ColumnKey from each item.
			this._columnSettings = new KeyedObservableCollection<ProjectKeyedColumnSettings, string>("ColumnKey", s => s.ColumnKey, null, Project.KeyCollectionComparer);
			ScheduleUtilities.AddListener(this._columnSettings, this.Listener, false);
			// Copies the current DefaultColumnSettings value into the field.
			this._defaultColumnSettings = this.DefaultColumnSettings;


			// Chart touch scrolling works in pixels on the timescale ScrollInfo and uses the width
			// of the first interval. GetScrollModeFromPoint picks the mode for each touch point,
			// and OnIsTouchSupportEnabledChanged turns the helper on or off.
			this._chartTouchHelper = new GridScrollInfoTouchHelper(Tuple.Create(this._timescaleManager.ScrollInfo, Infragistics.Controls.ScrollType.Pixel, (Func<double>)this._timescaleManager.GetTouchFirstIntervalWidth), this.GetScrollModeFromPoint);

			// Ensures a resolved provider exists even when no ContextMenuProvider has been
			// assigned; a new GanttContextMenuProvider is created in that case.
			this.ContextMenuProviderResolved = this.ContextMenuProvider ?? new GanttContextMenuProvider();

			// Registers the control with CommandSourceManager so commands can be routed to it as
			// an ICommandTarget.
			CommandSourceManager.RegisterCommandTarget(this);
		}

		/// <summary>
		/// Called when an <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> for this object is requested by the Silverlight automation system. 
		/// </summary>
		/// <returns>
		/// The automation peer for this object.
		/// </returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new AutomationPeers.XamGanttAutomationPeer(this);
		}

		#endregion // Constructor

		#region Base overrides

		/// <summary>
		/// Touch actions are queued on the chart touch helper rather than run at once.
		/// </summary>
		internal override void EnqueueTouchAction(Action<ScrollInfoTouchAction> action)
		{
			this._chartTouchHelper.EnqueuePendingAction(action);
		}

		internal override bool IsVerifyStateNeeded
		{
			// True while any verify-state bit in _flags is set, or while the base class has its
			// own pending work.
			get { return this.GetFlag(InternalFlags.AllVerifyStateFlags) || base.IsVerifyStateNeeded; }
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaching must use the old _gridSite before it is overwritten on the next line. On
			// the first apply both the site and the grid are still null.
			PresentationUtilities.ReparentElement(this._gridSite, this._grid, false);
			this._gridSite = this.GetTemplateChild(PartGridSite) as Panel;
			PresentationUtilities.ReparentElement(this._gridSite, this.Grid, true);

			// Cached per-task extents are discarded because the grid has just been re-hosted.
			this._rowDesiredExtents.Clear();

			PresentationUtilities.ReparentElement(this._chartSite, this._chart, false);
			this._chartSite = this.GetTemplateChild(PartChartSite) as Panel;
			PresentationUtilities.ReparentElement(this._chartSite, this.Chart, true);



			this._gridChartSplitter = this.GetTemplateChild(PartGridChartSplitter) as ProjectGridSplitter;


			this._chartScrollBar = this.GetTemplateChild(PartChartHorizontalScrollBar) as ScrollBar;
			// The raw ScrollBar is wrapped by XamlScrollBarAdapter.Create and handed to the
			// mediator. The arrow helper then receives the mediator's adapter, so both share one
			// bar.
			this._timelineScrollBarAdapter.ScrollBar = XamlScrollBarAdapter.Create(this._chartScrollBar);
			this._timelineScrollArrowHelper.ScrollBar = this._timelineScrollBarAdapter.ScrollBar;

			// The old horizontal bar is unhooked and rebound with null in place of the grid's bar
			// before the field is replaced, so a replaced template leaves no live link behind.
			if (this._gridScrollBar != null)
			{
				this._gridScrollBar.ValueChanged -= this.OnGridScrollBarValueChanged;
				this.BindGridScrollBars(this._gridScrollBar, null, false);
			}

			this._gridScrollBar = this.GetTemplateChild(PartGridHorizontalScrollBar) as ScrollBar;

			if (this._gridScrollBar != null)
			{
				// Binds to the grid's own horizontal bar through IProvideScrollInfo when a grid
				// exists. The last argument is false here and true for the vertical bar below.
				this.BindGridScrollBars(this._gridScrollBar, this._grid == null ? null : ((IProvideScrollInfo)this._grid).HorizontalScrollBar, false);
				this._gridScrollBar.ValueChanged += this.OnGridScrollBarValueChanged;
			}

			if (this._verticalScrollBar != null)
			{
				this._verticalScrollBar.ValueChanged -= this.OnVerticalScrollBarValueChanged;
				this.BindGridScrollBars(this._verticalScrollBar, null, true);
			}

			this._verticalScrollBar = this.GetTemplateChild(PartVerticalScrollBar) as ScrollBar;

			if (this._verticalScrollBar != null)
			{
				this.BindGridScrollBars(this._verticalScrollBar, this._grid == null ? null : ((IProvideScrollInfo)this._grid).VerticalScrollBar, true);
				this._verticalScrollBar.ValueChanged += this.OnVerticalScrollBarValueChanged;

				// The chart's vertical offset is set to the bar's current value so the chart
				// starts at the same position the bar shows.
				if (this._chart != null)
				{
					this._chart.VerticalScrollOffset = this._verticalScrollBar.Value;
				}
			}
			// Assigned even when the part is absent, so the manager drops any bar from an earlier
			// template.
			this._verticalScrollInfoManager.ScrollBar = this._verticalScrollBar;


			// The context menu helper is rooted at the template's root panel; it gets null if that
			// part is missing or is not a FrameworkElement.
			this._contextMenuHelper.RootElement = this.GetTemplateChild(PartRootPanel) as FrameworkElement;

			// The view is queued for rebuilding and VerifyState runs at once, so pending work
			// applies to the new parts. ChangeVisualState(false) then snaps to the current state
			// without transitions.
			this.QueueInvalidation(InternalFlags.ViewChanged);
			this.VerifyState();
			this.ChangeVisualState(/*useTransitions*/false);
		}

		internal override void OnIsTouchSupportEnabledChanged(bool oldValue, bool newValue)
		{
			base.OnIsTouchSupportEnabledChanged(oldValue, newValue);

			// The chart touch helper follows the control's touch support setting.
			this._chartTouchHelper.IsEnabled = newValue;
		}

		/// <summary>
		/// Handles before the KeyDown event occurs.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The control's own key processing runs first, and the base class sees the key only if
			// that left it unhandled.
			this.ProcessKeyDown(e);

			if (!e.Handled)
				base.OnKeyDown(e);
		}

		internal override void OnProjectChanged(Project oldValue, Project newValue)
		{
			// Task hooks are moved from the old root task to the new one, so the old project's
			// tasks stop being tracked.
			if (oldValue != null)
				this.HookUnhookTask(oldValue.RootTask, false);

			if (newValue != null)
				this.HookUnhookTask(newValue.RootTask, true);

			// The selection is cleared, and project, date and timescale work is queued for the
			// next VerifyState rather than done here.
			this._selectedTasks.Clear();
			this.QueueInvalidation(InternalFlags.ProjectChanged | InternalFlags.ProjectDates | InternalFlags.TimescaleInfo);

			if (this._chart != null)
				this._chart.Project = newValue;

			this._unusedTaskColumns.Project = newValue;

			var view = this.CollectionView;

			// The collection view is reset only when it belongs to the old project. For example,
			// if view.Project equals oldValue it becomes null, but a view built for some other
			// project is kept.
			if (oldValue != null && view != null && oldValue == view.Project)
				this.CollectionView = null;
		}

		internal override void OnViewProviderChanged()
		{
			base.OnViewProviderChanged();
			// A new view provider may resolve ViewKey differently, so resolving the key is queued
			// again.
			this.QueueInvalidation(InternalFlags.ViewKeyChanged);
		}



		internal override void OnRootPanelChanged(System.Windows.Controls.Grid oldValue, System.Windows.Controls.Grid newValue)
		{
			base.OnRootPanelChanged(oldValue, newValue);
		}
		#endregion // Base overrides
    }
}
