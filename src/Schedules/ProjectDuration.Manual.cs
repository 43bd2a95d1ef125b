/*
 * Lets a duration cell hold either a parsed ProjectDuration or the raw text the user typed when it
 * could not be parsed. ManualProjectDuration sets at most one of two fields, text or value, and
 * the empty default sets neither. ManualValueHelper derives its Type, with Text taking precedence,
 * and its hash code from those fields. ManualProjectDurationConverter parses strings through
 * FromString, which delegates to ProjectDurationConverter.TryParse and falls back to wrapping the
 * text, and formats back through ToString. The struct is immutable: the internal update methods
 * build new wrappers from ProjectDuration results and return text or empty wrappers unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A type that wraps a <see cref="ProjectDuration"/> value or a string that cannot be converted 
	/// to a ProjectDuration value, so it remains as a string.
	/// </summary>
	[TypeConverter(typeof(ManualProjectDurationConverter))]
	public struct ManualProjectDuration :
		IEquatable<ManualProjectDuration>, IFormattable
	{
		#region Fields
		/// <summary>
		/// Set only by the value constructor; null for text wrappers and for the default instance.
		/// </summary>
		private ProjectDuration? _value;
		/// <summary>
		/// Set only by the text constructor; any non-null text makes Type report Text.
		/// </summary>
		private string _text;
		#endregion //Fields

		#region Constructors
		/// <summary>
		/// Initializes a new ManualProjectDuration at runtime.
		/// </summary>
		/// <param name="text">The text for the ProjectDuration.</param>
		public ManualProjectDuration(string text)
		{
			_value = null;
			_text = text;
		}

		/// <summary>
		/// Initializes a new ManualProjectDuration at runtime.
		/// </summary>
		/// <param name="value">The value of the duration</param>
		public ManualProjectDuration(ProjectDuration value)
		{
			_value = value;
			_text = null;
		} 
		#endregion //Constructors

		#region Methods

		#region Public Methods

		#region Equals



		/// <summary>
		/// Returns whether the specified object is equal to this object
		/// </summary>
		public override bool Equals(object obj)
		{
			// Boxed values of any other type, including a bare ProjectDuration, are never equal to
			// a wrapper.
			if (obj is ManualProjectDuration == false)
				return false;

			ManualProjectDuration other = (ManualProjectDuration)obj;

			return this.Equals(other);
		}
		#endregion //Equals

		#region GetHashCode



		/// <summary>
		/// Returns the hash code for this object
		/// </summary>
		public override int GetHashCode()
		{
			// Text hashes first, then the value, and the empty instance hashes to 0, matching the
			// same fields that Equals compares.
			return ManualValueHelper<ProjectDuration>.GetHashCode(_text, _value);
		}
		#endregion //GetHashCode

		#region ToString



		/// <summary>
		/// Converts the value of the current ManualProjectDuration to its equivalent string representation.
		/// </summary>
		/// <returns>The string representation of the value of this instance.</returns>
		public override string ToString()
		{
			// Invariant culture keeps this output independent of the thread culture; the
			// IFormattable overload gives culture-specific text.
			return ManualProjectDurationConverter.ToString(this, null, CultureInfo.InvariantCulture);
		}
		#endregion //ToString

		#endregion //Public Methods

		#region Internal Methods

		#region ToggleEstimated


		/// <summary>
		/// Text and empty wrappers come back unchanged. A value is replaced, and the
		/// ProjectDuration result becomes a new wrapper through the implicit conversion below.
		/// </summary>
		internal ManualProjectDuration ToggleEstimated()
		{
			if (_value == null)
				return this;

			return _value.Value.ToggleEstimated();
		}
		#endregion //ToggleEstimated	
	
		#region UpdateDuration


		/// <summary>
		/// Only a value-holding wrapper gets the new duration; its format and estimated flag are
		/// kept.
		/// </summary>
		internal ManualProjectDuration UpdateDuration(TimeSpan duration)
		{
			if (_value == null)
				return this;

			return _value.Value.UpdateDuration(duration);
		}
		#endregion //UpdateDuration

		#region UpdateFormat


		/// <summary>
		/// Changes only the display unit; the stored TimeSpan stays the same.
		/// </summary>
		internal ManualProjectDuration UpdateFormat(ProjectDurationFormat format)
		{
			if (_value == null)
				return this;

			return _value.Value.UpdateFormat(format);
		}
		#endregion //UpdateFormat

		#region UpdateValues


		/// <summary>
		/// Sets the format and the estimated flag together in one new value.
		/// </summary>
		internal ManualProjectDuration UpdateValues(ProjectDurationFormat format, bool isEstimated)
		{
			if (_value == null)
				return this;

			return _value.Value.UpdateValues(format, isEstimated);
		}
		#endregion //UpdateValues


		#endregion //Internal Methods

		#endregion //Methods

		#region Operators

		#region Equality

		/// <summary>
		/// Determines whether two <see cref="ManualProjectDuration"/> instances are equal.
		/// </summary>
		/// <param name="d1">A <see cref="ManualProjectDuration"/> instance.</param>
		/// <param name="d2">Another <see cref="ManualProjectDuration"/> instance.</param>
		public static bool operator ==(ManualProjectDuration d1, ManualProjectDuration d2)
		{
			return d1.Equals(d2);
		}

		/// <summary>
		/// Determines whether two <see cref="ManualProjectDuration"/> instances are not equal.
		/// </summary>
		/// <param name="d1">A <see cref="ManualProjectDuration"/> instance.</param>
		/// <param name="d2">Another <see cref="ManualProjectDuration"/> instance.</param>
		public static bool operator !=(ManualProjectDuration d1, ManualProjectDuration d2)
		{
			return !(d1 == d2);
		}
		#endregion //Equality

		#region Cast

		/// <summary>
		/// Converts a <see cref="System.Nullable&lt;ProjectDuration&gt;"/> to a <see cref="ManualProjectDuration"/>.
		/// </summary>
		/// <param name="value">The value being cast.</param>
		public static implicit operator ManualProjectDuration(ProjectDuration? value)
		{
			// A null nullable maps to the empty wrapper, so an unset value never turns into a text
			// wrapper.
			if (value == null)
				return new ManualProjectDuration();

			return new ManualProjectDuration(value.Value);
		} 

		/// <summary>
		/// Converts a <see cref="ManualProjectDuration"/> to a <see cref="System.Nullable&lt;ProjectDuration&gt;"/>.
		/// </summary>
		/// <param name="value">The value being cast.</param>
		public static explicit operator ProjectDuration?(ManualProjectDuration value)
		{
			// A text wrapper also yields null, so this cast discards any entered text.
			return value.Value;
		}
		#endregion //Cast
		
		#endregion //Operators

		#region Properties

		#region Public

		#region IsEstimated

		/// <summary>
		/// Indicates whether the value of the duration is an estimated value.
		/// </summary>
		public bool IsEstimated
		{
			get
			{
				if (_value != null)
					return _value.Value.IsEstimated;

				// Text and empty wrappers are never estimated.
				return false;
			}
		} 
		#endregion //IsEstimated

		#region Text




		/// <summary>
		/// Wrapped string value.
		/// </summary>
		/// <value>The string value that was wrapped.</value>
		public string Text
		{
			get { return _text; }
		}
		#endregion //Text

		#region Type




		/// <summary>
		/// Gets original datatype of the wrapped value
		/// </summary>
		/// <remarks>
		/// Since this object is immutable, this value will never change
		/// </remarks>
		public ManualValueType Type
		{
			// Computed on each call from the two fields, with text winning whenever it is set.
			get { return ManualValueHelper<ProjectDuration>.GetType(_text, _value); }
		}
		#endregion //Type

		#region Value


		/// <summary>
		/// Gets the value.
		/// </summary>
		public ProjectDuration? Value
		{
			get
			{
				return _value;
			}
		}
		#endregion //Value

		#endregion //Public

		#region Internal

		#region InternalDuration

		/// <summary>
		/// Unwraps the stored TimeSpan, or gives null for text and empty wrappers, so callers need
		/// not test Type first.
		/// </summary>
		internal TimeSpan? Duration
		{
			get
			{
				var value = _value;

				if (value != null)
					return value.Value.Duration;

				return null;
			}
		} 
		#endregion //InternalDuration	

		#endregion //Internal

		#endregion //Properties

		#region IEquatable<ManualProjectDuration> Members

		/// <summary>
		/// Returns whether this object is equal to the parameter specified object
		/// </summary>
		public bool Equals(ManualProjectDuration other)
		{
			// The lifted == on ProjectDuration? is true when both are null or both hold equal
			// values. ProjectDuration equality includes format and the estimated flag, so 2
			// estimated days and 2 plain days differ.
			return other._text == this._text &&  other._value == this._value;
		}
		#endregion //IEquatable<ManualProjectDuration> Members

		#region IFormattable Members

		/// <summary>
		/// Converts the value of the current <see cref="ManualProjectDuration"/> to its equivalent string representation.
		/// </summary>
		/// <param name="format" />
		/// <param name="formatProvider" />
		/// <returns>The string representation of the value of this instance.</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return ManualProjectDurationConverter.ToString(this, format, formatProvider);
		}

		#endregion //IFormattable Members
	}

	/// <summary>
	/// A <see cref="TypeConverter"/> that converts between a string and a <see cref="ManualProjectDuration"/>.
	/// </summary>
	public class ManualProjectDurationConverter : TypeConverter
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="ManualProjectDurationConverter"/>
		/// </summary>
		public ManualProjectDurationConverter()
		{
		}

		#endregion //Constructors

		#region Overridden Methods

		#region CanConvertFrom



		/// <summary>
		/// Determines if conversion from the specified type is supported
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			// Other source types are accepted when ProjectDurationConverter accepts them, and
			// ConvertFrom forwards them there.
			return ValueTypeConverter.CanConvertFrom(context, sourceType);
		}
		#endregion //CanConvertFrom

		#region ConvertFrom



		/// <summary>
		/// Converts a string to a <see cref="ManualProjectDuration"/>
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// don't convert back from our own type
			if (value is ManualProjectDuration)
				return value;

			if (value == null)
				return new ManualProjectDuration();

			string strValue = value as string;

			if (strValue != null)
			{
				// Parses with the default minutes per day, minutes per week and days per month.
				return FromString(strValue, culture);
			}
				
			// The inner converter's result is unboxed as ProjectDuration, so it must return a
			// ProjectDuration for the cast to succeed.
			object duration = ValueTypeConverter.ConvertFrom(context, culture, value);

			return new ManualProjectDuration((ProjectDuration)duration);
		}
		#endregion //ConvertFrom

		#region CanConvertTo



		/// <summary>
		/// Determines if the value of the current instance can be converted to the specified type.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			
			// Plain and nullable ProjectDuration destinations are both supported and handled alike
			// in ConvertTo.
			if (destinationType == typeof(ProjectDuration))
				return true;
			
			if (destinationType == typeof(ProjectDuration?))
				return true;

			return base.CanConvertTo(context, destinationType);
		}
		#endregion //CanConvertTo

		#region ConvertTo



		/// <summary>
		/// Converts the specified value to the specified type.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			CoreUtilities.ValidateNotNull(value, "value");
			CoreUtilities.ValidateNotNull(destinationType, "destinationType");

			if (!(value is ManualProjectDuration))
				throw new NotSupportedException();

			ManualProjectDuration manualValue = (ManualProjectDuration)value;

			if (destinationType == typeof(string))
			{
				return ToString(manualValue, null, culture);
			}

			if (destinationType == typeof(ProjectDuration) ||
				destinationType == typeof(ProjectDuration?))
			{
				// Returns the nullable Value, so a text or empty wrapper gives null even when a
				// plain ProjectDuration was requested.
				return manualValue.Value;
			}
			
			return base.ConvertTo(context, culture, value, destinationType);
		} 

		#endregion //ConvertTo

		#endregion //Overridden Methods

		#region Internal Methods

		#region FromString

		/// <summary>
		/// Empty text gives the default wrapper, parsed text gives a value wrapper, and anything
		/// else gives a text wrapper holding the input. A null string ends up with both fields
		/// null, so its Type is Null, just like the default. The calendar settings,
		/// numericOnlyFormat and storeNumericOnlyUnitAsNullFormat are passed to TryParse unchanged.
		/// </summary>
		internal static ManualProjectDuration FromString(string strValue, CultureInfo cultureInfo, 
			int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, 
			int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyFormat = ProjectDurationFormat.Days, 
			bool storeNumericOnlyUnitAsNullFormat = false)
		{
			if (null != strValue) 
			{
				if (0 == strValue.Length)
					return default(ManualProjectDuration);

				ProjectDuration result;

				if (ProjectDurationConverter.TryParse(strValue, cultureInfo, out result,
					minutesPerDay, minutesPerWeek, daysPerMonth, numericOnlyFormat, storeNumericOnlyUnitAsNullFormat))
					return new ManualProjectDuration(result);
					
				// otherwise, treat it as "invalid" and it's just wrapped as a string
			}

			return new ManualProjectDuration(strValue);
		}
		#endregion //FromString

		#region ToString

		internal static string ToString(ManualProjectDuration duration, string format, IFormatProvider formatProvider,
			int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, 
			int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyFormat = ProjectDurationFormat.Days)
		{
			// Text comes back exactly as entered and the empty wrapper as an empty string. Only a
			// value-holding wrapper reaches ProjectDurationConverter.ToString, together with the
			// calendar settings.
			switch (duration.Type)
			{
				case ManualValueType.Text:
					return duration.Text;

				case ManualValueType.Null:
					return string.Empty;
			}
				
			return ProjectDurationConverter.ToString(duration.Value.Value, format, formatProvider, 
				minutesPerDay, minutesPerWeek, daysPerMonth, numericOnlyFormat);
		}
		#endregion //ToString

		#endregion //Internal Methods

		#region Member Variables

		/// <summary>
		/// One shared instance handles every non-string source type for all
		/// ManualProjectDurationConverter objects.
		/// </summary>
		private static readonly ProjectDurationConverter ValueTypeConverter = new ProjectDurationConverter();
		#endregion //Member Variables
	}
	
	/// <summary>
	/// Classifies a text-or-value pair and hashes it consistently with that classification. Text is
	/// checked first, so a pair with text "abc" and any value counts as Text and hashes like "abc".
	/// </summary>
	class ManualValueHelper<T> where T : struct
	{
		public static ManualValueType GetType(string text, T? value)
		{
			if (text != null)
				return ManualValueType.Text;

			if (value != null)
				return ManualValueType.Value;

			return ManualValueType.Null;
		}

		public static int GetHashCode(string text, T? value)
		{
			if (text != null)
				return text.GetHashCode();

			if (value != null)
				return value.GetHashCode();

			return 0;
		}
	}
}
