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
	/// The fields of MarketDepthOrderEntry that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class MarketDepthOrderEntry
	{
		private bool showInnerLabels;
		private Panel marginInfoPanel = new Panel();
		private bool showMarginInfo;
		private AdvancedButton cancelAllButton;
		private Label priceLabel = new Label();
		private Label stopPriceLabel = new Label();
		private Label expirationLabel = new Label();
		private Label expirationDateLabel = new Label();
		private Label slippageLabel = new Label();
		private Label buyingPowerSellLabel = new Label();
		private Label buyingPowerBuyLabel = new Label();
		private Label buyLabel = new Label();
		private Label sellLabel = new Label();
		private Label productLabel = new Label();
		private Label validityLabel = new Label();
		private Panel advancedParamsPanel = new Panel();
	}
}
