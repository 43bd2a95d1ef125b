// The content provider of the ManualProjectDurationColumn: shows a duration as text in the project's units and
// edits it in a text box, parsing the text back. Written from its callers in src/, after its siblings.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Grids.Primitives
{
	/// <summary>
	/// A content provider for the <see cref="ManualProjectDurationColumn"/>.
	/// </summary>
	internal class ManualProjectDurationColumnContentProvider : TextBlockColumnContentProvider
	{
		#region Member Variables

		private TextBox _editor;
		private Cell _editCell;
		private object _originalValue;

		#endregion //Member Variables

		#region Base Class Overrides

		#region ApplyFormatting
		/// <summary>
		/// Formats a duration with the column's format and units.
		/// </summary>
		public override object ApplyFormatting(object value, Column column, CultureInfo culture)
		{
			ManualProjectDurationColumn durationColumn = column as ManualProjectDurationColumn;

			if (durationColumn != null && (value is ManualProjectDuration || value is ProjectDuration))
				return Format(durationColumn, value, culture);

			return base.ApplyFormatting(value, column, culture);
		}
		#endregion //ApplyFormatting

		#region FocusEditor
		protected internal override void FocusEditor()
		{
			if (_editor != null && _editor.Focus())
				_editor.SelectAll();
		}
		#endregion //FocusEditor

		#region InitializeTextBlock
		protected override void InitializeTextBlock(TextBlock tb, Cell cell)
		{
			// the manual style for text that is not a duration
			BindingOperations.SetBinding(tb, TextBlock.StyleProperty, ((ManualProjectDurationColumn)cell.Column).TextBlockBinding);
		}
		#endregion //InitializeTextBlock

		#region RemovePaddingDuringEditing
		public override bool RemovePaddingDuringEditing
		{
			get { return true; }
		}
		#endregion //RemovePaddingDuringEditing

		#region ResolveEditorControl
		protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			if (_editor == null)
			{
				_editor = new TextBox();
				_editor.TextChanged += (s, e) =>
				{
					if (_editCell != null)
						this.NotifyEditorValueChanged(this.ResolveValueFromEditor(_editCell));
				};
			}

			SetControlStyle(_editor, cell.EditorStyleResolved);

			_editCell = null;
			_originalValue = editorValue;
			_editor.Text = Format((ManualProjectDurationColumn)cell.Column, editorValue, CultureInfo.CurrentCulture);
			_editCell = cell;

			return _editor;
		}
		#endregion //ResolveEditorControl

		#region ResolveValueFromEditor
		/// <summary>
		/// Parses the text of the editor in the column's units. Text that is not a duration stays text for a manual
		/// duration, and leaves a plain duration unchanged; a duration below the column's minimum is raised to it.
		/// </summary>
		public override object ResolveValueFromEditor(Cell cell)
		{
			if (_editor == null)
				return null;

			ManualProjectDurationColumn column = (ManualProjectDurationColumn)cell.Column;
			ManualProjectDuration value = ManualProjectDurationConverter.FromString(_editor.Text, CultureInfo.CurrentCulture,
				column.MinutesPerDay, column.MinutesPerWeek, column.DaysPerMonth, column.DefaultFormat);

			ProjectDuration? duration = value.Value;
			ProjectDuration? minimum = column.Minimum;

			if (duration != null && minimum != null && duration.Value.Duration < minimum.Value.Duration)
				value = new ManualProjectDuration(new ProjectDuration(minimum.Value.Duration, duration.Value.Format, duration.Value.IsEstimated));

			Type type = column.DataType == null ? null : Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;

			if (type != typeof(ProjectDuration))
				return value;

			if (value.Value != null)
				return value.Value.Value;

			return value.Type == ManualValueType.Null && column.DataType != type ? null : _originalValue;
		}
		#endregion //ResolveValueFromEditor

		#endregion //Base Class Overrides

		#region Methods

		private static string Format(ManualProjectDurationColumn column, object value, IFormatProvider culture)
		{
			ManualProjectDuration duration = value is ProjectDuration ? new ManualProjectDuration((ProjectDuration)value) : value is ManualProjectDuration ? (ManualProjectDuration)value : default(ManualProjectDuration);

			return ManualProjectDurationConverter.ToString(duration, column.FormatStringResolved, culture,
				column.MinutesPerDay, column.MinutesPerWeek, column.DaysPerMonth, column.DefaultFormat);
		}

		#endregion //Methods
	}
}
