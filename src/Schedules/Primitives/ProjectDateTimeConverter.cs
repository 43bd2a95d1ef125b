/*
 * Binds date values stored in UTC to editors that show them in the time zone of a TimeZoneToken,
 * converting between DateTime, ManualDateTime and text. On the way to the target, the value is
 * shifted out of UTC first and then converted, either by an optional wrapped converter or by the
 * built-in routine. On the way back the order is reversed, converting first and shifting to UTC
 * last, so the wrapped converter and the parser only see local values. An optional format string
 * drives both parsing and display.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Infragistics.Controls.Schedules.Primitives
{
    internal class ProjectDateTimeConverter : IValueConverter, IEquatable<ProjectDateTimeConverter>
    {
        private TimeZoneToken _localToken;
        private string _format;
        private IValueConverter _baseConverter;

        internal ProjectDateTimeConverter(TimeZoneToken localToken, IValueConverter baseConverter = null, string format = null)
        {
            _localToken = localToken;
            _baseConverter = baseConverter;
            _format = format;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ProjectDateTimeConverter);
        }

        /// <summary>
        /// XOR of the hashes of whichever parts are set; instances equal under Equals hold the same
        /// references and format text, so they get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int i = 0;
            if (_localToken is object)
                i = _localToken.GetHashCode();

            if (_format != null)
                i ^= _format.GetHashCode();

            if (_baseConverter != null)
                i ^= _baseConverter.GetHashCode();

            return i;
        }

        /// <summary>
        /// Only DateTime values and ManualDateTime values carrying a date are shifted; a
        /// ManualDateTime without one, strings and all other values pass through unchanged, so
        /// unparsed text survives the UTC step.
        /// </summary>
        private void AdjustDateTime(ref object value, bool toUtc)
        {
            if (value is ManualDateTime)
            {
                ManualDateTime mdt = (ManualDateTime)value;
                if (mdt.Value != null)
                {
                    if (toUtc)
                        value = new ManualDateTime(ScheduleUtilities.ConvertToUtc(_localToken, mdt.Value.Value));
                    else
                        value = new ManualDateTime(ScheduleUtilities.ConvertFromUtc(_localToken, mdt.Value.Value));
                }
            }
            else if (value is DateTime)
            {
                if (toUtc)
                    value = ScheduleUtilities.ConvertToUtc(_localToken, (DateTime)value);
                else
                    value = ScheduleUtilities.ConvertFromUtc(_localToken, (DateTime)value);
            }
        }

        /// <summary>
        /// A nullable target is unwrapped to its underlying type, and a null value for it returns
        /// null at once; any target type other than the three handled here gets the value back
        /// unchanged.
        /// </summary>
        private object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var convertType = Nullable.GetUnderlyingType(targetType);
            if (convertType != null)
            {
                if (value == null)
                    return null;
            }
            else
            {
                convertType = targetType;
            }

            if (convertType == typeof(DateTime))
            {
                if (value is string)
                {
                    DateTime d;
                    // With a format set, an exact parse is tried first and the general parse is
                    // the fallback; with no format, the general parse runs alone. AssumeLocal
                    // treats text with no offset as local time.
                    if (_format == null || DateTime.TryParseExact((string)value, _format, culture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out d) == false)
                    {
                        if (DateTime.TryParse((string)value, culture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out d) == false)
                            return value;
                    }

                    return d;
                }
                else if (value is ManualDateTime)
                {
                    var manualDateTime = (ManualDateTime)value;
                    // The date, null or the free text is returned depending on Type, so a DateTime
                    // target may again receive a string.
                    switch (manualDateTime.Type)
                    {
                        case ManualValueType.Value:
                            return manualDateTime.Value;

                        case ManualValueType.Null:
                            return null;

                        case ManualValueType.Text:
                            return manualDateTime.Text;
                    }
                }
            }
            else if (convertType == typeof(ManualDateTime))
            {
                if (value is string)
                {
                    return ManualDateTimeConverter.FromString((string)value, culture, _format, default(TimeSpan?), _localToken);
                }
                else if (value is DateTime)
                {
                    return new ManualDateTime((DateTime)value);
                }
                else if (value == null)
                {
                    return new ManualDateTime();
                }
            }
            else if (convertType == typeof(string))
            {
                if (value is DateTime)
                {
                    // A null format makes DateTime.ToString use its general pattern for the
                    // culture.
                    value = ((DateTime)value).ToString(_format, culture);
                }
                else if (value is ManualDateTime)
                {
                    value = ManualDateTimeConverter.ToString((ManualDateTime)value, _format, culture);
                }
            }

            return value;
        }

        #region IEquatable<ProjectDateTimeConverter> Members

        /// <summary>
        /// Token and wrapped converter are compared by reference, not by value, and the format by
        /// string equality.
        /// </summary>
        public bool Equals(ProjectDateTimeConverter other)
        {
            return other != null && (ReferenceEquals(other._localToken, _localToken) && other._format == _format && ReferenceEquals(other._baseConverter, _baseConverter));
        }

        #endregion

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            this.AdjustDateTime(ref value, false);

            if (_baseConverter != null)
                return _baseConverter.Convert(value, targetType, parameter, culture);

            return this.Convert(value, targetType, parameter, culture);
        }

        /// <summary>
        /// The converted result is shifted to UTC afterwards, so a string left by a failed parse
        /// reaches the source untouched.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (_baseConverter != null)
                value = _baseConverter.ConvertBack(value, targetType, parameter, culture);
            else
                value = this.Convert(value, targetType, parameter, culture);

            this.AdjustDateTime(ref value, true);

            return value;
        }

        #endregion
    }
}
