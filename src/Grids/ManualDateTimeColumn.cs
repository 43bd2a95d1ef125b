using System;
using System.Windows;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Data;
using System.Windows.Controls;
using Infragistics.Collections;

namespace Infragistics.Controls.Grids
{
	/// <summary>
	/// A <see cref="Column"/> that can display and resolve a <see cref="ManualDateTime"/> object.
	/// </summary>
	internal class ManualDateTimeColumn : Infragistics.Controls.Grids.CustomDisplayEditableColumn
	{
		#region Member Variables

		private System.Windows.Data.Binding _textBlockBinding;

		#endregion // Member Variables 

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ManualDateTimeColumn"/> class.
		/// </summary>
		public ManualDateTimeColumn()
		{
		}

		#endregion // Constructor

		#region Base Class Overrides

		#region Overrides of FormatStringResolved

		/// <summary>
		/// Gets the resolved FormatString, which is the value of the <see cref="StringFormat"/> property.
		/// </summary>
		/// <value></value>
		protected internal override string FormatStringResolved
		{
			get
			{
                return this.StringFormat;
			}
		}
		#endregion // Overrides of FormatStringResolved

		#region Overrides of GenerateContentProvider

		/// <summary>
		/// Overridden. Generates and returns a content provider that supports the column.
		/// </summary>
		/// <value></value>
		/// <returns>Returns an instance of <see cref="ColumnContentProviderBase"/>.</returns>
		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new ManualDateTimeColumnContentProvider();
		}

		#endregion // Overrides of GenerateContentProvider

		#endregion // Base Class Overrides

		#region Properties

		#region Public

		#region DefaultTimeOfDay

		/// <summary>
		/// Identifies the <see cref="DefaultTimeOfDay"/> dependency property
		/// </summary>
		public static readonly DependencyProperty DefaultTimeOfDayProperty = DependencyPropertyUtilities.Register("DefaultTimeOfDay",
			typeof(TimeSpan?), typeof(ManualDateTimeColumn),
			DependencyPropertyUtilities.CreateMetadata((object)null, OnDefaultTimeOfDayChanged));
		
		static private void OnDefaultTimeOfDayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualDateTimeColumn column = (ManualDateTimeColumn)d;

			if (e.NewValue is TimeSpan)
				ProjectUtilities.ValidateTimeOfDay((TimeSpan)e.NewValue);
		}

		/// <summary>
		/// Gets/sets the default time of day to use when clearing the time on a <see cref="ManualDateTime"/> value.
		/// </summary>
		/// <seealso cref="DefaultTimeOfDayProperty"/>
		public TimeSpan? DefaultTimeOfDay
		{
			get { return (TimeSpan?)this.GetValue(ManualDateTimeColumn.DefaultTimeOfDayProperty); }
			set { this.SetValue(ManualDateTimeColumn.DefaultTimeOfDayProperty, value); }
		}

		#endregion // DefaultTimeOfDay

		#region LocalTimeZoneToken

		/// <summary>
		/// Identifies the <see cref="LocalTimeZoneToken"/> dependency property
		/// </summary>
		public static readonly DependencyProperty LocalTimeZoneTokenProperty = DependencyPropertyUtilities.Register("LocalTimeZoneToken",
			typeof(TimeZoneToken), typeof(ManualDateTimeColumn),
			DependencyPropertyUtilities.CreateMetadata((object)null, OnLocalTimeZoneTokenChanged));

		
		static private void OnLocalTimeZoneTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualDateTimeColumn column = (ManualDateTimeColumn)d;
		}

        /// <summary>
        /// Returns or sets the <see cref="TimeZoneToken"/> to use to localize displayed and edited values.
        /// </summary>
        /// <remarks>
        /// <p class="note">The <b>XamProjectGantt</b> explicitly provides its <see cref="XamProjectGantt.LocalTimeZoneToken"/> value to the <see cref="ManualDateTimeColumn"/>.</p>
        /// </remarks>
        public TimeZoneToken LocalTimeZoneToken
        {
            get { return (TimeZoneToken)this.GetValue(ManualDateTimeColumn.LocalTimeZoneTokenProperty); }
            set { this.SetValue(ManualDateTimeColumn.LocalTimeZoneTokenProperty, value); }
        }

		#endregion // LocalTimeZoneToken

		#region ManualTextBlockStyle 

		/// <summary>
		/// Identifies the <see cref="ManualTextBlockStyle"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ManualTextBlockStyleProperty = DependencyPropertyUtilities.Register(
			"ManualTextBlockStyle", typeof(Style),
            typeof(ManualDateTimeColumn), null, OnManualTextBlockStyleChanged);

		static private void OnManualTextBlockStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualDateTimeColumn instance = (ManualDateTimeColumn)d;
			instance._textBlockBinding = null;
			
			ProjectUtilities.ResetPanelRows(instance, true);
		}

		/// <summary>
		/// Returns or sets the style to use when displaying the header and info node textblocks.
		/// </summary>
		public Style ManualTextBlockStyle
		{
			get { return (Style)this.GetValue(ManualDateTimeColumn.ManualTextBlockStyleProperty); }
			set { this.SetValue(ManualDateTimeColumn.ManualTextBlockStyleProperty, value); }
		}

		#endregion //ManualTextBlockStyle 

		#region Maximum 

		/// <summary>
		/// Identifies the <see cref="Maximum"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MaximumProperty = DependencyPropertyUtilities.Register("Maximum", 
			typeof(ManualDateTime), typeof(ManualDateTimeColumn),
            DependencyPropertyUtilities.CreateMetadata(new ManualDateTime(DateTime.MaxValue)));

		/// <summary>
		/// Gets/sets the maximum <see cref="ManualDateTime"/> value that the editor can have.
		/// </summary>
		/// <seealso cref="MaximumProperty"/>
		public ManualDateTime Maximum
		{
			get { return (ManualDateTime)this.GetValue(ManualDateTimeColumn.MaximumProperty); }
			set { this.SetValue(ManualDateTimeColumn.MaximumProperty, value); }
		}

		#endregion // Maximum

		#region Minimum 

		/// <summary>
		/// Identifies the <see cref="Minimum"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MinimumProperty = DependencyPropertyUtilities.Register("Minimum", 
			typeof(ManualDateTime), typeof(ManualDateTimeColumn),
            DependencyPropertyUtilities.CreateMetadata(new ManualDateTime(DateTime.MinValue)));

		/// <summary>
		/// Gets/sets the minimum <see cref="ManualDateTime"/> value that the editor can have.
		/// </summary>
		/// <seealso cref="MinimumProperty"/>
		public ManualDateTime Minimum
		{
			get { return (ManualDateTime)this.GetValue(ManualDateTimeColumn.MinimumProperty); }
			set { this.SetValue(ManualDateTimeColumn.MinimumProperty, value); }
		}

		#endregion // Minimum

		#region NullSpinBehavior 

		/// <summary>
		/// Identifies the <see cref="NullSpinBehaviorProperty"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NullSpinBehaviorProperty = DependencyPropertyUtilities.Register("NullSpinBehavior",
			typeof(SpinEditorNullSpinBehavior), typeof(ManualDateTimeColumn),
            DependencyPropertyUtilities.CreateMetadata(SpinEditorNullSpinBehavior.UseNullSpinValue));

		/// <summary>
		/// Gets/sets a value indicating how the <see cref="SpinEditor{T}"/> should perform spinning when the value is null.  
		/// </summary>
		/// <seealso cref="NullSpinBehaviorProperty"/>        
		public SpinEditorNullSpinBehavior NullSpinBehavior
		{
			get { return (SpinEditorNullSpinBehavior)this.GetValue(ManualDateTimeColumn.NullSpinBehaviorProperty); }
			set { this.SetValue(ManualDateTimeColumn.NullSpinBehaviorProperty, value); }
		}
        
		#endregion // NullSpinBehavior 

		#region NullSpinValue 

		/// <summary>
		/// Identifies the <see cref="NullSpinValueProperty"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NullSpinValueProperty = DependencyPropertyUtilities.Register("NullSpinValue", 
			typeof(ManualDateTime), typeof(ManualDateTimeColumn),
			DependencyPropertyUtilities.CreateMetadata(default(ManualDateTime)));

		/// <summary>
		/// Gets/sets the <see cref="ManualDateTime"/> to use as a basis when spinning the value of the <see cref="SpinEditor{T}"/> but the
		/// current value is equal to null.
		/// </summary>
		/// <seealso cref="NullSpinBehaviorProperty"/>
		public ManualDateTime NullSpinValue
        {
			get { return (ManualDateTime)this.GetValue(ManualDateTimeColumn.NullSpinValueProperty); }
			set { this.SetValue(ManualDateTimeColumn.NullSpinValueProperty, value); }
        }

		#endregion // NullSpinValue

		#region StringFormat 

		/// <summary>
		/// Identifies the <see cref="StringFormat"/> dependency property
		/// </summary>
		public static readonly new DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register("StringFormat", 
			typeof(string), typeof(ManualDateTimeColumn),
			DependencyPropertyUtilities.CreateMetadata("d", OnStringFormatChanged));
        
		static private void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualDateTimeColumn instance = (ManualDateTimeColumn)d;

			ProjectUtilities.ResetPanelRows(instance, false);
		}

		/// <summary>
		/// Gets/sets the format string to use when displaying <see cref="ManualDateTime"/> values
		/// </summary>
		public string StringFormat
		{
			get { return (string)this.GetValue(ManualDateTimeColumn.StringFormatProperty); }
			set { this.SetValue(ManualDateTimeColumn.StringFormatProperty, value); }
		}

		#endregion // StringFormat

		#region TextBlockStyle 

		/// <summary>
		/// Identifies the <see cref="TextBlockStyle"/> dependency property
		/// </summary>
		public static readonly new DependencyProperty TextBlockStyleProperty = DependencyPropertyUtilities.Register("TextBlockStyle",
			typeof(Style), typeof(ManualDateTimeColumn),null, OnTextBlockStyleChanged);

		static private void OnTextBlockStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualDateTimeColumn instance = (ManualDateTimeColumn)d;
			instance._textBlockBinding = null;
			
			ProjectUtilities.ResetPanelRows(instance, true);

		}

		/// <summary>
		/// Returns or sets the style to use when displaying the header and info node textblocks.
		/// </summary>		
		public Style TextBlockStyle
		{
			get { return (Style)this.GetValue(ManualDateTimeColumn.TextBlockStyleProperty); }
			set { this.SetValue(ManualDateTimeColumn.TextBlockStyleProperty, value); }
		}

		#endregion //TextBlockStyle
		#endregion //Public

		#region Internal
		
		#region TextBlockBinding

		internal Binding TextBlockBinding
		{
			get
			{
				if (null == _textBlockBinding)
					_textBlockBinding = ProjectUtilities.CreateManualTextBlockBinding(this.Key, this.ManualTextBlockStyle, this.TextBlockStyle);

				return _textBlockBinding;
			}
		}

		#endregion // TextBlockBinding

		#endregion //Internal
		#endregion // Properties 
	}
}
