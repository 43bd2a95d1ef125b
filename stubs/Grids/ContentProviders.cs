// Stand-in for the maker's grid library: the content providers that make a cell's display element and editor. Written from its callers in src/.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Infragistics.Controls.Grids.Primitives
{
	/// <summary>Makes the element that shows a cell and the editor that edits it; the grid makes one per cell control.</summary>
	public abstract class ColumnContentProviderBase
	{
		internal Action<object> EditorValueChanged;

		public virtual bool RemovePaddingDuringEditing
		{
			get { return false; }
		}

		/// <summary>Called each time the display element is shown for a cell.</summary>
		public virtual void AdjustDisplayElement(Cell cell)
		{
		}

		/// <summary>Formats a value for display with the column's resolved format string.</summary>
		public virtual object ApplyFormatting(object value, Column column, CultureInfo culture)
		{
			string format = column.FormatStringResolved;
			IFormattable formattable = value as IFormattable;
			return formattable != null && !string.IsNullOrEmpty(format) ? formattable.ToString(format, culture) : value;
		}

		/// <summary>Called after the editor has left the cell.</summary>
		public virtual void EditorRemoved()
		{
		}

		protected internal virtual void FocusEditor()
		{
		}

		/// <summary>Called when the cell control lets go of its cell.</summary>
		public virtual void ResetContent()
		{
		}

		public abstract FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding);

		protected virtual FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			return null;
		}

		public virtual object ResolveValueFromEditor(Cell cell)
		{
			return null;
		}

		public static void SetControlStyle(FrameworkElement control, Style style)
		{
			if (style != null && (style.TargetType == null || style.TargetType.IsInstanceOfType(control)))
				control.Style = style;
			else
				control.ClearValue(FrameworkElement.StyleProperty);
		}

		/// <summary>Tells the grid that the editor's value has changed.</summary>
		protected void NotifyEditorValueChanged(object value)
		{
			if (this.EditorValueChanged != null)
				this.EditorValueChanged(value);
		}

		/// <summary>The one-way binding of a display element to the cell's field of the row's data item (the cell control's data context).</summary>
		protected Binding ResolveBinding(Cell cell)
		{
			if (cell.Column is UnboundColumn || cell.Column is FillerColumn || string.IsNullOrEmpty(cell.Column.Key))
				return null;

			return new Binding(cell.Column.Key) { Mode = BindingMode.OneWay, Converter = new CellValueConverter(this, cell.Column) };
		}

		internal Binding GetCellBinding(Cell cell)
		{
			return this.ResolveBinding(cell);
		}

		internal FrameworkElement ResolveEditor(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			return this.ResolveEditorControl(cell, editorValue, availableWidth, availableHeight, editorBinding);
		}

		#region CellValueConverter
		// Runs the column's value converter and then the provider's formatting.
		private class CellValueConverter : IValueConverter
		{
			private readonly ColumnContentProviderBase _provider;
			private readonly Column _column;

			internal CellValueConverter(ColumnContentProviderBase provider, Column column)
			{
				_provider = provider;
				_column = column;
			}

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (_column.ValueConverter != null)
					value = _column.ValueConverter.Convert(value, targetType, _column.ValueConverterParameter, culture);

				value = _provider.ApplyFormatting(value, _column, culture);

				if (targetType == typeof(string) && value != null && !(value is string))
					value = System.Convert.ToString(value, culture);

				return value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return Binding.DoNothing;
			}
		}
		#endregion // CellValueConverter
	}

	internal class TextColumnContentProvider : ColumnContentProviderBase
	{
		private readonly TextBlock _textBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
		private TextBox _textBox;

		public override bool RemovePaddingDuringEditing
		{
			get { return true; }
		}

		public override FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding)
		{
			if (cellBinding != null)
				_textBlock.SetBinding(TextBlock.TextProperty, cellBinding);

			return _textBlock;
		}

		protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			if (_textBox == null)
			{
				_textBox = new TextBox();
				_textBox.TextChanged += (s, e) => this.NotifyEditorValueChanged(_textBox.Text);
			}

			SetControlStyle(_textBox, cell.EditorStyleResolved);
			_textBox.SetBinding(TextBox.TextProperty, editorBinding);
			return _textBox;
		}

		public override object ResolveValueFromEditor(Cell cell)
		{
			return _textBox == null ? null : _textBox.Text;
		}

		protected internal override void FocusEditor()
		{
			if (_textBox != null && _textBox.Focus())
				_textBox.SelectAll();
		}
	}

	internal class CheckBoxColumnContentProvider : ColumnContentProviderBase
	{
		private readonly CheckBox _display = new CheckBox { IsEnabled = false, HorizontalAlignment = HorizontalAlignment.Center };
		private CheckBox _editor;

		public override FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding)
		{
			if (cellBinding != null)
				_display.SetBinding(CheckBox.IsCheckedProperty, cellBinding);

			return _display;
		}

		protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			if (_editor == null)
			{
				_editor = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
				_editor.Click += (s, e) => this.NotifyEditorValueChanged(_editor.IsChecked);
			}

			SetControlStyle(_editor, cell.EditorStyleResolved);
			_editor.SetBinding(CheckBox.IsCheckedProperty, editorBinding);
			return _editor;
		}

		public override object ResolveValueFromEditor(Cell cell)
		{
			return _editor == null ? null : _editor.IsChecked;
		}

		protected internal override void FocusEditor()
		{
			if (_editor != null)
				_editor.Focus();
		}
	}

	internal class UnboundColumnContentProvider : ColumnContentProviderBase
	{
		public override FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding)
		{
			UnboundColumn column = cell.Column as UnboundColumn;
			if (column == null)
				return null;

			return new ContentPresenter { Content = new UnboundColumnDataContext { RowData = cell.Row.Data }, ContentTemplate = column.ItemTemplate };
		}
	}

	/// <summary>What the item template of an unbound column's cell is bound to: the row's data item as <see cref="RowData"/>.</summary>
	public class UnboundColumnDataContext
	{
		public object RowData { get; internal set; }
	}
}
