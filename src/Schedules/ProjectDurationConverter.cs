using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules

{
    /// <summary>
    /// Converts between <see cref="ProjectDuration"/> and one of the supported source/destination types.
    /// </summary>
    /// <remarks>
    /// <para class="body">
    /// The <see cref="ProjectDurationConverter"/> supports converting from/to;
    /// </para>
    /// <ul>
    /// <li>string</li>
    /// <li>A numeric value, which is interpreted as a number of days</li>
    /// </ul>
    /// </remarks> 
	public class ProjectDurationConverter : TypeConverter
    {
        private const int EstimatedOffset = 32;
        private const int ElapsedOffset = 1;

        /// <summary>
        /// Returns whether the converter can convert from a given source type.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="Type" /> that represents the source type being tested for conversion. </param>
        /// <returns><b>true</b> if conversion is valid; otherwise, <b>false</b>.</returns>
        /// <seealso cref="CanConvertFrom(Type)"/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            if (sourceType == typeof(double))
                return true;

            return false;
        }

        /// <summary>
        /// Converts the given value to the type of this converter. 
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            CoreUtilities.ValidateNotNull(value, "value");

            // Handle string values.
            string strValue = value as string;
            if (strValue != null)
                return FromString(strValue, culture);

            // Other values are converted to a double.
            //
            object castValue = CoreUtilities.ConvertDataValue(value, typeof(double), culture, null);

            if (castValue == null)
                throw new NotSupportedException();

            double newWorkingDays = Convert.ToDouble(castValue);
            
            // A value supplied as a double is assumed to represent the default format.
            return ProjectDuration.FromFormatUnits(newWorkingDays, 
                                                    ProjectDurationFormat.Days, 
                                                    false,
                                                    ProjectDuration.DefaultMinutesPerDay,
                                                    ProjectDuration.DefaultMinutesPerWeek,
                                                    ProjectDuration.DefaultDaysPerMonth);
        }

        /// <summary>
        /// Returns whether the converter can convert this instance to a given destination type.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type" /> that represents the destination type being tested for conversion.</param>
        /// <returns><b>true</b> if conversion is valid; otherwise, <b>false</b>.</returns>
        /// <seealso cref="CanConvertTo(Type)"/>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value to another specified type using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The <see cref="Object" />to convert. </param>
        /// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to. </param>
        /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            CoreUtilities.ValidateNotNull(value, "value");
            CoreUtilities.ValidateNotNull(destinationType, "destinationType");

            if (value is ProjectDuration == false)
                throw new NotSupportedException();

            ProjectDuration durationValue = (ProjectDuration)value;

            if (destinationType == typeof(string))
            {
                return ToString(durationValue, null, culture, ProjectDuration.DefaultMinutesPerDay, ProjectDuration.DefaultMinutesPerWeek, ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat.Days);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        static CultureInfo _cacheParseTableCulture;
        static int _cacheParseTableSrVersion;
        static Dictionary<string, ProjectDurationFormat> _cachedParseTable;

        static private Dictionary<string, ProjectDurationFormat> ParseFormatTable
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                int srVersion = global::SR.CustomResourcesVersion;

                var cachedTable = _cachedParseTable;
                if (culture != _cacheParseTableCulture || srVersion != _cacheParseTableSrVersion || cachedTable == null)
                {
                    cachedTable = _cachedParseTable = CreateParserTable();                    
                    _cacheParseTableSrVersion = srVersion;
                    _cacheParseTableCulture = culture;
                }

                return cachedTable;
            }
        }

        internal static ProjectDuration? Create(TimeSpan? duration, ProjectDurationFormat format, bool estimated)
        {
            return duration == null ? (ProjectDuration?)null : new ProjectDuration(duration.Value, format, estimated);
        }

        static Dictionary<string, ProjectDurationFormat> CreateParserTable()
        {
            // Build the table of unit strings from the resources.
            var result = new Dictionary<string, ProjectDurationFormat>();

            char[] comma = new char[] { ',' };
            foreach (ProjectDurationFormat format in ScheduleUtilities.GetEnumValues<ProjectDurationFormat>())
            {
                if (format == ProjectDurationFormat.Null)
                    continue;

                string resourceKey = "ProjectDuration_Parse_" + format.ToString();
                string value = Project.GetString(resourceKey);
                if (string.IsNullOrEmpty(value))
                    continue;

                string[] splitValue = value.Split(comma, StringSplitOptions.RemoveEmptyEntries);

                foreach (string currentString in splitValue)
                {
                    string key = currentString.Trim();
                    if (string.IsNullOrEmpty(key) == false)
                        result[key] = format; // NOTE: duplicates will always overwrite, there's no way to control determinism of order in a resource file.
                }
            }

            return result;
        }

        internal static ProjectDuration FromString(string strValue, CultureInfo culture)
        {
            ProjectDuration duration;
            if (TryParse(strValue, culture, out duration))
                return duration;

            throw new ArgumentException();
        }

        internal static string GetFormatString(ProjectDurationFormat format, bool useAbbreviations, double unitCount)
        {
            // Most format's resource keys differ depending on whether the unit count is exactly one. 
            bool isUnitCount = CoreUtilities.AreClose(Math.Abs(unitCount), 1);
            string result = format.ToString();
            switch (format)
            {
                case ProjectDurationFormat.Null:
                    return string.Empty;
                    
                case ProjectDurationFormat.Percent:
                case ProjectDurationFormat.ElapsedPercent:
                    if (isUnitCount == false)
                        result += "s";
                    break;
                default:
                    if (isUnitCount)
                        result = result.Substring(0, result.Length - 1);
                    break;
            }

            string resourceKey = "ProjectDuration_Display_" + result;
            if (useAbbreviations)
                resourceKey += "Abbreviated";

            return Project.GetString(resourceKey);
        }

        internal static string ToString(ProjectDuration duration, string format, IFormatProvider formatProvider, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyUnit = ProjectDurationFormat.Days)
        {
            bool useAbbreviations = string.IsNullOrEmpty(format) == false && char.IsLower(format, 0);
            ProjectDurationFormat unitFormat = duration.Format == ProjectDurationFormat.Null ? numericOnlyUnit : duration.Format;

            double displayValue = ProjectDuration.ToFormatUnits(duration.Duration, unitFormat, minutesPerDay, minutesPerWeek, daysPerMonth);

            string unitString = GetFormatString(unitFormat, useAbbreviations, displayValue);

            string displayString = displayValue.ToString(format, formatProvider);

            string output = "{0}{1}{2}";

            return string.Format(output, displayString, unitString, duration.IsEstimated ? "?" : string.Empty);
        }

        internal static bool TryParse(string strValue, CultureInfo culture, out ProjectDuration duration, 
            int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, 
            ProjectDurationFormat numericOnlyUnit = ProjectDurationFormat.Days, 
            bool storeNumericOnlyUnitAsNullFormat = false)
        {
            strValue = strValue == null ? null : strValue.Trim().ToLower(culture ?? CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(strValue))
            {
                duration = ProjectDuration.Null;
                return true;
            }

            bool estimated = false;
            if (strValue.EndsWith("?"))
            {
                estimated = true;
                // remove the "?"
                strValue = strValue.Substring(0, strValue.Length - 1).Trim();
            }

            var parseTable = ParseFormatTable;
            foreach(KeyValuePair<string, ProjectDurationFormat> pair in parseTable)
            {
                double unitValue;
                if (TryParse(strValue, culture, pair.Key, out unitValue))
                {
                    duration = ProjectDuration.FromFormatUnits(unitValue, pair.Value, estimated, minutesPerDay, minutesPerWeek, daysPerMonth);
                    return true;
                }
            }

            double doubleValue;
            // No supported unit matched, but is it a just a number?
            if (double.TryParse(strValue, NumberStyles.Number, culture, out doubleValue))
            {
                duration = ProjectDuration.FromFormatUnits(doubleValue, numericOnlyUnit, estimated, minutesPerDay, minutesPerWeek, daysPerMonth);
                if (storeNumericOnlyUnitAsNullFormat)
                    duration = new ProjectDuration(duration.Duration, ProjectDurationFormat.Null, duration.IsEstimated);
                return true;
            }

            // Lost cause.
            duration = default(ProjectDuration);
            return false;
        }

        static bool TryParse(string strValue, CultureInfo culture, string unitString, out double value)
        {
            value = double.NaN;

            if (strValue.Length <= unitString.Length)
                return false;

            if(strValue.EndsWith(unitString) == false)
                return false;

            strValue = strValue.Substring(0, strValue.Length - unitString.Length).Trim();

            // Strict parsing.
            return double.TryParse(strValue, NumberStyles.Number, culture, out value);
        }
    }
}
