using System;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using System.Windows.Data;
using Infragistics.Controls.Menus.Primitives;
using Infragistics.Controls.Editors;

namespace Infragistics.Controls.Grids.Primitives
{
	/// <summary>
	/// A content provider for the <see cref="ManualDateTimeColumn"/>.
	/// </summary>
	internal class ManualDateTimeColumnContentProvider : SpinEditorColumnContentProvider<ManualDateTimeEditor, ManualDateTime>
	{
		#region ApplyFormatting Override

		/// <summary>
		/// Overridden. Applies any formatting to a string that is about to editor be displayed or edited. 
		/// </summary>
		/// <param name="value">The value obtained from the binding.</param>
		/// <param name="column">The relevant Column</param>
		/// <param name="culture">The culture to use for formatting.</param>
		/// <returns></returns>
		public override object ApplyFormatting(object value, Column column, System.Globalization.CultureInfo culture)
		{
			if (value is ManualDateTime)
			{
				string format = column.FormatStringResolved;

				if (string.IsNullOrEmpty(format))
					format = column.DataField.FormatString;

				if (!string.IsNullOrEmpty(format))
					return ManualDateTimeConverter.ToString((ManualDateTime)value, format, culture);
			}
			return base.ApplyFormatting(value, column, culture);
		}

		#endregion //ApplyFormatting Override

        #region InitializeEditor Override

        /// <summary>
		/// Initializes the <see cref="ManualDateTimeEditor"/>.
        /// </summary>
		/// <param name="editor">The editor to initialize.</param>
		/// <param name="cell">The relevant cell.</param>
		protected override void InitializeEditor(ManualDateTimeEditor editor, Cell cell)
        {
			ManualDateTimeColumn column = (ManualDateTimeColumn)cell.Column;

			editor.BeginInit();
			editor.StringFormat = column.FormatStringResolved;
			editor.DefaultTimeOfDay = column.DefaultTimeOfDay;
			editor.LocalTimeZoneToken = column.LocalTimeZoneToken;
			editor.Minimum = column.Minimum;
			editor.Maximum = column.Maximum;
			editor.NullSpinBehavior = column.NullSpinBehavior;
			editor.NullSpinValue = column.NullSpinValue;

			Type valueType = Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;
			editor.TreatStringOutsideMinMaxAsText = valueType == typeof(ManualDateTime);
            
			editor.EndInit();
			
			base.InitializeEditor(editor, cell);
		}

		#endregion //InitializeEditor Override

        #region InitializeTextBlock Override
       
		/// <summary>
		/// Intiailizes the <see cref="TextBlock"/>.
		/// </summary>
		protected override void InitializeTextBlock(TextBlock tb, Cell cell)
		{
			ManualDateTimeColumn column = (ManualDateTimeColumn)cell.Column;
			
			// bind to a shared  binding
			BindingOperations.SetBinding(tb, TextBlock.StyleProperty, column.TextBlockBinding);
		}
		#endregion // InitializeTextBlock Override
	}
}
