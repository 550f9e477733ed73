using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    partial class ModifyOrderPanel2
    {
        // The base panel's rows and controls, under the names this rendering gives them: the
        // rows laid out (rowTops), the group that holds them, the market-price row (its value
        // label is named "marketPriceValue", its caption "marketPriceLabel"), the order number
        // row, the order being modified and the modify permissions.
        private Dictionary<OrderPanelRow, int> rowPositions => rowTops;
        private OrderEntry2.GroupPanel mainPanel => mainGroupBox;
        private AdvancedLabel marketPriceValueLabel => marketPriceValue;
        private AdvancedLabel marketPriceLabel => marketPriceText;
        private AdvancedLabel orderNumberValueLabel => orderNumberValue;
        // No order form is bound to this panel (null: its update is skipped).
        private OrderFormFieldManager _formFieldMngr;
        private bool canModifyQuantity => allowModifyAmount;
        private bool canModifyDuration => allowModifyTif;
        private bool canSetMarketPrice => allowModifyPrice;
        private AdvancedLabel bindToLabel;
        // Without quantity permission the amount is shown read-only in the base panel's amount
        // value label; the order type row (text key panel.newOrderEntry.typePanel) is the order
        // entry's order-type combo.
        private AdvancedLabel quantityValueLabel => orderAmountValue;

		// The order's quantity and disclosed quantity (in lots), which the quantity inputs start
		// at when the panel opens.
		private decimal _minAmount => (decimal)(_modifyOrder?.GetAmount() ?? 0.0);
		private decimal _disclosedQty => (decimal)(_modifyOrder?.DisclosedQuantity ?? 0.0);
    }
}
