using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// The order entry's controls under the names the depth panel's compact layout gives them: the
	/// SL/TP control (_slTpPanel), the order-type and time-in-force combos.
	/// </summary>
	public partial class StandardMarketDepthOrderEntryPanel
	{
		private OrderEntry2.SlTpControl stopLossTakeProfitPanel => _slTpPanel;
		private AdvancedComboBox timeInForceSelector => tiffButtonList;
	}
}
