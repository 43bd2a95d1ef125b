using System;
using Infragistics.Controls.Grids.Primitives;
using System.Windows;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Grids
{
	internal class PercentColumn : CustomDisplayEditableColumn
	{
		#region Members
		#region Public

		#region FromStringFactor

		/// <summary>
		/// Identifies the 
		/// <see cref="FromStringFactor"/>
		///  dependency property.
		/// </summary>
		/// <seealso cref="FromStringFactor"/>
		public static readonly DependencyProperty FromStringFactorProperty = DependencyPropertyUtilities.Register(
			"FromStringFactor",
			typeof(decimal),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(1m, OnFromStringFactorChanged));

		private static void OnFromStringFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PercentColumn column = (PercentColumn)d;
			if (0m.Equals(e.NewValue))
				throw new ArgumentException();
		}

		/// <summary>
		/// Returns or sets the factor that the associated <see cref="PercentEditor"/> instances use when converting entered text to a value.
		/// </summary>
		/// <seealso cref="FromStringFactorProperty"/>
		public decimal FromStringFactor
		{
			get
			{
				return (decimal)this.GetValue(PercentColumn.FromStringFactorProperty);
			}
			set
			{
				this.SetValue(PercentColumn.FromStringFactorProperty, value);
			}
		}

		#endregion //FromStringFactor

		#region Maximum

		/// <summary>
		/// Identifies the 
		/// <see cref="Maximum"/>
		///  dependency property.
		/// </summary>
		/// <seealso cref="Maximum"/>
		public static readonly DependencyProperty MaximumProperty = DependencyPropertyUtilities.Register(
			"Maximum",
			typeof(decimal),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(decimal.MaxValue));

		/// <summary>
		/// Returns or sets the maximum value for the associated <see cref="PercentEditor"/> instances.
		/// </summary>
		/// <seealso cref="MaximumProperty"/>
		public decimal Maximum
		{
			get
			{
				return (decimal)this.GetValue(PercentColumn.MaximumProperty);
			}
			set
			{
				this.SetValue(PercentColumn.MaximumProperty, value);
			}
		}

		#endregion //Maximum

		#region Minimum

		/// <summary>
		/// Identifies the <see cref="Minimum"/> dependency property.
		/// </summary>
		/// <seealso cref="Minimum"/>
		public static readonly DependencyProperty MinimumProperty = DependencyPropertyUtilities.Register(
			"Minimum",
			typeof(decimal),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(decimal.MinValue));

		/// <summary>
		/// Returns or sets the minimum value of the associated <see cref="PercentEditor"/> instances.
		/// </summary>
		/// <seealso cref="MinimumProperty"/>
		public decimal Minimum
		{
			get
			{
				return (decimal)this.GetValue(PercentColumn.MinimumProperty);
			}
			set
			{
				this.SetValue(PercentColumn.MinimumProperty, value);
			}
		}

		#endregion //Minimum

		#region NullSpinBehavior

		/// <summary>
		/// Identifies the <see cref="NullSpinBehavior"/> dependency property.
		/// </summary>
		/// <seealso cref="NullSpinBehavior"/>
		public static readonly DependencyProperty NullSpinBehaviorProperty = DependencyPropertyUtilities.Register(
			"NullSpinBehavior",
			typeof(SpinEditorNullSpinBehavior),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(SpinEditorNullSpinBehavior.UseNullSpinValue));

		/// <summary>
		/// Returns or sets a value indicating whether the associated <see cref="PercentEditor"/> instances exhibit a special behavior when spinning a new or null value.
		/// </summary>
		/// <seealso cref="NullSpinBehaviorProperty"/>
		public SpinEditorNullSpinBehavior NullSpinBehavior
		{
			get
			{
				return (SpinEditorNullSpinBehavior)this.GetValue(PercentColumn.NullSpinBehaviorProperty);
			}
			set
			{
				this.SetValue(PercentColumn.NullSpinBehaviorProperty, value);
			}
		}

		#endregion //NullSpinBehavior

		#region NullSpinValue

		/// <summary>
		/// Identifies the <see cref="NullSpinValue"/> dependency property.
		/// </summary>
		/// <seealso cref="NullSpinValue"/>
		public static readonly DependencyProperty NullSpinValueProperty = DependencyPropertyUtilities.Register(
			"NullSpinValue",
			typeof(decimal?),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(null));

		/// <summary>
		/// Returns or sets the value that will be used when <see cref="NullSpinBehavior"/> is set to <see cref="SpinEditorNullSpinBehavior.UseNullSpinValue"/> and the control needs to spin a null value.
		/// </summary>
		/// <seealso cref="NullSpinValueProperty"/>
		public decimal? NullSpinValue
		{
			get
			{
				return (decimal?)this.GetValue(PercentColumn.NullSpinValueProperty);
			}
			set
			{
				this.SetValue(PercentColumn.NullSpinValueProperty, value);
			}
		}

		#endregion //NullSpinValue

		#region SmallChange

		/// <summary>
		/// Identifies the <see cref="SmallChange"/> dependency property.
		/// </summary>
		/// <seealso cref="SmallChange"/>
		public static readonly DependencyProperty SmallChangeProperty = DependencyPropertyUtilities.Register(
			"SmallChange",
			typeof(decimal),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(1m));

		/// <summary>
		/// Returns or sets the change in value a user initiates when the spin button is clicked.
		/// </summary>
		/// <seealso cref="SmallChangeProperty"/>
		public decimal SmallChange
		{
			get
			{
				return (decimal)this.GetValue(PercentColumn.SmallChangeProperty);
			}
			set
			{
				this.SetValue(PercentColumn.SmallChangeProperty, value);
			}
		}

		#endregion //SmallChange

		#region SpinToNearestSmallChange

		/// <summary>
		/// Identifies the <see cref="SpinToNearestSmallChange"/> dependency property.
		/// </summary>
		/// <seealso cref="SpinToNearestSmallChange"/>
		internal static readonly DependencyProperty SpinToNearestSmallChangeProperty = DependencyPropertyUtilities.Register(
			"SpinToNearestSmallChange",
			typeof(bool),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox));

		/// <summary>
		/// Returns or sets a value indicating whether the <see cref="PercentEditor"/> instances should be spun to the nearest small change instead of just adding/subtracting  the small change.
		/// </summary>
		/// <seealso cref="SpinToNearestSmallChangeProperty"/>
		internal bool SpinToNearestSmallChange
		{
			get
			{
				return (bool)this.GetValue(PercentColumn.SpinToNearestSmallChangeProperty);
			}
			set
			{
				this.SetValue(PercentColumn.SpinToNearestSmallChangeProperty, value);
			}
		}

		#endregion //SpinToNearestSmallChange

		#region StringFormat

		/// <summary>
		/// Identifies the <see cref="StringFormat"/> dependency property.
		/// </summary>
		/// <seealso cref="StringFormat"/>
		public static readonly DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register(
			"StringFormat",
			typeof(string),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata("d", OnStringFormatChanged));

		private static void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PercentColumn column = (PercentColumn)d;
			ProjectUtilities.ResetPanelRows(column, false);
		}

		/// <summary>
		/// Returns or sets the string format used when the associated Editor field is in 'display'(non-edit) mode
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The value of this property is similar to the 'c', 'd', 'f', and 'n' strings that are available in the Double.ToString() method, however the format string has to be a valid .NET numeric format string.
		/// Please see <a href="http://msdn.microsoft.com/en-us/library/fbxft59x.aspx">Standard Numeric Format Strings</a> topic in MSDN for more details.
		/// </para>
		/// </remarks>
		public string StringFormat
		{
			get
			{
				return (string)this.GetValue(PercentColumn.StringFormatProperty);
			}
			set
			{
				this.SetValue(PercentColumn.StringFormatProperty, value);
			}
		}

		#endregion //StringFormat

		#region ToStringFactor

		/// <summary>
		/// Identifies the 
		/// <see cref="ToStringFactor"/>
		///  dependency property.
		/// </summary>
		/// <seealso cref="ToStringFactor"/>
		public static readonly DependencyProperty ToStringFactorProperty = DependencyPropertyUtilities.Register(
			"ToStringFactor",
			typeof(decimal),
			typeof(PercentColumn),
			DependencyPropertyUtilities.CreateMetadata(1m, OnToStringFactorChanged));

		private static void OnToStringFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PercentColumn column = (PercentColumn)d;

			if (0m.Equals(e.NewValue))
				throw new ArgumentException();
		}

		/// <summary>
		/// Returns or sets the factor that values are multiplied by before they are formatted for display.
		/// </summary>
		/// <seealso cref="ToStringFactorProperty"/>
		public decimal ToStringFactor
		{
			get
			{
				return (decimal)this.GetValue(PercentColumn.ToStringFactorProperty);
			}
			set
			{
				this.SetValue(PercentColumn.ToStringFactorProperty, value);
			}
		}

		#endregion //ToStringFactor

		#region TextBlockStyle
		/// <summary>
		/// Identifies the <see cref="TextBlockStyle"/> dependency property 
		/// </summary>
		/// <seealso cref="TextBlockStyle"/> 
		public static readonly DependencyProperty TextBlockStyleProperty = DependencyPropertyUtilities.Register(
			"TextBlockStyle",
			typeof(Style),
			typeof(PercentColumn),
			null,
			OnTextBlockStyleChanged);

		private static void OnTextBlockStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PercentColumn column = (PercentColumn)d;

			ProjectUtilities.ResetPanelRows(column, true);
		}

		/// <summary>
		/// Returns or sets the style to be applied to the <see cref="System.Windows.Controls.TextBlock"/> control hosted in this cell.
		/// </summary>
		/// <seealso cref="TextBlockStyleProperty"/>  
		public Style TextBlockStyle
		{
			get
			{
				return (Style)this.GetValue(PercentColumn.TextBlockStyleProperty);
			}
			set
			{
				this.SetValue(PercentColumn.TextBlockStyleProperty, value);
			}
		}
		#endregion //TextBlockStyle

		#endregion //Public
		#endregion //Members

		protected internal override string FormatStringResolved
		{
			get
			{
				return this.StringFormat;
			}
		}

		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new PercentColumnContentProvider();
		}
	}
}
