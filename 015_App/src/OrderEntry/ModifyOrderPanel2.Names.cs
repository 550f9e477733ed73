using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    partial class ModifyOrderPanel2
    {
        // No order form is bound to this panel (null: its update is skipped).
        private OrderFormFieldManager _formFieldMngr;
        private AdvancedLabel bindToLabel;

		// The order's quantity and disclosed quantity (in lots), which the quantity inputs start
		// at when the panel opens.
		private decimal _minAmount => (decimal)(_modifyOrder?.GetAmount() ?? 0.0);
		private decimal _disclosedQty => (decimal)(_modifyOrder?.DisclosedQuantity ?? 0.0);
    }
}
