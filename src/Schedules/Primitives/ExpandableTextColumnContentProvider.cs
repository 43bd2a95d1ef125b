/*
 * Shows a cell as a TextBlock indented by the row's depth, with an expansion indicator to its
 * left, and edits it in a TextBox. ResolveDisplayElement wraps the inherited TextBlock in one
 * IndentPanel, which is built on first use with an info provider from the column's
 * ProviderCreator, and points that provider at the row's data. AdjustDisplayElement and
 * ResetContent keep that item current or clear it. The panel re-measures on the provider's
 * "Version" notice, and toggling the indicator writes IsExpanded back to the provider through a
 * two-way binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using ExpansionIndicator = Infragistics.Controls.Primitives.ExpansionIndicator;

namespace Infragistics.Controls.Schedules.Primitives
{
	internal class ExpandableTextColumnContentProvider : TextBlockColumnContentProvider
	{
		#region Member Vars

		private TextBox _textBox;
		private IndentPanel _panel;

		#endregion Member Vars

		#region Construct/Destroy

		internal ExpandableTextColumnContentProvider()
		{
		}

		#endregion Construct/Destroy

		#region Base Class Overrides

		#region AdjustDisplayElement

		public override void AdjustDisplayElement(Cell cell)
		{
			base.AdjustDisplayElement(cell);

			// A reused cell may now show another row, so the provider is repointed at its data;
			// before ResolveDisplayElement has built the panel this is skipped.
			if (null != _panel)
				_panel.DataItem = cell.Row.Data;
		}

		#endregion AdjustDisplayElement

		#region FocusEditor

		protected internal override void FocusEditor()
		{
			if (_textBox != null)
				_textBox.Focus();
		}

		#endregion FocusEditor

		#region InitializeTextBlock

		protected override void InitializeTextBlock(TextBlock tb, Cell cell)
		{
			ExpandableTextColumn expandableColumn = (ExpandableTextColumn)cell.Column;
			// Runs inside the base ResolveDisplayElement, so the column's TextBlockStyle is
			// reapplied each time the display element is resolved.
			tb.Style = expandableColumn.TextBlockStyle;
		}

		#endregion InitializeTextBlock

		#region EditorRemoved

		public override void EditorRemoved()
		{
		} // EditorRemoved()

		#endregion EditorRemoved

		#region RemovePaddingDuringEditing

		public override bool RemovePaddingDuringEditing
		{
			get { return true; }
		}

		#endregion RemovePaddingDuringEditing

		#region ResetContent

		public override void ResetContent()
		{
			// Setting null goes through the provider's DataItem setter, which raises Version
			// unless the item was already null.
			if (null != _panel)
				_panel.DataItem = null;

			base.ResetContent();
		}

		#endregion ResetContent

		#region ResolveDisplayElement

		public override System.Windows.FrameworkElement ResolveDisplayElement(Grids.Cell cell, System.Windows.Data.Binding cellBinding)
		{
			FrameworkElement textBlock = base.ResolveDisplayElement(cell, cellBinding);

			ExpandableTextColumn expandableColumn = (ExpandableTextColumn)cell.Column;

			// The panel and its provider are made once per content provider, and later calls keep
			// that first provider. A null creator gives a panel with no provider, which shows no
			// indent and no indicator.
			if (null == _panel)
				_panel = new IndentPanel(expandableColumn.ProviderCreator?.Invoke());

			_panel.IndicatorStyle = expandableColumn.ExpansionIndicatorStyle;
			_panel.DisplayElement = textBlock;
			// Pointing the provider at this row raises Version, which invalidates the panel's
			// measure.
			_panel.DataItem = cell.Row.Data;

			return _panel;
		}

		#endregion ResolveDisplayElement

		#region ResolveEditorControl

		protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			// The TextBox and its handlers are attached only once and reused for every edit; only
			// the style and binding are refreshed on each call.
			if (_textBox == null)
			{
				_textBox = new TextBox();
				_textBox.GotFocus += new RoutedEventHandler(this.OnTextBoxGotFocus);
				_textBox.TextChanged += new TextChangedEventHandler(OnTextChanged);
			}
			//Apply style
			ColumnContentProviderBase.SetControlStyle(_textBox, cell.EditorStyleResolved);

			_textBox.SetBinding(TextBox.TextProperty, editorBinding);

			return _textBox;
		}

		#endregion ResolveEditorControl

		#region ResolveValueFromEditor

		public override object ResolveValueFromEditor(Cell cell)
		{
			object value = null;

			// Reads the TextBox text directly and returns null if no editor has been created yet.
			if (_textBox != null)
				value = _textBox.Text;

			return value;
		}

		#endregion ResolveValueFromEditor

		#endregion Base Class Overrides

		#region Methods

		#region OnTextChanged

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Reports the text after each change to the base as the editor's current value.
			this.NotifyEditorValueChanged(_textBox.Text);
		}

		#endregion OnTextChanged

		#region OnTextBoxGotFocus

		private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			// Selecting everything on focus lets typing replace the existing value.
			_textBox.SelectAll();
		}

		#endregion OnTextBoxGotFocus

		#endregion Methods

		#region Private Classes

		#region IndentPanel

		/// <summary>
		/// Lays out the expansion indicator and the display element side by side, shifting them
		/// right by one indicator width per indent level.
		/// </summary>
		private class IndentPanel : Panel, IPropertyChangeListener, ITypedPropertyChangeListener<object, string>
		{
			#region Member Vars

			private FrameworkElement _displayElement;
			private ExpansionIndicator _expansionIndicator;
			private Style _indicatorStyle;
			private ExpandableColumnInfoProvider _infoProvider;

			#endregion Member Vars

			#region Construct/Destroy

			internal IndentPanel(ExpandableColumnInfoProvider infoProvider)
			{
				this.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
				this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;

				// Assigns _infoProvider through the helper, which also handles this panel's
				// listener registration on the provider.
				ScheduleUtilities.ManageListenerHelper<ExpandableColumnInfoProvider>(ref _infoProvider, infoProvider, this, false);
			}

			#endregion Construct/Destroy

			#region Base Class Overrides

			#region ArrangeOverride

			protected override Size ArrangeOverride(Size finalSize)
			{
				Rect bounds = new Rect(0, 0, finalSize.Width, finalSize.Height);

				int depth = this.IndentLevel;
				Size indicatorDesiredSize = _expansionIndicator.DesiredSize;

				// Text starts one indicator width per level in, and the indicator fills the slot
				// just before it. For example, width 16 at level 2 puts the text at 32 and the
				// indicator at 16 to 32. At level 0 the indicator sits at -16, outside the panel.
				double displayPosition = indicatorDesiredSize.Width * depth;

				// Arrange the indicator.
				Rect indicatorBounds = new Rect(displayPosition - indicatorDesiredSize.Width, 0, indicatorDesiredSize.Width, finalSize.Height);
				_expansionIndicator.Arrange(indicatorBounds);
				// Joining a rectangle with a negative x widens bounds, so the returned size can
				// exceed finalSize.
				bounds.Union(indicatorBounds);

				// Arrange the display element.
				if (_displayElement != null)
				{
					// The width is clamped at zero when the indent is larger than the space given.
					Rect displayBounds = new Rect(displayPosition, 0, Math.Max(finalSize.Width - displayPosition, 0), finalSize.Height);
					_displayElement.Arrange(displayBounds);
					bounds.Union(displayBounds);
				}
				return new Size(bounds.Width, bounds.Height);
			}

			#endregion ArrangeOverride

			#region MeasureOverride

			protected override Size MeasureOverride(Size availableSize)
			{
				// With no provider, the row counts as expanded and the indicator is hidden.
				bool isExpanded = _infoProvider == null || _infoProvider.IsExpanded;
				bool isExpansionIndicatorVisible = _infoProvider != null && _infoProvider.IsExpansionIndicatorVisible;

				// Setup the indicator.
				if (_expansionIndicator == null)
				{
					_expansionIndicator = new ExpansionIndicator();
					_expansionIndicator.IsExpanded = isExpanded;
					ColumnContentProviderBase.SetControlStyle(_expansionIndicator, _indicatorStyle);
					// Clicking the indicator changes its IsExpanded, which flows into
					// IndicatorIsExpanded and on to the provider in OnIndicatorIsExpandedChanged.
					this.SetBinding(IndicatorIsExpandedProperty, new Binding { Path = new PropertyPath("IsExpanded"), Source = _expansionIndicator, Mode = BindingMode.TwoWay });
					this.Children.Add(_expansionIndicator);
				}

				_expansionIndicator.SetValue(ExpansionIndicator.IndicatorVisibilityProperty, isExpansionIndicatorVisible ? KnownBoxes.VisibilityVisibleBox : KnownBoxes.VisibilityCollapsedBox);
				// Both values are read again from the provider on every measure, so it is the
				// Version-driven InvalidateMeasure that refreshes them.
				_expansionIndicator.SetValue(ExpansionIndicator.IsExpandedProperty, KnownBoxes.FromValue(isExpanded));

				// Measured without limits so that its natural width can serve as the indent unit.
				_expansionIndicator.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				Size indicatorSize = _expansionIndicator.DesiredSize;

				// For example, a 16-wide indicator at level 2 reserves 32. The height starts at
				// the indicator's height even at level 0.
				Size desiredSize = new Size(indicatorSize.Width * this.IndentLevel, indicatorSize.Height);

				// Only the space left after the indent is offered to the text, clamped at zero.
				availableSize.Width = Math.Max(availableSize.Width - desiredSize.Width, 0);

				// Measure the display element.
				if (_displayElement != null)
				{
					_displayElement.Measure(availableSize);
					Size displayElementSize = _displayElement.DesiredSize;

					desiredSize.Width += displayElementSize.Width;
					desiredSize.Height = ScheduleUtilities.Max(displayElementSize.Height, desiredSize.Height);
				}
				return desiredSize;
			}

			#endregion MeasureOverride

			#endregion Base Class Overrides

			#region Properties

			internal FrameworkElement DisplayElement
			{
				get { return _displayElement; }
				set
				{
					// The old child is removed before the new one is added, so the panel never
					// holds both.
					if (value != _displayElement)
					{
						if (null != _displayElement)
							this.Children.Remove(_displayElement);

						_displayElement = value;

						if (null != _displayElement)
							this.Children.Add(_displayElement);
					}
				}
			}

			internal Style IndicatorStyle
			{
				get { return _indicatorStyle; }
				set
				{
					if (value != _indicatorStyle)
					{
						_indicatorStyle = value;

						if (null != _expansionIndicator)
							ColumnContentProviderBase.SetControlStyle(_expansionIndicator, _indicatorStyle);

						// Re-measures even before the indicator exists; MeasureOverride applies
						// _indicatorStyle when it creates the indicator.
						this.InvalidateMeasure();
					}
				}
			}

			public object DataItem
			{
				get { return _infoProvider == null ? null : _infoProvider.DataItem; }
				set
				{
					// With no provider the value is dropped, and the getter returns null.
					if (null != _infoProvider)
						_infoProvider.DataItem = value;
				}
			}

			private int IndentLevel { get { return _infoProvider == null ? 0 : _infoProvider.GetIndentLevel(); } }

			#endregion Properties

			#region Methods

			/// <summary>
			/// Private target of the two-way binding to the indicator's IsExpanded; it defaults to
			/// true.
			/// </summary>
			private static readonly DependencyProperty IndicatorIsExpandedProperty = DependencyPropertyUtilities.Register("IndicatorIsExpanded",
				typeof(bool),
				typeof(IndentPanel),
				DependencyPropertyUtilities.CreateMetadata(KnownBoxes.TrueBox, OnIndicatorIsExpandedChanged));

			private static void OnIndicatorIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				IndentPanel indentPanel = (IndentPanel)d;
				ExpandableColumnInfoProvider infoProvider = indentPanel._infoProvider;

				if (infoProvider != null)
				{
					// Writes the toggle to the provider and re-measures so the indicator and
					// indent follow. With no provider, the change goes nowhere.
					infoProvider.IsExpanded = (bool)e.NewValue;

					indentPanel.InvalidateMeasure();
				}
			}

			private bool IndicatorIsExpanded
			{
				get { return (bool)this.GetValue(IndicatorIsExpandedProperty); }
				set { this.SetValue(IndicatorIsExpandedProperty, value); }
			}

			#region Event Handlers

			private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
			{
				// A press landing on this panel's indicator is marked handled, so it stops
				// bubbling to the cell and its ancestors.
				if (_expansionIndicator == PresentationUtilities.GetVisualAncestor<ExpansionIndicator>(e.OriginalSource as DependencyObject, null, this))
					e.Handled = true;
			}

			private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
			{
				if (_expansionIndicator == PresentationUtilities.GetVisualAncestor<ExpansionIndicator>(e.OriginalSource as DependencyObject, null, this))
					e.Handled = true;
			}

			void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
			{
				// Only the provider's own Version notice counts; other senders or property names
				// are ignored.
				if (dataItem == _infoProvider && property == "Version")
					this.InvalidateMeasure();
			}

			#endregion Event Handlers

			#endregion Methods
		}

		#endregion IndentPanel

		#endregion Private Classes
	}
}
