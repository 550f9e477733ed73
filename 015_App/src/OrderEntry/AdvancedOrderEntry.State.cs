using AccountLookup;
using com.TalnoNor.Trading.cache;
using Instruments2;
using LorbeVik.Cache.Instruments;

namespace OrderEntry
{
	/// <summary>
	/// Whether the chosen instrument may be sold and bought on the chosen account, and the symbol and
	/// account chosen before the last change (a real switch clears the values tied to them).
	/// </summary>
	public partial class AdvancedOrderEntry
	{
		private bool isSellAllowed;
		private bool isBuyAllowed;
		private OrderSymbol previousSymbol;
		private Account previousAccount;
	}
}
