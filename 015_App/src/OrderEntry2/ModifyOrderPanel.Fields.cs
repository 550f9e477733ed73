using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of ModifyOrderPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class ModifyOrderPanel
	{
		private Panel durationPanel = new Panel();
		private AdvancedComboBox bindToNumeric;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton SetMarketPriceButton;
		private AdvancedLabel bindToLabel;
		private Label OrderTypeInfoLabel = new Label();
		private Panel SelectedInstrumentPanel = new Panel();
		private Panel titlePanel = new Panel();
	}
}
