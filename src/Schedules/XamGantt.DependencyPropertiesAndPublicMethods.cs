using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Represents a Gantt control that can be inserted in any Window or Page, allowing the user to view and edit task information by using a combination of 
	/// incremental timescale and grid elements. <see cref="ProjectView"/> and its children control the appearance of the timescale panel.
	/// </summary>
    /// <remarks>
	/// 	<para class="body">
	///     <p><img src="images/Schedules_Gantt_Control_Overview_1.png"/></p>
	/// 	</para>
    /// </remarks>
	public partial class XamGantt : ProjectControlBase, ICommandTarget
	{
		#region Dependency Properties

		#region Table

		private static void OnTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamGantt instance = (XamGantt)d;

			instance._unusedTaskColumns.Table = (ProjectTable)e.NewValue;
            instance.QueueInvalidation(InternalFlags.TableColumnsChanged);
		}

		/// <summary>
		/// Gets the grid <see cref="ProjectView"/> instance associated with the object.
		/// </summary>
		public ProjectTable Table
		{
			get { return (ProjectTable)this.GetValue(TableProperty); }
			private set { this.SetValue(TablePropertyKey, value); }
		}
        #endregion //Table

        #region TaskBarHeight

        private static void OnTaskBarHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            if (null != instance._chart)
                instance._chart.TaskBarHeight = instance.TaskBarHeight;
        }

        /// <summary>
        /// Returns or sets the height of the task bars that represent tasks in the grid. 
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// This property allows you to define the height of the task bars that represent tasks in the grid.
        /// </para>
        /// <p class="body">
        /// This property sets the pixel height of the task bars. Internally, a grid column of the correct size is constructed, and the task bars in the grid are positioned in the center of the cell.
        /// The size of the column for the task bars differs based on whether or not the task bar height is fewer pixels than the grid-specified row height.  If the specified task bar height is fewer pixels 
        /// than the grid-specified row height, a column spanning the length of the specified height is created. If the specified task bar height is greater than or equal to the grid-specified row height, 
        /// a column spanning the length of the entire row height is created.        
        /// </p>
        /// <p class="body">
        /// <image xlink:href="images/XamGantt_TaskBarElement_01.png" x="20" y="300" width="187" height="133" />
        /// The following image illustrates everything within the color-coded column is considered the TaskBar grid element. 
        /// </p>        
        /// </remarks>
        public double TaskBarHeight
        {
            get { return (double)this.GetValue(TaskBarHeightProperty); }
            set { this.SetValue(TaskBarHeightProperty, value); }
        }
        #endregion // TaskBarHeight

        #region TaskBarRoundingBehavior

        private static void OnTaskBarRoundingBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            if (null != instance._chart)
            {
                instance._chart.TaskBarRoundingBehavior = (GanttTaskBarRoundingBehavior)e.NewValue;
            }
        }

        /// <summary>
        /// Returns or sets how the length of a task bar is determined in the Gantt Chart.
        /// </summary>
        public GanttTaskBarRoundingBehavior TaskBarRoundingBehavior
        {
            get { return (GanttTaskBarRoundingBehavior)this.GetValue(TaskBarRoundingBehaviorProperty); }
            set { this.SetValue(TaskBarRoundingBehaviorProperty, value); }
        }
        #endregion // TaskBarRoundingBehavior

        #region TaskDependencyLineType

        private static void OnTaskDependencyLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            if (null != instance._chart)
                instance._chart.TaskDependencyLineType = instance.TaskDependencyLineType;
        }

        /// <summary>
        /// Returns or sets the style used for task dependency lines.
        /// </summary>
        public ProjectTaskDependencyLineType TaskDependencyLineType
        {
            get { return (ProjectTaskDependencyLineType)this.GetValue(TaskDependencyLineTypeProperty); }
            set { this.SetValue(TaskDependencyLineTypeProperty, value); }
        }
        #endregion // TaskDependencyLineType

        #region TaskModeResourceProvider

        private static void OnTaskModeResourceProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;
        }

        /// <summary>
        /// Returns or sets an object that returns the value and label that should be displayed in the task mode element.
        /// </summary>
        public ProjectTaskModeResourceProvider TaskModeResourceProvider
        {
            get { return (ProjectTaskModeResourceProvider)this.GetValue(TaskModeResourceProviderProperty); }
            set { this.SetValue(TaskModeResourceProviderProperty, value); }
        }
        #endregion // TaskModeResourceProvider

        #region TimescaleResolved

        private static void OnTimescaleResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            instance._timescaleManager.Timescale = (TimescaleBase)e.NewValue;
        }

        /// <summary>
        /// Gets the timescale used for the calendar.
        /// </summary>
        public TimescaleBase TimescaleResolved
        {
            get { return (TimescaleBase)this.GetValue(TimescaleResolvedProperty); }
            private set { this.SetValue(TimescaleResolvedPropertyKey, value); }
        }
        #endregion //TimescaleResolved

        #region UnusedTaskColumns

        /// <summary>
        /// Returns the list of of the currently unused task columns.
        /// </summary>
        /// <remarks>
        /// <para class="note"><b>Note: </b>Be advised that adding columns to this collection directly is <i>not</i> permitted. To insert columns into the AllowedTaskFields collection, use this collection's
        /// InsertAllowedColumn method instead.</para>
        /// </remarks>
        [Browsable(false)]
		public IList<ProjectColumnDefinition> UnusedTaskColumns
		{
			get { return this._unusedTaskColumns; }
		}
		#endregion //UnusedTaskColumns

		#region View

        /// <summary>
		/// Gets the grid <see cref="ProjectView"/> instance associated with the object.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// <b>View</b> can return null if the ViewProvider has null as its ViewProviderViewName.
		/// ViewProviderViewName returns OverrideView if ViewKey and View are equal to null.
		/// If ViewKey and View are equal they are simply ignored. This allows the user to use
		/// the View or ViewKey regardless of knowing or not the type of view - <see cref="XamGantt.ViewKey"/>.
		/// </para>
		/// <para class="body">
		/// Its important to note that the settings cannot be updated or changed unless the view is instantiated first.
		/// Settings set directly in the xaml will have no effect unless the view has already been instantiated.
		/// Prior to instantiation, the value of 'View' will be null. 
		/// Settings can only be set within the xaml through controls created by the user in xaml inheriting from <see cref="ProjectView"/>(e.g.. 'XamRadialView').
		/// This control can then be passed into View or ViewKey depending on the user preference. 
		/// Instantiation and thus accessibility of the view settings can be done alterntively through: 
		/// ProjectView.Design, methods in the code behind, or the object browser. All use initialization methods internally and thus 
		/// instantiates the View.
		/// </para>
		/// </remarks>
        [Browsable(false)]
		public ProjectView View
		{
			get { return (ProjectView)this.GetValue(ViewProperty); }
			private set { this.SetValue(ViewPropertyKey, value); }
		}

		private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamGantt instance = (XamGantt)d;

            instance.QueueInvalidation(InternalFlags.ViewChanged | InternalFlags.TimescaleChanged);

            instance.NotifyListenersHelper(e, true, false);

            if (null != instance._chart)
                instance._chart.View = (ProjectView)e.NewValue;
		}

        #region ViewKey
		private static void OnViewKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamGantt instance = (XamGantt)d;

            instance.QueueInvalidation(InternalFlags.ViewKeyChanged);
		}

		/// <summary>
		/// Returns or sets the name of the view temple (such as a CalenderView style) that defines the base display settings
		/// for how the grid will be displayed.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// This property controls the view that determines the basic features and capabilities of the calendar. 
		/// This view can be set to one of the two base project views:
		/// <ul>
		///     <li>
		///         A pre-defined theme passed as a string - this controls the look and feel (i.e.<see cref="XamGantt.ViewSettings"/>) of the view.
		///         Built-in options include: <see cref="ProjectViewKeys"/>. 
		///     </li>
		///     <li>
		/// Another Project View instance.
		///     </li>
		/// </ul> 
		/// </para>
		/// </remarks>
		public string ViewKey
		{
			get { return (string)this.GetValue(ViewKeyProperty); }
			set { this.SetValue(ViewKeyProperty, value); }
		}
		#endregion //ViewKey

		#region ViewSettings
		private static void OnViewSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            if (e.OldValue == e.NewValue)
                return;

			XamGantt instance = (XamGantt)d;

            instance.QueueInvalidation(InternalFlags.TimescaleChanged);

            instance.NotifyListenersHelper(e, true, false);

            ProjectViewSettings newValue = (ProjectViewSettings)e.NewValue;

            if (null != instance._chart)
                instance._chart.ViewSettings = newValue;

			ProjectTaskCollectionView cv = instance.CollectionView;

			if (null != cv)
				cv.DefaultViewSettings = newValue;
		}

		/// <summary>
		/// Provide display settings for various aspects of the Gantt.
		/// </summary>
		/// <remarks>
		/// <para class="body">This property defines the basic display settings for the Gantt. The <see cref="XamGantt.ViewSettings"/> 
		/// can be set to a number of pre-defined standard themes, which define the timescale that will be used 
		/// to display the information in the Gantt area, and may also have predefined secondary grid styles as well.</para>
		/// <list type="bullet">
		/// <listheader>
		/// <term>Built-In Settings:</term>
		/// </listheader>
		/// <item><term><see cref="ProjectViewSettingsKeys.BusinessSettings"/></term></item>
		/// <item><term><see cref="ProjectViewSettingsKeys.ResourceSettings"/></term></item>
		/// </list>
		/// </remarks>
		public ProjectViewSettings ViewSettings
		{
			get { return (ProjectViewSettings)this.GetValue(ViewSettingsProperty); }
			set { this.SetValue(ViewSettingsProperty, value); }
		}
        #endregion //ViewSettings

        #endregion // View

        #region VisibleDateRange

        private static void OnVisibleDateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            if (!instance.IsInitializing && !instance.GetFlag(InternalFlags.InitializingVisibleDateRange))
                instance.VerifyTimescale();

            instance._timescaleManager.SetVisibleDateRange((DateRange?)e.NewValue);
        }

        /// <summary>
        /// Specifies the date range for the area represented by <see cref="XamGantt.Timescale"/>.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// This property defines the date range that should be displayed by the timescale. If this
        /// property is not set then the timescale will determine the visible date range as necessary.
        /// </para>
        /// </remarks>
        /// <value>The date range for the timescale display. This defaults to a null reference.</value>
        public DateRange? VisibleDateRange
        {
            get { return (DateRange?)this.GetValue(VisibleDateRangeProperty); }
            set { this.SetValue(VisibleDateRangeProperty, value); }
        }
        #endregion //VisibleDateRange

        #endregion //Dependency Properties

        #region CollectionView

        private static void OnCollectionViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            ProjectTaskCollectionView newValue = e.NewValue as ProjectTaskCollectionView;
            ProjectTaskCollectionView oldValue = e.OldValue as ProjectTaskCollectionView;

            if (null != instance._chart)
                instance._chart.Items = newValue;

            if (null != instance._grid)
            {
                instance._grid.ItemsSource = newValue;
            }

            if (null != oldValue)
            {
                oldValue.Project.TaskCollectionViewManager.Remove(oldValue);

                // we should null the default view settings so that the property is re-resolved and events 
                // removed
                oldValue.DefaultViewSettings = null;
            }

            if (null != newValue)
            {
                newValue.Project.TaskCollectionViewManager.Add(newValue);
                newValue.DefaultViewSettings = instance.ViewSettings;
            }
        }

        /// <summary>
		/// Internal property backing the <see cref="XamGantt.CollectionView"/> property.
		/// </summary>
        internal ProjectTaskCollectionView CollectionView
		{
			get { return (ProjectTaskCollectionView)this.GetValue(CollectionViewProperty); }
			private set { this.SetValue(CollectionViewPropertyKey, value); }
		}
        #endregion // CollectionView

        #region Commands

        private Primitives.GanttCommandsHelper Commands
        {
            get { return _commands; }
        }
        #endregion // Commands

        #region Chart
        private Primitives.GanttTimescaleArea Chart
        {
            get
            {
                if (null == _chart)
                {
                    _chart = new Primitives.GanttTimescaleArea();
                    this.HookUnhookChart(_chart, true);
                }
                return _chart;
            }
        }
        #endregion // Chart

        #region Grid
        internal Primitives.ProjectTableGrid Grid
        {
            get
            {
                if (null == _grid)
                {
                    _grid = new Primitives.ProjectTableGrid();
                    this.HookUnhookGrid(_grid, true);
                }
                return _grid;
            }
        }
        #endregion // Grid

        #region GridActiveItem
        private static void OnGridActiveItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            IProjectTask curTask = e.NewValue as IProjectTask;
            if (null != curTask)
                instance.ActiveRow = new GanttGridRow(curTask);
            else
                instance.ActiveRow = null;
        }

        /// <summary>
        /// Returns the currently active row pseudo data item
        /// </summary>
        private object GridActiveItem
        {
            get { return this.GetValue(GridActiveItemProperty); }
            set { this.SetValue(GridActiveItemProperty, value); }
        }
        #endregion // GridActiveItem

        #region GridScrollBarVisibilityChanged
        private static void OnGridScrollBarVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt instance = (XamGantt)d;

            if (!instance.GetFlag(InternalFlags.InitializingScrollBars))
                instance.BindGridScrollBarHorizontal(false);

        }
        #endregion // GridScrollBarVisibilityChanged

        #region Methods

        #region Public Methods

        /// <summary>
        /// Executes the specified command using the current command parameter on the command target.
        /// </summary>
        /// <remarks>
		/// <para class="body">The <see cref="ExecuteCommand(GanttCommandId, object)"/> method will execute a command with the specified command parameter. If the 
        /// <see cref="GanttCommandId"/> is known to be enabled then the <see cref="ExecuteCommand(GanttCommandId, object, FrameworkElement, bool)"/> method should be used instead since it will not do
		/// any calculation as to whether the command can be executed.</para>
		/// <note type="note">The command parameter may be a <see cref="ProjectColumnDefinition"/> or <see cref="ProjectTask"/>
        /// or a collection of <see cref="ProjectColumnDefinition"/> or <see cref="IProjectTask"/> objects for the <see cref="GanttCommandId.HideColumn"/> and <see cref="GanttCommandId.OutdentTask"/>, <see cref="GanttCommandId.DeleteTask"/>, and <see cref="GanttCommandId.IndentTask"/> commands respectively. 
        /// The command parameter may also be a TableViewKey for the <see cref="GanttCommandId.ChangeViewTable"/> command.</note>
        /// </remarks>
        public bool ExecuteCommand(GanttCommandId command, object commandParameter)
        {
            return this.ExecuteCommand(command, commandParameter, null);
        }

        /// <summary>
        /// Returns whether the command can currently be executed.
        /// </summary>
        internal bool CanExecuteCommand(GanttCommandId command, object commandParameter)
        {
            ProjectTask singleTask;
            IEnumerable<IProjectTask> multipleTasks;
            GanttStates state = this.GetCurrentState(command, commandParameter, out singleTask, out multipleTasks);

            return this.CanExecuteCommand(command, commandParameter, (long)state, singleTask, multipleTasks);
        }

        private bool CanExecuteCommand(GanttCommandId command, object commandParameter, long currentState, ProjectTask singleTask, IEnumerable<IProjectTask> multipleTasks)
        {
            if (false == this.Commands.DoesMinimumStateMatch(command, currentState))
                return false;

            Primitives.ProjectTableGrid grid;
            ProjectViewProviderBase viewProvider;
            Project project;

            project = this.Project;

            switch (command)
            {
                case GanttCommandId.DeleteLink:
                #region DeleteLink
                {
                    grid = this.Grid;
                    viewProvider = this.ViewProviderResolved;

                    // in order for this to execute, we need control of the two specific columns
                    ProjectTaskDependency dependency = commandParameter as ProjectTaskDependency;
                    if (null == dependency)
                        return false;

                    if (false == ProjectUtilities.CanEditColumn(project, grid, viewProvider, ProjectUtilities.GetTaskColumn(project, "PredecessorsIdText"), null))
                        return false;

                    if (false == ProjectUtilities.CanEditColumn(project, grid, viewProvider, ProjectUtilities.GetTaskColumn(project, "SuccessorsIdText"), null))
                        return false;
                }
                break;
                #endregion // DeleteLink
                case GanttCommandId.IndentTask:
                case GanttCommandId.OutdentTask:
                #region Indent/Outdent
                    foreach (ProjectTask task in GetAncestorTasksOnly(multipleTasks, false))
                    {
                        if (false == task.AllowChangeIndentationResolved)
                            return false;
                    }


                    break;
                #endregion //Indent/Outdent

                case GanttCommandId.DeleteTask:
                #region DeleteTask
                    // a task can be deleted if it and all of its ancestors (during the same
                    // operation) have AllowDeleteResolved return true
                    foreach (ProjectTask task in GetAncestorTasksOnly(multipleTasks, false))
                    {
                        if (false == task.AllowDeleteResolved)
                            return false;
                    }
                break;
                #endregion //DeleteTask

                case GanttCommandId.InsertTask:
                case GanttCommandId.AddTask:
                case GanttCommandId.AddSubtask:
                #region Insert
                {
                    singleTask = singleTask ?? this.GetCommandTask(commandParameter) ?? project.RootTask;
                    if (false == singleTask.AllowInsertResolved)
                        return false;
                }
                break;
                #endregion // Insert
                
                case GanttCommandId.ChangeTaskToInactive:
                case GanttCommandId.ChangeTaskToActive:
                case GanttCommandId.ToggleTaskActive:
                #region ActivationCommands
                {
                    if (false == ProjectUtilities.CanEditColumn(project, this.Grid, this.ViewProviderResolved, ProjectUtilities.GetTaskColumn(project, "IsActive"), null))
                        return false;
                }
                break;
                #endregion //ActivationCommands

                case GanttCommandId.ChangeTaskToManual:
                case GanttCommandId.ChangeTaskToAutomatic:
                #region SchedulingCommands
                {
                    if (false == ProjectUtilities.CanEditColumn(project, this.Grid, this.ViewProviderResolved, ProjectUtilities.GetTaskColumn(project, "IsManual"), null))
                        return false;
                }
                break;
                #endregion //SchedulingCommands

                case GanttCommandId.InsertColumn:
                #region InsertColumn
                {
                    ProjectTable table = null != _grid ? _grid.ProjectTable : null;

                    IList<ProjectColumnDefinition> columns = GetCommandColumnDefinitions(commandParameter);
                    if (null == table || null == columns || columns.Count == 0)
                        return false;

                    viewProvider = this.ViewProviderResolved;

                    if (null == viewProvider)
                        return false;

                    foreach (ProjectColumnDefinition column in columns)
                    {
                        if (column == null)
                            return false;

                        // can only add those that are not already in the table
                        ProjectColumn existingColumn;
                        if (table.Columns.TryGetItem(column.Key, out existingColumn))
                            return false;

                        ProjectColumn col = viewProvider.GetColumn(column.Key);
                        if (false == ProjectUtilities.ResolveColumnSettingWithDefault<bool>(delegate(ProjectColumnSettingsBase cs) { return cs.AllowShow; },
							col, _grid, true, column, null))
                        {
                            return false;
                        }
                    }
                }
                break;
                #endregion // InsertColumn

                case GanttCommandId.HideColumn:
                #region HideColumn
                {
                    IList<ProjectColumnDefinition> columns = GetCommandColumnDefinitions(commandParameter);
                    if (null == columns)
                        columns = this.GetSelectedColumnDefinitions();

                    if (null == columns || columns.Count == 0)
                        return false;

                    ProjectTable table = null != _grid ? _grid.ProjectTable : null;

                    if (null == table)
                        return false;

                    foreach (ProjectColumnDefinition column in columns)
                    {
                        if (column == null)
                            return false;

                        ProjectColumn curColumn;
                        if (table.Columns.TryGetItem(column.Key, out curColumn))
                        {
                            // if it's already hidden, then the item cant be hidden
                            if (false == ProjectUtilities.ResolveColumnSettingWithDefault<bool>(delegate(ProjectColumnSettingsBase cs) { return cs.AllowHide; },
								curColumn, _grid, true, column, null))
                            {
                                return false;
                            }
                        }
                    }
                }
                break;
                #endregion // HideColumn

                case GanttCommandId.ChangeViewTable:
                #region ChangeViewTable
                {
                    string tableKey = this.GetCommandTableKey(commandParameter);
                    ProjectViewProviderBase provider = this.ViewProviderResolved;

                    if (null == provider || false == provider.Tables.ContainsKey(tableKey))
                        return false;
                }
                break;
                #endregion //ChangeViewTable
            }

            return true;
        }

		internal bool EnterEditModeHelper()
		{
			if (false == this.ExecuteCommand(GanttCommandId.EnterEditMode, null))
				return false;

			if (null != _grid && null != _grid.CurrentEditCell)
				return true;
            
			return false;
		}

		/// <summary>
        /// Executes the specified command using the current command parameter on the command target. 
		/// </summary>
		/// <remarks>
		/// <para class="body">This command is similar to the parameterless command but accepts additional parameters.</para>
		/// <para class="body">In this instance, the <i>commandParameter</i> can either be a <see cref="ProjectColumnDefinition"/> or <see cref="ProjectTask"/>, or a collection of 
        /// <see cref="ProjectColumnDefinition"/> or <see cref="IProjectTask"/> objects for the <see cref="GanttCommandId.HideColumn"/> and <see cref="GanttCommandId.OutdentTask"/>, <see cref="GanttCommandId.DeleteTask"/>, and <see cref="GanttCommandId.IndentTask"/> commands respectively. 
        /// The command parameter also may be a TableViewKey for the <see cref="GanttCommandId.ChangeViewTable"/> command.</para>
		/// </remarks>
		/// <param name="command">The command to execute</param>
		/// <param name="commandParameter">The command parameter that should be used when executing the command</param>
		/// <param name="showErrorMessage">Optional - Whether the operation should display an error message if unable to complete based on the an internal InvalidOperationException</param>
		/// <param name="sourceElement">Optional - The element that is requesting that the command be executed</param>
        internal bool ExecuteCommand(GanttCommandId command, object commandParameter, FrameworkElement sourceElement, bool showErrorMessage = false)
        {
            ProjectTask singleTask;
            IEnumerable<IProjectTask> multipleTasks;
            long state = (long)this.GetCurrentState(command, commandParameter, out singleTask, out multipleTasks);

            return this.ExecuteCommand(command, commandParameter, sourceElement, state, singleTask, multipleTasks, showErrorMessage);
        }
        #endregion // Public Methods


        #endregion // Methods
    }
}
