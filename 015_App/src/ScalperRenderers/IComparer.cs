using System;
using System.Collections.Generic;

namespace ScalperRenderers
{
	/// <summary>
	/// Orders the orders or positions of a price by their price, highest first; a null on either side compares
	/// equal, so nulls stay where the sort leaves them.
	/// </summary>
	class DescendingKeyComparer : global::System.Collections.Generic.IComparer<OrderTypes.PositionBase>
	{
		public int Compare (OrderTypes.PositionBase x, OrderTypes.PositionBase y)
		{
			if (x == null || y == null)
			{
				return 0;
			}

			return y.GetPrice().CompareTo(x.GetPrice());
		}
	}

	/// <summary>
	/// Same as the descending price order with operands swapped, lowest price first; null still
	/// compares equal.
	/// </summary>
	class AscendingKeyComparer : global::System.Collections.Generic.IComparer<OrderTypes.PositionBase>
	{
		public virtual int Compare (OrderTypes.PositionBase x, OrderTypes.PositionBase y)
		{
			if (x == null || y == null)
			{
				return 0;
			}

			return x.GetPrice().CompareTo(y.GetPrice());
		}
	}

	/// <summary>
	/// Orders them by amount, largest first; null compares equal.
	/// </summary>
	class DescendingTotalComparer : global::System.Collections.Generic.IComparer<OrderTypes.PositionBase>
	{
		public int Compare (OrderTypes.PositionBase x, OrderTypes.PositionBase y)
		{
			if (x == null || y == null)
			{
				return 0;
			}

			return y.GetAmount().CompareTo(x.GetAmount());
		}
	}
}
