namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// Base class for the view used by an <see cref="ElementLayer"/> to abstract out the UI elements it is displayed with.
	/// </summary>
	internal abstract class ElementLayerView : IElementLayerView
	{
		#region Constructor
		/// <summary>
		/// Instantiates an instance of ElementLayerView
		/// </summary>
		protected ElementLayerView()
		{
		}
		#endregion // Constructor

		#region IElementLayerView Members

		public abstract void Attach(ElementLayer layer);

		public abstract void Detach(ElementLayer layer);

		public abstract void InvalidateMeasure();

		public abstract void InvalidateArrange();

		#endregion
	}

	internal interface IElementLayerView
	{
		void InvalidateArrange();

		void InvalidateMeasure();

		void Attach(ElementLayer layer);

		void Detach(ElementLayer layer);
	}

	/// <summary>
	/// The view object for an <see cref="ElementLayer"/> that has a single <see cref="System.Windows.UIElement"/> as it's target.
	/// </summary>
	internal abstract class ElementLayerViewSingle : ElementLayerView
	{
		#region Members
		private ElementLayer _layer;
		#endregion // Members

		#region Constructor

		protected ElementLayerViewSingle()
		{
		}
		#endregion // Constructor

		#region Base Class Overrides
		public override void Attach(ElementLayer layer)
		{
			this._layer = layer;
		}

		public override void Detach(ElementLayer layer)
		{
			this._layer = null;
		}

		protected ElementLayer Layer
		{
			get { return this._layer; }
		}
		#endregion // Base Class Overrides

	}
}
