/*
 * Stacks the panels of element layers over one another, each filling the whole area. Layers come
 * and go through the container interface, which turns each layer into its panel. Measuring visits
 * children in the order a position helper derives from each layer's measure-order info, while
 * arranging and drawing order follow the Children collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Primitives
{
	internal class ElementLayerContainer<TViewModel> : Panel, IElementLayerContainer<TViewModel>
		where TViewModel : class
	{
		PositionOrderHelper<UIElement> _measureOrderHelper;

		internal ElementLayerContainer()
		{
			// Each child maps to its layer's measure-order info. Children that aren't layer panels
			// yield null, which the helper swaps for an empty position.
			this._measureOrderHelper = new PositionOrderHelper<UIElement>(
				new CoreUtilities.TypedList<UIElement>(this.Children),
				(child) =>
				{
					ElementLayerInfo layerInfo = XamlElementLayerView<TViewModel>.GetLayerInfo(child);
					if (layerInfo == null)
						return null;

					return layerInfo.MeasureOrderPositioning;
				});
		}

		#region Overrides

		protected override Size ArrangeOverride(Size finalSize)
		{
			Rect finalRect = new Rect(0, 0, finalSize.Width, finalSize.Height);
			foreach (UIElement child in this.Children)
			{
				// Every child gets the same full rect, so all layers overlap exactly.
				child.Arrange(finalRect);
			}
			return finalSize;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			Size retVal = new Size();
			Size childSize;
			// Children are measured in dependency order, not Children order. The result is the
			// largest width and the largest height seen, e.g. 100x20 and 50x40 give 100x40.
			foreach (UIElement child in this._measureOrderHelper.GetOrderedItems())
			{
				child.Measure(availableSize);
				childSize = child.DesiredSize;
				retVal.Width = Math.Max(childSize.Width, retVal.Width);
				retVal.Height = Math.Max(childSize.Height, retVal.Height);
			}
			return retVal;
		}

		#endregion

		/// <summary>
		/// Returns the <see cref="Panel"/> to be used by the specified <paramref name="layerInfo"/>.
		/// </summary>
		internal Panel GetLayerView(ElementLayerInfo layerInfo)
		{
			ElementLayerInfo li;
			foreach (UIElement child in this.Children)
			{
				li = XamlElementLayerView<TViewModel>.GetLayerInfo(child);
				// This compares references, so only the panel built for this exact info instance
				// matches.
				if (li == layerInfo)
				{
					return child as Panel;
				}
			}

			// Null when no child panel carries this layer info.
			return null;
		}

		#region IElementLayerContainer<TViewModel> Members

		public void AddChild(ElementLayer<TViewModel> layer)
		{
			// ToView casts the layer's view to the XAML view, so the layer must use one. Removal
			// below finds the same panel instance.
			this.Children.Add(layer.ToView<TViewModel>());
		}

		public void RemoveChild(ElementLayer<TViewModel> layer)
		{
			this.Children.Remove(layer.ToView<TViewModel>());
		}

		#endregion
	}
}
