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
	}
}
