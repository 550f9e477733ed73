using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of NewStyleOrderEntryPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class NewStyleOrderEntryPanel
	{
		private bool counterpartyAllowed;
		private AdvancedButton singleOrderButton;
		private AdvancedButton ocoOrderButton;
		private bool isMarketAllowed;
		private bool isLimitAllowed;
		private bool isStopAllowed;
		private bool isStopLimitAllowed;
		private bool simplifiedMode;
		private Label stopPriceLabel = new Label();
		private Label expireDateLabel = new Label();
		private Label orderModeLabel = new Label();
		private Label marginLabel = new Label();
		private Label priceLabel = new Label();
		private AdvancedButton cancelAllButton;
		private AdvancedButton cancelAsksButton;
		private AdvancedButton cancelBidsButton;
		private AdvancedPanel topSeparator;
		private AdvancedPanel orderModeSeparator;
		private Panel orderModePanel;
		private AdvancedPanel sltpSeparator;
		private AdvancedButton sellMarketButton;
		private AdvancedButton buyMarketButton;
		private AdvancedButton sellBidButton;
		private AdvancedButton buyAskButton;
		private AdvancedButton addAskButton;
		private AdvancedButton addBidButton;
		private AdvancedPanel buttonsSeparator;
		private AdvancedPanel spareSeparator;
		private AdvancedPanel positionButtonsSeparator;
		private AdvancedButton closePositionsButton;
		private AdvancedButton reversePositionsButton;
		private bool populatingTifs;
	}
}
