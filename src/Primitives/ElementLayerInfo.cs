namespace Infragistics.Controls.Primitives
{
	using System;
	using System.Collections.Generic;
	#region ElementLayerInfo

	/// <summary>
	/// A class which describes the dependencies that an <see cref="ElementLayer"/> has with regards to positioning (zIndex) and measure order.
	/// </summary>
	internal class ElementLayerInfo
	{
		#region Members
		private readonly string _identifier;

		private ElementOrderInfo _zIndexOrdering;
		private ElementOrderInfo _measureOrdering;

		internal static readonly IEqualityComparer<string> IdComparer = StringComparer.InvariantCultureIgnoreCase;
		#endregion // Members

		#region Constructor

		/// <summary>
		/// Creates an instance of an <see cref="ElementLayerInfo"/>. Equivalent to calling the 5 param constructor with last two values set to null.
		/// </summary>
		/// <param name="identifier">This value uniquely identifies your layer and layers that reference this information when describing their dependencies.</param>
		/// <param name="renderBelow">All ids that should be below (rendered underneath) this layer.</param>
		/// <param name="renderAbove">All ids that should be above (rendered on top of) this layer.</param>
		public ElementLayerInfo(string identifier, IEnumerable<string> renderBelow, IEnumerable<string> renderAbove)
			: this(identifier, renderBelow, renderAbove, null, null)
		{
		}
		internal ElementLayerInfo(string identifier, IEnumerable<string> renderBelow, IEnumerable<string> renderAbove, IEnumerable<string> measureBefore, IEnumerable<string> measureAfter)
		{
			CoreUtilities.ValidateNotNull(identifier, "identifier");

			this._identifier = identifier;

			this._zIndexOrdering = new ElementOrderInfo(this, renderAbove, renderBelow);
			this._measureOrdering = new ElementOrderInfo(this, measureBefore, measureAfter);
		}
		#endregion // Constructor

		#region Properties

		/// <summary>
		/// The unique identifier this layer uses to differentiate itself from other layers.
		/// </summary>
		public string Identifier { get { return this._identifier; } }

		internal ElementOrderInfo MeasureOrderPositioning
		{
			get { return this._measureOrdering; }
		}

		internal ElementOrderInfo ZIndexPositioning
		{
			get { return this._zIndexOrdering; }
		}

		#endregion // Properties

		#region ElementOrderInfo
		/// <summary>
		/// Describes the dependencies the provided <see cref="Layer"/> has with relation to it's ordering.
		/// </summary>
		internal class ElementOrderInfo : ISupportPositioning
		{
			public readonly ElementLayerInfo Layer;
			private IEnumerable<string> _before;
			private IEnumerable<string> _after;
			internal ElementOrderInfo(ElementLayerInfo layer, IEnumerable<string> before, IEnumerable<string> after)
			{
				this.Layer = layer;
				this._before = before;
				this._after = after;
			}

			#region ISupportPositioning Members

			public IEnumerable<string> After
			{
				get { return this._after; }
			}

			public IEnumerable<string> Before
			{
				get { return this._before; }
			}

			public string Key
			{
				get { return this.Layer._identifier; }
			}
			#endregion

		}
		#endregion // ElementOrderInfo
	}
	#endregion // ElementLayerInfo
}
