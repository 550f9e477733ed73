using OrderEntry2;

namespace PricingLibrary
{
	/// <summary>
	/// The option trader panel's top bar (account selector and symbol lookup), handed to the trader
	/// when the panel builds it. Kept apart from the model so that the model does not wait on the
	/// order-entry controls.
	/// </summary>
	public partial class OptionTrader
	{
		public TopPanel TopPanel { get; set; }
	}
}
