using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Infragistics;
using System.Globalization;


namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>Control for displaying/editing Percents.</summary>
	/// <remarks><para class="body">The PercentEditor allows editing Percents, and allows spinning up/down through the various percents with the spin buttons.</para></remarks>
	/// <seealso cref="PercentEditor.StringFormat"/>
	/// <seealso cref="PercentEditor.Value"/>
    public class PercentEditor : SpinEditor<Nullable<decimal>>
    {
        #region Methods

            #region Public

                #region OnValueChanged

		/// <summary>
		/// Called when the value changes
		/// </summary>
		/// <param name="oldValue">Previous value during change</param>
		/// <param name="newValue">New value</param>
        protected override void OnValueChanged(Nullable<decimal> oldValue, Nullable<decimal> newValue)
        {
            if (this.ValueChanged != null)
                this.ValueChanged(this, new RoutedPropertyChangedEventArgs<decimal?>(oldValue, newValue));
        }

                #endregion //OnValueChanged

            #endregion //Public

            #region Internal

                #region IsNullValue

		/// <summary>
		/// Method that determines if the value specified is the null value for this editor.
		/// </summary>
		/// <param name="value">The value to verify</param>
        internal override bool IsNullValue(Nullable<decimal> value)
        {
            return value == null;
        }
                #endregion //IsNullValue

            #endregion //Internal

            #region Protected

                #region CompareValues

		/// <summary>
		/// Called when we need a way to compare two values
		/// </summary>
		/// <param name="value1">First value</param>
		/// <param name="value2">Second value</param>
        protected override int CompareValues(Nullable<decimal> value1, Nullable<decimal> value2)
        {
            return Comparer<decimal?>.Default.Compare(value1, value2);
        }

                #endregion //CompareValues

                #region ConvertFromText

        /// <summary>
        /// Parses the text and returns a value accordingly.
        /// </summary>
        /// <param name="text">The text to parse</param>
        /// <returns>A value based on the text.</returns>
        protected override Nullable<decimal> ConvertFromText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return IsNullable ? null : this.Value;

            CultureInfo culture = CultureInfo.CurrentCulture;

            text = text.Replace(culture.NumberFormat.PercentSymbol, string.Empty);
            text = text.Replace(culture.NumberFormat.PerMilleSymbol, string.Empty);
            decimal value = decimal.Parse(text, NumberStyles.Any, culture);

            decimal factor = this.FromStringFactor;
            
            return value / factor;
        }

                #endregion //ConvertFromText

                #region ConvertToText
	
		/// <summary>
		/// Called to convert the value to the appropriate text representation
		/// </summary>
		/// <param name="value">Value to convert</param>
        protected override string ConvertToText(Nullable<decimal> value)
        {
            if (value == null)
                return string.Empty;

            decimal currentValue = value.Value;

            currentValue *= this.ToStringFactor;

            return currentValue.ToString(this.StringFormat);
        }

                #endregion //ConvertToText

                #region IsPercentFormat
        private bool IsPercentFormat()
        {
            string format = this.StringFormat;
            if (string.IsNullOrWhiteSpace(format))
                return false;

            format = format.Trim();

            if (!format.StartsWith("p", StringComparison.InvariantCultureIgnoreCase))
                return false;

            string precisionString = format.Substring(1);
            if (!string.IsNullOrWhiteSpace(precisionString))
            {
                int precision;
                if (!int.TryParse(precisionString, out precision))
                    return false;
            }

            return true;
        }

                #endregion //IsPercentFormat

                #region GetDefaultNullSpinValue

		/// <summary>
		/// Called to obtain the value to use when <see cref="SpinEditor{T}.IsNullable"/> if true, the <see cref="SpinEditor{T}.Value"/> is null, and <see cref="SpinEditor{T}.SpinDirection"/> is not neutral.
		/// </summary>
		/// <returns>The value to use</returns>
        internal override Nullable<decimal> GetDefaultNullSpinValue()
        {
            return this.Minimum;
        }

                #endregion //GetDefaultNullSpinValue

					#region SpinValue
	
		/// <summary>
		/// Returns the value to set given the current value
		/// </summary>
		/// <param name="value">Current value of the editor</param>
		/// <param name="up">True if the spin is up; false if the spin is down.</param>
		/// <returns>The updated value, which may be the same value specified.</returns>
		protected override Nullable<decimal> SpinValue(Nullable<decimal> value, bool up)
        {
            if (value == null)
                return this.NullSpinValue;

            decimal currentValue = value.Value;
            decimal change = this.SmallChange;
            decimal newValue;


            if (this.SpinToNearestSmallChange && currentValue % change != 0)
            {
                newValue = Math.Floor(currentValue / change) * change;

                if (up)
                    newValue += change;
            }
            else
            {
                decimal multiple = change * (up ? 1 : -1);
                newValue = currentValue + multiple;
            }

            return newValue;
        }

					#endregion //SpinValue

				#endregion //Protected 

		#endregion //Methods

		#region Properties

			#region Public Properties

				#region FromStringFactor

		/// <summary>
		/// Identifies the <see cref="FromStringFactor"/> dependency property.
		/// </summary>
		/// <seealso cref="FromStringFactor"/>
		public static readonly DependencyProperty FromStringFactorProperty = DependencyPropertyUtilities.Register("FromStringFactor",
				typeof(decimal), typeof(PercentEditor),
				DependencyPropertyUtilities.CreateMetadata(new decimal(1), OnFromStringFactorChanged)
			);

		private static void OnFromStringFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            PercentEditor editor = (PercentEditor)d;

            if (new decimal(0).Equals(e.NewValue))
                throw new ArgumentException("The FromStringFactor cannot be set to 0.");
        }

		/// <summary>
		/// Returns or sets the value used to divide the number parsed from the text when converting it to the Value.
		/// </summary>
		/// <value>The number by which the number parsed from the text will be divided when generating the current value.</value>
		/// <remarks><para class="body">While the <see cref="PercentEditor"/> will represent 50% as 50%, here 50 is being represented as <see cref="PercentEditor.Value"/> of .5</para></remarks>
		/// <seealso cref="PercentEditor.FromStringFactorProperty"/>
		public decimal FromStringFactor
		{
			get
			{
				return (decimal)this.GetValue(PercentEditor.FromStringFactorProperty);
			}
			set
			{
				this.SetValue(PercentEditor.FromStringFactorProperty, value);
			}
		}

				#endregion //FromStringFactor

				#region IsNullable

		/// <summary>
		/// Identifies the <see cref="IsNullable"/> dependency property
		/// </summary>
		/// <value>Read/Write</value>
		/// <seealso cref="IsNullable"/>
		internal static readonly DependencyProperty IsNullableProperty = DependencyPropertyUtilities.Register("IsNullable",
				typeof(bool), typeof(PercentEditor),
				DependencyPropertyUtilities.CreateMetadata(KnownBoxes.TrueBox, OnIsNullableChanged)
			);

		private static void OnIsNullableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            PercentEditor editor = (PercentEditor)d;

            editor.UpdateValueFromText(true);
        }

		/// <summary>
		/// Returns or sets a value indicating whether <see cref="SpinEditor{T}.Value"/> can be set to null.
		/// </summary>
		/// <value>A boolean value indicating if <see cref="SpinEditor{T}.Value"/> can be null.</value>
		/// <seealso cref="PercentEditor.IsNullableProperty"/>
		internal bool IsNullable
		{
			get
			{
				return (bool)this.GetValue(PercentEditor.IsNullableProperty);
			}
			set
			{
				this.SetValue(PercentEditor.IsNullableProperty, value);
			}
		}

				#endregion //IsNullable

				#region SmallChange
        
        /// <summary>
        /// Identifies the <see cref="PercentEditor.SmallChange"/> dependency property
        /// </summary>
        /// <seealso cref="PercentEditor.SmallChange"/>
        public static readonly DependencyProperty SmallChangeProperty = DependencyPropertyUtilities.Register("SmallChange",
          typeof(decimal), typeof(PercentEditor),
          DependencyPropertyUtilities.CreateMetadata(new decimal(1)));

        /// <summary>
        /// Gets/sets the percent amount increased or decreased by default when pressing the 
        /// spin up and spin down buttons.
        /// </summary>
        /// <value>A decimal indicating the amount increased or decreased by default when pressing 
        /// the spin up and spin down buttons.</value>
        /// <seealso cref="PercentEditor.SmallChangeProperty"/>
        public decimal SmallChange
        {
            get
            {
                return (decimal)this.GetValue(PercentEditor.SmallChangeProperty);
            }
            set
            {
                this.SetValue(PercentEditor.SmallChangeProperty, value);
            }
        }
        #endregion //SmallChange	
    
				#region SpinToNearestSmallChange

		/// <summary>
		/// Identifies the <see cref="SpinToNearestSmallChange"/> dependency property.
		/// </summary>
		/// <seealso cref="SpinToNearestSmallChange"/>
		internal static readonly DependencyProperty SpinToNearestSmallChangeProperty = DependencyPropertyUtilities.Register("SpinToNearestSmallChange",
				typeof(bool), typeof(PercentEditor),
				DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox)
			);

		/// <summary>
		/// Returns or sets a value indicating if the spin direction should be snapped to the nearest SmallChange
		/// </summary>
		/// <value>A boolean value determining if the spin direction should be snapped to the nearest small change.</value>
		/// <seealso cref="PercentEditor.SpinToNearestSmallChangeProperty"/>
		internal bool SpinToNearestSmallChange
		{
			get
			{
				return (bool)this.GetValue(PercentEditor.SpinToNearestSmallChangeProperty);
			}
			set
			{
				this.SetValue(PercentEditor.SpinToNearestSmallChangeProperty, value);
			}
		}

				#endregion //SpinToNearestSmallChange

				#region StringFormat

		/// <summary>
		/// Identifies the <see cref="StringFormat"/> dependency property.
		/// </summary>
		/// <seealso cref="StringFormat"/>
		public static readonly DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register("StringFormat",
				typeof(string), typeof(PercentEditor),
				DependencyPropertyUtilities.CreateMetadata("G", OnStringFormatChanged)
			);

		private static void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            PercentEditor editor = (PercentEditor)d;

            editor.UpdateTextFromValue();
        }

		/// <summary>
		/// Returns or sets a composite format string used to generate the textual representation of the Value.
		/// </summary>
		/// <value>A string containing the format specifier that defines how <see cref="PercentEditor.Value"/> is displayed.</value>
		/// <seealso cref="PercentEditor.StringFormatProperty"/>
		public string StringFormat
		{
			get
			{
				return (string)this.GetValue(PercentEditor.StringFormatProperty);
			}
			set
			{
				this.SetValue(PercentEditor.StringFormatProperty, value);
			}
		}

				#endregion //StringFormat

				#region ToStringFactor

		/// <summary>
		/// Identifies the <see cref="ToStringFactor"/> dependency property.
		/// </summary>
		/// <seealso cref="ToStringFactor"/>
		public static readonly DependencyProperty ToStringFactorProperty = DependencyPropertyUtilities.Register("ToStringFactor",
				typeof(decimal), typeof(PercentEditor),
				DependencyPropertyUtilities.CreateMetadata(new decimal(1), OnToStringFactorChanged)
			);

		private static void OnToStringFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            PercentEditor editor = (PercentEditor)d;

            if (new decimal(0).Equals(e.NewValue))
                throw new ArgumentException("The ToStringFactor cannot be set to 0.");
        }

		/// <summary>
		/// Returns or sets the value used to multiply the <see cref="PercentEditor.Value"/> when generating a string representation of it.
		/// </summary>
		/// <value>The number by which the current <see cref="PercentEditor.Value"/> will be multiplied when generating the text representation of the current value.</value>
		/// <remarks><para class="body">While the <see cref="PercentEditor"/> will represent .5% as .50%, here .5 is being represented as <see cref="PercentEditor.Value"/> of 50</para></remarks>
		/// <seealso cref="PercentEditor.ToStringFactorProperty"/>
		public decimal ToStringFactor
		{
			get
			{
				return (decimal)this.GetValue(PercentEditor.ToStringFactorProperty);
			}
			set
			{
				this.SetValue(PercentEditor.ToStringFactorProperty, value);
			}
		}

				#endregion //ToStringFactor
    
			#endregion //Public Properties 

		#endregion //Properties

		#region Events

			#region Public Events

				#region ValueChanged

		/// <summary>
		/// Occurs after the value changes
		/// </summary>
		public event RoutedPropertyChangedEventHandler<decimal?> ValueChanged;

				#endregion //ValueChanged

			#endregion //Public Events

		#endregion //Events
    }
}
