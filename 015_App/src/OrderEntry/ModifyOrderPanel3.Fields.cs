using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// The panel's own state beside the base panel's rows and controls.
	/// </summary>
	public partial class ModifyOrderPanel3
	{

		// Held while the product-type confirmation runs; the position-removed handler waits on it,
		// so a removal notice cannot close the panel in the middle of the dialog.
		private readonly System.Threading.SemaphoreSlim waitHandle = new System.Threading.SemaphoreSlim(1);

		private OrderModifyFilter modifyFilter;

		/// <summary>The panel's own change in progress (its product-type confirmation holds waitHandle).</summary>
		private OrderModifyFilter orderModifyFilter => modifyFilter ?? (modifyFilter = new OrderModifyFilter(waitHandle));

		private SlTpAmountHandler slTpAmountHandler;

		/// <summary>The SL / TP state beside the panel's SL/TP control (made at first use, over that control).</summary>
		private SlTpAmountHandler sltpHandler => slTpAmountHandler ?? (slTpAmountHandler = new SlTpAmountHandler(_slTpPanel));

		/// <summary>The position's amount in lots.</summary>
		private double amount => position?.GetAmount() ?? 0.0;

		// The info area's stop-loss row (caption and the position's stop-loss price), added by AddStaticControls,
		// and the info area's background panels behind the values and the comment caption.
		private AdvancedLabel slCaption;
		private AdvancedLabel slValue;
		private System.Windows.Forms.Panel valueArea;
		private System.Windows.Forms.Panel commentLabelArea;

		private AdvancedLabel slLabel => slCaption ?? (slCaption = new AdvancedLabel { AutoSize = true, Text = Charting.Localization2.Translate("panel.newOrderEntry.stopLossCheckBox") });

		private AdvancedLabel sl => slValue ?? (slValue = new AdvancedLabel { AutoSize = true, Text = FormatStopLoss() });

		private System.Windows.Forms.Panel valuePanel => valueArea ?? (valueArea = new System.Windows.Forms.Panel { Size = new System.Drawing.Size(0, 0) });

		private System.Windows.Forms.Panel commentLabelPanel => commentLabelArea ?? (commentLabelArea = new System.Windows.Forms.Panel { Size = new System.Drawing.Size(0, 0) });

		/// <summary>The position's stop-loss price as the info area shows it ("-" without a stop loss).</summary>
		private string FormatStopLoss()
		{
			var slOrder = position?.GetStopLoss();
			if (slOrder == null)
				return "-";
			return position.Instrument != null ? position.Instrument.formatPrice(slOrder.GetOpenPrice(), true) : slOrder.GetOpenPrice().ToString();
		}
	}
}
