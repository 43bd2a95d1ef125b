using System;
using System.Windows;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Grids
{
	/// <summary>
	/// An enum column type for the <see cref="XamGrid"/>.
	/// </summary>
	internal class EnumColumn : Infragistics.Controls.Grids.CustomDisplayEditableColumn 
	{
        #region Constructor

        /// <summary>
        /// Constructor for the <see cref="EnumColumn"/> class.
        /// </summary>
        public EnumColumn()
        {
        }

        #endregion //Constructor

        #region Base class overrides

        #region Overrides of GenerateContentProvider

        /// <summary>
        /// Overridden. Generates and returns a content provider that supports the column.
        /// </summary>
        /// <returns>Returns an instance of <see cref="ColumnContentProviderBase"/>.</returns>
        protected internal override ColumnContentProviderBase GenerateContentProvider()
        {
            var type = this.DataType;

            // Support for boolean types
            if (type == typeof(bool))
            {
                return new EnumColumnContentProvider<BooleanEnum>()
                {
                    ConvertFromEnumCallback = EnumToBool,
                    ConvertToEnumCallback = BoolToEnum
                };
            }

            var providerType = typeof(EnumColumnContentProvider<>).MakeGenericType(type);
        return (ColumnContentProviderBase)Activator.CreateInstance(providerType);
    }

        static private object BoolToEnum(object boolValue)
        {
            if (true.Equals(boolValue))
                boolValue = BooleanEnum.Yes;
            else
            if (false.Equals(boolValue))
                boolValue = BooleanEnum.No;

            return boolValue;
        }

        static private object EnumToBool(object enumValue)
        {
            if (BooleanEnum.No.Equals(enumValue))
                return KnownBoxes.FalseBox;

            if (BooleanEnum.Yes.Equals(enumValue))
                return KnownBoxes.TrueBox;

            return enumValue;
        }
        #endregion //GenerateContentProvider

        #endregion //Base class overrides

        #region Properties

        #region Public

        #region EditModeDropDownFilterProvider 

        /// <summary>
        /// Identifies the <see cref="EditModeDropDownFilterProvider"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditModeDropDownFilterProviderProperty = DependencyPropertyUtilities.Register("EditModeDropDownFilterProvider",
            typeof(Func<Cell, Func<Object, bool>>), typeof(EnumColumn),
            DependencyPropertyUtilities.CreateMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Returns or sets a Func that cen be used to provide a filter for allowed display strings.
        /// </summary>
        public Func<Cell, Func<Object, bool>> EditModeDropDownFilterProvider
        {
            get { return (Func<Cell, Func<Object, bool>>)this.GetValue(EditModeDropDownFilterProviderProperty); }
            set { this.SetValue(EditModeDropDownFilterProviderProperty, value); }
        }

        #endregion //EditModeDropDownFilterProvider 
        #endregion //Public

        #endregion //Properties
	}
}
