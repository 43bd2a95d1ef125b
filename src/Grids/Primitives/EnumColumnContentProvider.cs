using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Editors;
using System;
using System.Windows.Data;
using System.Collections.Generic;

namespace Infragistics.Controls.Grids.Primitives {

	/// <summary>
	/// A <see cref="BodyContentProvider"/> that can display a strongly typed enum.
	/// </summary>
    /// <typeparam name="T">An enum type.</typeparam>
	internal class EnumColumnContentProvider<T> : Infragistics.Controls.Grids.Primitives.TextBlockColumnContentProvider
		where T : struct
    {
        #region Member Variables

        private ComboBox _combo;
        private T? _lastValue;
        internal Func<Object, Object> ConvertToEnumCallback;
        internal Func<Object, Object> ConvertFromEnumCallback;

        #endregion //Member Variables

        #region Constructor

        static EnumColumnContentProvider()
        {
            if(typeof(T).IsEnum == false)
                throw new InvalidOperationException("The 'T' must be an enumeration.");
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public EnumColumnContentProvider()
        {
        }

        #endregion //Constructor

        #region BodyContentProvider Implementation

        #region ApplyFormatting

        /// <summary>
        /// Applies any formatting to a string that is about to editor be displayed or edited.
        /// </summary>
        /// <param name="value">The value obtained from the binding.</param>
        /// <param name="column">The relevant column</param>
        /// <param name="culture">The culture to use for formatting.</param>
        /// <returns>A string that can be displayed.</returns>
        public override object ApplyFormatting(object value, Column column, System.Globalization.CultureInfo culture)
        {
            value = this.ConvertToEnum(value);

            if (value is T)
            {
                T typedValue = (T)value;
                _lastValue = typedValue;
                return EnumHelper<T>.ToDisplayString(typedValue);
            }

            _lastValue = null;
            return base.ApplyFormatting(value, column, culture);
        }

        #endregion //ApplyFormatting	

		#region RemovePaddingDuringEditing

		/// <summary>
		/// If this provider resolves an editor control that hosts its own internal padding then it should override this method and return true. See the remarks section for more details.
		/// </summary>
		/// <remarks>
		/// <para class="body">Overriding this property and returning true allows the editing cell control to allow the resolved editor to fill the entire cell with no padding.</para>
		/// </remarks>
		public override bool RemovePaddingDuringEditing
		{
			get { return true; }
		}
		#endregion //RemovePaddingDuringEditing	

        #region EditorRemoved

        /// <summary>
        /// Called when the editor has been removed from the visual tree.
        /// </summary>        		
        public override void EditorRemoved()
        {
            base.EditorRemoved();

            if (_combo != null)
            {
                _combo.SelectionChanged -= new SelectionChangedEventHandler(OnComboSelectionChanged);
                _combo.ClearValue(System.Windows.Controls.Primitives.Selector.SelectedValueProperty);
                _combo = null;
            }
        }

        #endregion //EditorRemoved	

        #region FocusEditor

        /// <summary>
        /// Sets the focus to the editor control.
        /// </summary>
        protected internal override void FocusEditor()
        {
            if (_combo != null)
                _combo.Focus();
        }

        #endregion //FocusEditor

        #region ResolveEditorControl

        /// <summary>
        /// Resolves and returns the editor control for the specified cell.
        /// </summary>
        // <param name="cell">The cell.</param>
        // <param name="editorValue">The resolved editor value to bind to the editor for the <see cref="Cell"/>.</param>
        // <param name="availableWidth">The width of the cell.</param>
        // <param name="availableHeight">The height of the cell.</param>
        // <param name="editorBinding">The <see cref="Editor.ValueProperty"/> to <see cref="Cell.ValueResolved"/> binding. The editor can bind to any other appropriate property as well (for example, the Text property of the <see cref="TextBox"/> editor).</param>
        // <returns>The editor control for the cell.</returns>
        // <remarks>
        //     <para className="body">
        // A subclass of <see cref="BodyContentProvider"/> can override this method to resolve and 
        // return the editor used for editing a <see cref="Cell"/>. Editor controls must derive from <b>Control</b>.</para>
        // </remarks>		
        protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue,
            double availableWidth, double availableHeight, Binding editorBinding)
        {
            var column = cell.Column as EnumColumn;

            if (_combo == null)
            {
                _combo = new ComboBox();

                // Apply any filtering, no need to populate the list at this point.
                var filterProvider = column.EditModeDropDownFilterProvider;
                var filterCallback = filterProvider != null ? filterProvider(cell) : null;

                var list = new List<Tuple<object, string>>();

                foreach (var displayString in EnumHelper<T>.DisplayStrings)
                {
                    object enumValue = EnumHelper<T>.FromDisplayString(displayString);
                    enumValue = this.ConvertFromEnum(enumValue);
                       
                    if (filterCallback == null || filterCallback(enumValue))
                        // Create a tuple of the enum and the display string.
                        list.Add(Tuple.Create(enumValue, displayString));
                }

                _combo.SelectedValuePath = "Item1";
                _combo.DisplayMemberPath = "Item2";
                _combo.ItemsSource = list;
            }

            ColumnContentProviderBase.SetControlStyle(_combo, cell.EditorStyleResolved);

            // Since we re-use this combo, we need to unhook previous handlers.
            _combo.SelectionChanged -= new SelectionChangedEventHandler(OnComboSelectionChanged);
            _combo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, editorBinding);
            _combo.SelectionChanged += new SelectionChangedEventHandler(OnComboSelectionChanged);

            return _combo;
        }

        #endregion //ResolveEditorControl	
    
        #region ResolveValueFromEditor

        /// <summary>
        /// Resolves the value from an editor control.
        /// </summary>
        /// <param name="cell">The cell being edited.</param>
        /// <returns>The value of the cell retrieved from the editor.</returns>
        /// <remarks>
        /// <para class="body">The XamGrid must be able to resolve the value of the dirty cell from the current editor. A call to this method is triggered when the grid is in the process of committing an edit and needs to resolve the most-current value from the editor.</para>
        /// <para class="body">Subclasses should override this method to resolve the value from the editor.</para>
        /// </remarks>		
        public override object ResolveValueFromEditor(Cell cell)
        {
            return _combo.SelectedValue;
        }

        #endregion //ResolveValueFromEditor	

        #endregion //BodyContentProvider Implementation

        #region Methods
        /// <summary>
        /// Converts a cell value to the enum value, using the callback if one was provided.
        /// </summary>
        /// <param name="value">The cell value.</param>
        /// <returns>The converted value.</returns>
        protected virtual Object ConvertToEnum(Object value)
        {
            if (ConvertToEnumCallback != null)
                return ConvertToEnumCallback(value);

            return value;
        }
        /// <summary>
        /// Converts an enum value to the cell value, using the callback if one was provided.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        /// <returns>The converted value.</returns>
        protected virtual Object ConvertFromEnum(Object enumValue)
        {
            if (ConvertFromEnumCallback != null)
                return ConvertFromEnumCallback(enumValue);

            return enumValue;
        }
        #endregion //Methods

        #region Event Handlers

        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Object currentSelection = _combo.SelectedValue;
            base.NotifyEditorValueChanged(currentSelection);
        }
        #endregion //Event Handlers
    }
}
