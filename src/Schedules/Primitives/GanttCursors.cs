/*
 * Supplies the cursors for dragging gantt task bars, caching them per thread so each drag type's
 * cursors are resolved once per thread. Both InitializeCursorHelper overloads end in the one
 * taking AllowedGanttTaskDragAreaTypes. It loads the embedded cursor template dictionary on first
 * use, builds or reuses a tuple of fallback cursor, template and custom cursor for the drag type,
 * and copies the three values onto the CustomCursorHelper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Infragistics.Controls.Primitives;


namespace Infragistics.Controls.Schedules.Primitives
{
    static class GanttCursors
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, and such fields start null on every thread,
        /// so they are created lazily instead of with initializers.
        /// </summary>
        [ThreadStatic]
        private static ResourceDictionary _cursorTemplateDictionary;

        /// <summary>
        /// Tuple items are the fallback cursor, the cursor template and the custom cursor, in that
        /// order.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<AllowedGanttTaskDragAreaTypes, System.Tuple<Cursor, DataTemplate, Cursor>> _cachedInfo;

        #region Methods

        #region Internal Methods

        internal static void InitializeCursorHelper(GanttTaskDragAreaType areaType, CustomCursorHelper cch)
        {
            // Translates the area type into its allowed drag states before the cached lookup.
            InitializeCursorHelper(ProjectUtilities.GetAllowableTaskDragStates(areaType), cch);
        }

        internal static void InitializeCursorHelper(AllowedGanttTaskDragAreaTypes cursorType, CustomCursorHelper cch)
        {
            if (_cursorTemplateDictionary == null)
            {
                _cursorTemplateDictionary = new ResourceDictionary();
                _cursorTemplateDictionary.Source = Infragistics.CoreUtilities.BuildEmbeddedResourceUri(typeof(XamGantt).Assembly, "Cursors/CursorTemplates.xaml");
            }

            if (_cachedInfo == null)
            {
                _cachedInfo = new Dictionary<AllowedGanttTaskDragAreaTypes, System.Tuple<Cursor, DataTemplate, Cursor>>();
            }

            System.Tuple<Cursor, DataTemplate, Cursor> info;
            if (!_cachedInfo.TryGetValue(cursorType, out info))
            {
                string templateKey;
                Cursor fallbackCursor;

                // Each supported drag type pairs a standard cursor with a resource key; the key
                // names both the template in CursorTemplates.xaml and the .cur file under Cursors.
                // Any other value leaves all three parts null.
                switch (cursorType)
                {
                    case AllowedGanttTaskDragAreaTypes.MoveTaskBar:
                        fallbackCursor = Cursors.SizeAll;

                        templateKey = "MoveEWCursor";
                        break;
                    case AllowedGanttTaskDragAreaTypes.StartLink:
                    case AllowedGanttTaskDragAreaTypes.FinishLink:

                        fallbackCursor = Cursors.SizeAll;
                        templateKey = "Link";
                        break;
                    case AllowedGanttTaskDragAreaTypes.ResizeTaskBarEnd:
                        fallbackCursor = Cursors.SizeWE;

                        templateKey = "ResizeRightCursor";
                        break;
                    case AllowedGanttTaskDragAreaTypes.ChangePercentComplete:
                        fallbackCursor = Cursors.SizeWE;
                        templateKey = "ResizePercentCursor";
                        break;
                    default:
                        fallbackCursor = null;
                        templateKey = null;
                        break;
                }

                Cursor customCursor = null;
                DataTemplate cursorTemplate = null;

                if (templateKey != null)
                {
                    // A lookup or load that throws is swallowed and leaves that part null, so the
                    // helper still receives the other parts.
                    try
                    {
                        cursorTemplate = _cursorTemplateDictionary[templateKey] as DataTemplate;
                    }
                    catch
                    {
                    }

                    try
                    {
                        customCursor = Infragistics.Windows.Utilities.LoadCursor(typeof(XamGantt), @"Cursors\" + templateKey + ".cur");
                    }
                    catch
                    {
                    }
                }

                // Stored even when parts are null, so a failed load is not retried on this thread.
                _cachedInfo[cursorType] = info = new System.Tuple<Cursor, DataTemplate, Cursor>(
                    fallbackCursor, cursorTemplate, customCursor);
            }

            cch.FallbackCursor = info.Item1;
            cch.CursorTemplate = info.Item2;
            cch.CustomCursor = info.Item3;
           
        }             

        #endregion //Internal Methods
	
        #endregion //Methods

    }
}
