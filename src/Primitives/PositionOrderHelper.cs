namespace Infragistics.Controls.Primitives
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// For use in any container where it provides a positionable item, to give the ability to measure each relative of their order when laying themselves out..
	/// </summary>
	/// <typeparam name="TChild">The type of data being ordered.</typeparam>
	internal class PositionOrderHelper<TChild> where TChild : class
	{
		private IList<TChild> _actualChildren;
		private Infragistics.Collections.WeakList<TChild> _lastVerifiedChildren;

		private Infragistics.Collections.WeakList<TChild> _measureOrderChildren;
		private Func<TChild, ISupportPositioning> _getPositionForChild;

		internal PositionOrderHelper(IList<TChild> actualChildren, Func<TChild, ISupportPositioning> getPositionForChild)
		{
			this._actualChildren = actualChildren;
			this._getPositionForChild = getPositionForChild;

			this._lastVerifiedChildren = new Infragistics.Collections.WeakList<TChild>();
			this._measureOrderChildren = new Infragistics.Collections.WeakList<TChild>();
		}


		private void BuildMeasureOrderChildren()
		{
			this._lastVerifiedChildren.Clear();
			this._measureOrderChildren.Clear();

			var items = new List<ISupportPositioning>();
			var defaultOrder = new List<ISupportPositioning>();

			var itemMap = new Dictionary<ISupportPositioning, TChild>();
			ISupportPositioning childPosInfo;

			foreach (TChild c in this._actualChildren)
			{
				this._lastVerifiedChildren.Add(c);

				childPosInfo = this._getPositionForChild(c) ?? new EmptySortPosition();
				items.Add(childPosInfo);
				defaultOrder.Add(childPosInfo);
				itemMap[childPosInfo] = c;
			}

			bool allSortPrioritiesLost;
			PositionSorter.Sort(items, out allSortPrioritiesLost, new DefaultMeasureComparer(defaultOrder));
			if (allSortPrioritiesLost)
			{
				items = defaultOrder;
			}
			foreach (ISupportPositioning i in items)
			{
				this._measureOrderChildren.Add(itemMap[i]);
			}
		}

		private class DefaultMeasureComparer : IComparer<ISupportPositioning>
		{
			IList<ISupportPositioning> _originalOrderList;

			internal DefaultMeasureComparer(IList<ISupportPositioning> originalOrder)
			{
				this._originalOrderList = originalOrder;
			}
			#region IComparer<ISupportPositioning> Members

			public int Compare(ISupportPositioning x, ISupportPositioning y)
			{
				if (x == y)
					return 0;

				Boolean xhas = CoreUtilities.HasItems(x.After) || CoreUtilities.HasItems(x.Before);
				Boolean yhas = CoreUtilities.HasItems(y.After) || CoreUtilities.HasItems(y.Before);

				if (xhas != yhas)
				{
					return yhas.CompareTo(xhas);
				}

				return this._originalOrderList.IndexOf(x).CompareTo(this._originalOrderList.IndexOf(y));
			}

			#endregion
		}

		/// <summary>
		/// Used for cases where not every element will provide a positioning info, but we need to put it somewhere.
		/// </summary>
		private class EmptySortPosition : ISupportPositioning
		{
			#region ISupportPositioning Members

			public IEnumerable<string> After { get { return null; } }

			public IEnumerable<string> Before { get { return null; } }

			public string Key { get { return String.Empty; } }
			#endregion
		}

		/// <summary>
		/// Gets an ordered list of all the actual children.
		/// </summary>
		public IEnumerable<TChild> GetOrderedItems()
		{
			if (!CoreUtilities.AreEqual(this._lastVerifiedChildren, this._actualChildren, null))
			{
				this.BuildMeasureOrderChildren();
			}

			return this._measureOrderChildren;
		}
	}
}
