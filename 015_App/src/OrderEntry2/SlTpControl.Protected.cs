using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The SL/TP panel's values and rows under the names its subclasses of the other rendering (the protective
	/// orders control) read them by: the SL and TP as typed, the SL's bounds, the inputs and captions, and the SL's
	/// trigger (type) row and its price input (the SL price row).
	/// </summary>
	public partial class SlTpControl
	{
		protected decimal SlPrice => slRawValue;
		protected decimal TpPrice => tpRawValue;
		protected decimal SlPriceMax => slMaximum;
		protected decimal SlPriceMin => slMinimum;

		protected Controls2.AdvancedNumericGroup slPriceInput => slNumeric;
		protected AdvancedControls.NumericControl tpPriceInput => tpNumericInput;
		protected AdvancedControls.NumericControl slLimitOffsetInput => slLimitNumeric;
		protected AdvancedLabel slPriceLabel => slLabel;

		protected AdvancedLabel slTypeLabel => slTriggerLabel;
		protected Control slTypeSelector => slTriggerPanel;
		protected AccountLookup.EnabilityControl slPricePanel => slEnabilityControl;

		/// <summary>
		/// Hides the rows the other rendering has no names for (breakeven, the SL's risk and overnight rows, the TP's
		/// rows), which its subclasses neither lay out nor hide: unplaced, they lie at 0,0 over the rows they lay out.
		/// </summary>
		protected void HideUnmappedRows()
		{
			foreach (Control row in new Control[] { breakevenLabel, breakevenButton, breakevenCurrentPrice, slPriceRiskLabel, slRiskPanel, slOvernightExecutionControl,
				tpEnabilityControl, tpPriceRiskLabel, tpRiskPanel, tpTriggerLabel, tpTriggerPanel, tpOvernightExecutionControl })
				row.Visible = false;
		}
	}
}
