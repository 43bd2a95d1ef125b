using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Represents a <see cref="IValueConverter"/> whose <see cref="IValueConverter.Convert"/> method considers the <see cref="ProjectTaskStates"/> combination bitflag values provided in its source value.
	/// </summary>
	/// <seealso cref="IValueConverter"/>
	public class ProjectTaskStatesValueConverter : IValueConverter
	{
		/// <summary>
		/// Initializes a new instance of the ProjectTaskStatesValueConverter class with default property values.
		/// </summary>
		public ProjectTaskStatesValueConverter()
		{
			this.FallbackValue = DependencyProperty.UnsetValue;
		}

		#region DestinationValue
		/// <summary>
		/// Returns or sets the object that should be returned from the <see cref="Convert"/> method in cases where the source value is a <see cref="ProjectTaskStates"/> enumeration value that meets the <see cref="RequiredStates"/> and <see cref="DisallowedStates"/> criteria.
		/// </summary>
		/// <seealso cref="FallbackValue"/>
		/// <seealso cref="RequiredStates"/>
		/// <seealso cref="DisallowedStates"/>
		public object DestinationValue { get; set; }
		#endregion //DestinationValue

		#region DisallowedStates
		/// <summary>
		/// Returns or sets the combination of state bitflags that if detected in the source value will result in the <see cref="FallbackValue"/> being returned from the <see cref="Convert"/> method.
		/// </summary>
		/// <seealso cref="DestinationValue"/>
		/// <seealso cref="FallbackValue"/>
		public ProjectTaskStates DisallowedStates { get; set; }
		#endregion //DisallowedStates 

		#region FallbackValue
		/// <summary>
		/// Returns or sets the object that should be returned from the <see cref="Convert"/> method in cases where the source value is not a <see cref="ProjectTaskStates"/> enumeration value that meets the <see cref="RequiredStates"/> and <see cref="DisallowedStates"/> criteria.
		/// </summary>
		/// <seealso cref="DestinationValue"/>
		/// <seealso cref="RequiredStates"/>
		/// <seealso cref="DisallowedStates"/>
		public object FallbackValue { get; set; }
		#endregion //FallbackValue 

		#region RequiredStates
		/// <summary>
		/// Returns or sets the combination of state bitflags that the value must contain in order for the <see cref="DestinationValue"/> to be returned from the <see cref="Convert"/> method.
		/// </summary>
		/// <seealso cref="DestinationValue"/>
		/// <seealso cref="FallbackValue"/>
		/// <seealso cref="DisallowedStates"/>
		public ProjectTaskStates RequiredStates { get; set; }
		#endregion //RequiredStates 

		#region IValueConverter implementation 

		#region Convert

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <seealso cref="RequiredStates"/>
		/// <seealso cref="FallbackValue"/>
		/// <seealso cref="DestinationValue"/>
		/// <seealso cref="DisallowedStates"/>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is ProjectTaskStates)
			{
				var state = (ProjectTaskStates)value;

				// if it has all of the required states
				if ((this.RequiredStates & state) == this.RequiredStates &&
					0 == (this.DisallowedStates & state))
				{
					return this.DestinationValue;
				}
				else
				{
					return this.FallbackValue;
				}
			}
			else
			{
				return this.FallbackValue;
			}
		}
		#endregion //Convert

		#region ConvertBack

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// Always <see cref="DependencyProperty.UnsetValue"/>.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
		#endregion //ConvertBack 
		#endregion //IValueConverter implementation
	}
}
