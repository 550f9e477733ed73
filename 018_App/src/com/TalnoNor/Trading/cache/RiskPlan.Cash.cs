namespace com.TalnoNor.Trading.cache
{
	public partial class RiskPlan
	{
		/// <summary>
		/// The account's plan lets the instrument be traded by cash amount (the order entry then takes
		/// its quantity as cash). No plan of this server carries such a switch, so it is false: the
		/// quantity is entered as a risk amount.
		/// </summary>
		public static bool GetIsCashTradingAllowed(Account account, IInstrument instrument, ProductType productType)
		{
			return false;
		}

		/// <summary>The plan's per-symbol position value limit and its currency: no plan column carries them (null: none).</summary>
		public static double? GetMaxPositionValuePerSymbol(Account account, IInstrument instrument, ProductType productType) => null;

		public static int? GetPositionValueCurrencyId(Account account, IInstrument instrument, ProductType productType) => null;
	}
}
