/*
 * Converts project durations between ProjectDuration, ManualProjectDuration and text, using a work
 * calendar of days per month, minutes per day and minutes per week, a unit for numbers typed
 * without one, and a display format. Every constructor funnels into the full one, with
 * ProjectWorkFormat overloads first mapped onto ProjectDurationFormat. Convert and ConvertBack
 * share one routine, so only the target type sets the direction. Instances with equal settings
 * compare equal and hash alike.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Globalization;

namespace Infragistics.Controls.Schedules.Primitives
{
    internal class ProjectDurationValueConverter : IValueConverter, IEquatable<ProjectDurationValueConverter>
    {
        private int _daysPerMonth = ProjectDuration.DefaultDaysPerMonth;
        private int _minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek;
        private int _minutesPerDay = ProjectDuration.DefaultMinutesPerDay;
        private ProjectDurationFormat _numericOnlyFormat = ProjectDurationFormat.Days;
        /// <summary>
        /// Passed only to the parsers, never to the formatters.
        /// </summary>
        private bool _storeNumericOnlyAsNullFormat;
        private string _format;

        /// <summary>
        /// Goes through the ProjectDurationFormat overload, which fills in the ProjectDuration
        /// default calendar counts.
        /// </summary>
        internal ProjectDurationValueConverter(ProjectWorkFormat numericOnlyFormat, bool storeNumericOnlyAsNullFormat = false, string format = "0.##")
            : this(ToProjectDurationFormat(numericOnlyFormat), storeNumericOnlyAsNullFormat, format)
        {
        }
        
        internal ProjectDurationValueConverter(ProjectDurationFormat numericOnlyFormat, bool storeNumericOnlyAsNullFormat = false, string format = "0.##")
            : this(ProjectDuration.DefaultDaysPerMonth, ProjectDuration.DefaultMinutesPerDay, ProjectDuration.DefaultMinutesPerWeek, numericOnlyFormat, storeNumericOnlyAsNullFormat, format)
        {
        }
        
        /// <summary>
        /// Unlike the ProjectDurationFormat overload, which defaults to Days, this one defaults the
        /// bare-number unit to Hours.
        /// </summary>
        internal ProjectDurationValueConverter(int daysPerMonth, int minutesPerDay, int minutesPerWeek, ProjectWorkFormat numericOnlyFormat = ProjectWorkFormat.Hours, bool storeNumericOnlyAsNullFormat = false, string format = "0.##")
            : this(daysPerMonth, minutesPerDay, minutesPerWeek, ToProjectDurationFormat(numericOnlyFormat), storeNumericOnlyAsNullFormat, format)
        {
        }

        /// <summary>
        /// The arguments are stored as given, with no range checks on the three calendar counts.
        /// </summary>
        internal ProjectDurationValueConverter(int daysPerMonth, int minutesPerDay, int minutesPerWeek, ProjectDurationFormat numericOnlyFormat = ProjectDurationFormat.Days, bool storeNumericOnlyAsNullFormat = false, string format = "0.##")
        {
            _daysPerMonth = daysPerMonth;
            _minutesPerDay = minutesPerDay;
            _minutesPerWeek = minutesPerWeek;
            _numericOnlyFormat = numericOnlyFormat;
            _storeNumericOnlyAsNullFormat = storeNumericOnlyAsNullFormat;
            _format = format;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ProjectDurationValueConverter);
        }

        public override int GetHashCode()
        {
            // XOR of every setting's hash, plus the format's when present, matching the fields
            // compared in Equals.
            int i = (_daysPerMonth.GetHashCode() ^ _minutesPerDay.GetHashCode() ^ _minutesPerWeek.GetHashCode() ^ _numericOnlyFormat.GetHashCode() ^ _storeNumericOnlyAsNullFormat.GetHashCode());
            if (_format != null)
                i ^= _format.GetHashCode();

            return i;
        }

        private object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // An object target receives the value untouched, with no conversion.
            if (targetType == typeof(object))
            {
                return value;
            }
            else if (targetType == typeof(string))
            {
                // Only the two duration types are formatted; null or any other value for a string
                // target falls through to UnsetValue. The helpers take the calendar counts in the
                // order minutes per day, minutes per week, days per month, unlike the constructor.
                if (value is ProjectDuration)
                {
                    var projectDuration = (ProjectDuration)value;
                    return ProjectDurationConverter.ToString(projectDuration, _format, culture, _minutesPerDay, _minutesPerWeek, _daysPerMonth, _numericOnlyFormat);
                }
                else if (value is ManualProjectDuration)
                {
                    var manualProjectDuration = (ManualProjectDuration)value;
                    return ManualProjectDurationConverter.ToString(manualProjectDuration, _format, culture, _minutesPerDay, _minutesPerWeek, _daysPerMonth, _numericOnlyFormat);
                }
            }
            else if (targetType == typeof(ProjectDuration))
            {
                // A value already of the target type is returned as is.
                if (value is ProjectDuration)
                {
                    return value;
                }
                else if (value is ManualProjectDuration)
                {
                    var manualProjectDuration = (ManualProjectDuration)value;
                    // A manual duration holding free text yields that text string, so a
                    // ProjectDuration target can receive a string; otherwise its Value is
                    // returned.
                    if (manualProjectDuration.Type == ManualValueType.Text)
                        return manualProjectDuration.Text;

                    return ((ManualProjectDuration)value).Value;
                }
                else if (value is null)
                {
                    return ProjectDuration.Null;
                }
                else if (value is string)
                {
                    string s = value as string;
                    ProjectDuration pd;
                    // Unparseable text is handed back as the same string rather than as
                    // UnsetValue.
                    if (ProjectDurationConverter.TryParse(s, culture, out pd, _minutesPerDay, _minutesPerWeek, _daysPerMonth, _numericOnlyFormat, _storeNumericOnlyAsNullFormat))
                        return pd;
                    else
                        return value;
                }
            }
            else if (targetType == typeof(ManualProjectDuration))
            {
                if (value is ManualProjectDuration)
                {
                    return value;
                }
                else if (value is ProjectDuration)
                {
                    return new ManualProjectDuration((ProjectDuration)value);
                }
                else if (value is null)
                {
                    // The cast picks the string constructor, giving a manual duration with null
                    // text.
                    return new ManualProjectDuration((string)null);
                }
                else if (value is string)
                {
                    string s = value as string;
                    ProjectDuration pd;
                    // Here unparseable text is wrapped with the string constructor instead of
                    // being rejected, so text the parser cannot read is preserved.
                    if (ProjectDurationConverter.TryParse(s, culture, out pd, _minutesPerDay, _minutesPerWeek, _daysPerMonth, _numericOnlyFormat, _storeNumericOnlyAsNullFormat))
                        return new ManualProjectDuration(pd);
                    else
                        return new ManualProjectDuration(s);
                }
            }

            // Any other target type, such as int, or an unhandled value type yields UnsetValue.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Each member maps to the one of the same name; any value outside the five listed becomes
        /// Hours.
        /// </summary>
        private static ProjectDurationFormat ToProjectDurationFormat(ProjectWorkFormat format)
        {
            switch (format)
            {
                case ProjectWorkFormat.Hours:
                    return ProjectDurationFormat.Hours;
                case ProjectWorkFormat.Days:
                    return ProjectDurationFormat.Days;
                case ProjectWorkFormat.Minutes:
                    return ProjectDurationFormat.Minutes;
                case ProjectWorkFormat.Months:
                    return ProjectDurationFormat.Months;
                case ProjectWorkFormat.Weeks:
                    return ProjectDurationFormat.Weeks;
                default:
                    return ProjectDurationFormat.Hours;
            }
        }

        #region IEquatable<ProjectDurationValueConverter> Members

        /// <summary>
        /// Value equality over all six settings, with the format compared as string contents.
        /// </summary>
        public bool Equals(ProjectDurationValueConverter other)
        {
            return
                other != null &&
                other._daysPerMonth == _daysPerMonth &&
                other._minutesPerDay == _minutesPerDay &&
                other._minutesPerWeek == _minutesPerWeek &&
                other._numericOnlyFormat == _numericOnlyFormat &&
                other._storeNumericOnlyAsNullFormat == _storeNumericOnlyAsNullFormat &&
                other._format == _format;
        }

        #endregion

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
