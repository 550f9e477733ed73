using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of ModifyOrderForm2 that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class ModifyOrderForm2
	{
		private Panel slTpPanel = new Panel();
		private Label priceLabel = new Label();
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel openPriceLabel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel openPriceValue;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel createdLabel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel createdValue;
		private Panel soPanel = new Panel();
		private Label numberLabel = new Label();
	}
}
