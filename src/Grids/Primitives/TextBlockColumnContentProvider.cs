/*
 * Supplies one reusable TextBlock as a cell's display element. ResolveDisplayElement first lets
 * subclasses prepare it through InitializeTextBlock, then binds its Text to the cell binding when
 * one is given. Otherwise AdjustDisplayElement binds it later from ResolveBinding, but only while
 * no binding has been set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Infragistics.Controls.Grids.Primitives
{
	internal abstract class TextBlockColumnContentProvider : ColumnContentProviderBase
	{
		#region Member Vars

		private TextBlock _tb;
		/// <summary>
		/// Set once Text has been bound, after which AdjustDisplayElement stops resolving bindings;
		/// nothing here resets it.
		/// </summary>
		private bool _bindingSet;

		#endregion Member Vars

		#region Construct/Destroy

		internal TextBlockColumnContentProvider()
		{
			_tb = new TextBlock();
		}

		#endregion Construct/Destroy

		#region Base Class Overrides

		#region AdjustDisplayElement

		public override void AdjustDisplayElement(Cell cell)
		{
			base.AdjustDisplayElement(cell);

			if (_bindingSet == false)
			{
				Binding binding = this.ResolveBinding(cell);

				if (binding != null)
				{
					_tb.SetBinding(TextBlock.TextProperty, binding);
					_bindingSet = true;
				}
			}

		} // AdjustDisplayElement(...)

		#endregion AdjustDisplayElement

		#region ResolveDisplayElement

		public override System.Windows.FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding)
		{
			this.InitializeTextBlock(_tb, cell);

			if ( cellBinding != null )
			{
				_tb.SetBinding(TextBlock.TextProperty, cellBinding);
				_bindingSet = true;
			}

			return _tb;
		}

		#endregion ResolveDisplayElement

		#endregion Base Class Overrides

		#region Methods

		/// <summary>
		/// Hook run on each ResolveDisplayElement before any binding is applied; the default does
		/// nothing.
		/// </summary>
		protected virtual void InitializeTextBlock(TextBlock tb, Cell cell)
		{
		}

		#endregion Methods
	}
}
