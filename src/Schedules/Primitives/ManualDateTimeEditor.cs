using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A SpinEditor that represents a ManualDateTime with a nullable DateTime value.
	/// </summary>
	[TemplatePart(Name = CalendarPart, Type = typeof(XamCalendar))]
	public class ManualDateTimeEditor : SpinEditorWithDropDown<ManualDateTime>
	{
		#region Constants

		private const string CalendarPart = "Calendar";

		#endregion // Constants

		#region Static Constructor

		static ManualDateTimeEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ManualDateTimeEditor), new FrameworkPropertyMetadata(typeof(ManualDateTimeEditor)));
		}

		#endregion // Static Constructor

		#region Nested Types

		private class ManualDateToDateTimeTimeConverter : IValueConverter
		{
			#region Private Members

			ManualDateTimeEditor _owner;

			#endregion // Private Members

			#region Constructors
			internal ManualDateToDateTimeTimeConverter(ManualDateTimeEditor owner)
			{
				_owner = owner;
			}
			#endregion Constructors

			#region IValueConverter Members

			object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value == null)
					return null;

				if (value is ManualDateTime)
					return ((ManualDateTime)value).Value;

				return System.Windows.DependencyProperty.UnsetValue;
			}

			object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value == null)
					return _owner.ConvertFromText(_owner.ConvertToText(new ManualDateTime()));

				if (value is DateTime)
				{
					DateTime date = (DateTime)value;
					if (_owner.DefaultTimeOfDay != null)
						date = date.Add(_owner.DefaultTimeOfDay.Value);

					return _owner.ConvertFromText(_owner.ConvertToText(new ManualDateTime(date)));
				}

				return System.Windows.DependencyProperty.UnsetValue;
			}

			#endregion // IValueConverter Members
		}

		#endregion // Nested Types

		#region Overrides

		#region CompareValues

		/// <summary>
		/// Compares two values. 
		/// </summary>
		/// <remarks> 
		/// <p class="body">If value1 is less than value2, -1 is returned. If value1 equals value2, 0 is returned. 
		/// If value1 is greater than value2, 1 is returned.</p> 
		/// </remarks>
		/// <param name="value1">value to compare</param>
		/// <param name="value2">value to compare to</param>
		/// <returns></returns>
		protected override int CompareValues(ManualDateTime value1, ManualDateTime value2)
		{
			return System.Collections.Generic.Comparer<DateTime?>.Default.Compare(value1.Value, value2.Value);
		}

		#endregion // CompareValues

		#region ConvertFromText

		/// <summary>
		/// Converts the text returned from the when the user edits the text in the editor
		/// </summary>
		/// <param name="text">The text to convert</param>
		/// <returns>A SpinValueBase object</returns>
		protected override ManualDateTime ConvertFromText(string text)
		{
			var type = ManualDateTimeConverter.FromString(text, CultureInfo.CurrentCulture, this.StringFormat, this.DefaultTimeOfDay, this.LocalTimeZoneToken);
			if (type.Type == ManualValueType.Value)
			{
				if (this.TreatStringOutsideMinMaxAsText)
				{
					if (this.CompareValues(type, this.Minimum) < 0 || this.CompareValues(type, this.Maximum) > 0)
					{
						type = new ManualDateTime(text);
						return type;
					}
				}

				if (this.ConvertValueToLocal)
				{
					var tz = this.LocalTimeZoneToken;
					var value = type.Value.Value;
					if(null != tz)
						type = tz.ConvertToUtc(value);
					else
						type = value.ToUniversalTime();
				}
			}

			return type;
		}
		#endregion // ConvertFromText

		#region ConvertToText

		/// <summary>
		/// Converts the value to a text representation
		/// </summary>
		/// <param name="value">The value to convert</param>
		/// <returns>The text representation of the object</returns>
		protected override string ConvertToText(ManualDateTime value)
		{
			if (this.ConvertValueToLocal && value.Type == ManualValueType.Value)
			{
				var tz = this.LocalTimeZoneToken;
				var dateTime = value.Value.Value;
				if (null != tz)
					value = tz.ConvertFromUtc(dateTime);
				else
					value = dateTime.ToLocalTime();
			}

			return ManualDateTimeConverter.ToString(value, this.StringFormat, CultureInfo.CurrentCulture);
		}

		#endregion // ConvertToText

		#region GetDefaultNullSpinValue

		internal override ManualDateTime GetDefaultNullSpinValue()
		{
			DateTime value = DateTime.Today;
			if( null != DefaultTimeOfDay )
				value = value.Add( DefaultTimeOfDay.Value );

			return new ManualDateTime( value );
		}

		#endregion // GetDefault NullValue

		#region IsNullValue

		internal override bool IsNullValue(ManualDateTime value)
		{
			return value.Type != ManualValueType.Value;
		}

		#endregion Is NullValue

		#region OnApplyTemplate

		/// <summary>
		/// Called when the value of the Template property changes.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Windows.DependencyProperty.UnsetValue")]
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (this._calendar != null)
			{
				this._calendar.SelectionCommitted -= new EventHandler(this.OnSelectionCommitted);
				this._calendar.SelectedDatesChanged -= new EventHandler<SelectedDatesChangedEventArgs>(OnCalendarSelectedDatesChanged);
			}

			this._calendar = this.GetTemplateChild(CalendarPart) as XamCalendar;

			if (this._calendar != null)
			{
				this.InitializeSelectedDate(this.Value.Value);
				
				this._calendar.SelectionCommitted += new EventHandler(this.OnSelectionCommitted);
				this._calendar.SelectedDatesChanged += new EventHandler<SelectedDatesChangedEventArgs>(OnCalendarSelectedDatesChanged);
			}
		}

		#endregion // OnApplyTemplate

		#region OnGotFocus

		/// <summary>
		/// Responds to GotFocus events.
		/// </summary>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);

			if (this.IsDropDownOpen && null != this._calendar)
				this._calendar.Focus();
		}
		#endregion // OnGotFocus

		#region OnIsKeyboardFocusWithinChanged

		/// <summary>
		/// Responds to IsKeyboardFocusWithinChanged events.
		/// </summary>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);

			if (this.IsDropDownOpen && null != this._calendar)
				this._calendar.Focus();
		}
		#endregion // OnIsKeyboardFocusWithinChanged

		#region OnPopupOpened

		/// <summary>
		/// Called when the drop down popup is opened.
		/// </summary>
		protected override void OnPopupOpened()
		{
			base.OnPopupOpened();

			this.EnsureFocusInCalendar();

			if (null != this._calendar && this._calendar.SelectedDate.HasValue)
				this._calendar.ActiveDate = this._calendar.SelectedDate;
		}
		#endregion // OnPopupOpened

		#region OnValueChanged

		/// <summary>
		/// Called when the <see cref="SpinValueBase.Value"/> property has changed
		/// </summary>
		/// <param name="oldValue">The old value</param>
		/// <param name="newValue">The new value</param>
		protected override void OnValueChanged(ManualDateTime oldValue, ManualDateTime newValue)
		{
			RoutedPropertyChangedEventHandler<ManualDateTime> handler = this.ValueChanged;
			if (handler != null)
				handler(this, new RoutedPropertyChangedEventArgs<ManualDateTime>(oldValue, newValue));

			this.InitializeSelectedDate(this.Value.Value);
		}
		#endregion // OnValueChanged

		#region SpinValue

		/// <summary>
		/// Spins the value up or down.
		/// </summary>
		/// <param name="value">The value to spin</param>
		/// <param name="up">A boolean that indicates whether or not the value is being spun up or down</param>
		/// <returns>The spun value</returns>
		protected override ManualDateTime SpinValue(ManualDateTime value, bool up)
		{
			switch (value.Type)
			{
				case ManualValueType.Null:
				{
					return this.NullSpinValue;
				}
				case ManualValueType.Text:
				{
					value = this.NullSpinValue;
					if (value.Type == ManualValueType.Null)
						value = up ? GetMinimum(value) : GetMaximum(value);
					return value;
				}
			}

			DateTime? date = value.Value;
			TimeSpan small = this.SmallChange;
			var newDateTime = up ? date.Value.Add(small) : date.Value.Subtract(small);
			return new ManualDateTime(newDateTime);
		}
		#endregion // SpinValue

		#endregion // Overrides

		#region Fields

		private XamCalendar _calendar;
		private bool _initializingSelectedDate;

		#endregion // Fields

		#region Base class overrides

		#region ConvertValueToLocal

		/// <summary>
		/// Identifies the ConvertValueToLocal dependency property
		/// </summary>
		public static readonly DependencyProperty ConvertValueToLocalProperty = DependencyPropertyUtilities.Register("ConvertValueToLocal",
			typeof(bool), typeof(ManualDateTimeEditor), DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox, OnConvertValueToLocalChanged));

		private static void OnConvertValueToLocalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = (ManualDateTimeEditor)d;

			instance.UpdateTextFromValue();
		}

		/// <summary>
		/// Returns true to automatically convert time to local. The default value is false.
		/// </summary>
		public bool ConvertValueToLocal
		{
			get { return (bool)this.GetValue(ConvertValueToLocalProperty); }
			set { this.SetValue(ConvertValueToLocalProperty, value); }
		}

		#endregion // ConvertValueToLocal

		#region DefaultTimeOfDay

		/// <summary>
		/// Identifies the DefaultTimeOfDay dependency property
		/// </summary>
		public static readonly DependencyProperty DefaultTimeOfDayProperty = DependencyPropertyUtilities.Register("DefaultTimeOfDay",
			typeof(TimeSpan?), typeof(ManualDateTimeEditor), DependencyPropertyUtilities.CreateMetadata((TimeSpan?)null, OnDefaultTimeOfDayChanged));
		
		private static void OnDefaultTimeOfDayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is TimeSpan)
			{
				TimeSpan newTimeOfDay = (TimeSpan)e.NewValue;

				ProjectUtilities.ValidateTimeOfDay(newTimeOfDay);
			}
		}

		/// <summary>
		/// Defines the DateTime returned when parsing strings that contain a date but no time
		/// </summary>
		public TimeSpan? DefaultTimeOfDay
		{
			get { return (TimeSpan?)this.GetValue(DefaultTimeOfDayProperty); }
			set { this.SetValue(DefaultTimeOfDayProperty, value); }
		}
		#endregion // DefaultTimeOfDay

		#region LocalTimeZoneToken

		/// <summary>
		/// Identifies the LocalTimeZoneToken dependency property
		/// </summary>
		public static readonly DependencyProperty LocalTimeZoneTokenProperty = DependencyPropertyUtilities.Register("LocalTimeZoneToken",
			typeof(TimeZoneToken), typeof(ManualDateTimeEditor), DependencyPropertyUtilities.CreateMetadata((object)null, OnLocalTokenChanged));

		private static void OnLocalTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = (ManualDateTimeEditor)d;

			instance.UpdateTextFromValue();
		}

		/// <summary>
		/// Returns the LocalTimeZoneToken that defines the local **TimeZoneToken. The default value is null and defines the system's time zone.
		/// </summary>
		public TimeZoneToken LocalTimeZoneToken
		{
			get { return (TimeZoneToken)this.GetValue(LocalTimeZoneTokenProperty); }
			set { this.SetValue(LocalTimeZoneTokenProperty, value); }
		}

		#endregion // LocalTimeZoneToken Converter

		#region SmallChange

		/// <summary>
		/// Identifies the SmallChange dependency property
		/// </summary>
		public static readonly DependencyProperty SmallChangeProperty = DependencyPropertyUtilities.Register("SmallChange",
			typeof(TimeSpan), typeof(ManualDateTimeEditor), DependencyPropertyUtilities.CreateMetadata(TimeSpan.FromDays(1)));

		/// <summary>
		/// Gets/sets by how much the value should be changed by when the up/down buttons are pressed
		/// </summary>
		public TimeSpan SmallChange
		{
			get { return (TimeSpan)this.GetValue(SmallChangeProperty); }
			set { this.SetValue(SmallChangeProperty, value); }
		}
		#endregion // SmallChange

		#region StringFormat

		/// <summary>
		/// Identifies the StringFormat dependency property
		/// </summary>
		public static readonly DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register("StringFormat",
			typeof(string), typeof(ManualDateTimeEditor), DependencyPropertyUtilities.CreateMetadata("d", OnStringFormatChanged));

		private static void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = (ManualDateTimeEditor)d;

			instance.UpdateTextFromValue();
		}

		/// <summary>
		/// Returns or sets the DateTime format. The defaule value is "d".
		/// </summary>
		public string StringFormat
		{
			get { return (string)this.GetValue(StringFormatProperty); }
			set { this.SetValue(StringFormatProperty, value); }
		}
		#endregion // StringFormat

		#region TreatStringOutsideMinMaxAsText

		/// <summary>
		/// Identifies the TreatStringOutsideMinMaxAsText dependency property
		/// </summary>
		internal static readonly DependencyProperty TreatStringOutsideMinMaxAsTextProperty = DependencyPropertyUtilities.Register("TreatStringOutsideMinMaxAsText",
			typeof(bool), typeof(ManualDateTimeEditor), DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox, OnTreatStringOutsideMinMaxAsTextChanged));

		private static void OnTreatStringOutsideMinMaxAsTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualDateTimeEditor instance = (ManualDateTimeEditor)d;

			instance.UpdateValueFromText(true);
		}

		internal bool TreatStringOutsideMinMaxAsText
		{
			get { return (bool)this.GetValue(ManualDateTimeEditor.TreatStringOutsideMinMaxAsTextProperty); }
			set { this.SetValue(ManualDateTimeEditor.TreatStringOutsideMinMaxAsTextProperty, value); }
		}
		#endregion // TreatStringOutsideMinMaxAsText

		#endregion // Base class overrides

		#region Methods

		private void EnsureFocusInCalendar()
		{
			if (null != this._calendar && this.IsDropDownOpen && !this._calendar.IsFocused)
			{
				this._calendar.Focus();

				if (!this._calendar.IsFocused && this._calendar.IsEnabled)
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(EnsureFocusInCalendar));
				else
					this.InitializeCalendarStateInPopup();
			}
		}
		private void InitializeCalendarStateInPopup()
		{
			// set the calendar into an appropriate state in the drop down. we don't
			// want to change user data in the calendar at this point just so it
			// gets into an appropriate state
			this._calendar.CurrentMode = this._calendar.MinCalendarMode;

			if (this._calendar.SelectedDate.HasValue)
				this._calendar.BringDateIntoView(this._calendar.SelectedDate.Value);
		}
		private void InitializeSelectedDate(DateTime? date)
		{
			if (null == this._calendar)
				return;

			bool bOldInitialing = this._initializingSelectedDate;
			try
			{
				this._initializingSelectedDate = true;
				this._calendar.SelectedDate = null != date 
					? date.Value.Date
					: (DateTime?)null;
			}
			finally
			{
				this._initializingSelectedDate = bOldInitialing;
			}
		}

		private void OnCalendarSelectedDatesChanged(object sender, SelectedDatesChangedEventArgs e)
		{
			// ignore if we are in the process of setting the value
			if (this._initializingSelectedDate)
				return;

			XamCalendar calendar = (XamCalendar)sender;

			this.ProcessCalendarSelectionCommitted(calendar);
		}

		private void OnSelectionCommitted(object sender, EventArgs e)
		{
			if (sender == this._calendar)
			{
				// Only modify value if Drop Down is open:
				// otherwise this change is not being caused by selecting a date in the calendar
				if (this.IsDropDownOpen)
				{
					this.ToggleDropDown();

					this.ProcessCalendarSelectionCommitted(this._calendar);
				}
			}
		}

		private void ProcessCalendarSelectionCommitted(XamCalendar calendar)
		{
			if (null == calendar || calendar != this._calendar)
				return;

			var original = this.Value;

			var date = calendar.SelectedDates.Count > 0 ? (DateTime?)calendar.SelectedDates[0] : null;

			if (date.HasValue)
			{
				var dt = date.Value.Date;

				DateTime? oldDate = original.Value;
				if (oldDate.HasValue)
					this.Value = new ManualDateTime(dt.Add(oldDate.Value.TimeOfDay));
				else
					this.Value = new ManualDateTime(dt.Add(this.DefaultTimeOfDay != null ? this.DefaultTimeOfDay.GetValueOrDefault() : TimeSpan.Zero));
			}
			else
			{
				this.Value = date;
			}
		}

		#endregion // Methods

		#region Events

		/// <summary>
		/// Routed event who's event handlers are called when the value has changed.
		/// </summary>
		public event RoutedPropertyChangedEventHandler<ManualDateTime> ValueChanged;
		#endregion // Events
	}
}
