// The value behind a task's manual start and finish: a date, or the text typed when it was not a date.
// Written from its callers in src/, after its sibling ManualProjectDuration.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A type that wraps a <see cref="DateTime"/> value or a string that cannot be converted 
	/// to a DateTime value, so it remains as a string.
	/// </summary>
	[TypeConverter(typeof(ManualDateTimeConverter))]
	public struct ManualDateTime :
		IEquatable<ManualDateTime>, IFormattable
	{
		#region Fields
		// at most one of the two is set; neither in the empty default
		private DateTime? _value;
		private string _text;
		#endregion //Fields

		#region Constructors
		/// <summary>
		/// Initializes a new ManualDateTime that holds text.
		/// </summary>
		/// <param name="text">The text of the date.</param>
		public ManualDateTime(string text)
		{
			_value = null;
			_text = text;
		}

		/// <summary>
		/// Initializes a new ManualDateTime that holds a date.
		/// </summary>
		/// <param name="value">The date.</param>
		public ManualDateTime(DateTime value)
		{
			_value = value;
			_text = null;
		}
		#endregion //Constructors

		#region Methods

		/// <summary>
		/// Returns whether the specified object is equal to this object
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is ManualDateTime && this.Equals((ManualDateTime)obj);
		}

		/// <summary>
		/// Returns whether this object is equal to the specified object
		/// </summary>
		public bool Equals(ManualDateTime other)
		{
			return other._text == _text && other._value == _value;
		}

		/// <summary>
		/// Returns the hash code for this object
		/// </summary>
		public override int GetHashCode()
		{
			return ManualValueHelper<DateTime>.GetHashCode(_text, _value);
		}

		/// <summary>
		/// Converts the value of the current ManualDateTime to its equivalent string representation.
		/// </summary>
		public override string ToString()
		{
			return ManualDateTimeConverter.ToString(this, null, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts the value of the current ManualDateTime to its equivalent string representation.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return ManualDateTimeConverter.ToString(this, format, formatProvider);
		}

		#endregion //Methods

		#region Operators

		/// <summary>
		/// Determines whether two <see cref="ManualDateTime"/> instances are equal.
		/// </summary>
		public static bool operator ==(ManualDateTime d1, ManualDateTime d2)
		{
			return d1.Equals(d2);
		}

		/// <summary>
		/// Determines whether two <see cref="ManualDateTime"/> instances are not equal.
		/// </summary>
		public static bool operator !=(ManualDateTime d1, ManualDateTime d2)
		{
			return !d1.Equals(d2);
		}

		/// <summary>
		/// Converts a nullable <see cref="DateTime"/> to a <see cref="ManualDateTime"/>; null gives the empty value.
		/// </summary>
		public static implicit operator ManualDateTime(DateTime? value)
		{
			return value == null ? new ManualDateTime() : new ManualDateTime(value.Value);
		}

		/// <summary>
		/// Converts a <see cref="ManualDateTime"/> to a nullable <see cref="DateTime"/>; text gives null.
		/// </summary>
		public static explicit operator DateTime?(ManualDateTime value)
		{
			return value._value;
		}

		#endregion //Operators

		#region Properties

		/// <summary>
		/// Gets the wrapped text, or null when the instance holds a date or nothing.
		/// </summary>
		public string Text
		{
			get { return _text; }
		}

		/// <summary>
		/// Gets what the instance holds: text, a date or nothing.
		/// </summary>
		public ManualValueType Type
		{
			get { return ManualValueHelper<DateTime>.GetType(_text, _value); }
		}

		/// <summary>
		/// Gets the date, or null when the instance holds text or nothing.
		/// </summary>
		public DateTime? Value
		{
			get { return _value; }
		}

		#endregion //Properties
	}
}
