using System.Collections.Generic;
using CashItemInfo = Charting3.ChartHost;

namespace Statistics
{
	internal partial class CashItemWindow
	{
		private List<CashItemInfo> cashItems;

		/// <summary>
		/// The histories of a test run: the main instrument's first (its requested history type, then the
		/// others a replay needs), then those of the additional instruments.
		/// </summary>
		internal List<CashItemInfo> Items
		{
			get { return cashItems; }
		}

		/// <summary>The chart the run is shown on (the back-tester switches it to the tester's copy of that history).</summary>
		internal CashItemInfo MainItem { get; set; }
	}
}
