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
		private AdvancedComboBox orderTypeSelector => orderTypeComboBox;
		private AdvancedComboBox timeInForceSelector => tiffButtonList;
		// The product-type combo, a grid cell shown under HasPendingOrders as the other layouts' row.
		private AdvancedComboBox pendingOrdersControl => productTypeComboBox;

		// The market depth panel's names: the order the form describes (null when it does not
		// validate) and the orders attached to it.
		public Instruments2.OrderParameters GetOrderParameters() => BuildOrderFromForm();
		public System.Collections.ArrayList GetAttachedOrders() => GetOrdersList();
	}
}
