/*
 * Abstract base for a layer of elements drawn inside a scroller. It pairs a layer descriptor with
 * a view and leaves measuring and arranging to subclasses. Invalidation requests are forwarded to
 * the view, so the host's layout pass calls back into MeasureOverride and ArrangeOverride. The
 * generic subclass adds a required view model that derived layers read their data from.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Infragistics.Controls.Primitives
{
    /// <summary>
    /// Base class for classes containing data structures that build up elements for a scroller.
    /// </summary>
    internal abstract class ElementLayer : IDisposable
    {
        #region Member Variables

        private readonly ElementLayerInfo _layerInfo;
        private readonly IElementLayerView _view;
        #endregion //Member Variables

        /// <summary>
        /// Returns a Rect rather than a Size, so a subclass can report bounds that reach beyond
        /// finalSize; the drag layer, for example, unions in a bar rect that may lie outside it.
        /// </summary>
        protected internal abstract Rect ArrangeOverride(Size finalSize);

        protected internal abstract Size MeasureOverride(Size availableSize);

        #region Constructor

        internal ElementLayer(ElementLayerInfo layerInfo, IElementLayerView view)
        {
            // Both arguments pass through the not-null check before they are stored; the fields
            // are readonly and are set only here.
            CoreUtilities.ValidateNotNull(layerInfo);
            CoreUtilities.ValidateNotNull(view);

            _layerInfo = layerInfo;
            _view = view;
        }

        #endregion //Constructor	
    
        #region Properties

        #region LayerInfo

        internal ElementLayerInfo LayerInfo
        {
            get { return _layerInfo; }
        }

		#endregion //LayerInfo

        #region View

        protected internal IElementLayerView View
        {
            get { return _view; }
        }

        #endregion //View
        #endregion //Properties

        #region Methods

        /// <summary>
        /// The default only asks the view to rerun arrange; subclasses may override to add work.
        /// </summary>
        protected internal virtual void InvalidateArrange()
        {
            _view.InvalidateArrange();
        }

        protected internal virtual void InvalidateMeasure()
        {
            _view.InvalidateMeasure();
        }
        #endregion //Methods

        #region IDisposable implementation
        /// <summary>
        /// Empty here; subclasses that attach listeners override it to detach them and then call
        /// this base.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion IDisposable
    }

    internal abstract class ElementLayer<TViewModel> : ElementLayer where TViewModel : class
    {
        #region Member Variables

        private readonly TViewModel _viewModel;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// The view model is checked after the base constructor has already checked layerInfo and
        /// view.
        /// </summary>
        protected ElementLayer(TViewModel viewModel, IElementLayerView view, ElementLayerInfo layerInfo)
            : base(layerInfo, view)
        {
            CoreUtilities.ValidateNotNull(viewModel);

            _viewModel = viewModel;
        }

        #endregion //Constructor	
    
        #region Properties

        #region ViewModel

        public TViewModel ViewModel
        {
            get { return _viewModel; }
        }
        #endregion //ViewModel

        #endregion //Properties
    }
}
