/*
 * Orders protective orders by creation time, earliest first, through a single shared instance
 * created on first use of Instance; Compare passes both creation times to DateTime.Compare.
 */
using System;
using System.Collections.Generic;
using Instruments2;

namespace Scalper
{
	internal class PlacedTimeComparer : IComparer<OrderTypes.ProtectiveOrder>
	{
		private static PlacedTimeComparer _backToFrontDateComparer;

		public static PlacedTimeComparer Instance
		{
			get
			{
				if (_backToFrontDateComparer == null)
				{
					_backToFrontDateComparer = new PlacedTimeComparer();
				}

				return _backToFrontDateComparer;
			}
		}

		public int Compare(OrderTypes.ProtectiveOrder x, OrderTypes.ProtectiveOrder y)
		{
			return DateTime.Compare(x.GetCreationTime(), y.GetCreationTime());
		}
	}
}
