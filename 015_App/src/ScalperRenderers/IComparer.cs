using System;
using System.Collections.Generic;

namespace ScalperRenderers
{
	/// <summary>
	/// Orders levels by GetKey, highest first; a null on either side compares equal, so nulls stay
	/// where the sort leaves them.
	/// </summary>
	class DescendingKeyComparer : global::System.Collections.Generic.IComparer<Instruments2.PriceLevel>
	{
		public int Compare (Instruments2.PriceLevel x, Instruments2.PriceLevel y)
		{
			if (x == null || y == null)
			{
				return 0;
			}

			return y.GetKey().CompareTo(x.GetKey());
		}
	}

	/// <summary>
	/// Same as the descending key order with operands swapped, lowest key first; null still
	/// compares equal.
	/// </summary>
	class AscendingKeyComparer : global::System.Collections.Generic.IComparer<Instruments2.PriceLevel>
	{
		public virtual int Compare (Instruments2.PriceLevel x, Instruments2.PriceLevel y)
		{
			if (x == null || y == null)
			{
				return 0;
			}

			return x.GetKey().CompareTo(y.GetKey());
		}
	}

	/// <summary>
	/// Orders levels by GetTotal, largest first; null compares equal.
	/// </summary>
	class DescendingTotalComparer : global::System.Collections.Generic.IComparer<Instruments2.PriceLevel>
	{
		public int Compare (Instruments2.PriceLevel x, Instruments2.PriceLevel y)
		{
			if (x == null || y == null)
			{
				return 0;
			}

			return y.GetTotal().CompareTo(x.GetTotal());
		}
	}
}
