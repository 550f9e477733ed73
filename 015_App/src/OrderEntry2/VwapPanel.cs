/*
 * Shows the current bid, ask and spread for the selected instrument in an order-entry panel, with
 * an optional expandable row of volume-weighted prices for the order quantity and their distance
 * in pips from the top of the book. Quote callbacks to newQuote only set request flags; OnTick,
 * driven from outside, acts on those flags every third tick, recomputing the VWAP row from the
 * Level 2 book and the top-of-book labels from Level 1. Setting Instrument or toggling
 * IsVwapExpanded re-subscribes the listener, and the Level 2 feed is added only while the row is
 * expanded. Mouse handlers wired in the constructor drive the hover colours, and a press on most
 * parts of the panel toggles the row. ArrangeLayout places every child and advances the caller's y
 * by the height used.
 */
using System.Linq;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	public partial class VwapPanel : System.Windows.Forms.UserControl, IQuoteListener, Resources.IThemeable, ILocalizable
	{
		private System.ComponentModel.IContainer components;
		private AdvancedControls.AdvancedPanel _borderShadowControl;
		private AdvancedControls.AdvancedPanel mainInfoPanel;
		private OrderEntry3.SnapshotControl snapshotControl;
		private AdvancedControls.AdvancedPanel showVWPPanel;
		private AdvancedLabel spreadLabel;
		private AdvancedLabel sellPanel;
		private AdvancedLabel buyPanel;
		private AdvancedControls.AdvancedPanel additionalInfoPanel;
		private AdvancedLabel wvapSpread;
		private AdvancedLabel vwapSellValue;
		private AdvancedLabel vwapBuyValue;

		private Trading.Orders.IInstrument _orderAccessor;
		private readonly Trading.Orders.OrderBuilder _orderProcessor;
		private Account _account;
		/// <summary>
		/// When false, all hover and click handlers return at once, so the panel neither highlights
		/// nor toggles; the constructor sets it from a localizer flag.
		/// </summary>
		private bool _isPanelVisible;
		private bool _isCompact;
		private bool _vwapVisible;
		/// <summary>
		/// Set by RequestRefresh (also on each Quote2Message) and consumed by OnTick, which then
		/// recomputes the VWAP row.
		/// </summary>
		private bool _refreshRequested;
		/// <summary>
		/// Set by newQuote for Level 1 quotes or a null message, and consumed by OnTick, which then
		/// refreshes the bid, ask and spread labels through UpdateQuotePrices.
		/// </summary>
		private bool VwapQuoteUpdateRequest;
		private OrderEntryState _lastDisplayData;
		private Quote1Message _lastQuote;
		private string N_AText;
		/// <summary>
		/// Counts OnTick calls so that queued work runs only on every third tick.
		/// </summary>
		private int _tickCounter;
		private System.Drawing.Image _collapseIconDefault;
		private System.Drawing.Image _collapseIconHover;
		private System.Drawing.Image _expandIconDefault;
		private System.Drawing.Image _expandIconHover;
		private System.Drawing.Color _vwapPanelDefaultColor;
		private System.Drawing.Color _vwapPanelHoverColor;
		private System.Drawing.Color _vwapPanelDefaultBorderColor;
		private System.Drawing.Color _vwapPanelHoverBorderColor;
		private System.Drawing.Color _defaultColor;
		private System.Drawing.Color _hoverColor;
		private System.Drawing.Color _defaultBorderColor;
		private System.Drawing.Color _activeBorderColor;
		private System.Windows.Forms.Cursor _mouseCursor;

		public event System.Action IsVwapExpandedChanged;

		public Trading.Orders.IInstrument Instrument
		{
			get => _orderAccessor;
			// Unsubscribes from the old instrument before the field changes, so the listener is
			// removed from the instrument it was added to. The cached quote is dropped, and the
			// subscribe call then seeds the labels from the new instrument's last quote.
			set
			{
				UnsubscribeOrderUpdate();
				_orderAccessor = value;
				_lastQuote = null;
				snapshotControl.SelectedInstrument = _orderAccessor;
				SubscribeOrderUpdate();
				RequestRefresh();
			}
		}
		public bool ToggleVisible
		{
			get => _isPanelVisible;
			set
			{
				_isPanelVisible = value;
				showVWPPanel.Visible = value;
			}
		}
		public bool IsCompact
		{
			get => _isCompact;
			set => _isCompact = value;
		}
		public bool IsVwapExpanded
		{
			get => _vwapVisible;
			// The order matters: unsubscribing while _vwapVisible still holds the old value
			// removes Level 2 only if it was subscribed, and subscribing after the change adds
			// Level 2 only if the row is now expanded. Equal values return early, so listeners do
			// not fire without a change.
			set
			{
				if (_vwapVisible == value)
				{
					return;
				}
				UnsubscribeOrderUpdate();
				_vwapVisible = value;
				SubscribeOrderUpdate();
				IsVwapExpandedChanged?.Invoke();
				UpdateVwapPrices();
			}
		}
		/// <summary>
		/// Any mouse press on the wired parts toggles the VWAP row, and entering or leaving them
		/// switches the hover colours. showVWPPanel is a child of mainInfoPanel, so it gets the
		/// same handlers through the loop, and each handler treats it as a special case.
		/// </summary>
		public VwapPanel(Trading.Orders.OrderBuilder orderProcessor)
		{
			_isPanelVisible = true;
			InitializeComponent();
			_orderProcessor = orderProcessor;
			_lastDisplayData = new OrderEntryState();
			sellPanel.MouseEnter += ChangeColor;
			buyPanel.MouseEnter += ChangeColor;
			// Overrides the true set above: the panel shows only when the localizer flag is false.
			// ThemeChanged runs before Localize, and Localize fills N_AText before any quote text
			// is drawn.
			showVWPPanel.Visible = (_isPanelVisible = !Localization.Localizer.GetBoolean("panel.newOrderEntry.showVWPPanel"));
			ThemeChanged();
			Localize();
			snapshotControl.MouseEnter += ChangeColor;
			snapshotControl.MouseLeave += RestoreBackgroundColor;
			snapshotControl.MouseDown += OnChangeBorderColor;
			foreach (var item in snapshotControl.Controls.OfType<System.Windows.Forms.Control>())
			{
				item.MouseEnter += ChangeColor;
				item.MouseLeave += RestoreBackgroundColor;
			}
			// Controls returned by GetOtherControls get only the toggle handler, not the hover
			// colours.
			foreach (System.Windows.Forms.Control item2 in snapshotControl.GetOtherControls())
			{
				item2.MouseDown += OnChangeBorderColor;
			}
			mainInfoPanel.MouseEnter += ChangeColor;
			mainInfoPanel.MouseLeave += RestoreBackgroundColor;
			mainInfoPanel.MouseDown += OnChangeBorderColor;
			foreach (var item3 in mainInfoPanel.Controls.OfType<System.Windows.Forms.Control>())
			{
				item3.MouseEnter += ChangeColor;
				item3.MouseLeave += RestoreBackgroundColor;
				item3.MouseDown += OnChangeBorderColor;
			}
			additionalInfoPanel.MouseEnter += ChangeColor;
			additionalInfoPanel.MouseLeave += RestoreBackgroundColor;
			additionalInfoPanel.MouseDown += OnChangeBorderColor;
			foreach (var item4 in additionalInfoPanel.Controls.OfType<System.Windows.Forms.Control>())
			{
				item4.MouseEnter += ChangeColor;
				item4.MouseLeave += RestoreBackgroundColor;
				item4.MouseDown += OnChangeBorderColor;
			}
		}
		/// <summary>
		/// Toggles IsVwapExpanded for every press. A press on the expand button then redraws it in
		/// its hover look with the new icon; a press inside the VWAP row puts the main row back to
		/// the default background.
		/// </summary>
		private void OnChangeBorderColor(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!_isPanelVisible)
			{
				return;
			}
			var control = sender as System.Windows.Forms.Control;
			IsVwapExpanded = !IsVwapExpanded;
			if (control == showVWPPanel)
			{
				UpdateExpandButton(true);
			}
			else if (sender == additionalInfoPanel || additionalInfoPanel.Controls.OfType<System.Windows.Forms.Control>().Any(c => c == sender))
			{
				mainInfoPanel.BackColor = _defaultColor;
			}
		}
		/// <summary>
		/// Leaving the expand button only restores its own default look. Leaving any other part
		/// clears the hover colours of all three rows and the outer border together.
		/// </summary>
		private void RestoreBackgroundColor(object sender, System.EventArgs e)
		{
			if (!_isPanelVisible)
			{
				return;
			}
			if (sender as System.Windows.Forms.Control == showVWPPanel)
			{
				UpdateExpandButton();
				return;
			}
			_borderShadowControl.SetBorderColors(_defaultBorderColor, System.Drawing.Color.Empty);
			snapshotControl.BackColor = _defaultColor;
			mainInfoPanel.BackColor = _defaultColor;
			additionalInfoPanel.BackColor = _defaultColor;
			Invalidate(true);
		}
		/// <summary>
		/// Entering the expand button highlights only that button and keeps the default cursor.
		/// Entering any other part gives that control the themed hover cursor and highlights all
		/// three rows and the border as one block.
		/// </summary>
		private void ChangeColor(object sender, System.EventArgs e)
		{
			if (!_isPanelVisible)
			{
				return;
			}
			var control = sender as System.Windows.Forms.Control;
			if (control == showVWPPanel)
			{
				UpdateExpandButton(hover: true);
				control.Cursor = System.Windows.Forms.Cursors.Default;
				return;
			}
			if (control != null)
			{
				control.Cursor = _mouseCursor;
			}
			_borderShadowControl.SetBorderColors(_activeBorderColor, System.Drawing.Color.Empty);
			snapshotControl.BackColor = _hoverColor;
			mainInfoPanel.BackColor = _hoverColor;
			additionalInfoPanel.BackColor = _hoverColor;
			Invalidate(true);
		}
		// Market order type id (10031); limit kinds are Limit (10030) and Care (10077).
		private const int OrderTypeMarket = 10031;
		/// <summary>
		/// Fills the VWAP row with the volume-weighted price for the entered quantity on the side
		/// being traded, plus the distance in pips between that price and the top-of-book price.
		/// Each value that cannot be worked out is shown as "-".
		/// </summary>
		private void UpdateVwapPrices()
		{
			string priceBidDisplay;
			string priceAskDisplay;
			string spread;
			// Since && binds tighter than ||, the row shows dashes when the order type is neither
			// market nor a limit kind, or when the entry mode is Disabled.
			if (_orderProcessor.OrderType != OrderTypeMarket && !OrderTypes.OrderStatusMapper.IsLimitOrderType(_orderProcessor.OrderType) || _lastDisplayData.Mode == OrderEntryMode.Disabled)
			{
				vwapSellValue.Text = (vwapBuyValue.Text = (wvapSpread.Text = "-"));
				return;
			}
			priceBidDisplay = (priceAskDisplay = (spread = ""));
			try
			{
				var currentOrder = _orderAccessor;
				// Compact mode, an account already set on the order builder, or no local account
				// all fall back to the primary account; the same rule is used in UpdateQuotePrices
				// so the top-of-book prices and the VWAP price against one account.
				var targetAccount = (_isCompact || !string.IsNullOrEmpty(_orderProcessor.AccountName) || _account == null) ? global::Charting.UserSession.Current.GetCurrentUser()?.Account : _account;
				// A missing bid or ask comes back as NaN and is turned into 0, which the pip check
				// below treats as no price.
				var rawAsk = ((currentOrder != null) ? currentOrder.Level1.getAsk(targetAccount) : System.Double.NaN);
				var rawBid = ((currentOrder != null) ? currentOrder.Level1.getBid(targetAccount) : System.Double.NaN);
				var askValue = Utils.NaNToValue(rawAsk, 0d);
				var bidValue = Utils.NaNToValue(rawBid, 0d);
				var dataCache = ((currentOrder != null) ? ((CachedInstrument)currentOrder).DataCache : null);
				if (dataCache != null && dataCache.GetBookSource() != null)
				{
					// Uses the book selected on the data cache and falls back to the default book
					// when no book has that id.
					var volumeLevel = dataCache.GetBookSource().GetBook(dataCache.GetSelectedBookId()) ?? dataCache.GetBookSource().GetDefaultBook();
					if (volumeLevel != null)
					{
						var level2Data = volumeLevel.GetLevel2Cash(currentOrder?.InstrumentDescription);
						if (level2Data != null)
						{
							// The quantity is scaled by the lot size when the session is enabled,
							// so 3 lots of size 100 are priced as 300 units of depth.
							var totalQuantity = (double)_lastDisplayData.Quantity;
							if (Charting.AppContext.Instance.GetSession().IsEnabled && currentOrder != null)
							{
								totalQuantity *= currentOrder.LotSize;
							}
							var buyCostResult = level2Data.GetAskBook(targetAccount);
							var sellCostResult = level2Data.GetBidBook(targetAccount);
							var calculatedAsk = (OrderTypes.OrderStatusMapper.IsLimitOrderType(_orderProcessor.OrderType)) ? sellCostResult.GetVwapPrice(totalQuantity, _lastDisplayData.LimitPrice, true) : buyCostResult.GetVwapPrice(totalQuantity, null, null);
							var calculatedBid = (OrderTypes.OrderStatusMapper.IsLimitOrderType(_orderProcessor.OrderType)) ? buyCostResult.GetVwapPrice(totalQuantity, _lastDisplayData.LimitPrice, false) : sellCostResult.GetVwapPrice(totalQuantity, null, null);
							// After this swap, the ask always comes from the ask book and the bid
							// from the bid book. Limit types pass LimitPrice with the flag false
							// for the ask book and true for the bid book; market orders pass
							// neither.
							if (OrderTypes.OrderStatusMapper.IsLimitOrderType(_orderProcessor.OrderType))
							{
								var temp = calculatedAsk;
								calculatedAsk = calculatedBid;
								calculatedBid = temp;
							}
							// A VWAP of 0 is shown as "-"; other values use the instrument's price
							// precision.
							priceAskDisplay = ((calculatedAsk != 0.0) ? currentOrder.formatPricePrecision(calculatedAsk) : "-");
							priceBidDisplay = ((calculatedBid != 0.0) ? currentOrder.formatPricePrecision(calculatedBid) : "-");
							// Compares top of book with the VWAP on the traded side. Buying at ask
							// 1.1000 with a VWAP of 1.1003, precision 4 and a pip size of 0.0001
							// gives |(1.1000 - 1.1003) / 0.0001| = 3.
							var endPrice = (_lastDisplayData.IsSell) ? bidValue : askValue;
							var startPrice = (_lastDisplayData.IsSell) ? calculatedBid : calculatedAsk;
							var pips = currentOrder.PipsSize;
							// A zero pip size or a missing price on either end shows "-", which
							// also avoids dividing by zero.
							if (pips != 0m && endPrice > 0.0 && startPrice > 0.0)
							{
								spread = System.Math.Abs((double)(System.Math.Round((decimal)(endPrice - startPrice), currentOrder.getPrecision()) / pips)).ToString();
							}
							else
							{
								spread = "-";
							}
						}
					}
				}
				// Only the side being traded keeps its price; the other label is always cleared to
				// "-".
				if (_lastDisplayData.IsSell)
				{
					priceAskDisplay = "-";
				}
				else
				{
					priceBidDisplay = "-";
				}
				vwapSellValue.Text = priceBidDisplay;
				vwapBuyValue.Text = priceAskDisplay;
				wvapSpread.Text = spread;
			}
			catch
			{
				// Any exception during the lookup or the formatting leaves all three VWAP labels
				// showing "-", not stale values.
				vwapSellValue.Text = (vwapBuyValue.Text = (wvapSpread.Text = "-"));
			}
		}
		/// <summary>
		/// Drops a message only when both its TradableId and its QuoteRouteId differ from the
		/// current instrument's. Level 2 messages only request a VWAP refresh; Level 1 messages are
		/// cached and request a label refresh; a null message or no instrument clears the cache and
		/// still requests a label refresh.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			if (message != null && _orderAccessor != null && message.TradableId != _orderAccessor.TradableId && message.QuoteRouteId != _orderAccessor.QuoteRouteId)
			{
				return;
			}
			if (message == null || _orderAccessor == null)
			{
				_lastQuote = null;
				VwapQuoteUpdateRequest = true;
			}
			if (message is Quote2Message)
			{
				RequestRefresh();
			}
			else if (message is Quote1Message)
			{
				_lastQuote = message as Quote1Message;
				VwapQuoteUpdateRequest = true;
			}
		}
		/// <summary>
		/// The snapshot strip is hidden in compact mode, with no instrument, or when snapshot panes
		/// exist but none carries Level 1. Otherwise it follows IsSnapshot, where null counts as
		/// false.
		/// </summary>
		private bool IsSnapshotVisible
		{
			get
			{
				if (_isCompact)
				{
					return false;
				}
				var instrument = Instrument;
				if (instrument == null)
				{
					return false;
				}
				if (instrument.InstrumentDayInfo.HasSnapshotPanes() && instrument.InstrumentDayInfo.GetSnapshotPanes().CountOf(TradeHistory.SubscriptionFlags.Level1) == 0)
				{
					return false;
				}
				return instrument.InstrumentDayInfo.IsSnapshot.GetValueOrDefault();
			}
		}
		/// <summary>
		/// With controlW 290 and a 1-pixel border, the inner width is 288; the spread column is 60
		/// wide (50 in compact mode), so each side column is 144 - 30 = 114. Buy spans 0..114,
		/// spread 114..174 and sell 174..288, and the 19-pixel expand button is centred on the
		/// spread at x = (114 + 174 - 19) / 2 = 134.
		/// </summary>
		public void ArrangeLayout(int x, ref int y, int controlW, bool showVWAP)
		{
			Location = new System.Drawing.Point(x, y);
			Width = controlW;
			var num2 = 1;
			controlW -= num2 * 2;
			var num3 = 0;
			var num5 = 60;
			if (_isCompact)
			{
				num5 -= 10;
			}
			var num6 = controlW / 2 - num5 / 2;
			// The snapshot strip adds 26 pixels of height when shown and none otherwise.
			var num7 = IsSnapshotVisible ? 26 : 0;
			snapshotControl.Visible = IsSnapshotVisible;
			snapshotControl.Bounds = new System.Drawing.Rectangle(num2, num2, controlW, num7 + 2);
			snapshotControl.LayoutButtonLabels();
			mainInfoPanel.Bounds = new System.Drawing.Rectangle(num2, num2 + num7, controlW, 30);
			// Moves the caller's y past the main row (30), the snapshot strip and the border, so
			// the next control starts below; an expanded VWAP row adds 26 more below.
			y += mainInfoPanel.Height + num3 + num7 + num2;
			buyPanel.Bounds = new System.Drawing.Rectangle(0, 3, num6, 20);
			if (_isCompact)
			{
				spreadLabel.Bounds = new System.Drawing.Rectangle(buyPanel.Right, buyPanel.Top + 2, num5, 20);
			}
			else
			{
				spreadLabel.Bounds = new System.Drawing.Rectangle(buyPanel.Right, 9, num5, 18);
			}
			sellPanel.Bounds = new System.Drawing.Rectangle(spreadLabel.Right, 3, num6, 20);
			var a = buyPanel.Right;
			var a2 = spreadLabel.Right;
			showVWPPanel.Location = new System.Drawing.Point((a + a2 - 19) / 2, 0);
			showVWPPanel.BringToFront();
			mainInfoPanel.Visible = true;
			UpdateExpandButton();
			// The VWAP row needs both the caller's showVWAP and the panel's own expanded state.
			// Heights are 55 or 30 plus the snapshot strip and two border pixels.
			if (showVWAP && _vwapVisible)
			{
				Height = 55 + num7 + num2 * 2;
				additionalInfoPanel.Bounds = new System.Drawing.Rectangle(mainInfoPanel.Left, mainInfoPanel.Bottom, mainInfoPanel.Width, 25);
				y += additionalInfoPanel.Height + num2;
				// In right-to-left layouts the buy and sell VWAP labels trade columns, in line
				// with the swapped buy and sell colours set in ThemeChanged.
				if (global::Charting.Localization2.IsRightToLeft())
				{
					vwapBuyValue.Bounds = new System.Drawing.Rectangle(spreadLabel.Right, 2, sellPanel.Width, 20);
					vwapSellValue.Bounds = new System.Drawing.Rectangle(buyPanel.Left, 2, buyPanel.Width, 20);
				}
				else
				{
					vwapBuyValue.Bounds = new System.Drawing.Rectangle(buyPanel.Left, 2, buyPanel.Width, 20);
					vwapSellValue.Bounds = new System.Drawing.Rectangle(spreadLabel.Right, 2, sellPanel.Width, 20);
				}
				wvapSpread.Bounds = new System.Drawing.Rectangle(buyPanel.Right, 2, spreadLabel.Width, 20);
				additionalInfoPanel.Visible = true;
			}
			else
			{
				Height = 30 + num7 + num2 * 2;
				additionalInfoPanel.Visible = false;
			}
		}
		public void RequestRefresh()
		{
			_refreshRequested = true;
		}
		/// <summary>
		/// Each flag is handled only on every third call; the first two calls return at once, and
		/// the counter then goes back to 0.
		/// </summary>
		public void OnTick()
		{
			_tickCounter++;
			if (_tickCounter < 3)
			{
				return;
			}
			_tickCounter = 0;
			if (_refreshRequested)
			{
				// Each flag is cleared before its update runs, so a request made meanwhile is kept.
				_refreshRequested = false;
				UpdateVwapPrices();
			}
			if (VwapQuoteUpdateRequest)
			{
				VwapQuoteUpdateRequest = false;
				UpdateQuotePrices();
			}
			snapshotControl.RefreshSnapshotButton();
		}
		/// <summary>
		/// Marshals itself onto the UI thread through BeginInvoke when called off it. It picks the
		/// account by the same rule as UpdateVwapPrices and shows N_AText for a missing price.
		/// </summary>
		private void UpdateQuotePrices()
		{
			if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new System.Action(UpdateQuotePrices));
				return;
			}
			var a = _orderAccessor;
			var account = _isCompact || !string.IsNullOrEmpty(_orderProcessor.AccountName) || _account == null ? global::Charting.UserSession.Current.GetCurrentUser()?.Account : _account;
			var text = N_AText;
			var text2 = N_AText;
			var text3 = System.String.Empty;
			if (a != null)
			{
				var num = a.Level1.getAsk(account);
				var num2 = a.Level1.getBid(account);
				// buyPanel receives the bid and sellPanel receives the ask; a NaN price shows
				// N_AText.
				text = (double.IsNaN(num2) ? N_AText : a.formatPrice(num2, true).ToString());
				text2 = (double.IsNaN(num) ? N_AText : a.formatPrice(num, true).ToString());
				double price;
				text3 = a.Level1.strSpread(account, out price);
			}
			buyPanel.Text = text;
			sellPanel.Text = text2;
			spreadLabel.Text = text3;
			// The tooltips repeat the label text in full, so a value clipped by the label width
			// can still be read.
			TooltipTypes.ToolTipR.Instance().SetToolTip(spreadLabel, text3, false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(buyPanel, buyPanel.Text, false, false);
			TooltipTypes.ToolTipR.Instance().SetToolTip(sellPanel, sellPanel.Text, false, false);
		}
		/// <summary>
		/// Picks the collapse icon when the row is expanded and the expand icon when it is not, in
		/// hover or default colours; it must run again after each toggle so the icon matches the
		/// state.
		/// </summary>
		private void UpdateExpandButton(bool hover = false)
		{
			if (hover)
			{
				showVWPPanel.BackgroundImage = IsVwapExpanded ? _collapseIconHover : _expandIconHover;
				showVWPPanel.BackColor = _vwapPanelHoverColor;
				showVWPPanel.SetBorderColors(_vwapPanelHoverBorderColor, System.Drawing.Color.Empty);
			}
			else
			{
				showVWPPanel.BackgroundImage = IsVwapExpanded ? _collapseIconDefault : _expandIconDefault;
				showVWPPanel.BackColor = _vwapPanelDefaultColor;
				showVWPPanel.SetBorderColors(_vwapPanelDefaultBorderColor, System.Drawing.Color.Empty);
			}
		}
		/// <summary>
		/// Level 1 is always subscribed and Level 2 only while the VWAP row is expanded. The
		/// instrument's current last quote is fed straight into newQuote, so the labels fill before
		/// the next live update arrives.
		/// </summary>
		private void SubscribeOrderUpdate()
		{
			if (_orderAccessor == null)
			{
				return;
			}
			_orderAccessor?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Level1, TradeHistory.SubscriptionSource.Default, true);
			newQuote(_orderAccessor.GetLastQuote(QuoteValid.Current));
			if (_vwapVisible)
			{
				_orderAccessor?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Level2, TradeHistory.SubscriptionSource.Default, true);
			}
		}
		/// <summary>
		/// Removes Level 2 only when _vwapVisible says it was added, so callers must run this
		/// before changing that flag.
		/// </summary>
		private void UnsubscribeOrderUpdate()
		{
			_orderAccessor?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Level1, TradeHistory.SubscriptionSource.Default);
			if (_vwapVisible)
			{
				_orderAccessor?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Level2, TradeHistory.SubscriptionSource.Default);
			}
		}
		/// <summary>
		/// Listeners are removed whatever the value of disposing, so the instrument stops calling
		/// back into this control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			UnsubscribeOrderUpdate();
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Caches the theme's colours, cursor and icons in fields that the hover handlers and
		/// UpdateExpandButton read later, so a theme change takes effect on the next redraw. In
		/// right-to-left layouts buyPanel takes the sell colour and sellPanel the buy colour.
		/// </summary>
		public void ThemeChanged()
		{
			snapshotControl.ThemeChanged();
			var theme = AppContext2.Instance.ThemeColors;
			var colors = theme.Colors;
			mainInfoPanel.BackColor=colors.OeMarketDataControl_BackgroundDefaultColor;
			_defaultColor = colors.OeMarketDataControl_BackgroundDefaultColor;
			_hoverColor = colors.OeMarketDataControl_BackgroundHoverColor;
			_defaultBorderColor = colors.OeMarketDataControl_BorderDefaultColor;
			_activeBorderColor = colors.OeMarketDataControl_BorderHoverColor;
			additionalInfoPanel.BackColor=colors.OeMarketDataControl_BackgroundDefaultColor;
			vwapBuyValue.CustomForeColor = colors.BuyColor;
			vwapSellValue.CustomForeColor = colors.SellColor;
			wvapSpread.CustomForeColor = colors.OeMarketDataControl_ShowVwapPanel_SpreadLabelForegroundColor;
			_vwapPanelDefaultColor = colors.OeMarketDataControl_ShowVwapPanel_BackgroundDefaultColor;
			_vwapPanelHoverColor = colors.OeMarketDataControl_ShowVwapPanel_BackgroundHoverColor;
			_vwapPanelDefaultBorderColor = colors.OeMarketDataControl_ShowVwapPanel_BorderDefaultColor;
			_vwapPanelHoverBorderColor = colors.OeMarketDataControl_ShowVwapPanel_BorderHoverColor;
			_mouseCursor = theme.GetCursor(theme.Chart_BilletHoverCursor);
			buyPanel.CustomForeColor =global::Charting.Localization2.IsRightToLeft() ? colors.SellColor : colors.BuyColor;
			spreadLabel.CustomForeColor = colors.OeMarketDataControl_ShowVwapPanel_SpreadLabelForegroundColor;
			sellPanel.CustomForeColor = (global::Charting.Localization2.IsRightToLeft() ? colors.BuyColor : colors.SellColor);
			_collapseIconDefault = theme.GetBitmap("components.order_entry.icon_collapse_vwap_default.png", false);
			_collapseIconHover = theme.GetBitmap("components.order_entry.icon_collapse_vwap_hover.png", false);
			_expandIconDefault = theme.GetBitmap("components.order_entry.icon_expand_vwap_default.png", false);
			_expandIconHover = theme.GetBitmap("components.order_entry.icon_expand_vwap_hover.png", false);
			_borderShadowControl.SetBorderColors(_defaultBorderColor, System.Drawing.Color.Empty);
			UpdateExpandButton();
		}
		/// <summary>
		/// Also fills N_AText, the placeholder that UpdateQuotePrices shows for a missing price,
		/// and passes the call on to the snapshot strip.
		/// </summary>
		public void Localize()
		{
			ApplyFonts();
			vwapSellValue.Font = (vwapBuyValue.Font = AppContext2.Instance.GetFonts().GetControlFont());
			TooltipTypes.ToolTipR.Instance().SetToolTip(showVWPPanel, Charting.Localization2.Translate("panel.newOrderEntry.showVWPPanel"), false, false);
			N_AText = Charting.Localization2.Translate("general.N_A");
			snapshotControl?.Localize();
		}
		// Windows 8 and 8.1 (NT 6.2 and 6.3), where the side prices take the smaller bold font.
		private static bool IsWindows8 =>
			System.Environment.OSVersion.Platform == System.PlatformID.Win32NT
			&& System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor >= 2;

		/// <summary>
		/// Compact mode takes priority over the Windows 8 check; elsewhere the prices use a bold
		/// medium font with a medium spread label.
		/// </summary>
		public void ApplyFonts()
		{
			if (IsCompact)
			{
				sellPanel.Font = (buyPanel.Font = AppContext2.Instance.GetFonts().GetLargeFont());
				spreadLabel.Font = AppContext2.Instance.GetFonts().GetSmallFont();
				return;
			}
			if (IsWindows8) // Windows 8 and 8.1 (NT 6.2, 6.3)
			{
				sellPanel.Font = (buyPanel.Font = AppContext2.Instance.GetFonts().MiniBoldFont());
				spreadLabel.Font = AppContext2.Instance.GetFonts().GetSmallFont();
				return;
			}
			// Medium size (14, as AppFonts.GetMediumFont) in bold for the prices.
			sellPanel.Font = (buyPanel.Font = AppContext2.Instance.GetFonts().Font14Bold);
			spreadLabel.Font = AppContext2.Instance.GetFonts().GetMediumFont();
		}
		/// <summary>
		/// Builds the control tree: the snapshot strip, the main price row (which holds the expand
		/// button) and the VWAP row all sit in _borderShadowControl, which fills the panel. The
		/// positions and sizes set here are starting values that ArrangeLayout replaces.
		/// </summary>
		private void InitializeComponent()
		{
			_borderShadowControl = new AdvancedControls.AdvancedPanel();
			mainInfoPanel = new AdvancedControls.AdvancedPanel();
			snapshotControl = new OrderEntry3.SnapshotControl();
			showVWPPanel = new AdvancedControls.AdvancedPanel();
			spreadLabel = new AdvancedLabel();
			sellPanel = new AdvancedLabel();
			buyPanel = new AdvancedLabel();
			additionalInfoPanel = new AdvancedControls.AdvancedPanel();
			wvapSpread = new AdvancedLabel();
			vwapSellValue = new AdvancedLabel();
			vwapBuyValue = new AdvancedLabel();
			mainInfoPanel.SuspendLayout();
			snapshotControl.SuspendLayout();
			additionalInfoPanel.SuspendLayout();
			showVWPPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			showVWPPanel.Location = new System.Drawing.Point(4, 11);
			showVWPPanel.Name = "showVWPPanel";
			showVWPPanel.Size = new System.Drawing.Size(19, 9);
			showVWPPanel.TabIndex = 100;
			spreadLabel.CustomBackColor = System.Drawing.Color.Empty;
			spreadLabel.CustomForeColor = System.Drawing.Color.Empty;
			spreadLabel.CustomShadowColor = System.Drawing.Color.Empty;
			spreadLabel.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
			spreadLabel.Location = new System.Drawing.Point(108, 12);
			spreadLabel.Name = "spreadLabel";
			spreadLabel.ShowToolTip = false;
			spreadLabel.Size = new System.Drawing.Size(57, 18);
			spreadLabel.TabIndex = 100;
			spreadLabel.Text = "0.9";
			spreadLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			spreadLabel.TextAlignment = System.Drawing.StringAlignment.Center;
			spreadLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			sellPanel.Cursor = System.Windows.Forms.Cursors.Default;
			sellPanel.Location = new System.Drawing.Point(4, 7);
			sellPanel.Name = "sellPanel";
			sellPanel.Size = new System.Drawing.Size(78, 24);
			sellPanel.TabIndex = 100;
			sellPanel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			buyPanel.Cursor = System.Windows.Forms.Cursors.Default;
			buyPanel.Location = new System.Drawing.Point(220, 6);
			buyPanel.Name = "buyPanel";
			buyPanel.Size = new System.Drawing.Size(87, 24);
			buyPanel.TabIndex = 100;
			buyPanel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			mainInfoPanel.Controls.Add(buyPanel);
			mainInfoPanel.Controls.Add(spreadLabel);
			mainInfoPanel.Controls.Add(sellPanel);
			mainInfoPanel.Controls.Add(showVWPPanel);
			mainInfoPanel.Location = new System.Drawing.Point(1, 386);
			mainInfoPanel.Name = "mainInfoPanel";
			mainInfoPanel.Size = new System.Drawing.Size(288, 34);
			mainInfoPanel.TabIndex = 100;
			snapshotControl.Location = new System.Drawing.Point(1, 386);
			snapshotControl.Name = "snapshotControl";
			snapshotControl.Size = new System.Drawing.Size(288, 34);
			snapshotControl.TabIndex = 100;
			additionalInfoPanel.Controls.Add(vwapSellValue);
			additionalInfoPanel.Controls.Add(vwapBuyValue);
			additionalInfoPanel.Controls.Add(wvapSpread);
			additionalInfoPanel.Location = new System.Drawing.Point(1, 390);
			additionalInfoPanel.Name = "additionalInfoPanel";
			additionalInfoPanel.Size = new System.Drawing.Size(288, 39);
			additionalInfoPanel.TabIndex = 100;
			wvapSpread.CustomBackColor = System.Drawing.Color.Empty;
			wvapSpread.CustomForeColor = System.Drawing.Color.Empty;
			wvapSpread.CustomShadowColor = System.Drawing.Color.Empty;
			wvapSpread.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
			wvapSpread.Location = new System.Drawing.Point(107, 10);
			wvapSpread.Name = "wvapSpread";
			wvapSpread.ShowToolTip = false;
			wvapSpread.Size = new System.Drawing.Size(57, 18);
			wvapSpread.TabIndex = 100;
			wvapSpread.Text = "0.9";
			wvapSpread.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			wvapSpread.TextAlignment = System.Drawing.StringAlignment.Center;
			wvapSpread.TextLineAlignment = System.Drawing.StringAlignment.Center;
			vwapSellValue.CustomBackColor = System.Drawing.Color.Empty;
			vwapSellValue.CustomForeColor = System.Drawing.Color.Empty;
			vwapSellValue.CustomShadowColor = System.Drawing.Color.Empty;
			vwapSellValue.Location = new System.Drawing.Point(215, 9);
			vwapSellValue.Name = "vwapSellValue";
			vwapSellValue.ShowToolTip = false;
			vwapSellValue.Size = new System.Drawing.Size(54, 16);
			vwapSellValue.TabIndex = 100;
			vwapSellValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			vwapSellValue.TextAlignment = System.Drawing.StringAlignment.Center;
			vwapSellValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
			vwapBuyValue.CustomBackColor = System.Drawing.Color.Empty;
			vwapBuyValue.CustomForeColor = System.Drawing.Color.Empty;
			vwapBuyValue.CustomShadowColor = System.Drawing.Color.Empty;
			vwapBuyValue.Location = new System.Drawing.Point(15, 6);
			vwapBuyValue.Name = "vwapBuyValue";
			vwapBuyValue.ShowToolTip = false;
			vwapBuyValue.Size = new System.Drawing.Size(52, 20);
			vwapBuyValue.TabIndex = 100;
			vwapBuyValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			vwapBuyValue.TextAlignment = System.Drawing.StringAlignment.Center;
			vwapBuyValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
			_borderShadowControl.Name = "mainPanel";
			_borderShadowControl.Dock = System.Windows.Forms.DockStyle.Fill;
			_borderShadowControl.Controls.Add(additionalInfoPanel);
			_borderShadowControl.Controls.Add(mainInfoPanel);
			_borderShadowControl.Controls.Add(snapshotControl);
			Controls.Add(_borderShadowControl);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Name = "OEMarketDataControl";
			Size = new System.Drawing.Size(290, 34);
		}
	}
}
