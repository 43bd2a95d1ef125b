/*
 * Supplies grid cell content for spin-editor columns, with a percent-specific subclass. The
 * generic provider creates one editor per provider instance on first edit and reuses it for later
 * cells. On each edit it reapplies cell settings through the virtual InitializeEditor before
 * binding Value, and it reports every editor value change to the grid. The percent subclass copies
 * the PercentColumn settings into a PercentEditor and scales decimal display values by
 * ToStringFactor before formatting them.
 */
using System;
using System.Linq;
using Infragistics.Controls.Editors.Primitives;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace Infragistics.Controls.Grids.Primitives
{
	internal class SpinEditorColumnContentProvider<TEditor, TValue> : TextBlockColumnContentProvider where TEditor : SpinEditor<TValue>, new()
	{
		#region Members

		/// <summary>
		/// Created by the first ResolveEditorControl call and kept afterwards, because
		/// EditorRemoved does not clear it.
		/// </summary>
		TEditor _editor;

		#endregion //Members

		#region Methods

		#region Public Methods
		public SpinEditorColumnContentProvider()
			: base()
		{
		}

		#region EditorRemoved

		/// <summary>
		/// Leaves the editor and its ValueChangedInternal subscription in place so the next edit
		/// reuses them.
		/// </summary>
		public override void EditorRemoved()
		{
		}
		#endregion //EditorRemoved 

		#region FocusEditor

		/// <summary>
		/// Before the first edit creates the editor, this does nothing.
		/// </summary>
		protected internal override void FocusEditor()
		{
			//move the focus to editor
			if (this._editor != null)
			{
				this._editor.FocusEditor();
			}
		}
		#endregion //FocusEditor 

		#region RemovePaddingDuringEditing

		public override bool RemovePaddingDuringEditing
		{
			get
			{
				return true;
			}
		}
		#endregion //RemovePaddingDuringEditing 

		#region ResolveEditorControl

		/// <summary>
		/// Creation, the min/max setting and the event subscription run only once, so the handler
		/// is never attached twice. InitializeEditor runs before SetBinding on every call, so the
		/// current cell's column settings are in place before the bound value reaches the editor.
		/// </summary>
		protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			if (null == this._editor)
			{
				this._editor = new TEditor();

				this._editor.SetValue(SpinEditor<TValue>.EnsureValueIsWithinMinMaxProperty, KnownBoxes.FalseBox);

				this._editor.ValueChangedInternal += OnEditorValueChanged;
			}

			InitializeEditor(this._editor, cell);

			this._editor.SetBinding(SpinEditor<TValue>.ValueProperty, editorBinding);

			return this._editor;
		}
		#endregion //ResolveEditorControl

		#region ResolveValueFromEditor

		/// <summary>
		/// CommitEditValue runs first so that text still being typed is included in Value. Returns
		/// null if no edit has created the editor yet.
		/// </summary>
		public override object ResolveValueFromEditor(Cell cell)
		{
			object value = null;

			if (this._editor != null)
			{
				this._editor.CommitEditValue();

				return this._editor.Value;
			}

			return value;
		}
		#endregion //ResolveValueFromEditor

		#endregion //Public Methods
		#region Private Methods

		#region InitializeEditor

		/// <summary>
		/// Base step applies the cell's resolved editor style. Overrides call it after their own
		/// setup.
		/// </summary>
		protected virtual void InitializeEditor(TEditor editor, Cell cell)
		{
			SetControlStyle(editor, cell.EditorStyleResolved);
		}
		#endregion //InitializeEditor 

		#region OnEditorValueChanged

		/// <summary>
		/// Reports the editor's current Value and ignores the event args.
		/// </summary>
		private void OnEditorValueChanged(object sender, EventArgs e)
		{
			this.NotifyEditorValueChanged(this._editor.Value);
		}
		#endregion //OnEditorValueChanged 

		#endregion //Private Methods
		#endregion //Methods
	}

	internal class PercentColumnContentProvider : SpinEditorColumnContentProvider<PercentEditor, decimal?>
	{
		#region Methods

		#region Public Methods

		#region ApplyFormatting

		/// <summary>
		/// Only boxed decimals take the scaled path. The format comes from FormatStringResolved,
		/// falls back to the data field's format, and, if both are empty, goes to base formatting.
		/// Example: 0.25 with ToStringFactor 100 and format "n1" becomes 25.00, which formats as
		/// "25.0" in en-US. The column must be a PercentColumn, or the cast throws.
		/// </summary>
		public override object ApplyFormatting(object value, Column column, System.Globalization.CultureInfo culture)
		{
			if (value is decimal)
			{
				string formatString = column.FormatStringResolved;

				//if we are delegating the formatting to .NET and we could not resolve a non-empty format string, use the typeformat string
				if (string.IsNullOrEmpty(formatString))
					formatString = column.DataField.FormatString;

				if (!string.IsNullOrEmpty(formatString))
				{
					// We need to make the conversion first since the format string is designed to handle scaled values.
					//
					
					#region Conversion from scaled value to unscaled value
					var innerValue = (decimal)value;

					innerValue *= ((PercentColumn)column).ToStringFactor;

					return innerValue.ToString(formatString, culture);
					#endregion 
				}
			}

			return base.ApplyFormatting(value, column, culture);
		}
		#endregion //ApplyFormatting 

		#endregion //Public Methods

		#region Private Methods 

		#region InitializeEditor

		/// <summary>
		/// The editor is nullable when the column's DataType is a Nullable&lt;T&gt; or object.
		/// BeginInit/EndInit batch the property assignments. The base call comes last so the editor
		/// style is applied after these values.
		/// </summary>
		protected override void InitializeEditor(PercentEditor editor, Cell cell)
		{
			PercentColumn column = (PercentColumn)cell.Column;

			editor.BeginInit();
			editor.IsNullable = Nullable.GetUnderlyingType(column.DataType) != null || column.DataType == typeof(object);

			editor.StringFormat = column.FormatStringResolved;
			editor.Minimum = column.Minimum;
			editor.Maximum = column.Maximum;
			editor.NullSpinBehavior = column.NullSpinBehavior;
			editor.NullSpinValue = column.NullSpinValue;
			editor.ToStringFactor = column.ToStringFactor;
			editor.FromStringFactor = column.FromStringFactor;
			editor.SmallChange = column.SmallChange;
			editor.SpinToNearestSmallChange = column.SpinToNearestSmallChange;
			editor.EndInit();

			base.InitializeEditor(editor, cell);
		}
		#endregion //InitializeEditor 

		#region InitializeTextBlock 
		/// <summary>
		/// Applies only the column's TextBlockStyle and skips any base initialization.
		/// </summary>
		protected override void InitializeTextBlock(TextBlock tb, Cell cell)
		{
			PercentColumn column = (PercentColumn)cell.Column;

			tb.Style = column.TextBlockStyle;
		} 
		#endregion //InitializeTextBlock

		#endregion //Private Methods 

		#endregion //Methods
	}
}
