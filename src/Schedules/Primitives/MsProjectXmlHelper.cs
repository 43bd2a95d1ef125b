using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

namespace Infragistics.Controls.Schedules.Primitives
{
    #region MsProjectXmlHelper Class

    /// <summary>
    /// Static entry point: the two Create overloads and Initialize load, Save writes, and every
    /// nested helper type is private, so callers reach the format only through these four public
    /// methods.
    /// </summary>
    internal static class MsProjectXmlHelper
    {
        #region MsProjectXmlHelper Regex
        /// <summary>
        /// Copied from System.Xml.Schema.DatatypeImplementation.cs 
        /// We can't use System.Xml.Schema.XmlSchemaDatatype.ParseValue because that uses a lot of non-public properites to return the TimeSpan
        /// </summary>
        private const string XsdDurationPattern = @"^[-]?P(?!$)(?:(?<years>\d+)+Y)?(?:(?<months>\d+)+M)?(?:(?<days>\d+)+D)?(?:T(?!$)(?:(?<hours>\d+)+H)?(?:(?<minutes>\d+)+M)?(?:(?<seconds>\d+(?:\.\d+)?)+S)?)?$";

        /// <summary>
        /// ThreadStatic gives each thread its own Regex instance; such a field starts out null on
        /// every thread, which is why the getter below builds it lazily instead of relying on a
        /// field initializer that would only run once.
        /// </summary>
        [ThreadStatic]
        private static Regex _xsdDurationRegex;

        /// <summary>
        /// Returns the calling thread's duration regex, built on first use; ParseDuration is its
        /// only user here. IgnoreCase lets lower-case designators such as pt8h0m0s match as well.
        /// </summary>
        private static Regex XsdDurationRegex
        {
            get
            {
                if (_xsdDurationRegex == null)
                {
                    _xsdDurationRegex = new Regex(
                        XsdDurationPattern,
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }

                return _xsdDurationRegex;
            }
        }
        #endregion // MsProjectXmlHelper Regex

        #region MsProjectXmlHelper Public Methods

        /// <summary>
        /// Opens the file read-only with FileShare.None, so any other open of the same file fails
        /// while the load runs, and the using block closes the file once Create(Stream) has
        /// returned the populated project.
        /// </summary>
        public static Project Create(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                return Create(stream);
            }
        }

        /// <summary>
        /// Builds a new Project and fills it from the stream using the project's own local time
        /// zone, because Initialize is handed a null token and ImportHelper.Load substitutes the
        /// resolved local token.
        /// </summary>
        public static Project Create(Stream stream)
        {
            Project project = new Project();
            // BeginLoadData is always matched by EndLoadData in the finally block, so a parse
            // exception still ends the load batch before it propagates; ImportHelper.Load opens a
            // second batch nested inside this one.
            project.BeginLoadData();
            try
            {
                Initialize(project, stream, null);
            }
            finally
            {
                project.EndLoadData();
            }

            return project;
        }

        /// <summary>
        /// Loads the stream into an existing project after emptying its root task's children, its
        /// resources and its calendars. localToken decides how file times become UTC; null means
        /// the project's resolved local token.
        /// </summary>
        public static void Initialize(Project project, Stream stream, TimeZoneToken localToken)
        {
            ImportHelper.Load(project, stream, localToken);
        }

        /// <summary>
        /// Writes the project as an indented UTF-8 project XML document and leaves the stream open
        /// afterwards. localToken decides how UTC model times become file times; null means the
        /// project's resolved local token.
        /// </summary>
        public static void Save(Project project, Stream stream, TimeZoneToken localToken)
        {
            ExportHelper.Save(project, stream, localToken);
        }
        #endregion // MsProjectXmlHelper Public Methods

        #region MsProjectXmlHelper Private Methods

        /// <summary>
        /// Turns a raw integer from the file into a value of enum T, and lets ValidateEnum throw
        /// ArgumentException when T declares no member with that integer, so an unknown code stops
        /// the load instead of producing an unnamed enum value.
        /// </summary>
        private static T ConvertIntToEnum<T>(int value) where T : struct
        {
            object retval = Enum.ToObject(typeof(T), value);
            ValidateEnum(typeof(T), (Enum)retval);
            return (T)retval;
        }

        /// <summary>
        /// Enum.IsDefined looks for a declared member only, so a combination of flag values that
        /// has no name of its own also fails this check.
        /// </summary>
        private static void ValidateEnum(Type enumType, Enum enumValue)
        {
            if (!Enum.IsDefined(enumType, enumValue))
            {
                throw new ArgumentException(String.Format("Unrecognized value ({0}) for {1} enum.", enumValue, enumType.FullName));
            }
        }
        #endregion // MsProjectXmlHelper Private Methods

        #region ExceptionInfo class

        /// <summary>
        /// Holds the raw fields of one calendar Exception element while it is read, since the
        /// recurrence can only be built once every field is known; ToException then converts them
        /// into a ProjectCalendarException.
        /// </summary>
        private class ExceptionInfo
        {
            #region Constants

            /// <summary>
            /// MonthItem values 0, 1 and 2 select every day, the five weekdays or the two weekend
            /// days; any higher MonthItem names one day of the week, with 3 meaning Sunday, so
            /// MonthItem minus 3 gives the DayOfWeek.
            /// </summary>
            public const int MonthItemDay = 0;
            public const int MonthItemWeekDay = 1;
            public const int MonthItemWeekendDay = 2;

            #endregion // Constants

            #region ExceptionInfo Properties

            /// <summary>
            /// True when the recurrence ends after a number of occurrences, false when it ends at
            /// the period's end date; ToException sets Until only in the false case, and false is
            /// also the value when the element is missing.
            /// </summary>
            public bool EnteredByOccurrences;
            /// <summary>
            /// Filled by ParseTimePeriod(false), so FromDate and ToDate are kept exactly as read
            /// with no time zone conversion; it stays at its default when no TimePeriod element
            /// appears.
            /// </summary>
            public DateRange TimePeriod;
            public Int32 Occurrences;
            public String Name;
            /// <summary>
            /// Recurrence kind code 1 through 9, as listed in ToException; it decides which of the
            /// remaining integer fields are used.
            /// </summary>
            public Int32 Type;
            public Int32 Period;
            public Int32 DaysOfWeek;
            public Int32 MonthItem;
            /// <summary>
            /// 0 through 3 mean first through fourth and 4 means last; ToException maps 4 to -1 and
            /// every other value to MonthPosition plus 1.
            /// </summary>
            public Int32 MonthPosition;
            /// <summary>
            /// Zero-based month, 0 for January; the month-of-year rules built from it take Month
            /// plus 1.
            /// </summary>
            public Int32 Month;
            public Int32 MonthDay;

            public bool DayWorking;
            /// <summary>
            /// Null when the element had no WorkingTimes child; ToException passes it unchanged
            /// into the exception's DaySettings.
            /// </summary>
            public WorkingHoursCollection WorkingTimes;
            #endregion // ExceptionInfo Properties

            #region ExceptionInfo Methods
            /// <summary>
            /// Returns null only for Type 9, which ParseExceptions treats as nothing to add; for
            /// any other Type the exception gets DaySettings, a DateRange and a Recurrence. The end
            /// of the range is moved one minute later first, and that moved value also becomes the
            /// recurrence's Until, so both stay equal after loading.
            /// </summary>
            public ProjectCalendarException ToException()
            {
                ProjectCalendarException exception = new ProjectCalendarException();
                exception.DisplayName = this.Name;
                // IsWorkday comes from DayWorking, which is false when that element was absent.
                exception.DaySettings = new DaySettings() { WorkingHours = this.WorkingTimes, IsWorkday = this.DayWorking };

                DateRange dateRange = this.TimePeriod;

                if (!dateRange.IsEmpty)
                {
                    // From the documentation of the Exception tag in Ms Project:
                    //     The end date and time of the period when the exception takes effect in ISO&nbsp;8601 format and Coordinated Universal Time (UTC), for example 2099-06-01T08:00:00Z.
                    //     Note that when Microsoft Project writes this element to the file, the time part of the date and time expression is set to 12:00:00 AM.
                    // That means that their exceptions only store things down to the minute and seconds are not preserved.
                    //
                    // In our stuff though, an exception's end is exclusive.  Meaning that if you have an exception that
                    // spans only a single instant it's start and end would be exactly the same.  I have done some playing 
                    // around with that in MS Project and its UI only has the concept of a start and end day.  Its export 
                    // however does look like it is what we are doing.  So, when exporting our exceptions, we'd take the
                    // endpoints and convert from Local to UTC and write them to the file... but since the XML will only keep 
                    // resolution down to the minute, we'd start to loose information when saving our exceptions.  To deal with 
                    // this, when we read in the exception we add on a minute to the end time before setting it as our Exception's
                    // endpoint.  This should maintain fidelity with our object model while also readding more fidelity back in.
                    try
                    {
                        // If End lies within a minute of DateTime.MaxValue, AddMinutes throws and
                        // the empty catch keeps the end exactly as read.
                        dateRange.End = dateRange.End.AddMinutes(1);
                    }
                    catch (ArgumentOutOfRangeException) { }
                }

                exception.DateRange = dateRange;

                // DaysOfWeek - Bitfield type integer. Days affected by exception. 63=All,64=Weekend
                // Month - Type integer. Month range: 0=Jan thru 11=Dec
                // MonthDay - Type integer. Day within month. 1-31
                // MonthItem - Type integer. 0=Day, 1=Weekday, 2=Weekend day, 3=Sunday, 4=Monday, 5=Tuesday, 6=Wednesday, 7=Thursday, 8=Friday, 9=Saturday
                // MonthPosition - Type integer. Range: 0=First thru 3=Fourth and 4=Last
                // Period - Type integer. No. of intervals between occurrences. Interval period for occurrence, e.g. for Days: 1 = daily, 2 = every two days.
                // Type - Type integer. 1=DateAbsolute, 2=YearDateAbsolute, 3=YearMonthRelative, 4=MonthDateAbsolute, 5=MonthDayRelative, 6=WeekDaysOfWeekRelative, 7=DayAbsolute, 8=DayRelative, 9=None

                DateRecurrence recurrence = new DateRecurrence();
                // Each case sets the frequency, interval and rules for one Type code; a Type
                // outside 1 through 9 matches no case, so only Count and Until below are applied
                // to the new recurrence.
                switch (this.Type)
                {
                    case 1: // DateAbsolute --> occurs on: 6/6/2011
                        // Type 1 carries no interval or rules, so the exception is a plain daily
                        // recurrence limited by its time period and, unless entered by
                        // occurrences, by Until.
                        recurrence.Frequency = DateRecurrenceFrequency.Daily;
                        break;
                    case 2: // YearDateAbsolute ---> occurrs on 6/6 of every year
                        recurrence.Frequency = DateRecurrenceFrequency.Yearly;
                        // Example: MonthDay 6 with Month 5 gives day-of-month 6 in month 6, the
                        // sixth of June every year.
                        recurrence.Rules.Add(new DayOfMonthRecurrenceRule(this.MonthDay));
                        recurrence.Rules.Add(new MonthOfYearRecurrenceRule(this.Month + 1));
                        break;
                    case 4: // MonthDateAbsolute ---> occurs on the 7th of every month
                        recurrence.Frequency = DateRecurrenceFrequency.Monthly;
                        recurrence.Rules.Add(new DayOfMonthRecurrenceRule(this.MonthDay));
                        // Period is the month interval, so Period 2 repeats on that day every
                        // second month.
                        recurrence.Interval = this.Period;
                        break;
                    case 3: // YearMonthRelative ---> occurs on the first/second/third/fourth/last day/weekday/weekend/monday/tuesday/etc of May
                    case 5: // MonthDayRelative ---> occurs on the first/second/third/fourth/last day/weekday/weekend/monday/tuesday/etc of every month
                        // Example: MonthPosition 0 gives 1 (first), 3 gives 4 (fourth), and 4
                        // gives -1, the relative position that stands for last.
                        int relativePosition = this.MonthPosition == 4 ? -1 : this.MonthPosition + 1;

                        int monthItem = this.MonthItem;
                        // For day, weekday and weekend-day items every listed day gets position 0
                        // and the position goes on a single SubsetRecurrenceRule; for one named
                        // day the position goes directly on its DayOfWeekRecurrenceRule.
                        // WriteCalendarException reverses both shapes.
                        bool anyDay = monthItem is MonthItemDay or MonthItemWeekDay or MonthItemWeekendDay;

                        // Example: MonthItem 1 with MonthPosition 1 adds Monday through Friday at
                        // position 0 plus SubsetRecurrenceRule(2); MonthItem 5 with MonthPosition
                        // 4 adds a single Tuesday rule at position -1.
                        foreach (DayOfWeek day in GetDaysOfWeekFromMonthItem(this.MonthItem))
                        {
                            recurrence.Rules.Add(new DayOfWeekRecurrenceRule(day, anyDay ? 0 : relativePosition));
                        }

                        if (anyDay)
                        {
                            recurrence.Rules.Add(new SubsetRecurrenceRule(relativePosition));
                        }

                        // Type 3 also fixes the month, e.g. Month 4 adds month-of-year 5, so the
                        // relative day falls in May of each year.
                        if (this.Type == 3) // YearMonthRelative ---> occurs every May on the first/second/third/fourth/last day/weekday/weekend/monday/tuesday/etc
                        {
                            recurrence.Frequency = DateRecurrenceFrequency.Yearly;
                            recurrence.Rules.Add(new MonthOfYearRecurrenceRule(this.Month + 1));
                        }
                        else
                        { // MonthDayRelative  ---> occurs every month on the first/second/third/fourth/last day/weekday/weekend/monday/tuesday/etc
                            recurrence.Frequency = DateRecurrenceFrequency.Monthly;
                        }
                        // Period is applied to both relative kinds, as a year interval for Type 3
                        // and a month interval for Type 5.
                        recurrence.Interval = this.Period;
                        break;
                    case 6: // WeekDaysOfWeekRelative ---> occurs on sun/mon/tue/wed/thu/fri/sat every 1 weeks
                        recurrence.Frequency = DateRecurrenceFrequency.Weekly;
                        recurrence.Interval = this.Period;
                        // DaysOfWeek is a bit field with bit 0 for Sunday; each set bit becomes a
                        // day rule with position 0, and Period is the interval in weeks.
                        foreach (DayOfWeek day in this.GetDaysOfWeekFromDaysOfWeek())
                        {
                            recurrence.Rules.Add(new DayOfWeekRecurrenceRule(day, 0));
                        }
                        break;
                    case 7: // DayAbsolute ---> occurs every day or every 3 days
                        recurrence.Frequency = DateRecurrenceFrequency.Daily;
                        // Example: Period 3 gives a daily recurrence with interval 3, every third
                        // day.
                        recurrence.Interval = this.Period;
                        break;
                    case 8: // DayRelative ---> occurs every day or every 3 weekdays etc
                        recurrence.Frequency = DateRecurrenceFrequency.Daily;
                        recurrence.Interval = this.Period;

                        // Type 8 limits the daily recurrence to Monday through Friday by adding
                        // those five day rules, whatever this exception's own MonthItem holds.
                        foreach (DayOfWeek day in this.GetDaysOfWeekFromMonthItem(MonthItemWeekDay))
                        {
                            recurrence.Rules.Add(new DayOfWeekRecurrenceRule(day, 0));
                        }
                        break;
                    case 9: // None
                        return null;
                }

                // Occurrences is 0 when its element is missing, and it is copied into Count
                // whether the recurrence ends by occurrences or by date.
                recurrence.Count = this.Occurrences;

                if (!this.EnteredByOccurrences)
                {
                    // It was either entered by occurrences or an end date.
                    // If it was entered by an end date, that time gets stored in recurrencen as well
                    recurrence.Until = dateRange.End;
                }

                exception.Recurrence = recurrence;

                return exception;
            }

            /// <summary>
            /// Example: DaysOfWeek 62 sets bits 1 through 5 and yields Monday through Friday; bits
            /// above bit 6 are never examined.
            /// </summary>
            private DayOfWeek[] GetDaysOfWeekFromDaysOfWeek()
            {
                List<DayOfWeek> days = new List<DayOfWeek>();
                DayOfWeekFlags daysOfWeek = (DayOfWeekFlags)this.DaysOfWeek;

                for (int i = 0; i < 7; i++)
                {
                    // Bit i stands for (DayOfWeek)i, and a day is taken only when that exact bit
                    // is set in the stored value.
                    DayOfWeekFlags bit = (DayOfWeekFlags)(1 << (i % 7));
                    if ((bit & daysOfWeek) == bit)
                        days.Add((DayOfWeek)(i % 7));
                }

                return days.ToArray();
            }

            /// <summary>
            /// Expands a MonthItem code into the days it covers; it reads no instance fields, so
            /// case 8 can pass MonthItemWeekDay regardless of this exception's own MonthItem.
            /// </summary>
            private DayOfWeek[] GetDaysOfWeekFromMonthItem(int monthItem)
            {
                switch (monthItem)
                {
                    case MonthItemDay:
                        return new DayOfWeek[7] { DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday };
                    case MonthItemWeekDay:
                        return new DayOfWeek[5] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };

                    case MonthItemWeekendDay:
                        return new DayOfWeek[2] { DayOfWeek.Sunday, DayOfWeek.Saturday };
                    default:
                        // Example: MonthItem 4 gives (DayOfWeek)1, Monday, and MonthItem 9 gives
                        // (DayOfWeek)6, Saturday.
                        return new DayOfWeek[1] { (DayOfWeek)(monthItem - 3) };
                }
            }
            #endregion // ExceptionInfo Methods
        }

        #endregion // ExceptionInfo class

        #region AssignmentInfo class

        /// <summary>
        /// Raw Assignment element; the task and resource UIDs stay strings so InitializeImpl can
        /// look them up in the UID-keyed tables built from the Tasks and Resources sections.
        /// </summary>
        private class AssignmentInfo
        {
            public string TaskUID;
            public string ResourceUID;
            public float Units;

            public AssignmentInfo()
            {
                // Units is 1.0 when the Assignment element has no Units child, so such an
                // assignment is loaded with 1 unit.
                Units = 1.0F;
            }
        }

        #endregion AssignmentInfo class

        /// <summary>
        /// Assignment gathered while tasks are written; TaskUID is the exported task Id,
        /// ResourceUID the resource's 1-based position, and Units stays 1.0 for entries created
        /// without it, such as the placeholder for a task with no resources.
        /// </summary>
        private class AssignmentExporter
        {
            public int TaskUID;
            public int ResourceUID;
            public float Units;

            public AssignmentExporter()
            {
                this.Units = 1.0F;
            }
        }

        #region PredecessorLinkInfo class
        /// <summary>
        /// One PredecessorLink of a task as read; PredecessorUID is matched against the task UID
        /// table only after every task has been parsed, since a predecessor may appear later in the
        /// file.
        /// </summary>
        private class PredecessorLinkInfo
        {
            public String PredecessorUID;
            public ProjectTaskLinkType LinkType;
            public ProjectDurationFormat LagFormat;
            /// <summary>
            /// Already converted from the file's tenths of a minute by ParsePredecessorLink.
            /// </summary>
            public TimeSpan Lag;
            public bool IsEstimated;
        }
        #endregion PredecessorLinkInfo class

        #region ResourceInfo class

        /// <summary>
        /// Raw Resource element; ParseResource drops resources flagged IsNull, ones with an empty
        /// UID and ones whose UID is not a nonzero integer.
        /// </summary>
        private class ResourceInfo
        {
            public String UID;
            public String Name;
            public bool IsNull;
        }

        #endregion // ResourceInfo class

        #region TaskInfo class

        /// <summary>
        /// Collects the values of one Task element before most of them reach the ProjectTask, so
        /// ParseTask can apply dates, duration, progress, constraint, texts and slack in a fixed
        /// order no matter how the elements are ordered in the file.
        /// </summary>
        private class TaskInfo
        {
            /// <summary>
            /// The model task that receives the parsed values: the task passed to the constructor,
            /// which is the project's root task for the first kept Task element, or a new
            /// ProjectTask.
            /// </summary>
            public ProjectTask Task;

            #region TaskInfo Properties
            public DateTime? Start;
            public DateTime? ManualStart;

            public DateTime? Finish;
            public DateTime? ManualFinish;
            public DateTime? ConstraintDate;

            /// <summary>
            /// Null when no ConstraintType element appears, in which case ParseTask leaves the
            /// task's constraint type as it was.
            /// </summary>
            public ProjectTaskConstraintType? ConstraintType = null;

            public String StartText;
            public String FinishText;
            public String DurationText;
            public TimeSpan? Duration;
            public TimeSpan? ManualDuration;
            public TimeSpan? ActualDuration;
            public TimeSpan? StartSlack;
            public TimeSpan? TotalSlack;
            public TimeSpan? FreeSlack;
            public TimeSpan? FinishSlack;
            public TimeSpan? RemainingDuration;

            public String UID;
            public String OutlineNumber;
            public String OutlineLevel;
            public bool IsNull;
            /// <summary>
            /// Null until the first non-empty PredecessorLink element is read.
            /// </summary>
            public List<PredecessorLinkInfo> Links;
            public Int32 PercentComplete;
            #endregion // TaskInfo Properties

            public TaskInfo(ProjectTask task)
            {
                this.Task = task == null ? new ProjectTask() : task;
            }
        }
        #endregion // TaskInfo class

        #region ImportHelper class

        /// <summary>
        /// Reader for one import that keeps the XmlReader, the target project and the date
        /// conversion. Parse methods built on CreateFromElement or ParseElement start on their
        /// element's start tag and stop on its end tag, or stay on the start tag when the element
        /// is empty; leaf reads leave the reader just after the element.
        /// </summary>
        private class ImportHelper
        {
            /// <summary>
            /// Converts each task and project date read from the file to UTC; chosen once in the
            /// constructor from the time zone token.
            /// </summary>
            private Func<DateTime, DateTime> _readDateFunc;
            private XmlReader _reader;
            private Project _project;

            #region Constructors

            /// <summary>
            /// With a token the file's times are converted through ScheduleUtilities.ConvertToUtc
            /// for that zone; without one DateTime.ToUniversalTime is used, which treats a value of
            /// Unspecified kind as local machine time.
            /// </summary>
            private ImportHelper(Project project, XmlReader reader, TimeZoneToken localToken)
            {
                CoreUtilities.ValidateNotNull(project);
                CoreUtilities.ValidateNotNull(reader);

                _project = project;
                _reader = reader;
                if ( localToken != null )
                    _readDateFunc = d => ScheduleUtilities.ConvertToUtc(localToken, d);
                else
                    _readDateFunc = d => d.ToUniversalTime();
            }

            #endregion // Constructors

            /// <summary>
            /// Validates the arguments, then runs the import inside a BeginLoadData/EndLoadData
            /// pair, with EndLoadData in a finally block so it also runs when parsing throws.
            /// </summary>
            public static void Load(Project project, Stream stream, TimeZoneToken localToken)
            {
                CoreUtilities.ValidateNotNull(project, "project");
                CoreUtilities.ValidateNotNull(stream, "stream");

                project.BeginLoadData();
                try
                {
                    InitializeImpl(project, stream, localToken ?? project.TimeZoneInfoProviderResolved.LocalToken);
                }
                finally
                {
                    project.EndLoadData();
                }
            }

            #region Other Methods

            /// <summary>
            /// Returns null for an empty element without calling createT, so callers treat a
            /// self-closing element as absent; otherwise the new object is filled by ParseElement,
            /// where callback handles each child and returns false for children it does not know,
            /// which are then skipped.
            /// </summary>
            private T CreateFromElement<T>(Func<T> createT, Func<T, bool> callback) where T : class
            {
                XmlReader reader = _reader;
                if (reader.IsEmptyElement)
                {
                    return null;
                }

                T retval = createT();

                this.ParseElement<T>(retval, callback);

                return retval;
            }

            /// <summary>
            /// Runs the whole import in order: checks the settings, re-indents the document, finds
            /// the root Project element, clears the model, dispatches each top-level section, then
            /// sets the project start or finish and attaches assignments once tasks and resources
            /// are known.
            /// </summary>
            private static void InitializeImpl(Project project, Stream stream, TimeZoneToken localToken)
            {
                CoreUtilities.ValidateNotNull(stream, "stream");
                CoreUtilities.ValidateNotNull(project);

                var localSettings = project.Settings;
                // A frozen Settings object cannot take the values the file carries, so the load
                // throws here before anything in the project is cleared.
                if (localSettings != null && localSettings.IsFrozen)
                    throw new InvalidOperationException(Project.GetString("LE_CannotLoadWithFrozenSettings"));

                // the parsing below steps from element to element over the whitespace between them, so an unindented file is indented first
                var document = new XmlDocument();
                // The whole document is loaded into memory first, so malformed XML throws before
                // the project is touched.
                document.Load(stream);
                var indented = new StringBuilder();
                // After ReadElementContentAs or Skip the reader already sits on the node following
                // the element, and the loops then call Read once more; indenting puts a whitespace
                // node there, so that extra Read passes over whitespace instead of over the next
                // sibling element.
                using (XmlWriter writer = XmlWriter.Create(indented, new XmlWriterSettings { Indent = true }))
                    document.Save(writer);

                // The reader runs over the indented text in memory, not over the caller's stream,
                // whose position is left wherever XmlDocument.Load stopped.
                using (XmlReader reader = XmlReader.Create(new StringReader(indented.ToString())))
                {
                    localToken = localToken ?? project.TimeZoneInfoProviderResolved.LocalToken;
                    ImportHelper helper = new ImportHelper(project, reader, localToken);

                    // advance to the root element
                    while (reader.Read())
                    {
                        // Stops on the first element node, passing the XML declaration, comments
                        // and whitespace before it.
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            break;
                        }
                    }

                    // Only the local name is compared, so a root named Project is accepted in any
                    // namespace, including the one Save writes.
                    if (reader.NodeType != XmlNodeType.Element || reader.LocalName != PROJECT)
                    {
                        throw new InvalidOperationException("Invalid project file");
                    }

                    // clear everything for better interop with MS Project
                    project.RootTask.Tasks.Clear();
                    // Resources and calendars are emptied together with the root task's children,
                    // so every item afterwards comes from this file; the root task object itself
                    // is kept and reused for the first Task element.
                    project.ResourceItems.Clear();
                    project.Calendars.Clear();

                    ProjectSettings settings = project.Settings;
                    if (null == settings)
                    {
                        settings = new ProjectSettings();
                    }
                    // A project without settings gets a fresh ProjectSettings here, which
                    // ParseProjectSetting then fills from the top-level setting elements.
                    project.Settings = settings;

                    // StartDate and FinishDate are only remembered during the loop and applied
                    // after it, because ScheduleFromStart, which decides which one is used, may
                    // come before or after them.
                    DateTime? starts = null;
                    DateTime? finishes = null;
                    Dictionary<String, ProjectTask> taskIdTable = null;
                    Dictionary<String, ProjectResource> resourceIdTable = null;
                    List<AssignmentInfo> assignments = null;

                    // Walks every node after the root; section parsers consume their whole
                    // element, so the elements this switch sees are the Project element's direct
                    // children.
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                            continue;

                        switch (reader.LocalName)
                        {
                            case OUTLINE_CODES:
                            case WBS_MASKS:
                            case EXTENDED_ATTRIBUTES:
                                // These sections are skipped as a whole, so none of their nested
                                // elements reach the setting switch below.
                                reader.Skip();
                                break;
                            case CALENDARS:
                                // Calendars are added straight into project.Calendars, while
                                // resources and tasks return UID tables that the assignment step
                                // after the loop needs.
                                helper.ParseCalendars();
                                break;
                            case RESOURCES:
                                resourceIdTable = helper.ParseResources();
                                break;
                            case ASSIGNMENTS:
                                assignments = helper.ParseAssignments();
                                break;
                            case TASKS:
                                taskIdTable = helper.ParseTasks();
                                break;
                            case START_DATE:
                                // ReadDate converts the value to UTC through the time zone token
                                // chosen in the constructor.
                                starts = helper.ReadDate();
                                break;
                            case FINISH_DATE:
                                finishes = helper.ReadDate();
                                break;
                            case CALENDAR_UID:
                                // Stored as the raw UID string, which matches a loaded calendar
                                // because each calendar's UniqueId is also set from its UID
                                // string.
                                project.CalendarId = reader.ReadElementContentAsString();
                                break;
                            case SCHEDULE_FROM_START:
                                project.IsScheduledFromStart = reader.ReadElementContentAsBoolean();
                                break;
                            default:
                                // Any other direct child is tried as a project setting and skipped
                                // when it is not one, e.g. SaveVersion or LastSaved as written by
                                // Save.
                                if (!helper.ParseProjectSetting(settings))
                                    reader.Skip();

                                break;
                        }
                    }

                    // reset start/finish to reset flags
                    if (project.IsScheduledFromStart)
                    {
                        // Only the value matching the final ScheduleFromStart is assigned, and it
                        // is assigned after all other project fields have been read.
                        project.Start = starts.Value;
                    }
                    else
                    {
                        project.Finish = finishes.Value;
                    }

                    // Assignments are matched only when all three sections were present; if any of
                    // them is missing no task gets resources.
                    if (assignments != null && taskIdTable != null && resourceIdTable != null)
                    {
                        foreach (var assignment in assignments)
                        {
                            // An assignment whose task or resource UID is missing or was not
                            // loaded is dropped, e.g. the -65535 placeholder that Save writes for
                            // tasks without resources, or one pointing at the ignored resource 0.
                            if (assignment != null
                                && assignment.TaskUID != null
                                && taskIdTable.TryGetValue(assignment.TaskUID, out ProjectTask task)
                                && assignment.ResourceUID != null
                                && resourceIdTable.TryGetValue(assignment.ResourceUID, out ProjectResource resource))
                            {
                                // Units arrive as a float and are stored as a decimal; the
                                // resource is referenced through the UniqueId that ParseResource
                                // set from its UID.
                                var resourceInfo = new ProjectTaskResource(resource.UniqueId, Convert.ToDecimal(assignment.Units));
                                task.Resources.Add(resourceInfo);
                            }
                            // else there is no such a task or resource available
                        }
                    }
                }
            }

            /// <summary>
            /// Reads one Assignment element's TaskUID, ResourceUID and Units; other children such
            /// as its own UID are skipped by ParseElement.
            /// </summary>
            private AssignmentInfo ParseAssignment()
            {
                return this.CreateFromElement<AssignmentInfo>(
                    () =>
                    {
                        return new AssignmentInfo();
                    },
                    a =>
                    {
                        switch (_reader.LocalName)
                        {
                            case TASK_UID:
                                a.TaskUID = _reader.ReadElementContentAsString();
                                break;
                            case RESOURCE_UID:
                                a.ResourceUID = _reader.ReadElementContentAsString();
                                break;
                            case UNITS:
                                a.Units = _reader.ReadElementContentAsFloat();
                                break;
                            default:
                                return false;
                        }

                        return true;
                    });
            }

            /// <summary>
            /// Collects the non-empty Assignment children in file order; other children are skipped
            /// and empty Assignment elements are dropped.
            /// </summary>
            private List<AssignmentInfo> ParseAssignments()
            {
                List<AssignmentInfo> retval = new List<AssignmentInfo>();

                this.ParseElement<List<AssignmentInfo>>(retval, l =>
                {
                    if (_reader.LocalName == ASSIGNMENT)
                    {
                        AssignmentInfo info = this.ParseAssignment();

                        if (info != null)
                            l.Add(info);

                        return true;
                    }

                    return false;
                });

                return retval;
            }

            /// <summary>
            /// Builds a calendar from one Calendar element; a calendar flagged IsBaselineCalendar
            /// is still read in full, so the reader moves past it, but null is returned and
            /// ParseCalendars leaves it out.
            /// </summary>
            private ProjectCalendar ParseCalendar()
            {
                bool isBaselineCalendar = false;

                // The callback writes the local isBaselineCalendar through the closure, and that
                // flag is only tested once the whole element has been read.
                Func<ProjectCalendar, bool> parser = c =>
                {
                    switch (_reader.LocalName)
                    {
                        case UID:
                            c.UniqueId = _reader.ReadElementContentAsString();
                            break;
                        case NAME:
                            c.DisplayName = _reader.ReadElementContentAsString();
                            break;
                        case IS_BASE_CALENDAR:
                            c.IsBaseCalendar = _reader.ReadElementContentAsBoolean();
                            break;
                        case IS_BASELINE_CALENDAR:
                            isBaselineCalendar = _reader.ReadElementContentAsBoolean();
                            break;
                        case BASE_CALENDAR_UID:
                            c.BaseCalendarId = _reader.ReadElementContentAsString();
                            break;
                        case WEEK_DAYS:
                            // WeekDays, Exceptions and WorkWeeks each consume their nested block
                            // through their own parser before this callback returns true.
                            c.DaysOfWeek = this.ParseDaysOfWeek();
                            break;
                        case EXCEPTIONS:
                            this.ParseExceptions(c);
                            break;
                        case WORK_WEEKS:
                            this.ParseWorkWeeks(c);
                            break;
                        default:
                            return false;
                    }

                    return true;
                };

                ProjectCalendar retval = this.CreateFromElement<ProjectCalendar>(
                    () =>
                    {
                        return new ProjectCalendar();
                    },
                    parser);

                if (isBaselineCalendar)
                {
                    return null;
                }

                return retval;
            }

            /// <summary>
            /// Adds each parsed calendar to project.Calendars, which InitializeImpl has just
            /// emptied; empty Calendar elements and baseline calendars are not added.
            /// </summary>
            private void ParseCalendars()
            {
                this.ParseElement<ProjectCalendarCollection>(_project.Calendars, c =>
                {
                    if (_reader.LocalName == CALENDAR)
                    {
                        ProjectCalendar calendar = this.ParseCalendar();
                        if (calendar != null)
                            c.Add(calendar);
                        return true;
                    }
                    return false;
                });
            }

            /// <summary>
            /// Reads one WeekDay element; the day it applies to comes back through dow, which stays
            /// null when DayType is missing or 0.
            /// </summary>
            private ScheduleDayOfWeek ParseDayOfWeek(out DayOfWeek? dow)
            {
                DayOfWeek? dayOfWeek = null;
                ScheduleDayOfWeek retval = this.CreateFromElement<ScheduleDayOfWeek>(
                    () =>
                    {
                        return new ScheduleDayOfWeek();
                    },
                    d =>
                    {
                        var daySettings = d.DaySettings;
                        // DaySettings is created on the first child seen, so any non-empty WeekDay
                        // gets settings even if it holds neither DayWorking nor WorkingTimes.
                        if (daySettings == null)
                            d.DaySettings = daySettings = new DaySettings();

                        switch (_reader.LocalName)
                        {
                            case DAY_TYPE:
                                dayOfWeek = ParseDayType(_reader.ReadElementContentAsString());
                                break;
                            case DAY_WORKING:
                                daySettings.IsWorkday = _reader.ReadElementContentAsBoolean();
                                break;
                            case WORKING_TIMES:
                                daySettings.WorkingHours = this.ParseWorkingTimes();
                                break;
                            default:
                                return false;
                        }

                        return true;
                    });

                dow = dayOfWeek;
                return retval;
            }

            /// <summary>
            /// Fills a ScheduleDaysOfWeek indexed by DayOfWeek; a WeekDay with DayType 0, with no
            /// DayType or with no content is read and dropped, and a repeated DayType replaces the
            /// earlier entry.
            /// </summary>
            private ScheduleDaysOfWeek ParseDaysOfWeek()
            {
                return this.CreateFromElement<ScheduleDaysOfWeek>(
                    () =>
                    {
                        return new ScheduleDaysOfWeek();
                    },
                    s =>
                    {
                        if (_reader.LocalName == WEEK_DAY)
                        {
                            DayOfWeek? dow;
                            ScheduleDayOfWeek day = this.ParseDayOfWeek(out dow);

                            if (day != null)
                            {
                                if (dow != null)
                                    s[dow.Value] = day;
                            }
                            return true;
                        }

                        return false;
                    });
            }

            /// <summary>
            /// DayType 1 is Sunday through 7 for Saturday, so the number minus 1 is the DayOfWeek;
            /// 0 gives null, and a value above 7 or below 0 makes ValidateEnum throw
            /// ArgumentException.
            /// </summary>
            private static DayOfWeek? ParseDayType(string value)
            {
                int number = int.Parse(value, CultureInfo.InvariantCulture);
                if (number == 0)
                    return null;

                DayOfWeek retval = (DayOfWeek)(number - 1);
                ValidateEnum(typeof(DayOfWeek), retval);

                return retval;
            }

            /// <summary>
            /// Converts an xsd duration string to a TimeSpan, returning null for an empty string or
            /// one the pattern rejects; years and months are counted as 20 days per month and 12
            /// months per year.
            /// </summary>
            private static TimeSpan? ParseDuration(string value)
            {
                if (String.IsNullOrEmpty(value))
                    return null;

                var match = XsdDurationRegex.Match(value);
                // A string the pattern rejects, such as 8 hours, gives null rather than an
                // exception.
                if (match == null || match.Success == false)
                    return null;

                Func<string, int> parser = (s) =>
                {
                    // Groups that took no part in the match have an empty Value, which counts as
                    // 0.
                    return String.IsNullOrEmpty(s) ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
                };

                // Example: P1Y2M3DT4H5M6S gives (1 * 12 + 2) * 20 + 3 = 283 days, plus 4 hours, 5
                // minutes and 6 seconds below.
                var days = (parser(match.Groups["years"].Value) * 12
                            + parser(match.Groups["months"].Value)) * 20
                           + parser(match.Groups["days"].Value);


                // The TimeSpan constructor accepts hour counts above 23, so PT80H0M0S, the form
                // WriteDuration writes, becomes 3 days and 8 hours.
                return new TimeSpan(
                    days,
                    parser(match.Groups["hours"].Value),
                    parser(match.Groups["minutes"].Value),
                    parser(match.Groups["seconds"].Value));
            }

            /// <summary>
            /// Drops the estimated flag that the value may carry.
            /// </summary>
            private static ProjectDurationFormat ParseDurationFormat(string value)
            {
                return ParseDurationFormat(value, out _);
            }

            /// <summary>
            /// Example: 39 is at least 32, so isEstimated is set and 7 remains; 21 maps to
            /// ProjectDurationFormat.Null and 53 to Null with isEstimated set, and any other
            /// remainder must be a declared ProjectDurationFormat value or ArgumentException is
            /// thrown.
            /// </summary>
            private static ProjectDurationFormat ParseDurationFormat(string value, out bool isEstimated)
            {
                isEstimated = false;
                int number = int.Parse(value, CultureInfo.InvariantCulture);

                if (number >= 32)
                {
                    number -= 32;
                    isEstimated = true;
                }

                if (number == 21)
                {
                    return ProjectDurationFormat.Null;
                }

                var retval = (ProjectDurationFormat)number;
                ValidateEnum(typeof(ProjectDurationFormat), retval);
                return retval;
            }

            /// <summary>
            /// Walks the children of the element the reader is on, calling callback for each child
            /// element and skipping those it declines, until that element's end tag; an empty
            /// element returns at once without moving the reader.
            /// </summary>
            private void ParseElement<T>(T item, Func<T, bool> callback)
            {
                XmlReader reader = _reader;
                if (reader.IsEmptyElement)
                {
                    return;
                }

                // MoveToElement returns from an attribute to its owning element, so Depth below is
                // the element's own depth.
                reader.MoveToElement();

                int currentDepth = reader.Depth;

                // The end tag of the element sits at the same depth as its start tag while its
                // children are deeper, so both the loop condition and the EndElement test use the
                // start depth.
                while (currentDepth <= reader.Depth)
                {
                    // Read returning false means the input ended inside the element, which ends
                    // the walk without an error.
                    if (!reader.Read())
                    {
                        return;
                    }

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // A callback that accepts an element must consume all of it, for example
                        // through ReadElementContentAs or a nested parser, before returning true.
                        bool success = callback(item);
                        if (!success)
                        {
                            // Skip moves past the whole declined element including its
                            // descendants, so unknown nested blocks never reach the callback.
                            reader.Skip();
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == currentDepth)
                    {
                        // Returning here leaves the reader on this element's end tag, where the
                        // caller's next Read moves on.
                        return;
                    }
                }
            }

            /// <summary>
            /// Reads the raw fields of one Exception element into an ExceptionInfo, which
            /// ParseExceptions converts afterwards.
            /// </summary>
            private ExceptionInfo ParseException()
            {
                return this.CreateFromElement<ExceptionInfo>(
                    () =>
                    {
                        return new ExceptionInfo();
                    },
                    e =>
                    {
                        switch (_reader.LocalName)
                        {
                            case "EnteredByOccurrences":
                                e.EnteredByOccurrences = _reader.ReadElementContentAsBoolean();
                                break;
                            case "TimePeriod":
                                // Read without time zone conversion, matching
                                // WriteCalendarException, which writes the period without
                                // converting it either.
                                e.TimePeriod = this.ParseTimePeriod(false).Value;
                                break;
                            case "Occurrences":
                                e.Occurrences = _reader.ReadElementContentAsInt();
                                break;
                            case "Name":
                                e.Name = _reader.ReadElementContentAsString();
                                break;
                            case "Type":
                                e.Type = _reader.ReadElementContentAsInt();
                                break;
                            case "Period":
                                e.Period = _reader.ReadElementContentAsInt();
                                break;
                            case "DaysOfWeek":
                                e.DaysOfWeek = _reader.ReadElementContentAsInt();
                                break;
                            case "MonthItem":
                                e.MonthItem = _reader.ReadElementContentAsInt();
                                break;
                            case "MonthPosition":
                                e.MonthPosition = _reader.ReadElementContentAsInt();
                                break;
                            case "Month":
                                e.Month = _reader.ReadElementContentAsInt();
                                break;
                            case "MonthDay":
                                e.MonthDay = _reader.ReadElementContentAsInt();
                                break;
                            case "DayWorking":
                                e.DayWorking = _reader.ReadElementContentAsBoolean();
                                break;
                            case "WorkingTimes":
                                e.WorkingTimes = this.ParseWorkingTimes();
                                break;
                            default:
                                return false;
                        }

                        return true;
                    });
            }

            /// <summary>
            /// Appends converted exceptions straight into the calendar's Exceptions list; empty
            /// Exception elements and those of Type 9 add nothing.
            /// </summary>
            private void ParseExceptions(ProjectCalendar calendar)
            {
                this.ParseElement<IList<ProjectCalendarException>>(calendar.Exceptions, e =>
                {
                    if (_reader.LocalName == EXCEPTION)
                    {
                        ExceptionInfo info = this.ParseException();
                        if (info != null)
                        {
                            var exception = info.ToException();
                            if (exception != null)
                                e.Add(exception);
                        }

                        return true;
                    }
                    return false;
                });
            }

            /// <summary>
            /// Reads one PredecessorLink's predecessor UID, link type, lag and lag format through
            /// the shared _reader.
            /// </summary>
            private PredecessorLinkInfo ParsePredecessorLink(XmlReader reader)
            {
                return this.CreateFromElement<PredecessorLinkInfo>(
                    () => new PredecessorLinkInfo(),
                    l =>
                    {
                        switch (_reader.LocalName)
                        {
                            case PREDECESSOR_UID:
                                l.PredecessorUID = _reader.ReadElementContentAsString();
                                break;
                            case TYPE:
                                // Link type codes are taken directly as ProjectTaskLinkType values
                                // and must be declared members, or ArgumentException is thrown.
                                l.LinkType = ConvertIntToEnum<ProjectTaskLinkType>(_reader.ReadElementContentAsInt());
                                break;
                            case LINK_LAG:
                                // LinkLag is in tenths of a minute, so each unit is 6 seconds;
                                // e.g. 4800 gives 28800 seconds, 8 hours, the inverse of the
                                // WriteSlack call Save uses for LinkLag.
                                l.Lag = TimeSpan.FromSeconds(6 * _reader.ReadElementContentAsInt());
                                break;
                            case LAG_FORMAT:
                                // The estimated bit of LagFormat goes straight into the link's
                                // IsEstimated field through the out argument.
                                l.LagFormat = ParseDurationFormat(_reader.ReadElementContentAsString(), out l.IsEstimated);
                                break;
                            default:
                                return false;
                        }
                        return true;
                    });
            }

            /// <summary>
            /// Maps one top-level setting element onto ProjectSettings and returns false for any
            /// other name so the caller skips it; it reads only the current element and never
            /// descends.
            /// </summary>
            private bool ParseProjectSetting(ProjectSettings settings)
            {
                // styles: http://schemas.microsoft.com/office/project/server/2007/proj
                // msproj: http://msdn.microsoft.com/en-us/library/ms979095.aspx

                var reader = _reader;
                switch (reader.LocalName)
                {
                    case "HonorConstraints":
                        settings.AlwaysHonorTaskConstraintDates = reader.ReadElementContentAsBoolean();
                        break;
                    case "MultipleCriticalPaths":
                        settings.ShouldCalculateMultipleCriticalPaths = reader.ReadElementContentAsBoolean();
                        break;
                    case "DaysPerMonth":
                        settings.DaysPerMonth = reader.ReadElementContentAsInt();
                        break;
                    case "DefaultFinishTime":
                        // Times are parsed with the invariant c format such as 08:00:00, the same
                        // form WriteElementString(string, TimeSpan) writes.
                        settings.DefaultFinishTime = ParseTime(reader.ReadElementContentAsString());
                        break;
                    case "DefaultStartTime":
                        settings.DefaultStartTime = ParseTime(reader.ReadElementContentAsString());
                        break;
                    case "DurationFormat":
                        // The project-wide format goes through ParseDurationFormat, so a value of
                        // 32 or more loses its estimated bit here.
                        settings.DurationFormat = ParseDurationFormat(reader.ReadElementContentAsString());
                        break;
                    case "WeekStartDay":
                        // WeekStartDay is taken directly as a DayOfWeek number, 0 for Sunday,
                        // unlike DayType, which counts from 1.
                        settings.FirstDayOfWeek = ConvertIntToEnum<DayOfWeek>(reader.ReadElementContentAsInt());
                        break;
                    case "MinutesPerDay":
                        settings.MinutesPerDay = reader.ReadElementContentAsInt();
                        break;
                    case "MinutesPerWeek":
                        settings.MinutesPerWeek = reader.ReadElementContentAsInt();
                        break;
                    case "NewTasksEstimated":
                        settings.NewTasksAreEstimated = reader.ReadElementContentAsBoolean();
                        break;
                    case "NewTasksAreManual":
                        settings.NewTasksAreManual = reader.ReadElementContentAsBoolean();
                        break;
                    case "CriticalSlackLimit":
                        settings.CriticalSlackLimit = reader.ReadElementContentAsInt();
                        break;
                    case "UpdateManuallyScheduledTasksWhenEditingLinks":    // UpdateLinks
                        settings.ShouldUpdateManualTasksWhenEditingLinks = reader.ReadElementContentAsBoolean();
                        break;
                    default:
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Builds a ProjectResource from one Resource element and returns its UID through uid;
            /// both are null for resources that are not imported.
            /// </summary>
            private ProjectResource ParseResource(out string uid)
            {
                ResourceInfo info = this.CreateFromElement<ResourceInfo>(
                    () =>
                    {
                        return new ResourceInfo();
                    },
                    r =>
                    {
                        switch (_reader.LocalName)
                        {
                            case UID:
                                r.UID = _reader.ReadElementContentAsString();
                                break;
                            case NAME:
                                r.Name = _reader.ReadElementContentAsString();
                                break;
                            case "IsNull":
                                r.IsNull = _reader.ReadElementContentAsBoolean();
                                break;
                            default:
                                return false;
                        }

                        return true;
                    });

                // MsProject ignores resources that don't have a UID 
                if (info == null
                    || String.IsNullOrEmpty(info.UID)
                    || info.IsNull)
                {
                    uid = null;
                    return null;
                }

                uid = info.UID;

                // int.TryParse must accept the whole UID, so 12 is kept while R12 is dropped just
                // like 0.
                if (!int.TryParse(uid, out int id) || id == 0)
                {
                    // Resources without a numeric uid are not imported.
                    // 10.0+ has a default resource at the top whose name & uid is 0 which we don't want to import
                    // It appears some special handling of this special resource in 10.0 was removed in 11.0 when a new hidden resource (65535) 
                    // was added to represent unassigned tasks.
                    uid = null;
                    return null;
                }

                // The file's UID string becomes the UniqueId that imported assignments refer to;
                // DisplayName stays null when the element had no Name.
                var resource = new ProjectResource
                {
                    DisplayName = info.Name,
                    UniqueId = info.UID,
                };
                return resource;
            }

            /// <summary>
            /// Slack elements are integers in tenths of a minute; e.g. 4800 gives 480 minutes, 8
            /// hours, and WriteSlack multiplies by 10 to go back.
            /// </summary>
            private static TimeSpan ParseSlack(XmlReader reader)
            {
                int value = reader.ReadElementContentAsInt();
                // From http://msdn.microsoft.com/en-us/library/ms978943: slack is in tenths of a minute
                return TimeSpan.FromMinutes(value / 10.0);
            }

            /// <summary>
            /// Fills task, or a new ProjectTask when task is null, from one Task element and
            /// returns it with the outline number, outline level, UID and predecessor links that
            /// ParseTasks needs to place it; all of these are null when the task is discarded.
            /// </summary>
            private ProjectTask ParseTask(ProjectTask task,
                out String outlineNumber,
                out String outlineLevel,
                out String uid,
                out List<PredecessorLinkInfo> links)
            {
                TaskInfo info = new TaskInfo(task);
                task = info.Task;

                this.ParseElement<TaskInfo>(info, t =>
                {
                    // Once IsNull has been read as true every later child is declined and skipped,
                    // and the task is discarded after the walk; values of children read before
                    // IsNull have already been set on the task object.
                    if (t.IsNull)
                        return false;

                    switch (_reader.LocalName)
                    {
                        case UID:
                            t.UID = _reader.ReadElementContentAsString();
                            break;
                        case OUTLINE_NUMBER:
                            t.OutlineNumber = _reader.ReadElementContentAsString();
                            break;
                        case OUTLINE_LEVEL:
                            t.OutlineLevel = _reader.ReadElementContentAsString();
                            break;
                        case NAME:
                            t.Task.TaskName = _reader.ReadElementContentAsString();
                            break;
                        case "IsNull":
                            t.IsNull = _reader.ReadElementContentAsBoolean();
                            break;
                        case "Active":
                            t.Task.IsActive = _reader.ReadElementContentAsBoolean();
                            break;
                        case "ActualDuration":
                            t.ActualDuration = ParseDuration(_reader.ReadElementContentAsString());
                            break;
                        case "ActualFinish":
                            t.Task.ActualFinish = this.ReadDate();
                            break;
                        case "ActualStart":
                            t.Task.ActualStart = this.ReadDate();
                            break;
                        case "ConstraintDate":
                            t.ConstraintDate = this.ReadDate();
                            break;
                        case "ConstraintType":
                            // Kept in TaskInfo until the walk ends, so the constraint can be
                            // applied with IsManual temporarily cleared.
                            t.ConstraintType = ConvertIntToEnum<ProjectTaskConstraintType>(_reader.ReadElementContentAsInt());
                            break;
                        case "Critical":
                            t.Task.IsCritical = _reader.ReadElementContentAsBoolean();
                            break;
                        case "Deadline":
                            t.Task.Deadline = this.ReadDate();
                            break;
                        case "Duration":
                            t.Duration = ParseDuration(_reader.ReadElementContentAsString());
                            break;
                        case "DurationFormat":
                            t.Task.DurationFormat = ParseDurationFormat(_reader.ReadElementContentAsString());
                            break;
                        case "DurationText":
                            t.DurationText = _reader.ReadElementContentAsString();
                            break;
                        case "EarlyFinish":
                            t.Task.EarlyFinish = this.ReadDate();
                            break;
                        case "EarlyStart":
                            t.Task.EarlyStart = this.ReadDate();
                            break;
                        case "Estimated":
                            t.Task.IsEstimated = _reader.ReadElementContentAsBoolean();
                            break;
                        case "Finish":
                            t.Finish = this.ReadDate();
                            break;
                        case "FinishSlack":
                            t.FinishSlack = ParseSlack(_reader);
                            break;
                        case "FinishText":
                            t.FinishText = _reader.ReadElementContentAsString();
                            break;
                        case "FreeSlack":
                            t.FreeSlack = ParseSlack(_reader);
                            break;
                        case "HideBar":
                            t.Task.IsBarHidden = _reader.ReadElementContentAsBoolean();
                            break;
                        case "LateFinish":
                            t.Task.LateFinish = this.ReadDate();
                            break;
                        case "LateStart":
                            t.Task.LateStart = this.ReadDate();
                            break;
                        case "Manual":
                            t.Task.IsManual = _reader.ReadElementContentAsBoolean();
                            break;
                        case "ManualDuration":
                            t.ManualDuration = ParseDuration(_reader.ReadElementContentAsString());
                            break;
                        case "ManualFinish":
                            t.ManualFinish = this.ReadDate();
                            break;
                        case "ManualStart":
                            t.ManualStart = this.ReadDate();
                            break;
                        case "Milestone":
                            t.Task.IsMilestone = _reader.ReadElementContentAsBoolean();
                            break;
                        case "Notes":
                            t.Task.Notes = _reader.ReadElementContentAsString();
                            break;
                        case "PercentComplete":
                            t.PercentComplete = _reader.ReadElementContentAsInt();
                            break;
                        case "RemainingDuration":
                            t.RemainingDuration = ParseDuration(_reader.ReadElementContentAsString());
                            break;
                        case "Rollup":
                            t.Task.Rollup = _reader.ReadElementContentAsBoolean();
                            break;
                        case "Start":
                            t.Start = this.ReadDate();
                            break;
                        case "StartSlack":
                            t.StartSlack = ParseSlack(_reader);
                            break;
                        case "StartText":
                            t.StartText = _reader.ReadElementContentAsString();
                            break;
                        case "TotalSlack":
                            t.TotalSlack = ParseSlack(_reader);
                            break;

                        case "PredecessorLink":
                            // An empty PredecessorLink is passed over without adding a link; a
                            // non-empty one always yields a PredecessorLinkInfo, because
                            // CreateFromElement returns null only for empty elements.
                            if (!_reader.IsEmptyElement)
                            {
                                PredecessorLinkInfo pred = this.ParsePredecessorLink(_reader);
                                if (t.Links == null)
                                {
                                    t.Links = new List<PredecessorLinkInfo>();
                                }
                                t.Links.Add(pred);
                            }
                            break;
                        default:
                            return false;
                    }

                    return true;
                });

                // A task flagged IsNull or without a UID element is discarded; when it was given
                // the root task, the values already applied stay on the root, and the next Task
                // element receives the root task again because processedRoot stays false.
                if (info == null || info.IsNull || info.UID == null)
                {
                    links = null;
                    outlineLevel = outlineNumber = uid = null;
                    return null;
                }

                outlineLevel = info.OutlineLevel;
                outlineNumber = info.OutlineNumber;
                uid = info.UID;
                links = info.Links;

                // ManualStart wins over Start when both are present, and the same rule holds for
                // finish and duration below; when neither is present the task keeps its existing
                // value.
                if (info.ManualStart != null)
                {
                    task.Start = info.ManualStart.Value;
                }
                else if (info.Start != null)
                {
                    task.Start = info.Start.Value;
                }

                if (info.ManualFinish != null)
                {
                    task.Finish = info.ManualFinish.Value;
                }
                else if (info.Finish != null)
                {
                    task.Finish = info.Finish.Value;
                }

                if (info.ManualDuration != null)
                {
                    task.Duration = info.ManualDuration.Value;
                }
                else if (info.Duration != null)
                {
                    task.Duration = info.Duration.Value;
                }

                // The duration format was already read into the task during the walk, so it
                // applies here whatever the element order was.
                var format = task.DurationFormat;
                // With ActualDuration present, progress is given by that duration and the file's
                // PercentComplete is not applied; without it PercentComplete is used, which is 0
                // when its element is absent.
                if (info.ActualDuration != null)
                {
                    task.ActualDuration = new ProjectDuration(info.ActualDuration.Value, format, false);
                }
                else
                {
                    task.PercentComplete = info.PercentComplete;
                }

                // setup the constraint
                bool isManual = task.IsManual;
                // IsManual is cleared while the constraint type and date are set and restored
                // right after, so the file's manual flag is the same once this step is done;
                // ConstraintDate is assigned even when null.
                task.IsManual = false;
                if (info.ConstraintType != null)
                {
                    task.SetConstraintTypeInternal(info.ConstraintType.Value, true);
                }
                task.ConstraintDate = info.ConstraintDate;
                task.IsManual = isManual;

                // Start, finish and duration texts are applied to manual tasks only; for other
                // tasks they are ignored.
                if (task.IsManual)
                {
                    if (info.StartText != null)
                    {
                        task.StartText = info.StartText;
                    }

                    if (info.FinishText != null)
                    {
                        task.FinishText = info.FinishText;
                    }

                    if (info.DurationText != null)
                    {
                        task.DurationText = info.DurationText;
                    }
                }

                // The remaining duration and the four slack values use the task's duration format
                // and estimated flag as set above.
                var isEstimated = task.IsEstimated;
                if (info.RemainingDuration != null)
                {
                    task.RemainingDuration = new ProjectDuration(info.RemainingDuration.Value, format, isEstimated);
                }

                if (info.StartSlack != null)
                {
                    task.StartSlack = new ProjectDuration(info.StartSlack.Value, format, isEstimated);
                }

                if (info.FinishSlack != null)
                {
                    task.FinishSlack = new ProjectDuration(info.FinishSlack.Value, format, isEstimated);
                }

                if (info.FreeSlack != null)
                {
                    task.FreeSlack = new ProjectDuration(info.FreeSlack.Value, format, isEstimated);
                }

                if (info.TotalSlack != null)
                {
                    task.TotalSlack = new ProjectDuration(info.TotalSlack.Value, format, isEstimated);
                }

                return task;
            }

            /// <summary>
            /// Adds resources to project.ResourceItems in file order and returns them keyed by UID
            /// string for assignment matching; with a repeated UID both resources are added but the
            /// table keeps the later one.
            /// </summary>
            private Dictionary<String, ProjectResource> ParseResources()
            {
                Dictionary<String, ProjectResource> retval = new Dictionary<String, ProjectResource>();

                this.ParseElement<Dictionary<String, ProjectResource>>(retval, resIds =>
                {
                    if (_reader.LocalName == RESOURCE)
                    {
                        string resourceId;
                        ProjectResource resource = this.ParseResource(out resourceId);

                        if (resource != null)
                        {
                            if (resourceId != null)
                            {
                                resIds[resourceId] = resource;
                            }

                            // Every kept resource is added to the project, even when its UID
                            // repeats an earlier one.
                            _project.ResourceItems.Add(resource);
                        }

                        return true;
                    }
                    return false;
                });

                return retval;
            }

            /// <summary>
            /// Reads every Task element, then rebuilds the outline tree and the predecessor links
            /// once all tasks are known, and returns the kept tasks keyed by UID string for
            /// assignment matching.
            /// </summary>
            private Dictionary<String, ProjectTask> ParseTasks()
            {
                //
                // Exporting task looks like this:
                // <Task>
                //  <UID>1</UID>
                //  <ID>1</ID>
                //  <Active>1</Active>
                //  <Critical>0</Critical>
                //  <Estimated>0</Estimated>
                //  <HideBar>0</HideBar>
                //  <Manual>1</Manual>
                //  <Milestone>0</Milestone>
                //  <Rollup>1</Rollup>
                //  <Summary>1</Summary>
                //  <DisplayAsSummary>0</DisplayAsSummary>
                //  <Name>WTaskA</Name>
                //  <Type>1</Type>
                //  <IsNull>0</IsNull>
                //  <Cost>36000</Cost>
                //  <CostVariance>8100</CostVariance>
                //  <CV>8100</CV>
                //  <Priority>0</Priority>
                //  <Duration>PT80H0M0S</Duration>
                //  <DurationText>1.5 weeks</DurationText>
                //  <ManualDuration>PT80H0M0S</ManualDuration>
                //  <ExpectedDuration>PT91H52M0S</ExpectedDuration>
                //  <PercentComplete>100</PercentComplete>
                //  <PercentWorkComplete>100</PercentWorkComplete>
                //  <SPI>0.81</SPI>
                //  <ActualStart>2011-04-04T14:30:00</ActualStart>
                //  <Start>2011-04-04T14:30:00</Start>
                //  <ManualStart>2011-04-04T14:30:00</ManualStart>
                //  <ActualFinish>2011-04-18T14:30:00</ActualFinish>
                //  <Finish>2011-04-18T14:30:00</Finish>
                //  <ManualFinish>2011-04-18T14:30:00</ManualFinish>
                //  <Deadline>2011-12-02T15:00:00</Deadline>
                //  <EarlyStart>2011-04-04T14:30:00</EarlyStart>
                //  <LateStart>2011-04-04T14:30:00</LateStart>
                //  <EarlyFinish>2011-04-18T14:30:00</EarlyFinish>
                //  <LateFinish>2011-04-18T14:30:00</LateFinish>
                //  <StartVariance>0</StartVariance>
                //  <FinishVariance>0</FinishVariance>
                //  <StartSlack>0</StartSlack>
                //  <FinishSlack>0</FinishSlack>
                //  <TotalSlack>0</TotalSlack>
                //  <FreeSlack>0</FreeSlack>
                //  <ActualDuration>PT80H0M0S</ActualDuration>
                //  <ActualCost>36000</ActualCost>
                //  <RemainingDuration>PT0H0M0S</RemainingDuration>
                //  <RemainingCost>0</RemainingCost>
                //  <DurationFormat>7</DurationFormat>
                //  <EstimatedDuration>0</EstimatedDuration>
                //  <EstimatedStart>2011-04-04T14:30:00</EstimatedStart>
                //  <EstimatedFinish>2011-04-18T14:30:00</EstimatedFinish>
                //  <OutlineNumber>0.1</OutlineNumber>
                //  <WBS>0.1</WBS>
                //  <OutlineLevel>1</OutlineLevel>
                // </Task>

                var uidTable = new Dictionary<string, ProjectTask>();

                // Maps an outline number (e.g. 2.3.3) back to its task so that children can be
                // attached to their parent once all tasks have been read.
                var taskOutlineNumber = new Dictionary<string, ProjectTask>();

                // We can't just add things to the collection willy-nilly because the XML may
                // not be in the proper order! Create a temporary map that translates a parent outline number
                // to its children together with each child's position within the parent.
                var taskChildrenByOutline = new Dictionary<string, List<Tuple<int, ProjectTask>>>();

                // Links are held per task until the tree is built, so a predecessor that appears
                // later in the file can still be found in uidTable.
                var links = new Dictionary<ProjectTask, List<PredecessorLinkInfo>>();

                // The first kept task is loaded into the project's existing root task; every later
                // one gets a new ProjectTask.
                bool processedRoot = false;

                this.ParseElement<Project>(_project, p =>
                {
                    if (_reader.LocalName == TASK)
                    {
                        string outlineNumber, outlineLevel, uid;
                        List<PredecessorLinkInfo> taskLinks;

                        ProjectTask task = this.ParseTask(processedRoot ? null : p.RootTask, out outlineNumber, out outlineLevel, out uid, out taskLinks);
                        if (task != null)
                        {

                            // Set only once a task is kept, so the root slot goes to the first
                            // Task element that is not discarded.
                            processedRoot = true;

                            // read the outline level and find out where we need to put this task so we can fix up the indicies
                            int indexOfLastPeriod = outlineNumber.LastIndexOf(OUTLINE_SEPARATOR);

                            // A task is placed only if its outline number has a period, its level
                            // is 1, or it is the root; any other task, e.g. outline number 3 at
                            // level 2, is left out of every table.
                            if (indexOfLastPeriod > 0 || outlineLevel == "1" || task == p.RootTask)
                            {
                                if (task != p.RootTask)
                                {
                                    // Example: 2.3.1 gives parent 2.3 and position 1; a level 1
                                    // task numbered 4 gives parent 0, the outline number Save
                                    // writes for the root.
                                    string parentOutlineNumberIndex = indexOfLastPeriod <= 0 ? "0" : outlineNumber.Substring(0, indexOfLastPeriod);

                                    // add the task under it's unsorted parent as a set of numbers that we sort off
                                    List<Tuple<int, ProjectTask>> siblings;
                                    if (!taskChildrenByOutline.TryGetValue(parentOutlineNumberIndex, out siblings))
                                    {
                                        taskChildrenByOutline[parentOutlineNumberIndex] = siblings = new List<Tuple<int, ProjectTask>>();
                                    }

                                    string indexPart = indexOfLastPeriod < 0 ? outlineNumber : outlineNumber.Substring(indexOfLastPeriod + 1);
                                    // Throws FormatException for a non-numeric last part such as
                                    // the a in 2.a.
                                    int indexPartAsInt = int.Parse(indexPart);
                                    siblings.Add(Tuple.Create(indexPartAsInt, task));
                                }

                                if (taskLinks != null && taskLinks.Count > 0)
                                {
                                    links[task] = taskLinks;
                                }

                                // A later task with the same outline number or UID replaces the
                                // earlier one in these two tables, while the sibling lists keep
                                // every task.
                                taskOutlineNumber[outlineNumber] = task;
                                uidTable[uid] = task;
                            }
                        }
                        return true;
                    }
                    return false;
                });


                if (taskChildrenByOutline.Count > 0)
                {
                    // Orders siblings by the numeric last part of their outline numbers, so 10
                    // comes after 9 rather than after 1 as a string sort would place it.
                    Comparison<Tuple<int, ProjectTask>> comparison = (i1, i2) =>
                    {
                        return i1.Item1.CompareTo(i2.Item1);
                    };

                    IComparer<Tuple<int, ProjectTask>> comparer = Infragistics.CoreUtilities.CreateComparer<Tuple<int, ProjectTask>>(comparison);

                    // We've read all the child tasks out. they are not in the proper order
                    // For each of those unsorted guys, get out the task and sort off the number so we can 
                    // add the children the proper way
                    foreach (var kvp in taskChildrenByOutline)
                    {
                        ProjectTask parentTask;
                        // Children whose parent outline number was never loaded are not attached
                        // anywhere.
                        if (taskOutlineNumber.TryGetValue(kvp.Key, out parentTask))
                        {
                            List<Tuple<int, ProjectTask>> siblings = kvp.Value;

                            siblings.Sort(comparer);

                            // eventually add children to the parent
                            foreach (var item in siblings)
                            {
                                var child = item.Item2;
                                // Children are appended in sorted order, so the file order of
                                // siblings does not matter; e.g. 1.3, 1.1, 1.2 end up as the
                                // parent's third, first and second child.
                                parentTask.Tasks.Add(child);

                                List<PredecessorLinkInfo> childLinks;
                                if (links.TryGetValue(child, out childLinks))
                                {
                                    foreach (PredecessorLinkInfo linkInfo in childLinks)
                                    {
                                        if (linkInfo.PredecessorUID != null)
                                        {
                                            ProjectTask predecessorTask;
                                            // A link whose predecessor UID is unknown is dropped;
                                            // the lag keeps the format and estimated flag read
                                            // from LagFormat.
                                            if (uidTable.TryGetValue(linkInfo.PredecessorUID, out predecessorTask))
                                            {
                                                child.Predecessors.Add(predecessorTask,
                                                    linkInfo.LinkType,
                                                    new ProjectDuration(linkInfo.Lag, linkInfo.LagFormat, linkInfo.IsEstimated));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The table also holds the root task under its UID, so assignments to it resolve
                // as well.
                return uidTable;
            }

            /// <summary>
            /// Parses with the invariant c format, e.g. 08:00:00 or 1.00:00:00, and throws
            /// FormatException for text in another form.
            /// </summary>
            private static TimeSpan ParseTime(string value)
            {
                return TimeSpan.ParseExact(value, "c", CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Returns the FromDate and ToDate of a TimePeriod element, or null when the element is
            /// empty; convertToUtc chooses between ReadDate and the raw value, and both callers
            /// here pass false.
            /// </summary>
            private DateRange? ParseTimePeriod(bool convertToUtc)
            {
                StructWrapper<DateRange> retval = this.CreateFromElement<StructWrapper<DateRange>>(
                    () =>
                    {
                        return new StructWrapper<DateRange>();
                    },
                    t =>
                    {
                        switch (_reader.LocalName)
                        {
                            case FROM_DATE:
                                // StructWrapper lets the callback set the struct's fields in
                                // place; a missing FromDate or ToDate leaves that end at its
                                // default.
                                t.Value.Start = convertToUtc ? this.ReadDate() : _reader.ReadElementContentAsDateTime();
                                break;
                            case TO_DATE:
                                t.Value.End = convertToUtc ? this.ReadDate() : _reader.ReadElementContentAsDateTime();
                                break;
                            default:
                                return false;
                        }

                        return true;
                    });

                if (retval == null)
                    return null;

                return retval.Value;
            }

            /// <summary>
            /// Reads one WorkingTime's FromTime and ToTime, or returns null for an empty element.
            /// </summary>
            private TimeRange? ParseWorkingTime()
            {
                StructWrapper<TimeRange> retval = this.CreateFromElement<StructWrapper<TimeRange>>(
                () =>
                {
                    return new StructWrapper<TimeRange>();
                },
                t =>
                {
                    switch (_reader.LocalName)
                    {
                        case FROM_TIME:
                            t.Value.Start = ParseTime(_reader.ReadElementContentAsString());
                            break;
                        case TO_TIME:
                            t.Value.End = ParseTime(_reader.ReadElementContentAsString());
                            break;
                        default:
                            return false;
                    }

                    return true;
                });

                if (retval == null)
                    return null;

                return retval.Value;
            }

            /// <summary>
            /// Collects the working time ranges of a day; a ToTime of 00:00:00 means midnight at
            /// the day's end and is stored as 24 hours, e.g. 16:00 to 00:00 becomes 16:00 to 24:00.
            /// </summary>
            private WorkingHoursCollection ParseWorkingTimes()
            {
                return this.CreateFromElement<WorkingHoursCollection>(
                    () =>
                    {
                        return new WorkingHoursCollection();
                    },
                    w =>
                    {
                        if (_reader.LocalName == WORKING_TIME)
                        {
                            var workingTime = this.ParseWorkingTime();

                            if (workingTime != null)
                            {
                                var time = workingTime.Value;

                                // Only the end is adjusted; a start of 00:00:00 stays at the
                                // beginning of the day.
                                if ((long)time.End.Ticks == 0)
                                    time.End = new TimeSpan(0, 24, 0, 0, 0);

                                w.Add(time);
                            }

                            return true;
                        }

                        return false;
                    });
            }

            /// <summary>
            /// Reads a WorkWeek's name, period and week days into a new ProjectCalendarWorkWeek, or
            /// returns null for an empty element.
            /// </summary>
            private ProjectCalendarWorkWeek ParseWorkWeek()
            {
                return this.CreateFromElement<ProjectCalendarWorkWeek>(
                    () =>
                    {
                        return new ProjectCalendarWorkWeek();
                    },
                    w =>
                    {
                        switch (_reader.LocalName)
                        {
                            case NAME:
                                w.DisplayName = _reader.ReadElementContentAsString();
                                break;
                            case TIME_PERIOD:
                                var range = this.ParseTimePeriod(false);
                                // An empty TimePeriod returns null; the callback still reports the
                                // element as handled, so it is not skipped a second time, and
                                // DateRange keeps its default.
                                if (range == null)
                                    return true;

                                w.DateRange = range.Value;
                                break;
                            case WEEK_DAYS:
                                w.DaysOfWeek = this.ParseDaysOfWeek();
                                break;
                            default:
                                return false;
                        }

                        return true;
                    });
            }
            /// <summary>
            /// Appends work weeks to the calendar in file order, dropping empty WorkWeek elements.
            /// </summary>
            private void ParseWorkWeeks(ProjectCalendar calendar)
            {
                this.ParseElement<IList<ProjectCalendarWorkWeek>>(calendar.WorkWeeks, w =>
                {
                    if (_reader.LocalName == WORK_WEEK)
                    {
                        ProjectCalendarWorkWeek workWeek = this.ParseWorkWeek();
                        if (workWeek != null)
                            w.Add(workWeek);

                        return true;
                    }

                    return false;
                });
            }

            /// <summary>
            /// Reads the current element as a DateTime and converts it to UTC through
            /// _readDateFunc; the reader ends up just after the element.
            /// </summary>
            private DateTime ReadDate()
            {
                return this.ReadDate(_reader.ReadElementContentAsDateTime());
            }

            private DateTime ReadDate(DateTime date)
            {
                return _readDateFunc(date);
            }

            #endregion // Other Methods
        }

        #endregion // ImportHelper class

        #region ExportHelper

        /// <summary>
        /// Writer for one project that keeps the XmlWriter, the project and the UTC-to-file date
        /// conversion; each Write method emits complete elements, so Save can call them in
        /// sequence.
        /// </summary>
        private class ExportHelper
        {
            /// <summary>
            /// Calendars are written with their zero-based position plus this offset, so the first
            /// one is UID 1; CalendarUID refers to calendars with the same numbering.
            /// </summary>
            internal const int CalendarIndexOffset = 1;// MSProject uses index based.

            /// <summary>
            /// Converts UTC model dates into the time zone written to the file; applied only where
            /// convertFromUtc is true.
            /// </summary>
            private Func<DateTime, DateTime> _writeDateFunc;
            private XmlWriter _writer;
            private Project _project;

            /// <summary>
            /// With a token the dates go through ScheduleUtilities.ConvertFromUtc for that zone;
            /// without one DateTime.ToLocalTime uses the machine's zone.
            /// </summary>
            private ExportHelper(Project project, XmlWriter writer, TimeZoneToken localToken)
            {
                CoreUtilities.ValidateNotNull(project);
                CoreUtilities.ValidateNotNull(writer);
                _project = project;
                _writer = writer;

                if (localToken != null)
                    _writeDateFunc = d => ScheduleUtilities.ConvertFromUtc(localToken, d);
                else
                    _writeDateFunc = d => d.ToLocalTime();
            }

            /// <summary>
            /// Writes the document in the fixed order settings, calendars, tasks, resources,
            /// assignments; assignments are collected while tasks are written, because each task's
            /// resources are visited then.
            /// </summary>
            public static void Save(Project project, Stream stream, TimeZoneToken localToken)
            {
                CoreUtilities.ValidateNotNull(project, "project");
                CoreUtilities.ValidateNotNull(stream, "stream");

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.Indent = true;
                // CloseOutput false keeps the caller's stream open after the using block disposes
                // the writer, which still flushes everything written.
                settings.CloseOutput = false;

                using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
                {
                    localToken = localToken ?? project.TimeZoneInfoProviderResolved.LocalToken;
                    ExportHelper helper = new ExportHelper(project, xmlWriter, localToken);

                    var localSettings = project.SettingsResolved;
                    var currentCalendar = project.CalendarResolved;
                    var calendars = project.Calendars;
                    // The project's current calendar decides CalendarUID; IndexOf gives -1 when
                    // that calendar is not in the collection.
                    int indexOfCurrentCalc = calendars.IndexOf(currentCalendar);

                    if (indexOfCurrentCalc < 0)
                    {
                        // Such a calendar takes the next free position, e.g. with 3 calendars it
                        // becomes UID 4 and is written after them.
                        indexOfCurrentCalc = calendars.Count;
                    }

                    // WriteStartDocument(true) writes an XML declaration that marks the document
                    // standalone.
                    xmlWriter.WriteStartDocument(true);

                    // The root element is put in the project XML namespace; import compares only
                    // its local name.
                    xmlWriter.WriteStartElement("Project", "http://schemas.microsoft.com/project");

                    // Import does not read SaveVersion, since ParseProjectSetting does not know it
                    // and the element is skipped.
                    helper.WriteElementString("SaveVersion", 14); // We Export a file acceptable for the MS Project Version 14
                    helper.WriteElementString("ScheduleFromStart", project.IsScheduledFromStart);
                    // Project start and finish are converted from UTC into the file's zone, which
                    // ReadDate reverses on import.
                    helper.WriteElementString("StartDate", project.Start, convertFromUtc: true);
                    helper.WriteElementString("FinishDate", project.Finish, convertFromUtc: true);
                    helper.WriteElementString("CriticalSlackLimit", localSettings.CriticalSlackLimit);
                    // CalendarUID points at the current calendar with the same 1-based numbering
                    // as the Calendar UIDs written below.
                    helper.WriteElementString("CalendarUID", indexOfCurrentCalc + CalendarIndexOffset);

                    helper.WriteElementString("DefaultStartTime", localSettings.DefaultStartTime);
                    helper.WriteElementString("DefaultFinishTime", localSettings.DefaultFinishTime);
                    helper.WriteElementString("MinutesPerDay", localSettings.MinutesPerDay);
                    helper.WriteElementString("MinutesPerWeek", localSettings.MinutesPerWeek);
                    helper.WriteElementString("DaysPerMonth", localSettings.DaysPerMonth);

                    // The project-wide format is never marked estimated.
                    helper.WriteDurationFormat("DurationFormat", localSettings.DurationFormat, false);

                    helper.WriteElementString("HonorConstraints", localSettings.AlwaysHonorTaskConstraintDates);
                    helper.WriteElementString("MultipleCriticalPaths", localSettings.ShouldCalculateMultipleCriticalPaths);
                    helper.WriteElementString("NewTasksEstimated", localSettings.NewTasksAreEstimated);
                    // A project without its own first day of week writes the current culture's, as
                    // a DayOfWeek number with 0 for Sunday.
                    helper.WriteElementString("WeekStartDay",
                        (int)(localSettings.FirstDayOfWeek ?? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    helper.WriteElementString("AutoAddNewResourcesAndTasks", localSettings.AutoAddNewResources);

                    helper.WriteElementString("ProjectExternallyEdited", true);
                    // DateTime.Now is already local machine time, so it is written without
                    // conversion; import skips LastSaved.
                    helper.WriteElementString("LastSaved", System.DateTime.Now, convertFromUtc: false);
                    helper.WriteElementString("NewTasksAreManual", localSettings.NewTasksAreManual);
                    helper.WriteElementString("UpdateManuallyScheduledTasksWhenEditingLinks", localSettings.ShouldUpdateManualTasksWhenEditingLinks);

                    xmlWriter.WriteStartElement(MsProjectXmlHelper.CALENDARS);
                    for (int i = 0, count = calendars.Count; i < count; i++)
                    {
                        var calendar = calendars[i];
                        // Each calendar's UID is its position plus 1, which is also how
                        // WriteCalendar computes base calendar UIDs.
                        helper.WriteCalendar(calendar, i + CalendarIndexOffset);
                    }

                    if (!project.Calendars.Contains(currentCalendar))
                    {
                        // The current calendar is not part of the collection, so it gets the index
                        // following the calendars written above.
                        helper.WriteCalendar(currentCalendar, indexOfCurrentCalc + CalendarIndexOffset);
                    }

                    xmlWriter.WriteEndElement(); // Calendars

                    // BEGIN: Write out tasks

                    xmlWriter.WriteStartElement(MsProjectXmlHelper.TASKS);

                    var assignments = new List<MsProjectXmlHelper.AssignmentExporter>();
                    // The root task is written first with outline level 0 and outline number 0,
                    // then every descendant recursively, filling assignments along the way.
                    helper.WriteTaskWithDescendants(project.RootTask, 0, null, assignments);

                    xmlWriter.WriteEndElement(); // Tasks

                    // END: Write out tasks

                    // BEGIN: Write Resources

                    xmlWriter.WriteStartElement(MsProjectXmlHelper.RESOURCES);

                    // WE have to write the dummy bogus 0 resource - apparently this is the new default resource stuff, if id=0 and UID=0 then it means
                    // the externalization program will use this dummy resource to replace unmatching assignments, etc... but just in this incantation.
                    // Otherwise you start to see bad XML documents that dont' pass our stricter import checking (but pass MSProject which tosses out 0 
                    // resource or labels anything with UID=0 and id=0)
                    helper.WriteResource(null, 0);

                    // Resource IDs and UIDs run from 1 in collection order, the same 1-based index
                    // WriteTaskWithDescendants uses for ResourceUID.
                    var resources = project.ResourceItems;
                    int id = 0;
                    foreach (ProjectResource resource in resources)
                    {
                        id++;

                        helper.WriteResource(resource, id);
                    }

                    xmlWriter.WriteEndElement(); // Resources

                    // END: Write Resources

                    if (assignments.Count > 0)
                    {
                        // BEGIN: Write assignments

                        xmlWriter.WriteStartElement(MsProjectXmlHelper.ASSIGNMENTS);

                        // Assignment UIDs simply count 1, 2, 3 in list order; import does not read
                        // them.
                        int assignmentId = 0;

                        foreach (var info in assignments)
                        {
                            assignmentId++;
                            helper.WriteAssignment(info, assignmentId);
                        }

                        xmlWriter.WriteEndElement(); // Assignments

                        // END: Write assignments
                    }

                    xmlWriter.WriteEndElement(); // Project
                    xmlWriter.WriteEndDocument();
                }
            }

            /// <summary>
            /// Writes one Assignment element from the numbers collected during the task walk.
            /// </summary>
            private void WriteAssignment(AssignmentExporter info, int id)
            {
                _writer.WriteStartElement(ASSIGNMENT);
                this.WriteElementString(UID, id);
                this.WriteElementString(TASK_UID, info.TaskUID);
                this.WriteElementString(RESOURCE_UID, info.ResourceUID);
                this.WriteElementString(UNITS, info.Units);
                _writer.WriteEndElement();
            }

            /// <summary>
            /// Writes one Calendar under the given UID; a non-base calendar names its base calendar
            /// by 1-based position in project.Calendars, and -1 is written for base calendars and
            /// for a base calendar id that is not found.
            /// </summary>
            private void WriteCalendar(ProjectCalendar calendar, int calendarIndex)
            {
                int baseCalendarIndex = -1;
                if (!calendar.IsBaseCalendar)
                {
                    // Find the base calendar
                    var baseCalendar = _project.Calendars.FromUniqueId(calendar.BaseCalendarId);
                    if (baseCalendar != null)
                        baseCalendarIndex = _project.Calendars.IndexOf(baseCalendar) + 1;
                }

                // One working time cache is built per calendar and handed to every exception and
                // work week writer.
                DayCalendarWorkingTimeCache cache = new DayCalendarWorkingTimeCache(calendar);

                _writer.WriteStartElement(CALENDAR);

                this.WriteElementString(UID, calendarIndex);
                this.WriteElementString(NAME, calendar.DisplayName);
                this.WriteElementString(IS_BASE_CALENDAR, calendar.IsBaseCalendar);
                this.WriteElementString(BASE_CALENDAR_UID, baseCalendarIndex);

                this.WriteCalendarWeekDays(calendar.DaysOfWeek);

                var calendarExceptions = calendar.Exceptions;
                // The Exceptions and WorkWeeks wrappers are written only when the calendar has
                // items, so no empty wrapper appears, though every exception inside may still be
                // left out.
                if (calendarExceptions.Count > 0)
                {
                    _writer.WriteStartElement(EXCEPTIONS);
                    foreach (var exception in calendarExceptions)
                    {
                        this.WriteCalendarException(calendar, exception, cache);
                    }
                    _writer.WriteEndElement(); // Exceptions
                }

                var calendarWorkweeks = calendar.WorkWeeks;
                if (calendarWorkweeks.Count > 0)
                {
                    _writer.WriteStartElement(WORK_WEEKS);
                    foreach (var workweek in calendarWorkweeks)
                    {
                        this.WriteCalendarWorkweek(calendar, workweek, cache);
                    }
                    _writer.WriteEndElement(); // WorkWeeks
                }

                _writer.WriteEndElement(); // CALENDAR
            }

            #region Calendars

            /// <summary>
            /// Writes one exception as a typed recurrence: the rules are first tallied into
            /// day-of-week bits and single day-of-month, month and subset rules, then checked
            /// against the shapes the format can hold, then mapped to a Type code. Any other shape
            /// is logged when debugger logging is on and the exception is left out, with nothing
            /// written for it.
            /// </summary>
            private void WriteCalendarException(ProjectCalendar calendar, ProjectCalendarException exception, DayCalendarWorkingTimeCache workingTimeCache)
            {
                var daySettings = exception.DaySettings;
                // An exception without DaySettings is logged and left out.
                if (daySettings == null)
                {
                    // We need days settings to write out the working days, if we don't have them
                    // just skip writing this exception
                    if (CoreUtilities.IsDebuggerLogging())
                        CoreUtilities.DebuggerLog(40, "Global", "Can't write Project XML out for an exception without DaySettings" + Environment.NewLine);
                    return;
                }

                var dateRange = exception.DateRange;

                // From the documentation of the Exception tag in Ms Project:
                //     The end date and time of the period when the exception takes effect in ISO&nbsp;8601 format and Coordinated Universal Time (UTC), for example 2099-06-01T08:00:00Z.
                //     Note that when Microsoft Project writes this element to the file, the time part of the date and time expression is set to 12:00:00 AM.
                // That means that their exceptions only store things down to the minute and seconds are not preserved.
                //
                // In our stuff though, an exception's end is exclusive.  Meaning that if you have an exception that
                // spans only a single instant it's start and end would be exactly the same.  So, when exporting our 
                // exceptions we take a minute off the end time, and when we read in the exception we add on a minute 
                // to the end time before setting it as our Exception's endpoint.
                DateTime endTime;
                try
                {
                    // The end goes out one minute earlier and ToException adds the minute back; an
                    // end within a minute of DateTime.MinValue cannot move back, so that exception
                    // is left out.
                    endTime = dateRange.End.AddMinutes(-1);
                }
                catch (ArgumentOutOfRangeException)
                {
                    if (CoreUtilities.IsDebuggerLogging())
                        CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with an end time out of range, {0}",
                            dateRange.End) + Environment.NewLine);
                    return;
                }

                // an exception without a recurrence holds on each day of its range
                var recurrence = exception.Recurrence ?? new DateRecurrence { Until = dateRange.End };

                int exceptionType;
                int? daysOfWeek = null;
                int? period = null;
                int? month = null;
                int? monthDay = null;
                int? monthItem = null;
                int? monthPosition = null;

                int dayOfWeekRecurrenceRulesCount = 0;
                int weekDaysRecurrenceRules = 0;
                int weekendDaysRecurrenceRules = 0;
                DayOfWeekFlags dayOfWeekFlags = 0;

                DayOfWeekRecurrenceRule dayOfWeekRecurrenceRule = null;
                DayOfMonthRecurrenceRule dayOfMonthRecurrenceRule = null;
                MonthOfYearRecurrenceRule monthOfYearRecurrenceRule = null;
                SubsetRecurrenceRule subsetRecurrenceRule = null;

                // A DayOfMonth, MonthOfYear or Subset rule seen more than once keeps only the last
                // one.
                foreach (var rule in recurrence.Rules)
                {
                    if (rule is DayOfWeekRecurrenceRule)
                    {
                        dayOfWeekRecurrenceRule = rule as DayOfWeekRecurrenceRule;

                        dayOfWeekRecurrenceRulesCount++;
                        // Each rule sets bit (int)Day, e.g. Monday sets 2 and Friday 32, the same
                        // layout import reads from DaysOfWeek.
                        dayOfWeekFlags |= (DayOfWeekFlags)(1 << (int)dayOfWeekRecurrenceRule.Day);

                        switch (dayOfWeekRecurrenceRule.Day)
                        {
                            case DayOfWeek.Sunday:
                            case DayOfWeek.Saturday:
                                weekendDaysRecurrenceRules++;
                                break;
                            default:
                                weekDaysRecurrenceRules++;
                                break;
                        }
                    }
                    else if (rule is DayOfMonthRecurrenceRule)
                    {
                        dayOfMonthRecurrenceRule = rule as DayOfMonthRecurrenceRule;
                    }
                    else if (rule is MonthOfYearRecurrenceRule)
                    {
                        monthOfYearRecurrenceRule = rule as MonthOfYearRecurrenceRule;
                    }
                    else if (rule is SubsetRecurrenceRule)
                    {
                        subsetRecurrenceRule = rule as SubsetRecurrenceRule;

                        // A subset rule is accepted only for monthly and yearly recurrences, where
                        // its OccurrenceInstance becomes MonthPosition; under any other frequency
                        // the exception is not written.
                        switch (recurrence.Frequency)
                        {
                            case DateRecurrenceFrequency.Monthly:
                            case DateRecurrenceFrequency.Yearly:
                                monthPosition = subsetRecurrenceRule.OccurrenceInstance;
                                break;
                            default:
                                if (CoreUtilities.IsDebuggerLogging())
                                    CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with a SubsetRecurrenceRule rule with a frequency of '{0}'",
                                        recurrence.Frequency) + Environment.NewLine);
                                return;
                        }
                    }
                    else
                    {
                        if (CoreUtilities.IsDebuggerLogging())
                            CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with this type of recurrence rule '{0}'",
                                rule.GetType()) + Environment.NewLine);
                        return;
                    }
                }

                // The rules must either be about a single day of the week or ALL 7 days of the week like WD (weekdays), WE (weekend days) or ED (Every day)
                bool allAreAllOrSubsetAll = false;
                // Classifies the day rules into a MonthItem: one day gives 3 plus its DayOfWeek,
                // exactly Saturday and Sunday give 2, exactly Monday to Friday give 1, all seven
                // give 0; any other count or mix leaves allAreAllOrSubsetAll false.
                switch (dayOfWeekRecurrenceRulesCount)
                {
                    case 0:
                        allAreAllOrSubsetAll = true;
                        break;

                    case 1:
                        allAreAllOrSubsetAll = true;

                        // Example: a single Friday rule gives MonthItem 3 + 5 = 8, which
                        // ToException turns back into Friday.
                        monthItem = 3 + (int)dayOfWeekRecurrenceRule.Day;

                        // A subset rule's position takes precedence; otherwise the single day
                        // rule's own relative position is used, e.g. -1 for a last-Friday rule.
                        if (!monthPosition.HasValue)
                        {
                            monthPosition = dayOfWeekRecurrenceRule.RelativePosition;
                        }
                        break;

                    case 2:
                        allAreAllOrSubsetAll = dayOfWeekFlags == (DayOfWeekFlags.Saturday | DayOfWeekFlags.Sunday);
                        monthItem = 2;
                        break;

                    case 5:
                        allAreAllOrSubsetAll = dayOfWeekFlags == (DayOfWeekFlags.Monday | DayOfWeekFlags.Tuesday | DayOfWeekFlags.Wednesday | DayOfWeekFlags.Thursday | DayOfWeekFlags.Friday);
                        monthItem = 1;
                        break;

                    case 7:
                        allAreAllOrSubsetAll = dayOfWeekFlags == (DayOfWeekFlags.Sunday | DayOfWeekFlags.Monday | DayOfWeekFlags.Tuesday | DayOfWeekFlags.Wednesday | DayOfWeekFlags.Thursday | DayOfWeekFlags.Friday | DayOfWeekFlags.Saturday);
                        monthItem = 0;
                        break;
                }

                // The weekly recurrence must consist of days of week only
                if (recurrence.Frequency == DateRecurrenceFrequency.Weekly)
                {
                    // A weekly recurrence needs at least one day rule, because DaysOfWeek is its
                    // only record of the days it covers; any mix of days is allowed.
                    if (dayOfWeekFlags == (DayOfWeekFlags)0)
                    {
                        // If the DaysOfWeek is 0 than we probably didn't recognize the recurrence rules below and we can't determine what is the recurrence type
                        if (CoreUtilities.IsDebuggerLogging())
                            CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with a weekly recurrence with no DayOfWeekRecurrenceRules specified: {0}", recurrence) + Environment.NewLine);
                        return;
                    }
                }
                else if (!allAreAllOrSubsetAll)
                {
                    if (CoreUtilities.IsDebuggerLogging())
                        CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with a '{0}' recurrence frequency with random DayOfWeekRecurrenceRules, they can be either all 7 days, both weekend days, all 5 week days or a single day of the week: {1}", recurrence.Frequency, recurrence) + Environment.NewLine);
                    return;
                }

                // Picks the Type code and the extra integers for each frequency; values left null
                // are not written into the element.
                switch (recurrence.Frequency)
                {
                    case DateRecurrenceFrequency.Daily:
                        month = monthPosition = monthItem = null;

                        // Example: daily on weekdays with interval 2 gives Type 8 and Period 2;
                        // daily with interval 3 and no day rules gives Type 7 and Period 3;
                        // interval 1 or less with no day rules gives Type 1 and no Period.
                        if (dayOfWeekRecurrenceRulesCount > 0)
                        {
                            if (recurrence.Interval > 0)
                                period = recurrence.Interval; // The interval is number of days if specific rules are specified

                            exceptionType = 8; // DayRelative --> occurs every weekday or every two weekdays etc...
                        }
                        else if (recurrence.Interval > 1)
                        {
                            period = recurrence.Interval; // The interval is number of days if none of the DayOfWeekRecurrenceRules are specified

                            exceptionType = 7; // DayAbsolute --> occurs every 3 days
                        }
                        else
                        {
                            exceptionType = 1; // DateAbsolute ---> occurrs on a day given
                        }

                        break;

                    case DateRecurrenceFrequency.Weekly:
                        // The interval is written as the week count, so interval 2 means every
                        // second week.
                        period = recurrence.Interval;  // The interval is number of weeks
                        exceptionType = 6; // WeekDaysOfWeekRelative ---> occurs on sun/mon/tue/wed/thu/fri/sat every 1 weeks
                        month = monthPosition = monthItem = null;
                        break;

                    case DateRecurrenceFrequency.Monthly:
                        // A day-of-month rule wins, e.g. the 7th every 2 months gives Type 4,
                        // MonthDay 7 and Period 2; otherwise Type 5 needs either exactly one day
                        // rule or a subset rule with a MonthItem, such as the second weekday of
                        // every month.
                        if (dayOfMonthRecurrenceRule != null)
                        {
                            exceptionType = 4; // MonthDateAbsolute ---> occurs on the 7th of every month or every 2 months
                            monthDay = dayOfMonthRecurrenceRule.DayOfMonth;
                            month = monthPosition = monthItem = null;
                        }
                        else if (dayOfWeekRecurrenceRulesCount == 1 || (subsetRecurrenceRule != null && monthItem.HasValue))
                        {
                            exceptionType = 5; // MonthDayRelative ---> occurs on the first/second/third/fourth/last day/weekday/weekend/monday/tuesday/etc of every month
                        }
                        else
                        {
                            if (CoreUtilities.IsDebuggerLogging())
                                CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with a monthly recurrency frequency without having either a DayOnMonthRecurrrenceRule, 1 and only one DayOfWeekRecurrenceRule or the DayOfWeekRecurrenceRules of a day, weekday or weekend day at a position: '{0}'",
                                    recurrence) + Environment.NewLine);
                            return;
                        }

                        // Here we have to include period for the project to recognize it, otherwise it will think that we don't have a monthly exception and subsequently they will be ignored
                        if (recurrence.Interval > 0)
                            period = recurrence.Interval;
                        break;

                    case DateRecurrenceFrequency.Yearly:

                        // A yearly exception must name its month; without a
                        // MonthOfYearRecurrenceRule it is left out.
                        if (monthOfYearRecurrenceRule == null)
                        {
                            if (CoreUtilities.IsDebuggerLogging())
                                CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with a yearly recurrency frequency without a MonthOfYearRecurrenceRule: '{0}'",
                                    recurrence) + Environment.NewLine);
                            return;
                        }

                        // Month is written zero-based, e.g. June as 6 becomes 5, which ToException
                        // turns back into 6.
                        month = monthOfYearRecurrenceRule.Month - 1;

                        if (dayOfMonthRecurrenceRule != null)
                        {
                            exceptionType = 2; // YearDateAbsolute ---> occurrs on 6/6 of every year
                            monthDay = dayOfMonthRecurrenceRule.DayOfMonth;
                        }
                        else
                        {
                            exceptionType = 3; // YearMonthRelative ---> occurs on the first/second/third/fourth/last day/weekday/weekend/monday/tuesday/etc of May
                        }
                        break;

                    default:
                        if (CoreUtilities.IsDebuggerLogging())
                            CoreUtilities.DebuggerLog(40, "Global", string.Format("Can't write Project XML out for an exception with a recurrency frequency of '{0}'",
                                recurrence.Frequency) + Environment.NewLine);

                        return;
                }

                // Nothing has been written for this exception before this point, so each earlier
                // return leaves no partial element behind.
                _writer.WriteStartElement(EXCEPTION);

                // A recurrence without Until is written as ended by occurrences; with Until,
                // import restores Until from the period's end rather than from a separate element.
                bool enteredByOccurrences = !recurrence.Until.HasValue;
                this.WriteElementString(ENTERED_BY_OCCURRENCES, enteredByOccurrences);

                _writer.WriteStartElement(TIME_PERIOD);
                // Both ends of the period are written as stored, without time zone conversion,
                // matching ParseTimePeriod(false) on import.
                this.WriteElementString(FROM_DATE, dateRange.Start, convertFromUtc: false);
                this.WriteElementString(TO_DATE, endTime, convertFromUtc: false);
                _writer.WriteEndElement();

                // Occurrences is written whenever the count is positive, and also at 0 when the
                // recurrence is occurrence-based.
                if (enteredByOccurrences || recurrence.Count > 0)
                {
                    this.WriteElementString(OCCURRENCES, recurrence.Count);
                }

                this.WriteElementString(NAME, exception.DisplayName);
                this.WriteElementString(TYPE, exceptionType);

                // DaysOfWeek is read by ToException only for Type 6, and it is written only for
                // weekly recurrences.
                if (recurrence.Frequency == DateRecurrenceFrequency.Weekly)
                {
                    this.WriteElementString(DAYS_OF_WEEK, (int)dayOfWeekFlags);
                }


                if (period.HasValue)
                {
                    this.WriteElementString(PERIOD, period.Value);
                }

                if (month.HasValue)
                {
                    this.WriteElementString(MONTH, month.Value);
                }

                if (monthDay.HasValue)
                {
                    this.WriteElementString(MONTH_DAY, monthDay.Value);
                }

                if (monthItem.HasValue)
                {
                    this.WriteElementString(MONTH_ITEM, monthItem.Value);
                }

                // Position 0 means no position and is not written; e.g. 1 becomes 0 (first), 4
                // becomes 3 (fourth), and any negative value becomes 4 (last).
                if (monthPosition.HasValue && monthPosition.Value != 0)
                {
                    // monthPosition (for the representation) Range: 0=First thru 3=Fourth and 4=Last
                    int monthPositionValue = monthPosition.Value;
                    if (0 > monthPositionValue)
                        monthPositionValue = 4; // 'Last'
                    else
                        monthPositionValue--; // 0-based

                    this.WriteElementString(MONTH_POSITION, monthPositionValue);
                }

                // DaySettings was checked for null at the top, so DayWorking and, for working
                // days, WorkingTimes always follow.
                this.WriteDaySettings(daySettings);

                _writer.WriteEndElement(); // End Exception
            }

            /// <summary>
            /// Writes a WeekDays block for the days that have settings, Sunday first; the wrapper
            /// opens on the first such day and is closed only if it was opened, so days without
            /// settings produce no element at all.
            /// </summary>
            private void WriteCalendarWeekDays(ScheduleDaysOfWeek daysOfWeek)
            {
                if (daysOfWeek == null)
                    return;

                int index = 0;

                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                {
                    var weekDay = daysOfWeek[day];
                    if (weekDay == null)
                        continue;

                    var settings = weekDay.DaySettings;

                    if (settings != null)
                    {
                        if (index == 0)
                            _writer.WriteStartElement(WEEK_DAYS);

                        ++index;

                        _writer.WriteStartElement(WEEK_DAY);
                        // DayType counts from 1 for Sunday while DayOfWeek counts from 0, hence
                        // the plus 1 that ParseDayType removes.
                        this.WriteElementString(DAY_TYPE, 1 + (int)day);

                        this.WriteDaySettings(settings);

                        _writer.WriteEndElement(); // Week day
                    }
                }

                if (index > 0)
                    _writer.WriteEndElement(); // Compound week days
            }

            /// <summary>
            /// Writes a work week's period without time zone conversion, unlike task dates, then
            /// its name and its day settings.
            /// </summary>
            private void WriteCalendarWorkweek(ProjectCalendar calendar, ProjectCalendarWorkWeek workweek, DayCalendarWorkingTimeCache workingTimeCache)
            {
                var dateRange = workweek.DateRange;

                _writer.WriteStartElement(WORK_WEEK);
                _writer.WriteStartElement(TIME_PERIOD);
                this.WriteElementString(FROM_DATE, dateRange.Start, false);
                this.WriteElementString(TO_DATE, dateRange.End, false);
                _writer.WriteEndElement();

                this.WriteElementString(NAME, workweek.DisplayName);

                var daysOfWeek = workweek.DaysOfWeek;
                this.WriteCalendarWeekDays(daysOfWeek);

                _writer.WriteEndElement(); // Work week
            }

            #endregion // Calendars

            /// <summary>
            /// A day counts as working only when IsWorkday is true; null and false both write
            /// DayWorking 0 and no WorkingTimes.
            /// </summary>
            private void WriteDaySettings(DaySettings daySettings)
            {
                bool isWorking = daySettings.IsWorkday != null && daySettings.IsWorkday.Value;
                this.WriteElementString(DAY_WORKING, isWorking);
                if (isWorking)
                {
                    _writer.WriteStartElement(WORKING_TIMES);

                    // A working day without its own hours writes
                    // ProjectCalendar.DefaultWorkingTimeRanges; each range end is written in the c
                    // TimeSpan format.
                    foreach (var timespan in (IEnumerable<TimeRange>)daySettings.WorkingHours ?? ProjectCalendar.DefaultWorkingTimeRanges)
                    {
                        _writer.WriteStartElement(WORKING_TIME);
                        this.WriteElementString(FROM_TIME, timespan.Start);
                        this.WriteElementString(TO_TIME, timespan.End);
                        _writer.WriteEndElement(); // Working time
                    }

                    _writer.WriteEndElement(); // WorkingTimes
                }
            }

            /// <summary>
            /// Writes the ProjectDuration's Duration through the overloads below.
            /// </summary>
            private void WriteDuration(string localName, ProjectDuration duration)
            {
                this.WriteDuration(localName, duration.Duration);
            }

            /// <summary>
            /// No element at all is written for a null duration.
            /// </summary>
            private void WriteDuration(string localName, TimeSpan? span)
            {
                if (span != null)
                {
                    this.WriteDuration(localName, span.Value);
                }
            }

            /// <summary>
            /// Formats as PT, whole hours, H, minutes, M, seconds, S, with days folded into the
            /// hours so no D part is written. Example: 1 day 2 h 30 min has TotalHours 26.5, so
            /// hours is 26 and the remainder 30 minutes, giving PT26H30M0S; fractions of a second
            /// are dropped.
            /// </summary>
            private void WriteDuration(string localName, TimeSpan span)
            {
                StringBuilder builder = new StringBuilder();

                builder.Append(PT);

                var hours = (int)span.TotalHours;

                builder.Append(hours.ToString());
                builder.Append(HOURS);

                span = span.Subtract(TimeSpan.FromHours(hours));

                builder.Append(span.Minutes.ToString());
                builder.Append(MINUTES);

                builder.Append(span.Seconds.ToString());
                builder.Append(SECONDS);

                this.WriteElementString(localName, builder.ToString());
            }

            /// <summary>
            /// Maps a ProjectDurationFormat onto the file's integer code: Null becomes 21, Seconds
            /// 3, ElapsedSeconds 4, any other format its enum value; 32 is added when estimated,
            /// e.g. an estimated Null writes 53, which ParseDurationFormat reads back as Null with
            /// isEstimated set.
            /// </summary>
            private void WriteDurationFormat(string localName, ProjectDurationFormat format, bool isEstimated)
            {
                int durationFormatValue;

                switch (format)
                {
                    case ProjectDurationFormat.Null:
                        durationFormatValue = 21;
                        break;
                    case ProjectDurationFormat.Seconds:
                        // There is a odd omission from the ProjectDurationFormat enum on MSProject front
                        // They have a format 3 that is Seconds but no corresponding ElapsedSeconds.
                        // Their ElapsedSeconds is Seconds + 1.  Well here we are going to use the 
                        // ElapsedSeconds format as the duration to write out.
                        durationFormatValue = 3;
                        break;
                    case ProjectDurationFormat.ElapsedSeconds:
                        // see above, if they represent format for Seconds, we need to use Seconds instead.
                        durationFormatValue = 4;
                        break;
                    default:
                        durationFormatValue = (int)format;
                        break;
                }

                if (isEstimated)
                    durationFormatValue += 32;

                this.WriteElementString(localName, durationFormatValue);
            }

            /// <summary>
            /// XmlConvert writes integers culture-invariantly, so no group separators appear.
            /// </summary>
            private void WriteElementString(string localName, int value)
            {
                this._writer.WriteElementString(localName, XmlConvert.ToString(value));
            }

            private void WriteElementString(string localName, string value)
            {
                this._writer.WriteElementString(localName, value);
            }

            /// <summary>
            /// The invariant c format writes e.g. 08:00:00, or 1.00:00:00 for a 24 hour end time,
            /// which ParseTime reads back.
            /// </summary>
            private void WriteElementString(string localName, TimeSpan value)
            {
                this._writer.WriteElementString(localName, value.ToString("c", CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Booleans are written as 1 and 0, which ReadElementContentAsBoolean accepts on import
            /// as it does true and false.
            /// </summary>
            private void WriteElementString(string localName, bool value)
            {
                this._writer.WriteElementString(localName, GetString(value));
            }

            /// <summary>
            /// Writes nothing for a null date; by default the value is converted from UTC first.
            /// </summary>
            private void WriteElementStringIf(string localName, DateTime? value, bool convertFromUtc = true)
            {
                if (value != null)
                {
                    this.WriteElementString(localName, value.Value, convertFromUtc);
                }
            }


            private void WriteElementString(string localName, DateTime value, bool convertFromUtc)
            {
                this._writer.WriteElementString(localName, this.GetString(value, convertFromUtc));
            }

            private void WriteElementString(string localName, float value)
            {
                this._writer.WriteElementString(localName, this.GetString(value));
            }

            /// <summary>
            /// Writes a Resource with id as both UID and ID, always typed as a work resource; with
            /// a null resource the Name element is omitted, as for the id 0 entry that Save writes
            /// first and import ignores.
            /// </summary>
            private void WriteResource(ProjectResource resource, int id)
            {
                _writer.WriteStartElement(RESOURCE);

                this.WriteElementString(UID, id);
                this.WriteElementString("ID", id);     // Unique identifier of the resource. Possible range: > 0   Required element.
                this.WriteElementString("Type", 1);     // Type 0=Material, 1=Work
                this.WriteElementString("IsNull", false);
                this.WriteElementString("WorkGroup", false); // Relationship to TeamAssignmentPool. 0=Default, 1=Works in group, 2=Owns group.
                this.WriteElementString("CanLevel", true);
                this.WriteElementString("AccrueAt", 3);         // 1=Start, 2=End, 3=Prorated
                if (resource != null)
                {
                    this.WriteElementString("Name", resource.DisplayName);
                }
                _writer.WriteEndElement(); // Resource
            }


            private void WriteSlack(string localName, ProjectDuration duration)
            {
                this.WriteSlack(localName, duration.Duration);
            }

            private void WriteSlack(string localName, TimeSpan span)
            {
                // Tenths of a minute, truncated toward zero: e.g. 8 hours is 480 minutes and
                // writes 4800, and 15 seconds writes 2.
                this.WriteElementString(localName, (int)(span.TotalMinutes * 10));
            }

            /// <summary>
            /// Writes the Task element, adds its assignments to the shared list, then recurses into
            /// the children one level deeper, numbering each as parent number, period, position,
            /// e.g. the second child of 1.3 becomes 1.3.2; children of the root get plain numbers
            /// 1, 2, 3.
            /// </summary>
            private void WriteTaskWithDescendants(ProjectTask task, int outlineLevel, string outlineNumber, List<MsProjectXmlHelper.AssignmentExporter> assignments)
            {
                _writer.WriteStartElement(TASK);

                // weird item in docs, uid and id repeated - also it appears to be a string because they list it as Text and my values come out like item values (like 3//3,4//5)
                this.WriteElementString(UID, task.Id.ToString());
                // The task Id serves as both UID and ID, so predecessor links and assignments
                // refer to tasks by Id.
                this.WriteElementString("ID", task.Id.ToString());

                this.WriteElementString("Active", task.IsActive);
                this.WriteElementString("Critical", task.IsCritical);
                this.WriteElementString("Estimated", task.IsEstimated);
                this.WriteElementString("HideBar", task.IsBarHidden);

                this.WriteElementString("Manual", task.IsManual);
                this.WriteElementString("Milestone", task.IsMilestone);
                this.WriteElementString("Rollup", task.Rollup);

                this.WriteElementString("Summary", task.IsSummary);

                this.WriteElementString("DisplayAsSummary", false);

                this.WriteElementString("Name", task.TaskName);
                this.WriteElementString("Type", 1);// 0=Fixed, 1=Units, 2=Duration Fixed
                this.WriteElementString("IsNull", false);
                // Only the root is written with a null number and gets 0, which import uses as the
                // parent of level 1 tasks.
                this.WriteElementString("OutlineNumber", outlineNumber != null ? outlineNumber.ToString() : "0");
                this.WriteElementString("OutlineLevel", outlineLevel.ToString());

                if (!string.IsNullOrEmpty(task.Notes))
                {
                    this.WriteElementString("Notes", task.Notes);
                }

                this.WriteElementString("Priority", 500);

                this.WriteDuration("Duration", task.ScheduledDuration);

                // The text forms are written only when the manual type is something other than
                // ManualValueType.Value, and import applies them to manual tasks only.
                if (task.ManualDuration.Type != ManualValueType.Value)
                {
                    this.WriteElementString("DurationText", task.DurationText);
                }

                // The computed start
                this.WriteElementStringIf("Start", task.Start);
                this.WriteElementStringIf("Finish", task.Finish);

                if (task.ManualStartType != ManualValueType.Value)
                {
                    this.WriteElementString("StartText", task.StartText);
                }

                if (task.ManualFinishType != ManualValueType.Value)
                {
                    this.WriteElementString("FinishText", task.FinishText);
                }

                this.WriteElementStringIf("Deadline", task.Deadline);
                this.WriteElementStringIf("EarlyStart", task.EarlyStart);
                this.WriteElementStringIf("EarlyFinish", task.EarlyFinish);
                this.WriteElementStringIf("LateStart", task.LateStart);
                this.WriteElementStringIf("LateFinish", task.LateFinish);

                // ManualStart is always written: the task's own start when its manual type is
                // Value, otherwise ScheduledStart; import prefers it over Start.
                if (task.Start != null && task.ManualStartType == ManualValueType.Value)
                {
                    this.WriteElementString("ManualStart", task.Start.Value, true);
                }
                else
                {
                    this.WriteElementString("ManualStart", task.ScheduledStart, true);
                }

                if (task.Finish != null && task.ManualFinishType == ManualValueType.Value)
                {
                    this.WriteElementString("ManualFinish", task.Finish.Value, true);
                }
                else
                {
                    this.WriteElementString("ManualFinish", task.ScheduledFinish, true);
                }

                this.WriteDuration("ManualDuration", task.Duration);

                this.WriteElementStringIf("ActualStart", task.ActualStart);
                this.WriteElementStringIf("ActualFinish", task.ActualFinish);
                this.WriteDuration("ActualDuration", task.ActualDuration);

                this.WriteDuration("RemainingDuration", task.RemainingDuration);

                // Each slack is written in tenths of a minute through WriteSlack.
                this.WriteSlack("FreeSlack", task.FreeSlack);
                this.WriteSlack("TotalSlack", task.TotalSlack);
                this.WriteSlack("StartSlack", task.StartSlack);
                this.WriteSlack("FinishSlack", task.FinishSlack);

                this.WriteElementString("PercentComplete", (int)task.PercentComplete);

                // The estimated bit added here is dropped on import, where IsEstimated comes from
                // the Estimated element instead.
                this.WriteDurationFormat("DurationFormat", task.DurationFormat, task.IsEstimated);

                // Import does not read a task's CalendarUID, so this value does not affect a
                // reload.
                this.WriteElementString("CalendarUID", -1);

                // http://msdn.microsoft.com/en-us/library/ms970559.aspx#xmlpphb2_topic5
                this.WriteElementString("ConstraintType", (int)task.ConstraintType);

                this.WriteElementStringIf("ConstraintDate", task.ConstraintDate);


                // Each predecessor becomes a PredecessorLink naming the predecessor's Id, the link
                // type as an integer, and the lag in tenths of a minute with its format.
                foreach (var predecessor in task.Predecessors)
                {
                    _writer.WriteStartElement("PredecessorLink");
                    this.WriteElementString("PredecessorUID", predecessor.From.Id);
                    this.WriteElementString("Type", (int)predecessor.Link);
                    this.WriteElementString("CrossProject", false);
                    this.WriteSlack("LinkLag", predecessor.Lag.Duration);
                    this.WriteDurationFormat("LagFormat", predecessor.Lag.Format, predecessor.Lag.IsEstimated);
                    _writer.WriteEndElement();
                }

                _writer.WriteEndElement(); // Task

                //
                // assignments
                //
                int resourceCount = 0;
                // Resources are referenced by their 1-based position in ResourceItems, matching
                // the IDs written in the Resources section; a resource id no longer found in the
                // collection is passed over.
                if (task.HasResources)
                {
                    foreach (var resourceInfo in task.Resources)
                    {
                        var resource = _project.ResourceItems.FromUniqueId(resourceInfo.ResourceId);
                        if (resource != null)
                        {
                            int resourceIndex = _project.ResourceItems.IndexOf(resource) + 1;
                            resourceCount++;
                            assignments.Add(new MsProjectXmlHelper.AssignmentExporter()
                            {
                                Units = (float)resourceInfo.Units,
                                TaskUID = task.Id,
                                ResourceUID = resourceIndex,
                            });
                        }
                        // else it must be a resource deleted previously and its uid left dangling in the task
                    }
                }
                // A non-summary task with no matched resource gets one assignment to ResourceUID
                // -65535, which import drops because no loaded resource has that UID.
                if (resourceCount == 0 && !task.IsSummary)
                {
                    assignments.Add(new MsProjectXmlHelper.AssignmentExporter()
                    {
                        TaskUID = task.Id,
                        ResourceUID = -65535
                    });
                }

                // write out children last!
                if (task.Tasks.Count > 0)
                {
                    // Write the children
                    int i = 0, j = outlineLevel + 1;
                    string outlineNumberOfChild;
                    // The root has a null number, so its children start from an empty prefix and
                    // get 1, 2, 3; deeper children get the parent number and a period as prefix.
                    if (outlineNumber == null)
                    {
                        outlineNumberOfChild = string.Empty;
                    }
                    else
                    {
                        outlineNumberOfChild = outlineNumber + OUTLINE_SEPARATOR;
                    }

                    foreach (var subtask in task.Tasks)
                    {
                        i++;
                        this.WriteTaskWithDescendants(subtask, j, outlineNumberOfChild + i.ToString(), assignments);

                    }
                }
            }

            #region ExportHelper Methods

            private static string GetString(bool value)
            {
                return value ? "1" : "0";
            }

            /// <summary>
            /// Converts from UTC when asked, then writes with RoundtripKind, so the DateTime's Kind
            /// decides the suffix: Z for Utc, an offset for Local, none for Unspecified.
            /// </summary>
            private string GetString(DateTime value, bool convertFromUtc)
            {
                if (convertFromUtc)
                {
                    value = _writeDateFunc(value);
                }
                return XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
            }

            private string GetString(float value)
            {
                return XmlConvert.ToString(value);
            }
            #endregion // ExportHelper Methods
        }
        #endregion // ExportHelper
        #region StructWrapper class

        /// <summary>
        /// Reference box for a struct, so CreateFromElement, which needs a class, can fill a
        /// DateRange or TimeRange field by field and still report an empty element as null.
        /// </summary>
        private class StructWrapper<T> where T : struct
        {
            public T Value;

            public StructWrapper()
            {
            }
        }

        #endregion // StructWrapper class

        #region Constants

        // Sections of MSPXML
        internal const string PROJECT = "Project";

        /// <summary>
        /// Top-level sections that InitializeImpl skips as a whole.
        /// </summary>
        internal const string OUTLINE_CODES = "OutlineCodes";
        internal const string WBS_MASKS = "WBSMasks";
        internal const string EXTENDED_ATTRIBUTES = "ExtendedAttributes";

        internal const string CALENDARS = "Calendars";
        internal const string CALENDAR = "Calendar";

        internal const string RESOURCES = "Resources";
        internal const string RESOURCE = "Resource";


        internal const string ASSIGNMENTS = "Assignments";
        internal const string ASSIGNMENT = "Assignment";

        internal const string TASKS = "Tasks";
        internal const string TASK = "Task";

        internal const string PREDECESSOR_UID = "PredecessorUID";

        // a <Project> section
        internal const string START_DATE = "StartDate";
        internal const string FINISH_DATE = "FinishDate";

        internal const string SCHEDULE_FROM_START = "ScheduleFromStart";

        internal const string CALENDAR_UID = "CalendarUID";

        // Calendar section
        internal const string UID = "UID";
        internal const string NAME = "Name";
        internal const string IS_BASE_CALENDAR = "IsBaseCalendar";
        internal const string IS_BASELINE_CALENDAR = "IsBaselineCalendar";
        internal const string BASE_CALENDAR_UID = "BaseCalendarUID";
        internal const string WEEK_DAYS = "WeekDays";
        internal const string WEEK_DAY = "WeekDay";
        internal const string EXCEPTIONS = "Exceptions";
        internal const string EXCEPTION = "Exception";
        internal const string WORK_WEEKS = "WorkWeeks";
        internal const string WORK_WEEK = "WorkWeek";

        internal const string DAY_TYPE = "DayType";
        internal const string DAY_WORKING = "DayWorking";
        internal const string WORKING_TIMES = "WorkingTimes";
        internal const string WORKING_TIME = "WorkingTime";

        // exception (in calendar) section
        internal const string ENTERED_BY_OCCURRENCES = "EnteredByOccurrences";
        internal const string OCCURRENCES = "Occurrences";
        internal const string TIME_PERIOD = "TimePeriod";
        internal const string FROM_DATE = "FromDate";
        internal const string TO_DATE = "ToDate";
        internal const string FROM_TIME = "FromTime";
        internal const string TO_TIME = "ToTime";
        internal const string TYPE = "Type";
        internal const string PERIOD = "Period";
        internal const string DAYS_OF_WEEK = "DaysOfWeek";
        internal const string MONTH = "Month";
        internal const string MONTH_DAY = "MonthDay";
        internal const string MONTH_ITEM = "MonthItem";
        internal const string MONTH_POSITION = "MonthPosition";

        // predecessor section
        internal const string LINK_LAG = "LinkLag";
        internal const string LAG_FORMAT = "LagFormat";

        // assignments section
        internal const string TASK_UID = "TaskUID";
        internal const string RESOURCE_UID = "ResourceUID";
        internal const string UNITS = "Units";

        // task section
        internal const string OUTLINE_NUMBER = "OutlineNumber";
        internal const string OUTLINE_LEVEL = "OutlineLevel";

        // duration parts
        internal const string PT = "PT";
        internal const string HOURS = "H";
        internal const string MINUTES = "M";
        internal const string SECONDS = "S";

        /// <summary>
        /// Separator between levels of an outline number such as 1.3.2, used both to split numbers
        /// on import and to build them on export.
        /// </summary>
        internal const char OUTLINE_SEPARATOR = '.';
        #endregion // Constants

    }

    #endregion // MsProjectXmlHelper Class
}
