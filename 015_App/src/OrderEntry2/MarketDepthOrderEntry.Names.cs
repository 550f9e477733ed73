using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The order entry's lists under the names the depth panel's compact entry gives them: the product
	/// type, validity (time in force), account and order type combos.
	/// </summary>
	public partial class MarketDepthOrderEntry
	{
		private AdvancedComboBox productComboBox => productType;
		private AdvancedComboBox validityComboBox => tiffButtonList;
		private AdvancedComboBox accountComboBox => accountCombo;
		private AdvancedComboBox orderTypeComboBox => orderTypeList;
	}
}
