/*
 * Ties a grid row's expansion state to a project task. When the row's data item changes, the
 * nested provider moves its change listener from the old item to the new one and follows the new
 * task's project. After that it marks its state dirty when the project's Settings change, when any
 * ProjectSettings changes IsRootTaskVisible, or when its own task changes outline level, summary
 * flag, expansion or project. The file also declares the bit flags that XamGantt uses to record
 * which parts of its state need verifying.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// A control that displays project task data in a tabular grid alongside a time-based chart.
    /// </summary>
    [TemplatePart(Name = "ChartSite", Type = typeof(System.Windows.Controls.Panel))]
    [TemplatePart(Name = "GridSite", Type = typeof(System.Windows.Controls.Panel))]
    [TemplatePart(Name = "GridChartSplitter", Type = typeof(Infragistics.Controls.Schedules.Primitives.ProjectGridSplitter))]
    // Template item used to create a vertical scrollbar that is used to scroll the task list grid and the chart area 
    [TemplatePart(Name = "VerticalScrollBar", Type = typeof(System.Windows.Controls.Primitives.ScrollBar))]
    // Template item used to create a horizontal scrollbar that is used to horizontally scroll the task list grid 
    [TemplatePart(Name = "GridHorizontalScrollBar", Type = typeof(System.Windows.Controls.Primitives.ScrollBar))]
    // Template item used to create a horizontal scrollbar that is used to scroll the chart horizontally 
    [TemplatePart(Name = "ChartHorizontalScrollBar", Type = typeof(System.Windows.Controls.Primitives.ScrollBar))]
    [StyleTypedProperty(Property = "ExpansionIndicatorStyle", StyleTargetType = typeof(Infragistics.Controls.Primitives.ExpansionIndicator))]
    [StyleTypedProperty(Property = "ManualValueTextBlockStyle", StyleTargetType = typeof(System.Windows.Controls.TextBlock))]
    public partial class XamGantt : ProjectControlBase, ICommandTarget
    {
        #region Private Members

        #region TaskExpandableInfoProvider Private Class
        /// <summary>
        /// TaskExpandableInfoProvider is used to provide IsExpanded for grid row.
        /// </summary>
        private partial class TaskExpandableInfoProvider : Primitives.ExpandableColumnInfoProvider
        {
            #region Base Class Overrides

            #region OnDataItemChanged

            /// <summary>
            /// Called when the external data is changed
            /// </summary>
            /// <param name="oldValue">The old value</param>
            /// <param name="newValue">The new value</param>
            protected override void OnDataItemChanged(object oldValue, object newValue)
            {
                // An item that does not support change notifications casts to null here, so it is
                // neither unhooked nor hooked below.
                ISupportPropertyChangeNotifications old = oldValue as ISupportPropertyChangeNotifications;
                ISupportPropertyChangeNotifications newProp = newValue as ISupportPropertyChangeNotifications;

                // The old item is unhooked before the new one is hooked, so a replaced task no
                // longer calls back into this provider.
                if (old != null)
                    old.RemoveListener(this);

                if (newProp != null)
                    newProp.AddListener(this, true);

                // Any data item that is not an IProjectTask, including null, sets Project to null.
                // That goes through the setter and lets go of the previous project.
                IProjectTask projTask = newValue as IProjectTask;
                this.Project = projTask == null ? null : projTask.Project;
            }

            #endregion //OnDataItemChanged

            #region OnSubObjectPropertyChanged
            internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
            {
                // Checks run in order: the tracked project, then any ProjectSettings instance,
                // then only the task that is this row's DataItem. Notifications from other tasks
                // fall through to the base call unhandled.
                if (sender == this._project)
                {
                    if (property == "Settings")
                        this.DirtyState();
                }
                else if (sender is ProjectSettings)
                {
                    if (property == "IsRootTaskVisible")
                        this.DirtyState();

                }
                else if (sender is IProjectTask && sender == this.DataItem)
                {
                    switch (property)
                    {
                        case "OutlineLevel":
                        case "IsSummary":
                        case "IsExpanded":
                            this.DirtyState();
                            break;
                        case "Project":
                            // When the task moves to another project, Project is re-pointed before
                            // the state is dirtied, so later Settings notifications come from the
                            // new project.
                            this.Project = ((IProjectTask)sender).Project;
                            this.DirtyState();
                            break;
                    }
                }

                // Every notification reaches the base class, including the ones handled above.
                base.OnSubObjectPropertyChanged(sender, property, extraInfo);
            }
            #endregion //OnSubObjectPropertyChanged

            #endregion //Base Class Overrides

            #region Properties

            /// <summary>
            /// The setter is private, so only this class changes which project is tracked.
            /// </summary>
            internal Project Project
            {
                get { return this._project; }
                private set
                {
                    // Setting the same project again skips the helper. Otherwise the field goes by
                    // ref to the helper together with the new value and this provider, and the
                    // getter then reads whatever the helper left in the field.
                    if (value != this._project)
                        ScheduleUtilities.ManageListenerHelper(ref this._project, value, this, true);

                }
            }
            #endregion //Properties
        }
        #endregion TaskExpandableInfoProvider Private Class
        /// <summary>
        /// The enum is backed by long so bits above 31 fit. With an int literal, 1 &lt;&lt; 33
        /// would shift by 33 mod 32 and give 2, which would collide with ViewKeyChanged.
        /// </summary>
        [Flags]
        private enum InternalFlags : long
        {
            ProjectChanged = 1,
            ViewKeyChanged = 1 << 1,
            ViewChanged = 1 << 2,
            ProjectDates = 1 << 3,
            TimescaleInfo = 1 << 4,
            GridSelectionChanged = 1 << 6,
            SelectedTaskProperties = 1 << 7,
            NotifyCanExecuteChanged = 1 << 8,
            TableColumnsChanged = 1 << 9,
            TimescaleChanged = 1 << 10,
            RowHeights = 1 << 11,
            ActiveTask = 1 << 12,
            KeyedColumnSettings = 1 << 13,
            ColumnSettings = 1 << 14,
            /// <summary>
            /// The two initializing flags sit well above the verify bits, so they never overlap any
            /// of them.
            /// </summary>
            InitializingScrollBars = 1L << 33,
            InitializingVisibleDateRange = 1L << 34,
            /// <summary>
            /// Combines bits 0 to 4 and 6 to 13, which is 31 + 16320 = 16351. ColumnSettings and
            /// the two initializing flags are not part of it.
            /// </summary>
            AllVerifyStateFlags = ProjectChanged | ViewKeyChanged | ViewChanged | ProjectDates |
                                  TimescaleInfo | GridSelectionChanged | SelectedTaskProperties |
                                  NotifyCanExecuteChanged | TableColumnsChanged | TimescaleChanged |
                                  RowHeights | ActiveTask | KeyedColumnSettings
        }

        #endregion //Private Members
    }
}
