using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// The order entry's controls under the names the MAM rendering gives them: the SL/TP control
	/// (_slTpPanel), the disclosed-quantity input and its caption, the time-in-force combo and its
	/// caption.
	/// </summary>
	public partial class MamOrderEntryPanel
	{
		// The other MAM rendering's own rows that this entry hides: a caption over the entry (the
		// group lookup names the group instead), the quantity-type selector and its caption (a
		// group order is always in lots) and the disclosed-quantity hint. The entry lays the
		// caption out but never shows any of them, so they are not added to its controls.
		private readonly AdvancedLabel headerLabel = new AdvancedLabel { Visible = false };
		private readonly System.Windows.Forms.Control quantityTypeControl = new System.Windows.Forms.Panel { Visible = false };
		private readonly AdvancedLabel quantityTypeLabel = new AdvancedLabel { Visible = false };
		private readonly AdvancedLabel disclosedHintLabel = new AdvancedLabel { Visible = false };
	}
}
