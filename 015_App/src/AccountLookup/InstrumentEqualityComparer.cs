/*
 * Treats instruments as equal when their display names match exactly, hashing that same name so
 * Equals and GetHashCode agree; Default lazily creates one shared instance.
 */
using Instruments2;
using System.Collections.Generic;

namespace AccountLookup
{
	public partial class InstrumentEqualityComparer : IEqualityComparer<Trading.Orders.IInstrument>
	{
		public static InstrumentEqualityComparer Default
		{
			get
			{
				if (_default == null)
				{
					_default = new InstrumentEqualityComparer();
				}
				return _default;
			}
		}

		public bool Equals(Trading.Orders.IInstrument x, Trading.Orders.IInstrument y)
		{
			// A null on either side, even both, counts as unequal.
			if (x == null || y == null)
			{
				return false;
			}
			else
			{
				return x.DisplayName.Equals(y.DisplayName);
			}
		}

		public int GetHashCode(Trading.Orders.IInstrument obj)
		{
			if (obj == null)
			{
				return 0;
			}
			else
			{
				return obj.DisplayName.GetHashCode();
			}
		}
	}
}
