/*
 * Builds and sets up the scalper price-ladder control. The constructor sets defaults, creates the
 * renderers around one shared price-level calculator, starts a refresh timer and wires the order
 * builder and the order-cache events. ThemeChanged and the static LoadCursorsAndBrushes rebuild
 * fonts, brushes, colors and cursors. ApplyColorsToChildren then pushes the color scheme and the
 * main renderer's font to the child painters. Repaints are requested by setting
 * panelHost.NeedsRedraw, and calls from other threads reach the control through RefreshOnUiThread,
 * while Localize reloads every translated text.
 */
using System;
using com.TalnoNor.Trading.controls.element.Scalper;
using com.TalnoNor.Trading.util;

using PopUpType = Scalper.CancelPopType;
using OrderLine = Scalper.DraggingOrder;
namespace Scalper
{
	public partial class ScalperControl : System.Windows.Forms.Control, ILocalizable, IQuoteListener, Resources.IPropertyProvider, Resources.IThemeable
	{
		/// <summary>
		/// Copies the control's current color properties into the main renderer, then gives the
		/// overlays, volume bars and time-and-sales the same font as that renderer. ThemeChanged
		/// calls this last, after it has assigned the colors, so the renderer gets the new theme's
		/// values.
		/// </summary>
		private void ApplyColorsToChildren()
		{
			// Nothing can be applied before the main renderer exists, and the font the other
			// painters copy comes from it, so the method stops here.
			if (scalperRenderer == null)
			{
				return;
			}
			scalperRenderer.SetColorScheme(BidColor, LastTradeColor, AskColor, PositionColor, BuyOrderColor, StopColor, AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_NonePnL_BackGrountColor, HighlightColor);
			if (overlayIndicators != null)
			{
				foreach (ScalperOverlayIndicator s in overlayIndicators)
				{
					s.TextFont = scalperRenderer.TextFont;
				}
			}
			if (volumeBarPainter != null)
			{
				volumeBarPainter.TextFont = scalperRenderer.TextFont;
			}
			if (timeSalesRenderer != null)
			{
				timeSalesRenderer.TextFont = scalperRenderer.TextFont;
			}
		}
		
		/// <summary>
		/// Order matters in this constructor. The calculator, the quantity models, panelHost and
		/// all renderers and indicators must exist before ThemeChanged runs, because ThemeChanged
		/// themes each of them and ends by writing panelHost.NeedsRedraw.
		/// </summary>
		public ScalperControl()
		{
			minRowHeight = 10;
			maxRowHeight = 50;
			selectedQuantityIndex = 1;
			quantityLevels = 3;
			showVolumes = true;
			showImpulse = true;
			// This single PriceLevelCalculator is later handed to all four renderers, so the
			// PixelsPerTick set on it below applies to each of them.
			scaleSettings = new PriceLadder.PriceLevelCalculator();
			stopOnShow = true;
			priceHistory = new System.Collections.Generic.Queue<double>();
			statusMessages = new System.Collections.Generic.List<string>();
			errorMessages = new System.Collections.Generic.List<string>();
			tooltipHeader = string.Empty;
			tooltipText = string.Empty;
			errorText = string.Empty;
			titleText = string.Empty;
			// A copy of the shared default format, so changes made through textFormat leave the
			// shared instance untouched.
			textFormat = RenderResources.DefaultStringFormat.Clone() as System.Drawing.StringFormat;
			tooltipWidth = 200;
			autoCenter = true;
			quoteHistory = new System.Collections.Generic.List<QuoteSnapshot>();
			// The control caps quoteHistory at 2000 snapshots.
			maxQuoteHistory = 2000;
			tradeHistory = new System.Collections.Generic.List<Quote3Record>();
			quote3Depth = 10;
			priceLevels = new System.Collections.Generic.List<PriceLevelInfo>();
			buyOrderLines = new System.Collections.Generic.List<OrderLine>();
			sellOrderLines = new System.Collections.Generic.List<OrderLine>();
			showBuyLines = true;
			showSellLines = true;
			// The four trading models differ only in their label key and in which of level and
			// volume offsets is counted in ticks and which in percent. The close model also starts
			// with a LimitOffset of -10.
			openPositionModel = new com.TalnoNor.Trading.util.ScalperTradingModel("property.OpenPositionTradingModel")
			{
				ScalperLevelOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Ticks, ScalperVolumeOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Percent
			};
			closePositionModel = new com.TalnoNor.Trading.util.ScalperTradingModel("property.ClosePositionTradingModel")
			{
				LimitOffset = -10, ScalperLevelOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Percent, ScalperVolumeOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Ticks
			};
			increasePositionModel = new com.TalnoNor.Trading.util.ScalperTradingModel("property.IncreasePositionTradingModel")
			{
				ScalperLevelOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Ticks, ScalperVolumeOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Percent
			};
			decreasePositionModel = new com.TalnoNor.Trading.util.ScalperTradingModel("property.DecreasePositionTradingModel")
			{
				ScalperLevelOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Percent, ScalperVolumeOffsetLimitType = com.TalnoNor.Trading.util.ScalperLevelOffsetLimitType.Ticks
			};
			defaultOffset = 10.0;
			canPlaceOrders = true;
			canModifyOrders = true;
			canClosePositions = true;
			slTicksOffset = 10.0;
			stopLossStep = 1.0;
			tpTicksOffset = 10.0;
			takeProfitStep = 1.0;
			slippageTicks = 10.0;
			lastClickPrice = -1.0;
			autoScroll = true;
			infoPresenter = new Charting.InfoPresenter(this);
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			SetStyle(System.Windows.Forms.ControlStyles.Selectable, true);
			DoubleBuffered = true;
			// Set on the shared calculator, so every renderer built below sees 12 pixels per tick
			// from the start.
			scaleSettings.PixelsPerTick = 12;
			// There are three quantity presets, 1, 5 and 10, each with equal buy and sell amounts.
			// This matches quantityLevels = 3, and selectedQuantityIndex = 1 makes the 5-lot
			// preset the starting choice.
			quantityModels = new ScalperModel[3];
			quantityModels[0] = new ScalperModel();
			quantityModels[0].Quantity = 1.0;
			quantityModels[0].BuyQuantity = 1.0;
			quantityModels[0].SellQuantity = 1.0;
			quantityModels[1] = new ScalperModel();
			quantityModels[1].Quantity = 5.0;
			quantityModels[1].BuyQuantity = 5.0;
			quantityModels[1].SellQuantity = 5.0;
			quantityModels[2] = new ScalperModel();
			quantityModels[2].Quantity = 10.0;
			quantityModels[2].BuyQuantity = 10.0;
			quantityModels[2].SellQuantity = 10.0;
			// The host paints through PaintContent and asks for refreshes through
			// RefreshOnUiThread, which matters because those requests may come from a non-UI
			// thread.
			panelHost = new Core2.ChartPanelHost(this);
			panelHost.PaintCallback = new Core2.PaintHandler(PaintContent);
			panelHost.RefreshCallback = new RefreshHandler(RefreshOnUiThread);
			Core2.ChartPanelHost.Register(panelHost);
			scalperRenderer = new ScalperRenderer(scaleSettings);
			volumeBarPainter = new VolumeBarPainter(scaleSettings);
			timeSalesRenderer = new TimeSalesRenderer(scaleSettings);
			tickRenderer = new TickRenderer(scaleSettings);
			// Both indicator arrays hold three entries. ThemeChanged walks them by Length, so its
			// loops follow whatever size is created here.
			impulseIndicators = new ImpulseIndicator[3];
			impulseIndicators[0] = new ImpulseIndicator();
			impulseIndicators[1] = new ImpulseIndicator();
			impulseIndicators[2] = new ImpulseIndicator();
			overlayIndicators = new ScalperOverlayIndicator[3];
			overlayIndicators[0] = new ScalperOverlayIndicator(1);
			overlayIndicators[1] = new ScalperOverlayIndicator(2);
			overlayIndicators[2] = new ScalperOverlayIndicator(3);
			// Any overlay that asks for a redraw only sets the host's NeedsRedraw flag. It does
			// not paint at once.
			overlayIndicators[0].RedrawRequested += new EventHandler(MarkRedrawNeeded);
			overlayIndicators[1].RedrawRequested += new EventHandler(MarkRedrawNeeded);
			overlayIndicators[2].RedrawRequested += new EventHandler(MarkRedrawNeeded);
			positionInfoPanel = new PositionInfo.PositionInfoPanel(null);
			LayoutControls();
			// This first call sets up all brushes, fonts and colors. controlPanel is not created
			// in this constructor, so ThemeChanged skips it on this call.
			ThemeChanged();
			// System.Threading.Timer runs OnRefreshTimerTick on a thread-pool thread, first after
			// 100 ms and then every 200 ms. Any UI work it starts must go through
			// RefreshOnUiThread or another Invoke.
			refreshTimer = new System.Threading.Timer(OnRefreshTimerTick);
			refreshTimer.Change(100, 200);
			stopOnShow = true;
			// The builder is bound to the current user session. Each order it opens is reported
			// back to ParseOpenedOrderId, and group confirmations and order dialogs go to the
			// OrderDialogs helpers.
			orderBuilder = new Trading.Orders.OrderBuilder(global::Charting.UserSession.Current);
			orderBuilder.SetSource(10030);
			orderBuilder.SetOrderOpenedCallback(new Action<string>(ParseOpenedOrderId));
			orderBuilder.GroupConfirmHandler += new Func<System.Collections.Generic.List<OrderTypes.GroupOperation>, OrderTypes.AccountGroup, string, bool>(OrderSupport.OrderDialogs.ConfirmGroupOrder);
			orderBuilder.GroupOrderHandler += new Func<System.Collections.Generic.List<OrderTypes.GroupOperation>, OrderTypes.GroupOperation, LorbeVik.Cache.Instruments.InstrumentDescription, double, double, int, int, DateTime, double, com.TalnoNor.Trading.cache.ProductType, bool>(OrderSupport.OrderDialogs.ShowOrderDialog);
			// Order and position adds, changes, closes and removals all go through the same
			// handlers. A repeated event for one item reaches the handler again. The events are the
			// order book's (GetOrders()): OrderOpened, PositionOpened, PositionModified, OrderChanged
			// (an order updated), PositionClosed, PositionUpdated, OrderRemoved; a position's removal is
			// the data cache's RemovePositionEvent (the book's PositionClosed2).
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderOpened += new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(HandleBaseOrderChanged);
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionOpened += new TradeHistory.OrderUpdateHandler(HandleBaseOrderChanged);
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionModified += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(HandleBaseOrderChanged);
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderChanged += new TradeHistory.OrderEventHandler(HandleOrderUpdated);
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionClosed += new TradeHistory.OrderUpdateHandler(HandleBaseOrderChanged);
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionUpdated += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(HandleBaseOrderChanged);
			global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderRemoved += new TradeHistory.OrderEventHandler(HandleBaseOrderChanged);
			global::Charting.UserSession.Current.DCache.RemovePositionEvent += new TradeHistory.OrderUpdateHandler(HandleOrderRemoved);
			PrimarySwitcher = PopUpType.None;
			SecondarySwitcher = PopUpType.None;
			productType = com.TalnoNor.Trading.controls.element.Scalper.ScalperProductType.GeneralDefaults;
		}
		
		/// <summary>
		/// Runs once for the type. It first assigns stock Windows cursors, then replaces them at
		/// once through LoadCursorsAndBrushes. It registers that same static method for theme
		/// changes, so every instance shares the reloaded cursors, small font and active brushes.
		/// </summary>
		static ScalperControl()
		{
			stopLossCursor = System.Windows.Forms.Cursors.PanSE;
			takeProfitCursor = System.Windows.Forms.Cursors.PanNE;
			marketCursor = System.Windows.Forms.Cursors.PanNW;
			closeCursor = System.Windows.Forms.Cursors.PanWest;
			grabCursor = System.Windows.Forms.Cursors.PanNorth;
			groupActionCursor = System.Windows.Forms.Cursors.SizeNESW;
			ocoCursor = System.Windows.Forms.Cursors.UpArrow;
			LoadCursorsAndBrushes();
			ThemeManager.Instance.AddThemeChangedHandler(new ThemeChangedHandler(LoadCursorsAndBrushes));
		}
		
		/// <summary>
		/// Recomputes the two derived line colors from the base grid and text colors, blended
		/// through Utils.Blend with the spacing and padding values. ThemeChanged calls it after
		/// loading the theme's grid colors.
		/// </summary>
		private void RecalculateRanges()
		{
			gridLineColor = com.TalnoNor.Trading.util.Utils.Blend(GridColor, LevelSpacing, BottomPadding);
			textLineColor = com.TalnoNor.Trading.util.Utils.Blend(TextColor, TopPadding, LeftPadding);
		}
		
		/// <summary>
		/// Fetches every user-visible string again from Localization2 and forwards the call to the
		/// control panel, the position panel and the info presenter when they exist.
		/// </summary>
		public void Localize()
		{
			if (controlPanel != null)
			{
				controlPanel.Localize();
			}
			quantity1Text = Charting.Localization2.Translate("ScalperControl.strQ1");
			quantity2Text = Charting.Localization2.Translate("ScalperControl.strQ2");
			quantity3Text = Charting.Localization2.Translate("ScalperControl.strQ3");
			stopLossText = Charting.Localization2.Translate("ScalperControl.strSL");
			takeProfitText = Charting.Localization2.Translate("ScalperControl.strTP");
			ticksText = Charting.Localization2.Translate("ScalperControl.strTicks");
			quantityHeaderText = Charting.Localization2.Translate("panel.Scalper.Qty");
			priceHeaderText = Charting.Localization2.Translate("panel.Scalper.Price");
			if (scalperRenderer != null)
			{
				// Called after the quantity and price header texts above have been assigned.
				scalperRenderer.UpdateHeaderTexts();
			}
			if (positionInfoPanel != null)
			{
				positionInfoPanel.Localize();
			}
			noDataText = Charting.Localization2.Translate("UserControl.ChartHistoryScrollBar.NoData");
			loadingText = Charting.Localization2.Translate("panel.selector.loading_data");
			buyStopText = Charting.Localization2.Translate("chart.quickTrading.Buy stop");
			buyStopLimitText = Charting.Localization2.Translate("chart.quickTrading.Buy stop limit");
			sellStopText = Charting.Localization2.Translate("chart.quickTrading.Sell stop");
			sellStopLimitText = Charting.Localization2.Translate("chart.quickTrading.Sell stop limit");
			buyLimitText = Charting.Localization2.Translate("chart.quickTrading.Buy limit");
			sellLimitText = Charting.Localization2.Translate("chart.quickTrading.Sell limit");
			titleText = Charting.Localization2.Translate("panel.scalper");
			((Charting.IInstrumentView)infoPresenter).Localize();
		}
		
		/// <summary>
		/// Rebuilds every theme-dependent resource from AppContext2's current theme: the centered
		/// no-wrap format, the images, fonts, pens and brushes. Each call creates new objects. It
		/// then themes each child indicator and renderer and finally asks for a redraw so the next
		/// paint uses the new resources.
		/// </summary>
		public void ThemeChanged()
		{
			centerFormat = new System.Drawing.StringFormat();
			centerFormat.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
			centerFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			centerFormat.Alignment = System.Drawing.StringAlignment.Center;
			centerFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			autoSlTpToggleImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.scalper_auto_sltp_toggle_16x16.png", false);
			autoSlTpDefaultImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.scalper_auto_sltp_default_16x16.png", false);
			regularFont = AppContext2.Instance.GetFonts().GetRegularFont();
			boldFont = AppContext2.Instance.GetFonts().GetBoldFont();
			weakGridColor = AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_WeakGridColor;
			strongGridColor = AppContext2.Instance.ThemeColors.Colors.Scalper_ImpulceIndicator_StrongGridColor;
			// Needs the grid colors loaded just above.
			RecalculateRanges();
			infoGridPen = new System.Drawing.Pen(AppContext2.Instance.ThemeColors.Colors.Scalper_Info_GridColor);
			infoGridBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_Info_GridColor);
			infoBackBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_Info_BackGrountColor);
			infoLabelBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_Info_TextLabelColor);
			infoValueBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_Info_TextValueColor);
			HighlightColor = AppContext2.Instance.ThemeColors.Colors.Scalper_BackGroundColor;
			if (impulseIndicators != null)
			{
				for (int n = 0; n < impulseIndicators.Length; n++)
				{
					impulseIndicators[n].ThemeChanged();
				}
			}
			if (overlayIndicators != null)
			{
				for (int n2 = 0; n2 < overlayIndicators.Length; n2++)
				{
					overlayIndicators[n2].ThemeChanged();
				}
			}
			if (timeSalesRenderer != null)
			{
				timeSalesRenderer.ThemeChanged();
			}
			if (tickRenderer != null)
			{
				tickRenderer.ThemeChanged();
			}
			// The renderer's own ThemeChanged runs first, and the ask and bid colors set next are
			// applied after it.
			if (scalperRenderer != null)
			{
				scalperRenderer.ThemeChanged();
				scalperRenderer.AskTextColor = AppContext2.Instance.ThemeColors.Colors.MostSaturatedAskForeColor;
				scalperRenderer.MaxVolumeAskBackgroundColor = AppContext2.Instance.ThemeColors.Colors.MostSaturatedAskBackColor;
				scalperRenderer.BidTextColor = AppContext2.Instance.ThemeColors.Colors.MostSaturatedBidForeColor;
				scalperRenderer.MaxVolumeBidBackgroundColor = AppContext2.Instance.ThemeColors.Colors.MostSaturatedBidBackColor;
			}
			if (volumeBarPainter != null)
			{
				volumeBarPainter.ThemeChanged();
			}
			// These color properties must be set before ApplyColorsToChildren below, which passes
			// them to the renderer's SetColorScheme.
			BidColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Buy_BackGrountColor;
			AskColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Buy_TextColor;
			LastTradeColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Sell_BackGrountColor;
			PositionColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Sell_TextColor;
			BuyOrderColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Profit_BackGrountColor;
			SellOrderColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Profit_TextColor;
			StopColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Loss_BackGrountColor;
			TargetColor = AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_Loss_TextColor;
			buySellBackBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_BuySell_BackGrountColor);
			buySellTextBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_BuySell_TextColor);
			nonePnlBackBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_NonePnL_BackGrountColor);
			nonePnlTextBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_PositionInfo_NonePnL_TextColor);
			ApplyColorsToChildren();
			if (controlPanel != null)
			{
				controlPanel.ThemeChanged();
			}
			if (positionInfoPanel != null)
			{
				positionInfoPanel.ThemeChanged();
			}
			hoverCursor = AppContext2.Instance.ThemeColors.GetCursor(AppContext2.Instance.ThemeColors.Chart_BilletHoverCursor);
			errorBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.ToolTipInfo_ErrorColor);
			tooltipErrorBackBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.ScalperControl_TooltipError_BackColor);
			tooltipErrorHeaderBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.ScalperControl_TooltipError_HeaderTextColor);
			labelBrush = new System.Drawing.SolidBrush(AppContext2.Instance.ThemeColors.Colors.LabelForeColor);
			((Charting.IInstrumentView)infoPresenter).ThemeChanged();
			// Requests a repaint, not an immediate paint. panelHost must already exist, which is
			// why the constructor creates it before its first call here.
			panelHost.NeedsRedraw = true;
		}
		
		/// <summary>
		/// Static, so it replaces the cursors, small font and brushes shared by all scalper
		/// controls. The static constructor runs it at start and again on each theme change through
		/// ThemeManager.
		/// </summary>
		public static void LoadCursorsAndBrushes()
		{
			stopLossCursor = Assets.ImageCache.yh("h_chart.cursors.SL_cursor.png", 0, 0);
			takeProfitCursor = Assets.ImageCache.yh("h_chart.cursors.TP_cursor.png", 0, 0);
			marketCursor = Assets.ImageCache.yh("h_chart.cursors.MKT_cursor.png", 0, 0);
			closeCursor = Assets.ImageCache.yh("h_chart.cursors.close_cursor.png", 0, 0);
			grabCursor = Assets.ImageCache.yh("h_chart.cursors.Grab_active_cursor.png", 0, 0);
			groupActionCursor = Assets.ImageCache.yh("h_chart.cursors.Group_action_cursor.png", 0, 0);
			ocoCursor = Assets.ImageCache.yh("h_chart.cursors.OCO_cursor.png", 0, 0);
			smallFont = AppContext2.Instance.GetFonts().GetSmallFont();
			buyActiveColor = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.ChartVisualTrading_buyBackgroundActiveColor);
			sellActiveColor = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.ChartVisualTrading_sellBackgroundActiveColor);
		}
		
		/// <summary>
		/// Shared handler for the overlay indicators' RedrawRequested events. It only flags the
		/// host for a redraw.
		/// </summary>
		private void MarkRedrawNeeded(object sender, EventArgs e)
		{
			panelHost.NeedsRedraw = true;
		}
		
		/// <summary>
		/// Records the new size and lays out the children. The panel host is resized and flagged
		/// only when both sides are positive, so a zero size, such as when minimized, leaves the
		/// host at its last size. Any exception is swallowed, and in that case base.OnResize and
		/// the Resize event are skipped.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			try
			{
				clientWidth = Width;
				clientHeight = Height;
				LayoutControls();
				if (clientWidth > 0 && clientHeight > 0)
				{
					panelHost.SetSize(clientWidth, clientHeight);
					panelHost.NeedsRedraw = true;
				}
				base.OnResize(e);
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// The base call runs first so VisibleChanged subscribers are notified. After that, each
		/// time the control becomes visible while stopOnShow is true, StopScalper is called.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && stopOnShow)
			{
				StopScalper();
			}
		}
		
		/// <summary>
		/// Safe to call from any thread. Off the UI thread it queues itself with BeginInvoke and
		/// returns without waiting, which needs the window handle to exist. On the UI thread it
		/// calls Refresh, which repaints at once.
		/// </summary>
		public void RefreshOnUiThread()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new RefreshHandler(RefreshOnUiThread));
				return;
			}
			Refresh();
		}
		
		/// <summary>
		/// Invalidates the control panel and recomputes the trading permissions. All three flags
		/// come from the same Utils.CanPlaceOrders check on Instrument and TradingAccount, so they
		/// are always equal after this call.
		/// </summary>
		public void UpdateTimedValues()
		{
			if (controlPanel != null)
			{
				controlPanel.Invalidate();
			}
			canPlaceOrders = com.TalnoNor.Trading.util.Utils.CanPlaceOrders(Instrument, TradingAccount);
			canModifyOrders = com.TalnoNor.Trading.util.Utils.CanPlaceOrders(Instrument, TradingAccount);
			canClosePositions = com.TalnoNor.Trading.util.Utils.CanPlaceOrders(Instrument, TradingAccount);
		}
		
		/// <summary>
		/// Only invalidates the control panel, if there is one. Unlike UpdateTimedValues, it leaves
		/// the permission flags as they are.
		/// </summary>
		public void RefreshGraphics()
		{
			controlPanel?.Invalidate();
		}
	}
}
