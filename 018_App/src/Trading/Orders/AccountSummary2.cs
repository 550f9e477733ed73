/*
 * Carries per-account position and order counts that AccountLoader copies into AccountRow.
 */
using System;

namespace Trading.Orders
{
	public class AccountSummary2 : IDisposable
	{
		public string AccountKey;

		public string DisplayName;

		public int PositionCount;

		public int OrderCount;

		public void Dispose()
		{
		}
	}
}
