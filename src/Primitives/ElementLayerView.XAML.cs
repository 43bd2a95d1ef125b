/*
 * Connects element layers to WPF. Each view owns a private panel that forwards measure and arrange
 * to whichever layer is attached, so invalidating the view makes WPF call back into the layer. The
 * container reads layer info from these panels to order measuring, and extension methods turn a
 * layer or container into its panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Primitives
{
   #region ElementLayerView
   internal class XamlElementLayerView<TViewModel> : ElementLayerViewSingle
      where TViewModel : class
   {
      private ElementLayerPanel _view;

      internal XamlElementLayerView()
      {
         this._view = new ElementLayerPanel(this);
      }

      internal Panel View
      {
         get { return this._view; }
      }

      #region Implementation
      public override void InvalidateArrange()
      {
         this._view.InvalidateArrange();
      }

      public override void InvalidateMeasure()
      {
         this._view.InvalidateMeasure();
      }

      private class ElementLayerPanel : Panel
      {
         internal readonly XamlElementLayerView<TViewModel> LayerView;
         internal ElementLayerPanel(XamlElementLayerView<TViewModel> layerView)
         {
            this.LayerView = layerView;
         }

         protected override Size ArrangeOverride(Size finalSize)
         {
            // The layer's arranged rect is merged with the full final size, so the result never
            // shrinks, e.g. 200x100 with a target of 0,0,250,80 gives 250x100.
            Rect arrangeRect = new Rect(0d, 0d, finalSize.Width, finalSize.Height);

            ElementLayer layer = this.LayerView.Layer;
            if (layer != null)
            {
               Rect target = layer.ArrangeOverride(finalSize);
               arrangeRect.Union(target);
            }
            return new Size(arrangeRect.Width, arrangeRect.Height);
         }

         protected override Size MeasureOverride(Size availableSize)
         {
            // With no attached layer the panel asks for zero size.
            Size retVal = new Size();

            ElementLayer layer = this.LayerView.Layer;
            if (layer != null)
            {
               Size s = layer.MeasureOverride(availableSize);
               retVal.Width = Math.Max(retVal.Width, s.Width);
               retVal.Height = Math.Max(retVal.Height, s.Height);
            }

            return retVal;
         }
      }

      internal static ElementLayerInfo GetLayerInfo(UIElement element)
      {
         ElementLayerPanel panel = element as ElementLayerPanel;
         // Null for any element that isn't this panel type, or whose view has no attached layer,
         // as after Detach.
         if (panel == null || panel.LayerView.Layer == null)
            return null;

         return panel.LayerView.Layer.LayerInfo;
      }
      #endregion // Implementation

   }
   #endregion // ElementLayerView

   #region Extensions
   internal static class ElementLayerExtensions
   {
      public static Panel ToView<T>(this IElementLayerContainer<T> container) where T : class
      {
         // The cast throws unless the container is an ElementLayerContainer.
         return (ElementLayerContainer<T>)container;
      }

      public static Panel ToView<T>(this ElementLayer<T> layer) where T : class
      {
         return ((XamlElementLayerView<T>)layer.View).View;
      }
   }
   #endregion // Extensions

}
