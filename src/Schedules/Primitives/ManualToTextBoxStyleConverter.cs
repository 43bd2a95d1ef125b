/*
 * Picks a text box Style from a bound value: manual date or duration values whose Type is Text get
 * ManualStyle, and everything else, null included, gets DefaultStyle. Both styles are plain
 * settable properties, so they must be assigned before binding for the choice to have any effect;
 * an unassigned one yields null.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Windows.Automation.Peers;
using System.Windows.Automation;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Used internally.
    /// </summary>
    internal class ManualToTextBoxStyleConverter : System.Windows.Data.IValueConverter
    {
        #region Fields

        private Style _manualStyle; 
        private Style _defaultStyle;

        #endregion // Fields

        #region Properties (Public)

        /// <summary>
        /// Gets or sets the default style to apply.
        /// </summary>
        public Style DefaultStyle
        {
            get
            {
                return _defaultStyle;
            }
            set
            {
                _defaultStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the style to apply to values that are <see cref="Infragistics.Controls.Schedules.ManualValueType.Text"/>.
        /// </summary>
        public Style ManualStyle
        {
            get
            {
                return _manualStyle;
            }
            set
            {
                _manualStyle = value;
            }
        }
        #endregion // Properties (Public)

        #region IValueConverter Members

        /// <summary>
        /// Each check is an unboxing type test, so a value of any other type, or a manual value
        /// whose Type is Value or Null, falls through to the default style.
        /// </summary>
        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ManualDateTime)
            {
                if (((ManualDateTime)value).Type == ManualValueType.Text)
                    return _manualStyle;
            }

            if (value is ManualProjectDuration)
            {
                if (((ManualProjectDuration)value).Type == ManualValueType.Text)
                    return _manualStyle;
            }

            return _defaultStyle;
        }

        /// <summary>
        /// One-way only: UnsetValue tells the binding there is nothing to write back to the source.
        /// </summary>
        object System.Windows.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        } 

        #endregion
    }
}
