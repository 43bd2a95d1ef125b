/*
 * Represents a task or assignment duration as a TimeSpan, plus the unit it is shown in and an
 * estimated flag. FromFormatUnits turns a count in some unit into minutes through CalculateMinutes
 * and stores the result as a TimeSpan. ToFormatUnits divides it back out for display, so both must
 * use the same minutes per day, minutes per week and days per month to round-trip. Work units such
 * as Days, Weeks and Months scale by those settings, while the Elapsed units use fixed 24-hour
 * days, 7-day weeks and 30-day months. Instances are immutable; the Update methods return copies,
 * or the same value when nothing changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Infragistics.Controls.Schedules
{
	#region ProjectDuration
	/// <summary>
	/// A value type the represent the duration of a task or resource assignment.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// The <see cref="ProjectDuration"/> structure is used to store the length of time of a <see cref="Task"/> or a
	/// <see cref="ResourceAssignment"/>.  A structure wrapping a <see cref="TimeSpan"/> value was used to store durations
	/// since they may have a different format from <see cref="TimeSpan"/> instances.
	/// </para>
	/// </remarks>
	/// <seealso cref="ProjectDurationFormat"/>
	/// <seealso cref="Task.Duration"/>
	/// <seealso cref="Task.RemainingDuration"/>
	/// <seealso cref="ResourceAssignment.Units"/>
	[TypeConverter(typeof(ProjectDurationConverter))]
	public struct ProjectDuration :
		IEquatable<ProjectDuration>, IFormattable
	{
		#region Constructor

			/// <summary>
			/// Initializes a new <see cref="ProjectDuration"/>
			/// </summary>
			/// <param name="duration">The <see cref="Duration"/></param>
			/// <param name="unitType">The <see cref="ProjectDurationFormat"/></param>
			/// <param name="isEstimated">Indicates whether the value is an <see cref="IsEstimated">estimated value</see></param>
			/// <remarks>
			/// <para class="remarks"><b>Remarks</b>
			/// ProjectDuration provides a struct that allows you to control what <see cref="Format"/> is used to display 
			/// a time in association with a <see cref="TimeSpan"/>.
			/// </para>
			/// </remarks>
			/// <seealso cref="Duration"/>
			/// <seealso cref="Format"/>
			/// <seealso cref="IsEstimated"/>
			public ProjectDuration(TimeSpan duration, ProjectDurationFormat unitType, bool isEstimated = false)
			{
				// No validation is done: any TimeSpan, including a negative one, and any enum
				// value are stored as given.
				_duration = duration;
				_format = unitType;
				_isEstimated = isEstimated;
			}
		#endregion //Constructor

		#region Fields
		/// <summary>
		/// A custom numeric format that prints at most two decimal places and drops trailing zeros,
		/// so 2.50 prints as 2.5.
		/// </summary>
		internal const string DefaultStringFormat = "0.##";
		internal const bool DefaultStoreNumericOnlyAsNull = false;

		internal const bool DefaultIsEstimated = false;

		// according to MSDN: "the default number of duration units featured in a day is 480 minutes"
		internal const int DefaultMinutesPerDay = 8 * 60;

		// according to MSDN: "the default number of duration units featured in a week is 2400 minutes"
		internal const int DefaultMinutesPerWeek = 5 * DefaultMinutesPerDay;

		/// <summary>
		/// With the other defaults, one work month is 20 × 480 = 9,600 minutes, or 160 hours.
		/// </summary>
		internal const int DefaultDaysPerMonth = 20;

		// according to MSDN: "When an ambiguous numeric value, such as 2 , is entered, it is understood as the 
		// amount of duration units in a default time period. This default time period is measured in days 
		// by default"
		internal const ProjectDurationFormat NumericOnlyFormat = ProjectDurationFormat.Days;
		#endregion //Fields

		#region Private/Internal Constants
		private const double SecondsPerMinute = 60.0;

		private const double MinutesPerHour = 60.0;
		/// <summary>
		/// Elapsed units count real time regardless of the working settings: a day is 1,440
		/// minutes, a week 10,080 and a month 43,200.
		/// </summary>
		private const double MinutesPerElapsedDay = 24 * 60;
		private const double MinutesPerElapsedWeek = 7 * MinutesPerElapsedDay;
		private const double MinutesPerElapsedMonth = 30 * MinutesPerElapsedDay;

		/// <summary>
		/// Percent counts scale by 0.1 minute per unit. 50 percent converts to 5 minutes, and
		/// ToFormatUnits divides by the same factor to give 50 back.
		/// </summary>
		private const double PercentScaleFactor = 0.1;
		#endregion //Private/Internal Constants

		#region Methods

			#region Public

				#region Equals

		/// <summary>
		/// Compares this instance ProjectDuration instance to the specified ProjectDuration to determine if they are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is ProjectDuration && this.Equals((ProjectDuration)obj);
		}
				#endregion //Equals

				#region GetHashCode

		/// <summary>
		/// Returns the hash code for this ProjectDuration instance.
		/// </summary>
		public override int GetHashCode()
		{
			// The estimated flag is left out, so values that differ only in that flag share a hash
			// code. Equals still tells them apart, which keeps the two consistent.
			return _format.GetHashCode() | (_duration.GetHashCode());
		}
				#endregion //GetHashCode

				#region ToString

		/// <summary>
		/// Converts the value of the current <see cref="ProjectDuration"/> to its equivalent string representation.
		/// </summary>
		/// <returns>The <see cref="String"/> representation of the value of this instance.</returns>
		public override string ToString()
		{
			// Invariant culture keeps this output the same on every machine; the IFormattable
			// overload accepts a provider.
			return ProjectDurationConverter.ToString(this, null, CultureInfo.InvariantCulture);
		}
				#endregion //ToString

			#endregion //Public
		
			#region Private/Internal
				#region CalculateMinutes


		/// <summary>
		/// Converts a count in the given unit to minutes. NaN or a negative setting throws
		/// ArgumentException. Zero settings are allowed and make work units give 0 minutes. With
		/// the defaults, 2 Days gives 2 × 480 = 960 minutes, 2 ElapsedDays gives 2,880 and 1 Weeks
		/// gives 2,400. The Null format treats the count as minutes already, and an unknown format
		/// gives 0.
		/// </summary>
		internal static double CalculateMinutes(double unitCount, ProjectDurationFormat format, int minutesPerDay, int minutesPerWeek, int daysPerMonth)
		{
			// note, both the number of minutes per day and number of minutes per week can be 
			// changed, the user could theoretically set them to conflicting values

			if (double.IsNaN(unitCount))
				throw new ArgumentException();

			if (minutesPerDay < 0 || minutesPerWeek < 0 || daysPerMonth < 0)
				throw new ArgumentException();
			

			switch (format)
			{
				case ProjectDurationFormat.Null:
					return unitCount;

				case ProjectDurationFormat.Seconds:
				case ProjectDurationFormat.ElapsedSeconds:
					return unitCount / SecondsPerMinute;

				case ProjectDurationFormat.Minutes:
				case ProjectDurationFormat.ElapsedMinutes:
					// factor of 1
					return unitCount;

				case ProjectDurationFormat.Hours:
				case ProjectDurationFormat.ElapsedHours:
					return unitCount * MinutesPerHour;

				case ProjectDurationFormat.Days:
					return unitCount * minutesPerDay;

				case ProjectDurationFormat.ElapsedDays:
					return unitCount * MinutesPerElapsedDay;

				case ProjectDurationFormat.Weeks:
					return unitCount * minutesPerWeek;

				case ProjectDurationFormat.ElapsedWeeks:
					return unitCount * MinutesPerElapsedWeek;

				case ProjectDurationFormat.Months:
					return unitCount * daysPerMonth * minutesPerDay;

				case ProjectDurationFormat.ElapsedMonths:
					return unitCount * MinutesPerElapsedMonth;

				case ProjectDurationFormat.Percent:
				case ProjectDurationFormat.ElapsedPercent:
					return unitCount * PercentScaleFactor;
			}

			// this is an invalid format, or a direct cast to the enum 
			return 0;
		}
				#endregion //CalculateMinutes

				#region Create


		/// <summary>
		/// Lets a nullable TimeSpan pass through without a null check at the caller: null stays
		/// null.
		/// </summary>
		internal static ProjectDuration? Create(TimeSpan? duration, ProjectDurationFormat format, bool estimated)
		{
			if (duration == null)
				return null;

			return new ProjectDuration(duration.Value, format, estimated);
		}
				#endregion //Create

				#region FromFormatUnits

		/// <summary>
		/// Returns a new ProjectDuration instance from a measure of the duration of an item and a specified format unit
		/// </summary>
		/// <param name="count">A measure of the duration of an item</param>
		/// <param name="format">The specified duration format</param>
		/// <param name="isEstimated">Whether this duration is estimated</param>
		/// <param name="minutesPerDay">The number of minutes in a work day</param>
		/// <param name="minutesPerWeek">The number of minutes in a work week</param>
		/// <param name="daysPerMonth">The number of days in a month</param>
		/// <returns>A new <see cref="ProjectDuration"/> instance based on the parameters provided</returns>
		/// <remarks>
		/// <para class="note"><b>Note: </b>The minutesPerDay, minutesPerWeek, and daysPerMonth parameters only apply to work-based (e.g. non-elapsed) format units. All durations
		/// must be stored in minutes, however, so conversions must occur based on the setting of the configured DisplayProject's <see cref="BaseProject.MinutesPerDay"/> and <see cref="BaseProject.MinutesPerWeek"/>.
		/// </para>
		/// </remarks>
		/// <exception cref="ArgumentException">The duration-related parameter(s) are invalid.</exception>
		public static ProjectDuration FromFormatUnits(double count, ProjectDurationFormat format, bool isEstimated = ProjectDuration.DefaultIsEstimated, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay,
			int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth)
		{
			// convert from the format to the # of minutes
			double minutes = CalculateMinutes(count, format, minutesPerDay, minutesPerWeek, daysPerMonth);

			// convert to a timespan and return
			TimeSpan duration = TimeSpan.FromMinutes(minutes);

			// The format passed in is kept alongside the converted minutes, so 1.5 Days becomes
			// 720 minutes that are still shown as days. TimeSpan.FromMinutes throws
			// OverflowException for counts beyond the TimeSpan range.
			return new ProjectDuration(duration, format, isEstimated);
		}
				#endregion //FromFormatUnits

				#region ToString

		/// <summary>
		/// Converts the value of the current ProjectDuration to its equivalent string representation.
		/// </summary>
		/// <returns>The string representation of the value of this instance.</returns>
		/// <param name="format">
		/// A format string. For information about how formatted strings are used and additional considerations, see <see cref="ProjectDurationFormat"/>.
		/// </param>
		/// <param name="formatProvider">
		/// An object that can supply IFormatProviderFormat array or objects that customize the formatting of the return value. For information about how formatted strings are used and additional considerations, see Formatting Types.
		/// </param>
		/// <returns>The string representation of the value of this instance.</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return ProjectDurationConverter.ToString(this, format, formatProvider);
		}
		#endregion //ToString

				#region ToFormatUnits

		/// <summary>
		/// Inverse of CalculateMinutes with the same unit factors. With 480 minutes per day, 960
		/// minutes is 2 in Days, 0.4 in Weeks and 16 in Hours. Unknown formats give 0.
		/// </summary>
		internal static double ToFormatUnits(TimeSpan duration, ProjectDurationFormat format, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, 
			int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth)
		{
			// the duration is always stored internally in minutes
			double minutes = duration.TotalMinutes;

			switch(format)
			{
				case ProjectDurationFormat.Null:
					// just a double (count of a generic unit), no conversion necessary
					return minutes;

				case ProjectDurationFormat.Seconds:
				case ProjectDurationFormat.ElapsedSeconds:

					// there are 60 seconds in a minute
					return minutes * SecondsPerMinute;
				
				case ProjectDurationFormat.Minutes:
				case ProjectDurationFormat.ElapsedMinutes:

					// factor = 1
					return minutes;

				case ProjectDurationFormat.Hours:
				case ProjectDurationFormat.ElapsedHours:

					// there are 60 minutes in an hour
					return minutes / MinutesPerHour;

				case ProjectDurationFormat.Days:

					// number of minutes per day are user defined
					return minutes / minutesPerDay;
				case ProjectDurationFormat.ElapsedDays:
					return minutes / MinutesPerElapsedDay;

				case ProjectDurationFormat.Weeks:
					return minutes / minutesPerWeek;
				
				case ProjectDurationFormat.ElapsedWeeks:
					return minutes / MinutesPerElapsedWeek;

				case ProjectDurationFormat.Months:
					// A work month is daysPerMonth work days, so the divisor is their product:
					// 9,600 minutes with the defaults.
					return minutes / (daysPerMonth * minutesPerDay);

				case ProjectDurationFormat.ElapsedMonths:
					return minutes / MinutesPerElapsedMonth;
				
				case ProjectDurationFormat.Percent:
				case ProjectDurationFormat.ElapsedPercent:
					return minutes / PercentScaleFactor;
			}

			return 0;
		}
				#endregion //ToFormatUnits

				#region ToggleEstimated


		/// <summary>
		/// Always produces a new value with the flag flipped; the duration and format are kept.
		/// </summary>
		internal ProjectDuration ToggleEstimated()
		{
			return new ProjectDuration(this.Duration, this.Format, !this.IsEstimated);
		}
				#endregion //ToggleEstimated

				#region UpdateDuration


		internal ProjectDuration UpdateDuration(TimeSpan duration)
		{
			// Returning this when nothing changes gives back an equal value without building a new
			// one; the same applies in the methods below.
			if (this.Duration == duration)
				return this;

			return new ProjectDuration(duration, this.Format, this.IsEstimated);
		}
				#endregion //UpdateDuration	
	
				#region UpdateEstimated


		internal ProjectDuration UpdateEstimated(bool isEstimated)
		{
			if (this.IsEstimated == isEstimated)
				return this;

			return new ProjectDuration(this.Duration, this.Format, isEstimated);
		}
				#endregion //UpdateEstimated

				#region UpdateFormat


		internal ProjectDuration UpdateFormat(ProjectDurationFormat format)
		{
			if (this.Format == format)
				return this;

			return new ProjectDuration(this.Duration, format, this.IsEstimated);
		} 
				#endregion //UpdateFormat

				#region UpdateValues


		internal ProjectDuration UpdateValues(ProjectDurationFormat format, bool isEstimated)
		{
			// Both the format and the flag must already match for the value to come back
			// unchanged.
			if (this.IsEstimated == isEstimated && this.Format == format)
				return this;

			return new ProjectDuration(this.Duration, format, isEstimated);
		}
				#endregion //UpdateValues
			#endregion //Private/Internal

		#endregion //Methods

		#region Operators

			#region Equality

		/// <summary>
		/// Indicates whether the specified ProjectDuration instances are equal.
		/// </summary>
		public static bool operator ==(ProjectDuration d1, ProjectDuration d2)
		{
			return d1.Equals(d2);
		}

		/// <summary>
		/// Indicates whether the specified ProjectDuration instances are unequal.
		/// </summary>
		public static bool operator !=(ProjectDuration d1, ProjectDuration d2)
		{
			return !(d1 == d2);
		}
			#endregion //Equality

			#region Cast
		/// <summary>
		/// Converts a ProjectDuration to a TimeSpan.
		/// </summary>
		public static explicit operator TimeSpan(ProjectDuration value)
		{
			// Drops the format and the estimated flag, leaving only the stored TimeSpan.
			return value._duration;
		} 
			#endregion //Cast

		#endregion //Operators

		#region Properties

			#region Public

				#region IsEstimated

		/// <summary>
		/// Gets whether the specified ProjectDuration value is estimated.
		/// </summary>
		public bool IsEstimated
		{
			get { return _isEstimated; }
		}
				#endregion //IsEstimated

				#region Format

		/// <summary>
		/// Gets the unit of the ProjectDuration value.
		/// </summary>
		public ProjectDurationFormat Format
		{
			get { return _format; }
		}
				#endregion //Format

				#region Duration

		/// <summary>
		/// Gets the base duration of the ProjectDuration value.
		/// </summary>
		/// <remarks>
		/// The base duration is stored a <see cref="TimeSpan"/>.
		/// </remarks>
		public TimeSpan Duration
		{
			get { return _duration; }
		}
				#endregion //Duration

			#endregion //Public

			#region Internal
				#region IsEmpty
		internal bool IsEmpty
		{
			// The estimated flag is ignored, so both Null and NullEstimated count as empty.
			get { return _duration == TimeSpan.Zero && _format == ProjectDurationFormat.Null; }
		}
				#endregion //IsEmpty

			#endregion //Internal

			
		#endregion //Properties

		#region Private Members
		/// <summary>
		/// The single stored amount. Format only chooses how it is converted for display, and
		/// ToFormatUnits reads it through TotalMinutes.
		/// </summary>
		private TimeSpan _duration;
		private ProjectDurationFormat _format;

		// Record whether the value is an estimated value.
		//
		private bool _isEstimated;
		#endregion //Private Members

		#region Internal Members

		#region Null
		internal static ProjectDuration Null
		{
			// Zero units in the Null format give a zero TimeSpan, which is what IsEmpty checks
			// for.
			get { return ProjectDuration.FromFormatUnits(0.0, ProjectDurationFormat.Null); }
		}
		#endregion //Null

		#region NullEstimated


		internal static ProjectDuration NullEstimated
		{
			// Same as Null but with the estimated flag set; IsEmpty still reports it as empty.
			get { return ProjectDuration.FromFormatUnits(0.0, ProjectDurationFormat.Null, true); }
		}
		#endregion //NullEstimated

		#endregion //Internal Members
	
		#region IEquatable<ProjectDuration> Members

		/// <summary>
		/// Returns whether this object is equal to the specified ProjectDuration
		/// </summary>
		/// <param name="other">The ProjectDuration to check against</param>
		public bool Equals(ProjectDuration other)
		{
			// All three fields must match. 2 estimated days differs from 2 plain days, and 480
			// minutes shown as Days differs from the same 480 minutes shown as Hours.
			return this._format == other._format &&
				   this._duration == other._duration &&
				   this._isEstimated == other._isEstimated;
		}
		#endregion //IEquatable<ProjectDuration> Members
	}
	#endregion //ProjectDuration	
}
