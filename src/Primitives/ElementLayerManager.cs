namespace Infragistics.Controls.Primitives
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using Infragistics.Controls.Schedules.Primitives;

	#region ElementLayerManager

	/// <summary>
	/// Creates the number of layer containers and objects need to satisfy the provider/mediator and returns everything the component needs.
	/// </summary>
	/// <typeparam name="TViewModel">The provider/mediator type of the component.</typeparam>
	internal class ElementLayerManager<TViewModel> where TViewModel : class
	{
		#region Members

		private readonly TViewModel _owner;
		private readonly Func<TViewModel, List<ElementLayer<TViewModel>>> _layerCreator;

		private IElementLayerContainer<TViewModel> _layerContainer;
		private Dictionary<String, ElementLayer<TViewModel>> _layersById;

		// This list should be stored in the order of the Z-Index.
		private List<ElementLayer<TViewModel>> _layers;
		#endregion // Members

		#region Constructors

		/// <summary>
		/// Creates an instance.
		/// </summary>
		public ElementLayerManager(TViewModel owner, Func<TViewModel, List<ElementLayer<TViewModel>>> layerCreator)
		{
			CoreUtilities.ValidateNotNull(owner);
			CoreUtilities.ValidateNotNull(layerCreator);

			this._owner = owner;
			this._layerCreator = layerCreator;

			this._layersById = new Dictionary<string, ElementLayer<TViewModel>>(ElementLayerInfo.IdComparer);
			this._layers = new List<ElementLayer<TViewModel>>();
		}
		#endregion // Constructors

		#region Properties

		internal IElementLayerContainer<TViewModel> Container { get { return this._layerContainer; } }

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Returns the <see cref="ElementLayer"/> that exists for the specified <paramref name="info"/> and is currently owned by this instance.
		/// </summary>
		/// <param name="info">Identifier of layer to get.</param>
		/// <returns>An existing layer or null.</returns>
		public ElementLayer<TViewModel> GetLayer(ElementLayerInfo info)
		{
			CoreUtilities.ValidateNotNull(info, "info");

			ElementLayer<TViewModel> retVal;

			if (!this._layersById.TryGetValue(info.Identifier, out retVal))
				return null;

			return retVal;
		}

		/// <summary>
		/// Invalidates the measure of all <see cref="ElementLayer"/>s owned by this instance.
		/// </summary>
		public void InvalidateMeasure(Func<ElementLayerInfo, bool> match = null)
		{
			foreach (var layer in this._layers)
			{
				if (match == null || match(layer.LayerInfo))
					layer.InvalidateMeasure();
			}
		}
		#endregion // Methods

		#region Internal Methods

		internal void InitializeContainer(IElementLayerContainer<TViewModel> layerContainer)
		{
			this.ClearLayers();

			this._layerContainer = layerContainer;

			this.InitializeLayers();
		}

		#endregion // Internal Methods

		#region Private Methods

		private void ClearLayers()
		{
			var layers = this._layers.ToArray();
			this._layers.Clear();
			this._layersById.Clear();

			foreach (var l in layers)
			{
				this._layerContainer.RemoveChild(l);
				l.Dispose();
				l.View.Detach(l);
			}
		}

		private void InitializeLayers()
		{
			this.ClearLayers();

			if (this._layerContainer == null)
				return;

			List<ElementLayer<TViewModel>> layers = this._layerCreator(this._owner);

			var dict = layers.ToDictionary(l => l.LayerInfo.Identifier);

			var positionInfo = layers.Select(l => l.LayerInfo.ZIndexPositioning).Cast<ISupportPositioning>().ToList();
			foreach (var keyPair in dict)
			{
				this._layersById[keyPair.Key] = keyPair.Value;
			}

			bool lostAllSortOrder;
			PositionSorter.Sort(positionInfo, out lostAllSortOrder, null);

			ElementLayerInfo.ElementOrderInfo posInfo;
			ElementLayer<TViewModel> layer;
			for (Int32 i = positionInfo.Count - 1; i >= 0; i--)
			{
				posInfo = (ElementLayerInfo.ElementOrderInfo)positionInfo[i];

				layer = this._layersById[posInfo.Key];

				this._layers.Add(layer);
				layer.View.Attach(layer);
				this._layerContainer.AddChild(layer);
			}
		}
		#endregion // Private Methods
	}

	internal interface IElementLayerContainer<TViewModel>
		where TViewModel : class
	{
		void AddChild(ElementLayer<TViewModel> layer);
		void RemoveChild(ElementLayer<TViewModel> layer);
	} 
	#endregion // ElementLayerManager
}
