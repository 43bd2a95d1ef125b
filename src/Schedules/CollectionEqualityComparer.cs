/*
 * Treats two lists as equal through CoreUtilities.AreEqual and hashes a list by XOR-ing its
 * element hashes, with null elements counted as zero. XOR ignores order, so [a, b] and [b, a] hash
 * alike, and a null list hashes to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Controls.Schedules
{
	internal class CollectionEqualityComparer<TCollection, TElement> : IEqualityComparer<TCollection>, IEqualityComparer where TCollection : IList<TElement>
	{
		#region IEqualityComparer<TCollection> Members

		public bool Equals(TCollection x, TCollection y)
		{
			return Infragistics.CoreUtilities.AreEqual(x, y, null);
		}

		public int GetHashCode(TCollection obj)
		{
			if (obj != null)
				return obj.Aggregate(0, (h, i) => h ^ (i == null ? 0 : i.GetHashCode()));
			return 0;
		}

		#endregion

		#region IEqualityComparer Members

		bool IEqualityComparer.Equals(object x, object y)
		{
			// Arguments that are not TCollection make the cast throw InvalidCastException.
			return this.Equals((TCollection)x, (TCollection)y);
		}

		int IEqualityComparer.GetHashCode(object obj)
		{
			return this.GetHashCode((TCollection)obj);
		}

		#endregion
	}	
}
