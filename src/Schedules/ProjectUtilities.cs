/*
 * Static helpers that the project schedule and its Gantt and table views call for small,
 * self-contained decisions and conversions. They cover whether a grid cell may be edited, which
 * parts of a task bar may be dragged, sorting tasks and reducing a selection to its topmost tasks,
 * clamping and rounding times, converting time zones, and reading storage properties through their
 * StoragePropsInfo accessors. CanEditColumn passes its read-only check through
 * ResolveColumnSettingWithDefault and then ResolveColumnSetting. ForceActive first looks up the
 * IsActive column with GetTaskColumn and then asks CanEditColumn about each task. The only shared
 * state is the read-only ResetArgs and EmptyDisposable.Instance, so every member can be called
 * from anywhere without setup.
 */
namespace Infragistics.Controls.Schedules
{

    using Infragistics.Controls.Schedules.Primitives;


    using System;

    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using System.Diagnostics;


    using System.Linq;
    using System.Text;
    using System.Xml.Linq;


    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media.Effects;
    using System.Xml.XPath;

    using DependencyPropertyKind = Infragistics.DependencyPropertyUtilities.DependencyPropertyKind;

    using DependencyPropertyOptions = Infragistics.DependencyPropertyUtilities.Options;
    using DependencyPropertyMetadataOptions = Infragistics.DependencyPropertyUtilities.MetadataOptions;

    using PM = Infragistics.Controls.Schedules.ProjectMessages;







    using Infragistics.Collections;






    using Infragistics.Controls.Grids;
    using Infragistics.Controls.Primitives;
    using System.Windows.Input;











    /// <summary>
    /// Every member is static, and no member keeps mutable state between calls.
    /// </summary>
    internal static class ProjectUtilities
    {
        #region EmptyDisposable Nested Type
        /// <summary>
        /// Disposable whose Dispose does nothing, for places that require an IDisposable when there
        /// is nothing to undo.
        /// </summary>
        internal class EmptyDisposable : IDisposable
        {
            internal EmptyDisposable() { }
            #region IDisposable Members
            void IDisposable.Dispose() { }
            #endregion // IDisposable Members

            /// <summary>
            /// One shared instance is enough because the object has no state.
            /// </summary>
            internal static readonly IDisposable Instance = new EmptyDisposable();
        }
        #endregion // EmptyDisposable Nested Type

        /// <summary>
        /// DateFromTicks clamps tick counts to the range from zero up to this value before it
        /// builds a DateTime, so out-of-range input is never passed to the DateTime constructor.
        /// </summary>
        internal const long MaxDateTimeTicks = 3155378975999999999L;

        /// <summary>
        /// Mask of the four flags that GetPlaceholderState can produce. GetPlaceholderState sets
        /// Placeholder plus at most one of the other three.
        /// </summary>
        internal const ProjectTaskStates AllPlaceholderStates = ProjectTaskStates.PlaceholderStart | ProjectTaskStates.PlaceholderFinish | ProjectTaskStates.PlaceholderDuration | ProjectTaskStates.Placeholder;

        public static decimal Abs(decimal value)
        {
            // Zero and positive values come back unchanged, and negative values are negated; for
            // example, -2.5 becomes 2.5.
            if (value < 0.0m)
                return -value;

            return value;
        }

        internal static void AddRange<T>(ICollection<T> list, IEnumerable<T> itemsToAdd)
        {
            // A null source adds nothing. The target list itself must be non-null.
            if (null != itemsToAdd)
            {
                foreach (var item in itemsToAdd)
                {
                    list.Add(item);
                }
            }
        }

        public static bool CanEditColumn(
            Project project,
            Primitives.ProjectTableGrid grid,
            ProjectViewProviderBase viewProvider,
            ProjectColumnDefinition columnDefinition,
            IProjectTask task)
        {
            // A missing definition, a missing project or a read-only project blocks editing before
            // any column or task state is checked.
            if (null == columnDefinition ||
                null == project ||
                project.IsReadOnly)
                return false;

            // NOTE: it's possible that the viewProvider is null - just ignore ProjectColumn settings in that case (ViewInitializing)
            ProjectTable pt = grid.ProjectTable;
            // The table's own column takes precedence. The view provider's column is used only
            // when the table is missing or lacks the key, and when there is no view provider the
            // column stays null, so column-level settings are skipped.
            ProjectColumn column = null;
            if (null != viewProvider)
                if (null == pt ||
                    !pt.Columns.TryGetItem(columnDefinition.Key, out column))
                    column = viewProvider.GetColumn(columnDefinition.Key);

            // The read-only flag resolves through the layered settings chain, and false is the
            // default when no layer supplies a value. Because the setting is nullable, an explicit
            // false at an earlier layer stops later layers from making the column read-only.
            if (ResolveColumnSettingWithDefault(s => s.IsReadOnly, column, grid, false, columnDefinition, c => c.IsReadOnly))
                return false;

            // The task-specific checks run only for a real row. With a null task, only the
            // key-based feature and permission checks below apply.
            if (null != task)
            {
                // A task that belongs to a different project is never editable through this
                // project's grid.
                if (task.Project != project)
                    return false;

                var rootTask = project.RootTask;
                switch (columnDefinition.Key)
                {
                    case "ConstraintDate":
                    case "ConstraintType":
                    case "ScheduledDuration":
                    case "ScheduledFinish":
                    case "ScheduledStart":
                        // Scheduled values and constraints are computed for manual tasks and for
                        // the root task, so those cells are blocked.
                        if (task.IsManual || task == rootTask) return false;
                        break;

                    case "ManualDuration":
                    case "ManualStart":
                    case "ManualFinish":
                    case "IsActive":
                    case "Deadline":
                    case "IsEstimated":
                    case "PredecessorsIdText":
                    case "SuccessorsIdText":
                    case "IsManual":
                        // Gray out rootTask properties since they are calculated.
                        if (task == rootTask) return false;
                        break;

                    // Actual and remaining values are editable only on active leaf tasks.
                    case "ActualStart":
                    case "ActualDuration":
                    case "ActualFinish":
                    case "RemainingDuration":
                        if (task.IsSummary)
                            return false;
                        if (!task.IsActive)
                            return false;
                        break;

                    case "PercentComplete":
                        if (!task.IsActive)
                            return false;
                        break;
                }
            }

            // The second switch applies project-wide permissions and feature support for each key,
            // regardless of whether a task was given. Keys that are not listed fall through to
            // true.
            switch (columnDefinition.Key)
            {
                case "ManualDuration":
                case "ManualStart":
                case "ManualFinish":
                case "ScheduledDuration":
                case "ScheduledFinish":
                case "ScheduledStart":
                    // Gray out dates for summary tasks because dates are calculated from their child tasks.
                    if (null != task && task.IsSummary && !project.IsEditingAllowed(ProjectTaskProperty.IsManual))
                        return false;
                    break;

                case "PercentComplete":
                    // Percent complete needs both recalculation after each edit and the
                    // PercentComplete feature.
                    if (!project.SettingsResolved.ShouldCalculateAfterEachEdit)
                        return false;

                    if (!project.IsFeatureSupported(ProjectFeature.PercentComplete))
                        return false;
                    break;

                case "ActualStart":
                case "ActualDuration":
                case "ActualFinish":
                case "RemainingDuration":
                    // The summary and active checks are repeated here for the case where a task is
                    // present. The PercentComplete feature check that follows applies even without
                    // a task.
                    if (null != task)
                    {
                        if (task.IsSummary)
                            return false;
                        if (!task.IsActive)
                            return false;
                    }
                    if (!project.IsFeatureSupported(ProjectFeature.PercentComplete))
                        return false;
                    break;

                case "IsActive":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.IsActive))
                        return false;
                    break;

                case "Deadline":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.Deadline))
                        return false;
                    break;

                case "IsBarHidden":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.IsBarHidden))
                        return false;
                    break;

                case "IsMilestone":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.IsMilestone))
                        return false;
                    break;

                case "TaskName":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.TaskName))
                        return false;
                    break;

                case "IsMarked":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.IsMarked))
                        return false;
                    break;

                case "IsEstimated":
                    if (!project.IsFeatureSupported(ProjectFeature.EstimatedTaskDurations))
                        return false;
                    break;

                case "Notes":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.Notes))
                        return false;
                    break;

                case "ResourcesText":
                    if (!project.IsFeatureSupported(ProjectFeature.Resources))
                        return false;
                    break;

                case "PredecessorsIdText":
                case "SuccessorsIdText":
                    if (!project.IsFeatureSupported(ProjectFeature.Predecessors))
                        return false;
                    break;

                case "IsManual":
                    if (!project.IsEditingAllowed(ProjectTaskProperty.IsManual))
                        return false;
                    break;

            }

            // Reached only when no rule above rejected the edit.
            return true;
        }

        internal static void CommitPendingUpdates(ListBackedProject project)
        {
            // Commits pending store updates in a fixed order: tasks, then resources, then
            // calendars.
            project._taskListManager.CommitPendingStoreUpdates();
            project._resourceListManager.CommitPendingStoreUpdates();
            project._calendarListManager.CommitPendingStoreUpdates();
        }

        internal static DateTime ConvertFromOsLocal(DateTime date, TimeZoneToken localToken)
        {
            // With no token, the date is returned unchanged. Otherwise it goes from the operating
            // system's local time to UTC and then into the token's zone.
            if (null == localToken)
                return date;

            // DateTime.ToUniversalTime treats an Unspecified kind as local time and leaves a Utc
            // value as it is.
            var utcDate = date.ToUniversalTime();
            return localToken.ConvertFromUtc(utcDate);
        }

        internal static DateTime ConvertToOsLocal(DateTime date, TimeZoneToken localToken)
        {
            if (null == localToken)
                return date;

            // This is the reverse of ConvertFromOsLocal: the token interprets the date as its own
            // zone's time, and the UTC result is then moved to the operating system's local time.
            var utcDate = localToken.ConvertToUtc(date);
            return utcDate.ToLocalTime();
        }

        internal static GetSetDatePropertyHelper<TOwner>[] CreateGetSetDatePropertyHelper<TOwner, TEnum>()
            where TOwner : class
            where TEnum : struct
        {
            // Builds one date-typed helper for each value of TEnum, named after the enum member.
            return CreateGetSetPropertyHelperImpl<TOwner, DateTime?, TEnum, GetSetDatePropertyHelper<TOwner>>((s) => new GetSetDatePropertyHelper<TOwner>(s));
        }

        internal static GetSetPropertyHelper<TOwner, TProperty>[] CreateGetSetPropertyHelper<TOwner, TProperty, TEnum>()
            where TOwner : class
            where TEnum : struct
        {
            return CreateGetSetPropertyHelperImpl<TOwner, TProperty, TEnum, GetSetPropertyHelper<TOwner, TProperty>>((s) => new GetSetPropertyHelper<TOwner, TProperty>(s));
        }

        /// <summary>
        /// The result array is indexed by each enum value's integer. The values of TEnum must
        /// therefore be exactly 0 to Count-1: a larger value throws IndexOutOfRangeException, and a
        /// gap leaves a null slot.
        /// </summary>
        private static THelper[] CreateGetSetPropertyHelperImpl<TOwner,TProperty, TEnum, THelper>(Func<string, THelper> creator)
            where TOwner : class
            where TEnum : struct
            where THelper : GetSetPropertyHelper<TOwner, TProperty>
        {
            Type typeOfEnum = typeof(TEnum);
            var propertyKeys = ScheduleUtilities.GetEnumValues<TEnum>();
            THelper[] result = new THelper[propertyKeys.Count];

            foreach (var prop in propertyKeys)
            {
                string name = Enum.GetName(typeOfEnum, prop);
                // Example: an enum member with integer value 3 and name "Start" produces
                // creator("Start"), which is stored at result[3].
                int key = Convert.ToInt32(prop);
                result[key] = creator(name);
            }

            return result;
        }

        internal static Binding CreateManualTextBlockBinding(string path, Style manualTextBlockStyle, Style textBlockStyle)
        {
            
            // The binding is one-way from the bound path. The converter receives both styles and
            // chooses between them from the bound value.
            var result = new Binding(path);

            result.Mode = BindingMode.OneWay;
            result.Converter = new Primitives.ManualToTextBoxStyleConverter()
            {
                ManualStyle = manualTextBlockStyle,
                DefaultStyle = textBlockStyle,
            };

            return result;
        }

        internal static DateTime DateFromTicks(long ticks)
        {
            // Negative input clamps to 0, which gives DateTime.MinValue. Input above
            // MaxDateTimeTicks clamps to that limit, so this method never throws for any long
            // value.
            return new DateTime(Math.Max(Math.Min(ticks, MaxDateTimeTicks), 0L));
        }

        #region DebugColumnKeys method
        internal static void DebugColumnKeys<T>(
            IList<T> columns,
            IKeyedList<ProjectColumnDefinition, string> allColumns,
            Func<T, string> getKeyMethod,
            string sourceCollection,
            string sourceObjectType,
            string sourceObjectKey)
        {
            // A null collection means there is nothing to compare, so the method returns.
            if (allColumns == null || columns == null)
                return;

            // Checking column keys costs a scan over the collection, so it runs only when a
            // debugger is attached and is logging.
            if (System.Diagnostics.Debugger.IsAttached == false || System.Diagnostics.Debugger.IsLogging() == false)
                return;

            List<string> list = null;
            foreach (T item in columns)
            {
                var key = getKeyMethod(item);
                // A key that is empty or absent from allColumns counts as unrecognized. The list
                // is allocated lazily, so the common case where every key is valid allocates
                // nothing.
                if (string.IsNullOrEmpty(key) || allColumns.IndexOfKey(key) < 0)
                {
                    if (null == list)
                        list = new List<string>();

                    list.Add(key);
                }
            }
            if (null != list)
            {
                var errMsg = string.Format(
                    Project.GetString("LE_Diagnostics_UnrecognizedColumnKey",
                    string.Join(",", list),
                    sourceCollection,
                    sourceObjectType,
                    sourceObjectKey,
                    string.Join(",", allColumns.Select(c => c.Key))));

                // The message goes only to the debugger's output at level 20 under the "Global"
                // category and is never thrown.
                Debugger.Log(20, "Global", errMsg);
                
            }
        }
        #endregion //DebugColumnKeys method

        internal static void ForceActive(IEnumerable<IProjectTask> multipleTasks, Project project, Primitives.ProjectTableGrid grid, ProjectViewProviderBase viewProvider)
        {


            
            // Records each task that has already been set active. A task that was reached by
            // walking an earlier selected ancestor's subtree is then skipped when it later appears
            // in multipleTasks.
            var processedTasks = new HashSet<IProjectTask>();
            var column = GetTaskColumn(project, "IsActive");
            // If the project has no IsActive column, or no project at all, there is nothing to
            // check editability against and nothing changes.
            if (null == column)
                return;

            foreach (IProjectTask item in multipleTasks)
            {
                if (!processedTasks.Contains(item))
                    ForceActive(item, project, grid, viewProvider, column, processedTasks);
            }

        }

        /// <summary>
        /// Sets the task active only when it is a ProjectTask and its IsActive cell is editable. It
        /// then recurses into the children in either case, so descendants of a task that cannot be
        /// edited are still visited.
        /// </summary>
        private static void ForceActive(IProjectTask task, Project project, Primitives.ProjectTableGrid grid, ProjectViewProviderBase viewProvider, ProjectColumnDefinition column, HashSet<IProjectTask> processedTasks)
        {
            var projTask = task as ProjectTask;
            if (null != projTask && CanEditColumn(project, grid, viewProvider, column, task))
            {
                processedTasks.Add(task);
                projTask.SetActive(true, false);
            }

            // For a ProjectTask, children come from TasksIfAllocated; for any other IProjectTask,
            // they come from Tasks. A null child collection ends the recursion there.
            var children = null == projTask ? (IEnumerable<IProjectTask>)task.Tasks : projTask.TasksIfAllocated;
            if (null != children)
            {
                foreach (IProjectTask child in children)
                {
                    ForceActive(child, project, grid, viewProvider, column, processedTasks);
                }
            }
        }

        internal static T PropValFromString<T>(StoragePropsInfo info, int prop, string xml)
        {
            // Reads a stored string through the property's converter using
            // ScheduleUtilities.ParseCulture. This pairs with PropValToXml, which writes in the
            // same culture so the text round-trips.
            return (T)info.Props[prop]._converter.Convert(xml, typeof(T), null, ScheduleUtilities.ParseCulture);
        }

        internal static AllowedGanttTaskDragAreaTypes GetAllowableTaskDragStates(IProjectTask task, GanttTaskPresenterBase element)
        {
            // A task that is not a ProjectTask gets None, so no drag area is offered.
            var projTask = task as ProjectTask;
            var allowableStates = AllowedGanttTaskDragAreaTypes.None;
            if (null != projTask)
            {





                // The flags depend on which presenter is under the pointer. The main bar presenter
                // can offer every area, the progress presenter offers only percent complete, and
                // the deadline presenter reuses MoveTaskBar to mean moving the deadline.
                if (element is GanttTaskPresenter)
                {
                    var project = task.Project;
                    // Dependency links may be drawn only in a writable project that supports
                    // predecessors.
                    if (project != null && !project.IsReadOnly && project.IsFeatureSupported(ProjectFeature.Predecessors))
                        allowableStates |= AllowedGanttTaskDragAreaTypes.StartLink | AllowedGanttTaskDragAreaTypes.FinishLink;

                    if (projTask.AllowDragPercentCompleteResolved)
                        allowableStates |= AllowedGanttTaskDragAreaTypes.ChangePercentComplete;

                    // For a milestone, only its own drag setting is checked; resizing is never
                    // offered.
                    if (task.IsMilestone)
                    {
                        if (projTask.AllowDragMilestoneResolved)
                            allowableStates |= AllowedGanttTaskDragAreaTypes.MoveTaskBar;
                    }
                    else
                    {
                        if (task.IsSummary)
                        {
                            // Summary bars can be moved or resized only when the project supports
                            // manual tasks. ManualOnly then limits this to summaries that are
                            // manual themselves.
                            if (project != null && project.IsFeatureSupported(ProjectFeature.ManualTasks))
                            {
                                switch (projTask.AllowDragSummaryResolved)
                                {
                                    case AllowDragSummaryTask.Always:
                                        allowableStates |= AllowedGanttTaskDragAreaTypes.MoveTaskBar;
                                        break;
                                    case AllowDragSummaryTask.ManualOnly:
                                        if (task.IsManual)
                                            allowableStates |= AllowedGanttTaskDragAreaTypes.MoveTaskBar;
                                        break;
                                }

                                switch (projTask.AllowResizeSummaryResolved)
                                {
                                    case AllowDragSummaryTask.Always:
                                        allowableStates |= AllowedGanttTaskDragAreaTypes.ResizeTaskBarEnd;
                                        break;
                                    case AllowDragSummaryTask.ManualOnly:
                                        if (task.IsManual)
                                            allowableStates |= AllowedGanttTaskDragAreaTypes.ResizeTaskBarEnd;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (projTask.AllowDragTaskResolved)
                                allowableStates |= AllowedGanttTaskDragAreaTypes.MoveTaskBar;

                            if (projTask.AllowResizeTaskResolved)
                                allowableStates |= AllowedGanttTaskDragAreaTypes.ResizeTaskBarEnd;
                        }
                    }
                }
                else if (element is GanttTaskProgressPresenter)
                {
                    if (projTask.AllowDragPercentCompleteResolved)
                        allowableStates |= AllowedGanttTaskDragAreaTypes.ChangePercentComplete;
                }
                else if (element is GanttTaskDeadlinePresenter)
                {
                    if (projTask.AllowDragDeadlineResolved)
                        allowableStates |= AllowedGanttTaskDragAreaTypes.MoveTaskBar;
                }
            }

            // For example, an ordinary task on a writable project that supports predecessors and
            // allows dragging and resizing gets StartLink, FinishLink, MoveTaskBar and
            // ResizeTaskBarEnd. It also gets ChangePercentComplete if percent dragging is allowed.
            return allowableStates;
        }

        internal static AllowedGanttTaskDragAreaTypes GetAllowableTaskDragStates(GanttTaskDragAreaType areaType)
        {
            // Maps a single drag area onto its flag so it can be tested against the mask from the
            // presenter overload.
            switch (areaType)
            {
                case GanttTaskDragAreaType.MoveTaskBar: return AllowedGanttTaskDragAreaTypes.MoveTaskBar;
                case GanttTaskDragAreaType.ChangePercentComplete: return AllowedGanttTaskDragAreaTypes.ChangePercentComplete;
                case GanttTaskDragAreaType.ResizeTaskBarEnd: return AllowedGanttTaskDragAreaTypes.ResizeTaskBarEnd;
            }

            // Any other value fails the assertion in debug builds and falls back to MoveTaskBar.
            Debug.Assert(false);
            return AllowedGanttTaskDragAreaTypes.MoveTaskBar;
        }

        internal static AllowedGanttTaskDragAreaTypes GetAllowableTaskDragStates(GanttTaskDependencyDragAreaType areaType)
        {
            switch (areaType)
            {
                // Start and Finish map onto the two link flags. Any other value asserts and falls
                // back to MoveTaskBar.
                case GanttTaskDependencyDragAreaType.Start: return AllowedGanttTaskDragAreaTypes.StartLink;
                case GanttTaskDependencyDragAreaType.Finish: return AllowedGanttTaskDragAreaTypes.FinishLink;
            }

            Debug.Assert(false);
            return AllowedGanttTaskDragAreaTypes.MoveTaskBar;
        }

        internal static IEnumerable<ProjectTask> GetAncestorTasksOnly(
            IEnumerable<IProjectTask> uniqueTasks, bool ignoreProjectSummary = false)
        {
            bool hasProjectSummary;
            // Overload for callers that don't need to know whether the root task was present.
            return GetAncestorTasksOnly(uniqueTasks, out hasProjectSummary, ignoreProjectSummary);
        }

        internal static IEnumerable<ProjectTask> GetAncestorTasksOnly(
            IEnumerable<IProjectTask> uniqueTasks, out bool hasProjectSummary, bool ignoreProjectSummary = false)
        {
            // Reduces a selection to its topmost members: a task whose ancestor is also in the
            // selection is dropped. Items that are not ProjectTask instances are ignored, and
            // duplicates collapse because results is a set.
            hasProjectSummary = false;
            var results = new HashSet<ProjectTask>();

            var sortedTaskArray = uniqueTasks.ToArray();
            // Sorting shallow levels first means a task's selected ancestors are already in
            // results by the time the task is checked.
            Array.Sort(sortedTaskArray,
                CoreUtilities.CreateComparer<IProjectTask>(
                (t1, t2) => t1.OutlineLevel.CompareTo(t2.OutlineLevel)));

            // Holds the outline level of the first task kept. It is set once and never changed, so
            // tasks at that level are added directly without any ancestor walk.
            var lastLevel = -1;
            for (int i = 0; i < sortedTaskArray.Length; i++)
            {
                var task = sortedTaskArray[i] as ProjectTask;
                if (null != task)
                {
                    // Only the first task considered after sorting can be detected as the
                    // project's RootTask. When ignoreProjectSummary is set, it is skipped without
                    // fixing lastLevel, so the next level becomes the base.
                    if (lastLevel < 0 && null != task.Project && task.Project.RootTask == task)
                    {
                        if (ignoreProjectSummary)
                            continue;

                        hasProjectSummary = true;
                    }

                    var thisLevel = task.OutlineLevel;
                    if (lastLevel < 0)
                        lastLevel = thisLevel;

                    if (thisLevel == lastLevel)
                    {
                        results.Add(task);
                        continue;
                    }

                    var currentTask = task;
                    bool hasAncestor = false;
                    // The walk climbs exactly thisLevel - lastLevel parents, which reaches the
                    // base level. Example: A at level 1 is kept, and its child B at level 2 walks
                    // 1 step, finds A and is dropped. C at level 3, whose unselected level-2
                    // parent and level-1 grandparent are not in results, is kept after a walk of 2
                    // steps.
                    for (int k = thisLevel - lastLevel; k > 0; k--)
                    {
                        currentTask = currentTask.Parent;
                        if (results.Contains(currentTask))
                        {
                            hasAncestor = true;
                            break;
                        }
                    }
                    if (!hasAncestor)
                        results.Add(task);
                }
            }
            return results;
        }

        internal static ProjectTaskDependencyCollection GetDependenciesIfAllocated(IProjectTask task, bool predecessors)
        {
            var projTask = task as ProjectTask;
            // Any other IProjectTask yields null, the same value as a dependency collection that
            // hasn't been allocated.
            return null == projTask ? null : projTask.GetDependenciesIfAllocated(predecessors);
        }

        internal static Size GetDesiredSize(UIElement element)
        {
            // A null element measures as an empty Size of 0 by 0.
            return null == element ? new Size() : element.DesiredSize;
        }

        internal static TimeSpan GetDuration(DateRange range)
        {
            // The span is End minus Start, taken after the range has been normalized.
            range.Normalize();
            return range.End.Subtract(range.Start);
        }

        internal static void GetListManagerErrors<TViewItem, TMappingKey>(ProjectListManager<TViewItem, TMappingKey> lm, List<DataErrorInfo> errors)
            where TViewItem : class
        {
            // When the manager has no list, nothing is validated and errors stays unchanged.
            // Otherwise all three checks append to the same list in a fixed order.
            if (lm.HasList)
            {
                lm.ValidateMinimumFieldMappings(errors);
                lm.ValidateInterdependentPropertyMappings(errors);
                lm.GetErrors(errors);
            }
        }

        public static TimeSpan GetPercentageOfTime(TimeSpan totalTime, decimal percent)
        {
            // The tick count is scaled in decimal and rounded half away from zero to a whole tick.
            // Example: 8 hours is 288,000,000,000 ticks, and 25% of it is 72,000,000,000 ticks,
            // which is 2 hours. Likewise, 50% of 3 ticks is 1.5, which rounds to 2.
            return TimeSpan.FromTicks((long)MidpointRoundingAwayFromZero((decimal)totalTime.Ticks * percent / 100.0m));
        }

        internal static ProjectTaskStates GetPlaceholderState(this IProjectTask task)
        {
            var result = ProjectTaskStates.None;
            // A task that is not a placeholder gets None. Otherwise the first manual value of
            // Start, then Finish, then Duration decides the extra flag, so at most one of the
            // three is added.
            if (task.IsPlaceholder)
            {
                result |= ProjectTaskStates.Placeholder;

                var startVal = task.ManualStart;
                if (startVal.Type == ManualValueType.Value)
                    result |= ProjectTaskStates.PlaceholderStart;
                else
                {
                    var finishVal = task.ManualFinish;
                    if (finishVal.Type == ManualValueType.Value)
                        result |= ProjectTaskStates.PlaceholderFinish;
                    else
                    {
                        var durationVal = task.ManualDuration;
                        if (durationVal.Type == ManualValueType.Value)
                            result |= ProjectTaskStates.PlaceholderDuration;
                    }
                }
            }
            return result;
        }

        internal static IEnumerable<ProjectTask> GetSortedTasks(IEnumerable<ProjectTask> tasks, bool forward)
        {
            // Orders tasks by outline level first, so every level-1 task comes before any level-2
            // task. Within the same level and project, both tasks climb in step until they share a
            // parent, and that ancestor pair's Index decides the order, reversed when forward is
            // false.
            Comparison<ProjectTask> comparison = (t1, t2) =>
            {
                int result = t1.OutlineLevel.CompareTo(t2.OutlineLevel);
                if (result == 0 && t1.Project == t2.Project)
                {
                    // At equal levels, both chains climb the same number of steps, so they meet at
                    // a common parent. Reassigning t1 and t2 only changes the lambda's own
                    // parameters.
                    while (t1.Parent != t2.Parent)
                    {
                        t1 = t1.Parent;
                        t2 = t2.Parent;
                    }
                    // Example: two level-2 tasks under parents P1 (Index 0) and P2 (Index 1). The
                    // climb stops at P1 and P2, so the child of P1 sorts first when forward is
                    // true, whatever the children's own indexes are.
                    result = forward ? t1.Index.CompareTo(t2.Index) : t2.Index.CompareTo(t1.Index);
                }
                // Tasks from different projects at the same level compare as equal.
                return result;
            };

            var sorted = tasks.ToArray();
            CoreUtilities.SortMergeGeneric(sorted, CoreUtilities.CreateComparer<ProjectTask>(comparison));

            return sorted;
        }

        /// <summary>
        /// Only these four types have storage property tables. For any other type this returns
        /// null, and the GetStoragePropValue overloads would then fail on the null.
        /// </summary>
        private static StoragePropsInfo GetPropsInfo(object item)
        {
            if (item is ProjectColumn)
                return ProjectColumn.StorageProps.Info.Instance;

            if (item is ProjectTable)
                return ProjectTable.StorageProps.Info.Instance;

            if (item is ProjectView)
                return ProjectView.StorageProps.Info.Instance;

            if (item is ProjectTask)
                return ProjectTask.StorageProps.Info.Instance;

            return null;
        }

        internal static TValue GetStoragePropValue<TValue>(object item, string propName)
        {
            // Looks up the property's integer key by name, then reads the value through the
            // key-based overload.
            return GetStoragePropValue<TValue>(item, GetPropsInfo(item).GetPropInfoFromName(propName)._key);
        }

        internal static TValue GetStoragePropValue<TValue>(object item, int prop)
        {
            var propInfo = GetPropsInfo(item).Props[prop];
            var typedAccessor = propInfo as IFieldValueAccessor<TValue>;
            // The typed accessor returns TValue directly. If the accessor isn't typed for TValue,
            // the untyped one returns an object, which is then cast, and the cast throws on a
            // mismatch.
            return (null != typedAccessor) ? typedAccessor.GetValue(item) : (TValue)((IFieldValueAccessor)propInfo).GetValue(item);
        }

        internal static ProjectColumnDefinition GetTaskColumn(Project project, string columnKey)
        {
            if (null == project)
                return null;

            ProjectColumnDefinition result;
            // The result is whatever TryGetItem leaves in the out value when the key is missing.
            // ForceActive treats a null result as a missing column.
            project.AllTaskColumns.TryGetItem(columnKey, out result);
            return result;
        }

        internal static IProjectTask GetUncollapsedTask(IProjectTask task, ProjectView view)
        {
            ProjectTask projTask = task as ProjectTask;
            var walker = projTask;
            // Walks from the task itself up to the root and remembers every collapsed task it
            // passes. The last one kept is the outermost collapsed ancestor. Example: C under B
            // (collapsed) under A (collapsed) under an expanded root returns A. A task with no
            // collapsed ancestors returns itself, and a task that is not a ProjectTask returns
            // null.
            while (null != walker)
            {
                if (!walker.IsExpanded)
                    projTask = walker;

                walker = walker.Parent;
            }

            return projTask;
        }

        internal static IList<T> GetUniqueItems<T>(IList<T> list, IEqualityComparer<T> comparer = null)
        {
            // Null input, or a list with fewer than two items, is returned as is because it cannot
            // contain duplicates.
            if (null == list || list.Count < 2)
                return list;

            var set = new HashSet<T>(list, comparer);

            // When there are no duplicates, the original instance is returned rather than a copy,
            // so callers must not assume they own the result.
            if (set.Count == list.Count)
                return list;

            var result = new List<T>(set.Count);

            // The set is refilled in list order so that the first occurrence of each item is kept.
            // Example: [a, b, a, c] gives [a, b, c].
            set.Clear();
            foreach (T item in list)
            {
                if (set.Add(item))
                    result.Add(item);
            }

            return result;
        }

        internal static bool HasDependencies(IProjectTask task, bool predecessors)
        {
            var col = GetDependenciesIfAllocated(task, predecessors);
            // Returns false both when the collection was never allocated and when it is empty.
            return null != col && 0 < col.Count;
        }

        internal static bool IsElapsed(this ProjectDurationFormat format)
        {
            // True only for the seven elapsed formats; every other format gives false.
            switch (format)
            {
                case ProjectDurationFormat.ElapsedSeconds:
                case ProjectDurationFormat.ElapsedMinutes:
                case ProjectDurationFormat.ElapsedHours:
                case ProjectDurationFormat.ElapsedDays:
                case ProjectDurationFormat.ElapsedWeeks:
                case ProjectDurationFormat.ElapsedMonths:
                case ProjectDurationFormat.ElapsedPercent:
                    return true;
            }
            return false;
        }

        internal static bool IsEditingAllowed(ProjectTask projectTask, ProjectTaskProperty property)
        {
            // A null task, or a task without a project, is treated as not allowed.
            Project project = null != projectTask ? projectTask.Project : null;
            return null != project && project.IsEditingAllowed(property);
        }

        internal static bool IsFeatureSupported(ProjectTask projectTask, ProjectFeature feature)
        {
            // As with IsEditingAllowed, a missing task or project means the feature counts as
            // unsupported.
            Project project = null != projectTask ? projectTask.Project : null;
            return null != project && project.IsFeatureSupported(feature);
        }

        public static DateTime Max(DateTime date1, DateTime date2)
        {
            // On a tie, date1 is returned.
            var result = date1;
            if (result < date2)
                result = date2;

            return result;
        }

        public static DateTime? Max(DateTime? date1, DateTime? date2)
        {
            // A null value counts as absent rather than as smallest. One null gives the other
            // value, and only two nulls give null.
            var result = date1;

            if (date2 != null)
            {
                if (result != null)
                    return Max(result.Value, date2.Value);

                return date2;
            }

            return result;
        }

        public static ProjectDuration Max(ProjectDuration duration1, ProjectDuration duration2)
        {
            // Only the Duration parts are compared, so on a tie the first argument is returned
            // with its own other fields.
            var result = duration1;
            if (result.Duration < duration2.Duration)
                result = duration2;

            return result;
        }

        public static TimeSpan Max(TimeSpan date1, TimeSpan date2)
        {
            var result = date1;
            if (result < date2)
                result = date2;

            return result;
        }

        /// <summary>
        /// When used in a banker's rounding scheme, this method rounds a midpoint number toward the nearest number that is away from zero. For example, 3.5 becomes 4 and -3.5 becomes -4.
        /// </summary>
        /// <value>The value to be rounded.</value>
        public static decimal MidpointRoundingAwayFromZero(decimal value)
        {
            return MidpointRoundingAwayFromZero(value, 0);
        }

        /// <summary>
        /// When used in a banker's rounding scheme, this method rounds a midpoint number toward the nearest number that is away from zero. For example, 3.5 becomes 4 and -3.5 becomes -4.
        /// </summary>
        /// <param name="value">The value to be rounded.</param>
        /// <param name="digits">The number of fractional digits in the return value.</param>
        public static decimal MidpointRoundingAwayFromZero(decimal value, int digits)
        {
            // This branch avoids Decimal.Round for more than 15 digits. It scales by 10 to the
            // digits, adds half a unit in the direction of the sign, truncates and scales back.
            // Example with digits 16: 5e-17 scales to 0.5, plus 0.5 gives 1, which truncates to 1
            // and then divides back to 1e-16. Zero has sign 0 and stays 0.
            if (digits > 15)
            {
                var multiplier = (decimal)Math.Pow(10, digits);

                int sign = Math.Sign(value);
                return Decimal.Truncate(value * multiplier + 0.5m * sign) / multiplier;
            }

            // Up to 15 digits, the framework's rounding with MidpointRounding.AwayFromZero is
            // used, so 2.5 gives 3 and -2.5 gives -3.
            return Decimal.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        public static DateTime Min(DateTime date1, DateTime date2)
        {
            var result = date1;
            if (result > date2)
                result = date2;

            return result;
        }

        public static DateTime? Min(DateTime? date1, DateTime? date2)
        {
            // This mirrors the nullable Max: a null value counts as absent, so Min(null, x) is x
            // and only two nulls give null.
            var result = date1;

            if (date2 != null)
            {
                if (result != null)
                    return Min(result.Value, date2.Value);

                return date2;
            }
            return result;
        }

        public static ProjectDuration Min(ProjectDuration duration1, ProjectDuration duration2)
        {
            var result = duration1;
            // Only Duration is compared, and on a tie duration1 is kept.
            if (result.Duration > duration2.Duration)
                result = duration2;

            return result;
        }

        public static TimeSpan Min(TimeSpan date1, TimeSpan date2)
        {
            var result = date1;
            if (result > date2)
                result = date2;

            return result;
        }

        /// <summary>
        /// A single Reset event argument that can be shared, because it carries no items or
        /// indexes.
        /// </summary>
        internal static readonly NotifyCollectionChangedEventArgs ResetArgs =
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        internal static void ResetPanelRows(Column column, bool releaseCellPanels)
        {
            // Any missing link in the chain from column to layout to grid makes this a no-op.
            if (null != column)
            {
                var columnLayout = column.ColumnLayout;
                if (null != columnLayout)
                {
                    var grid = columnLayout.Grid;
                    if (null != grid)
                    {
                        // We call a Project specific method so we can force the cells to
                        // be released which is needed because the cell content may have
                        // changed even though the cell belongs to the same panel that
                        // is already in the right place. Also we call the release
                        // cells asynchronously to ensure that this doesn't occur during
                        // an arrange which throws an exception
                        if (grid is Primitives.ProjectTableGrid)
                            ((Primitives.ProjectTableGrid)grid).ReleaseCellPanelsAsync();
                        else
                            grid.ResetPanelRows(releaseCellPanels);
                    }
                }
            }
        }

        public static T ResolveColumnSetting<T>(Func<ProjectColumnSettingsBase, T> settingGetter,
            ProjectColumn tableColumn,
            Primitives.ProjectTableGrid grid,
            ProjectColumnDefinition columnDefinition,
            Func<ProjectColumnDefinition, T> definitionSettingGetter = null)
        {
            // Setting layers are checked in a fixed precedence order: the column definition, the
            // table column's own settings, the table's default settings, the grid's settings keyed
            // by column, and finally the grid's default settings. The first value that differs
            // from default(T) wins.
            T result = default(T);
            var comparer = EqualityComparer<T>.Default;

            if (null != definitionSettingGetter &&
                null != columnDefinition)
            {
                T val = definitionSettingGetter(columnDefinition);
                // Because default(T) means unset, a non-nullable bool set to false can never
                // override a later layer's true. Callers that need an explicit false use a
                // nullable T, as ResolveColumnSettingWithDefault does.
                if (!comparer.Equals(val, result))
                    return val;
            }

            if (null != tableColumn)
            {
                var colSettings = tableColumn.Settings;

                if (null != colSettings)
                {
                    T val = settingGetter(colSettings);
                    if (!comparer.Equals(val, result))
                        return val;
                }
            }

            if (null != grid)
            {

                var table = grid.ProjectTable;
                if (null != table)
                {
                    var projSettings = table.DefaultColumnSettings;
                    if (null != projSettings)
                    {
                        var val = settingGetter(projSettings);
                        if (!comparer.Equals(val, result))
                            return val;
                    }
                }

                var colSettingsDict = grid.ColumnSettings;
                ProjectKeyedColumnSettings projSettings2;
                // The keyed lookup needs a column definition. Without one, this layer is skipped
                // even when the grid has keyed settings.
                if (null != colSettingsDict && null != columnDefinition && colSettingsDict.TryGetItem(columnDefinition.Key, out projSettings2))
                {
                    var val = settingGetter(projSettings2);
                    if (!comparer.Equals(val, result))
                        return val;
                }

                var projSettings3 = grid.DefaultColumnSettings;
                if (null != projSettings3)
                {
                    var val = settingGetter(projSettings3);
                    if (!comparer.Equals(val, result))
                        return val;
                }
            }

            // When no layer supplies a value, default(T) is returned, which is null for nullable
            // types.
            return result;
        }

        public static T ResolveColumnSettingWithDefault<T>(Func<ProjectColumnSettingsBase, T?> settingGetter,
            ProjectColumn tableColumn,
            Primitives.ProjectTableGrid grid,
            T defaultValue,
            ProjectColumnDefinition columnDefinition,
            Func<ProjectColumnDefinition, T?> definitionSettingGetter = null)
            where T : struct
        {
            // Resolving through T? lets an explicit false or zero at any layer count as set. Only
            // when every layer is null does defaultValue apply. Example: definition null and
            // column setting false gives false, even if the grid default is true.
            var result = ResolveColumnSetting<T?>(settingGetter, tableColumn, grid, columnDefinition, definitionSettingGetter);
            return result.GetValueOrDefault(defaultValue);
        }

        internal static void SetVerifyLinksAfterInitialization(Project project)
        {
            // The flag is set only while the project is initializing data; at any other time the
            // call does nothing.
            if (null != project && project.IsInitializingData)
                project.VerifyLinksAfterInitialization = true;
        }

        internal static DateTime? SpecifyKindUtc(DateTime? date)
        {
            // Null passes through unchanged; any other value goes to
            // ScheduleUtilities.SpecifyKindUtc.
            return date.HasValue
                ? (DateTime?)ScheduleUtilities.SpecifyKindUtc(date.Value)
                : null;
        }

        internal static ProjectDurationFormat ToElapsed(this ProjectDurationFormat format)
        {
            // Maps each plain format to its elapsed counterpart, for example Hours to
            // ElapsedHours. Elapsed formats come back unchanged, and any other value falls back to
            // ElapsedDays.
            switch (format)
            {
                case ProjectDurationFormat.Seconds:
                    return ProjectDurationFormat.ElapsedSeconds;
                case ProjectDurationFormat.Minutes:
                    return ProjectDurationFormat.ElapsedMinutes;
                case ProjectDurationFormat.Hours:
                    return ProjectDurationFormat.ElapsedHours;
                case ProjectDurationFormat.Days:
                    return ProjectDurationFormat.ElapsedDays;
                case ProjectDurationFormat.Weeks:
                    return ProjectDurationFormat.ElapsedWeeks;
                case ProjectDurationFormat.Months:
                    return ProjectDurationFormat.ElapsedMonths;
                case ProjectDurationFormat.Percent:
                    return ProjectDurationFormat.ElapsedPercent;

                case ProjectDurationFormat.ElapsedSeconds:
                case ProjectDurationFormat.ElapsedMinutes:
                case ProjectDurationFormat.ElapsedHours:
                case ProjectDurationFormat.ElapsedDays:
                case ProjectDurationFormat.ElapsedWeeks:
                case ProjectDurationFormat.ElapsedMonths:
                case ProjectDurationFormat.ElapsedPercent:
                    return format;
            }

            return ProjectDurationFormat.ElapsedDays;
        }

        internal static bool TryConstrainRectHorizontal(ItemPosition pos, ref Rect rect)
        {
            // When the rect is already no wider than the extent, within the closeness tolerance,
            // nothing changes and false is returned.
            if (CoreUtilities.LessThanOrClose(rect.Width, pos.Extent))
            {
                return false;
            }

            // A rect lying wholly before pos.Start keeps its right edge and shrinks leftward to
            // pos.Extent. A rect wholly after pos.End keeps its X and takes pos.Extent as its
            // width.
            if (rect.Right < pos.Start)
            {
                rect.X = rect.Right - pos.Extent;
                rect.Width = pos.Extent;
            }
            else if (rect.X > pos.End)
            {
                rect.Width = pos.Extent;
            }
            else
            {
                // For an overlapping rect, the part before pos.Start is cut away, capped at
                // pos.Extent. Example: Start 100, End 300, Extent 200, with X 50 and Width 400,
                // gives Width min(200, 350) = 200 and X 100. The right edge is then 300, which
                // isn't past End, so the rect is left at that.
                if (rect.X < pos.Start)
                {
                    rect.Width = Math.Min(pos.Extent, rect.Width - (pos.Start - rect.X));
                    rect.X = pos.Start;
                }

                // If the rect still runs past pos.End, its width is reset to pos.Extent from its
                // current X.
                if (rect.Right > pos.End)
                    rect.Width = pos.Extent;
            }

            return true;
        }

        internal static string PropValToXml<T>(StoragePropsInfo info, int prop, T item)
        {
            // The property's converter turns the value back into a string using
            // ScheduleUtilities.ParseCulture, which is the inverse of PropValFromString.
            return (string)info.Props[prop]._converter.ConvertBack(item, typeof(string), null, ScheduleUtilities.ParseCulture);
        }

        internal static Rect Union(Rect rect1, Rect rect2)
        {
            // An empty first rect yields the second one as is. An empty second rect leaves the
            // first unchanged. Rect is a value type, so Union changes only this local copy, which
            // is then returned.
            if (rect1.IsEmpty)
                return rect2;

            if (!rect2.IsEmpty)
                rect1.Union(rect2);

            return rect1;
        }


#region ValidateTimeOfDay
        internal static void ValidateTimeOfDay(TimeSpan value)
        {
            const long MaxTimeOfDayTicks = TimeSpan.TicksPerDay; // same as .Net's TimeSpan.TicksPerDay
            // Valid times of day run from zero up to but not including one full day. Example:
            // 23:59:59 passes, while 24:00 or any negative span throws
            // ArgumentOutOfRangeException.
            if (value < TimeSpan.Zero || value.Ticks >= MaxTimeOfDayTicks)
                throw new ArgumentOutOfRangeException(Project.GetString("LE_InvalidSingleDayTime"));
        }
#endregion //ValidateTimeOfDay
    }
}
