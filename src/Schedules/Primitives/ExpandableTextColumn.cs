using System;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	internal class ExpandableTextColumn : EditableColumn
	{
		#region Construct/Destroy

		public ExpandableTextColumn()
		{
		}

		#endregion Construct/Destroy

		#region Base Class Overrides

		#region GenerateContentProvider

		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new ExpandableTextColumnContentProvider();
		} // GenerateContentProvider()

		#endregion GenerateContentProvider

		#endregion Base Class Overrides

		#region Methods

		#region ExpansionIndicatorStyle

		/// <summary>
		/// Identifies the <see cref="ExpansionIndicatorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ExpansionIndicatorStyleProperty = DependencyPropertyUtilities.Register("ExpansionIndicatorStyle",
			typeof(Style),
			typeof(ExpandableTextColumn),
			null,
			OnExpansionIndicatorStyleChanged);

		/// <summary>
		/// Callback ran when the value of the <see cref="ExpansionIndicatorStyle"/> property changes.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnExpansionIndicatorStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ExpandableTextColumn expandableColumn = (ExpandableTextColumn)d;
			ProjectUtilities.ResetPanelRows(expandableColumn, true);
		}

		/// <summary>
		/// Gets/sets the <see cref="Style"/> to be applied to the expansion indicator.
		/// </summary>
		public Style ExpansionIndicatorStyle
		{
			get { return (Style)this.GetValue(ExpansionIndicatorStyleProperty); }
			set { this.SetValue(ExpansionIndicatorStyleProperty, value); }
		}

		#endregion ExpansionIndicatorStyle

		#region ExpansionProvider

		/// <summary>
		/// Identifies the <see cref="ProviderCreator"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ProviderCreatorProperty = DependencyPropertyUtilities.Register("ProviderCreator",
			typeof(Func<ExpandableColumnInfoProvider>),
			typeof(ExpandableTextColumn),
			DependencyPropertyUtilities.CreateMetadata(null, OnProviderCreatorChanged));

		/// <summary>
		/// Callback ran when the value of the <see cref="ProviderCreator"/> property changes.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnProviderCreatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ExpandableTextColumn expandableColumn = (ExpandableTextColumn)d;
			ProjectUtilities.ResetPanelRows(expandableColumn, true);
		}

		/// <summary>
		/// Function that creates an <see cref="ExpandableColumnInfoProvider"/> to be used by <see cref="ExpandableTextColumnContentProvider.IndentPanel"/> associated with this column.
		/// </summary>
		public Func<ExpandableColumnInfoProvider> ProviderCreator
		{
			get { return (Func<ExpandableColumnInfoProvider>)this.GetValue(ProviderCreatorProperty); }
			set { this.SetValue(ProviderCreatorProperty, value); }
		}

		#endregion ExpansionProvider

		#region TextBlockStyle

		/// <summary>
		/// Identifies the <see cref="TextBlockStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextBlockStyleProperty = DependencyPropertyUtilities.Register("TextBlockStyle",
			typeof(Style),
			typeof(ExpandableTextColumn),
			null,
			OnTextBlockStyleChanged);

		/// <summary>
		/// Callback ran when the value of the <see cref="TextBlockStyle"/> property changes.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnTextBlockStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ExpandableTextColumn expandableColumn = (ExpandableTextColumn)d;
			ProjectUtilities.ResetPanelRows(expandableColumn, true);
		}

		/// <summary>
		/// Gets/sets the <see cref="Style"/> to be applied to the <see cref="TextBlock"/> comprising the display element.
		/// </summary>
		public Style TextBlockStyle
		{
			get { return (Style)this.GetValue(TextBlockStyleProperty); }
			set { this.SetValue(TextBlockStyleProperty, value); }
		}

		#endregion TextBlockStyle

		#endregion Methods
	}
}
