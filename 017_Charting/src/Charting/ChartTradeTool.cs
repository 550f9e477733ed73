/*
 * Base for trade tools drawn on a chart; the brushes, pens, images and cursors they use sit in
 * static fields that every instance shares. The static constructor loads them and subscribes
 * InitializeResources to the theme manager's default-theme change, so a theme switch rebuilds
 * them. Mouse enter, move and leave map the pointer through GetCurrentSelection into the
 * selection's currentHoverPoint and ask for a redraw only when that value changes; GetTooltip
 * reads the same hover state. FormatOrderPrice computes a profit figure for an order at a price
 * offset and formats it in the account or quote currency.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using a;
using AppCore;
using ChartModel;
using com.TalnoNor.Trading.cache;
using DrawingEnums;
using Localization;

namespace Charting
{
	public abstract partial class ChartTradeTool : ChartToolBase2, IDisposable
	{
		public virtual bool Hovered
		{
			get
			{
				return this.mouseOver;
			}
			set
			{
				if (this.mouseOver != value)
				{
					this.mouseOver = value;
				}
			}
		}

		/// <summary>
		/// Always true at this level; it is virtual, so subclasses can report otherwise.
		/// </summary>
		public virtual bool Visible
		{
			get
			{
				return true;
			}
		}

		static ChartTradeTool()
		{
			// BadgeFont is set only here and not in InitializeResources, so it keeps the font of
			// the theme active when the type was initialized.
			ChartTradeTool.BadgeFont = ThemeProvider.ThemeManager().ThemePack.Font_12px_regular;
			ChartTradeTool.InitializeResources();
			var theme = ThemeProvider.ThemeManager();
			// The handler is registered after the first load, so each later default-theme change
			// reruns InitializeResources and reassigns every resource field.
			defaultThemeChanged themeChanged = new defaultThemeChanged(ChartTradeTool.InitializeResources);
			theme.DefaultThemeChanged(themeChanged);
		}

		protected override ToolSelectionBase CreateSetection()
		{
			return new ChartTradeTool.TradeToolSelection(this);
		}

		public static void InitializeResources()
		{
			ChartTradeTool.WhitePen = new Pen(Color.Gray);
			ChartTradeTool.WhiteBrush = new SolidBrush(Color.Gray);
			ChartTradeTool.BuyBadgeBrush = new SolidBrush(ThemeProvider.ThemeManager().ThemePack.BuyColor);
			ChartTradeTool.SellBadgeBrush = new SolidBrush(ThemeProvider.ThemeManager().ThemePack.SellColor);
			// A new ColorMatrix is the identity, and setting Matrix33 to 0.5 halves each pixel's
			// alpha, so the faded label copies are drawn at half opacity.
			System.Drawing.Imaging.ColorMatrix colorMatrix1 = new System.Drawing.Imaging.ColorMatrix();
			colorMatrix1.Matrix33 = 0.5f;
			System.Drawing.Imaging.ImageAttributes imageAttr = new System.Drawing.Imaging.ImageAttributes();
			imageAttr.SetColorMatrix(colorMatrix1);
			ChartTradeTool.buyLabelImage = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.trade_label_buy.png", false);
			ChartTradeTool.sellLabelImage = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.trade_label_sell.png", false);
			// The faded bitmap matches the source size and starts transparent, so after the draw
			// it holds only the half-alpha copy.
			ChartTradeTool.buyLabelImageFaded = new Bitmap(ChartTradeTool.buyLabelImage.Width, ChartTradeTool.buyLabelImage.Height);
			Graphics graphics1 = Graphics.FromImage(ChartTradeTool.buyLabelImageFaded);
			graphics1.DrawImage(ChartTradeTool.buyLabelImage, new Rectangle(0, 0, ChartTradeTool.buyLabelImage.Width, ChartTradeTool.buyLabelImage.Height), 0, 0, ChartTradeTool.buyLabelImage.Width, ChartTradeTool.buyLabelImage.Height, GraphicsUnit.Pixel, imageAttr);
			graphics1.Dispose();
			ChartTradeTool.sellLabelImageFaded = new Bitmap(ChartTradeTool.sellLabelImage.Width, ChartTradeTool.sellLabelImage.Height);
			Graphics graphics2 = Graphics.FromImage(ChartTradeTool.sellLabelImageFaded);
			graphics2.DrawImage(ChartTradeTool.sellLabelImage, new Rectangle(0, 0, ChartTradeTool.sellLabelImage.Width, ChartTradeTool.sellLabelImage.Height), 0, 0, ChartTradeTool.sellLabelImage.Width, ChartTradeTool.sellLabelImage.Height, GraphicsUnit.Pixel, imageAttr);
			graphics2.Dispose();
			// imageAttr is disposed only after both faded copies are drawn, because both draws use
			// it.
			imageAttr.Dispose();
			ChartTradeTool.moveCursor = ThemeProvider.ThemeManager().ThemePack.GetCursor(ThemeProvider.ThemeManager().ThemePack.Chart_BilletHoverCursor);
			ChartTradeTool.sellBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_sellBackgroundActiveBrush;
			ChartTradeTool.sellBrushEntered = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_sellBackgroundDefaultBrush;
			ChartTradeTool.trailingSellBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_TrailingSellBackgroundActiveBrush;
			ChartTradeTool.trailingBuyBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_TrailingBuyBackgroundActiveBrush;
			ChartTradeTool.trailingGrayBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_TrailingGrayBackgroundActiveBrush;
			ChartTradeTool.buyBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_buyBackgroundActiveBrush;
			ChartTradeTool.buyBrushEntered = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_buyBackgroundDefaultBrush;
			ChartTradeTool.grayBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_grayBackgroundActiveBrush;
			ChartTradeTool.grayBrushEntered = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_grayBackgroundDefaultBrush;
			// These pens are built from the theme brushes read just above, so they take the brush
			// colour at the moment this method runs.
			ChartTradeTool.grayPenActive = new Pen(ChartTradeTool.grayBrushActive);
			ChartTradeTool.grayPenEntered = new Pen(ChartTradeTool.grayBrushEntered);
			ChartTradeTool.graySeparatorPen = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_graySeparatorPen;
			ChartTradeTool.buySeparatorPen = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_buySeparatorPen;
			ChartTradeTool.sellSeparatorPen = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_sellSeparatorPen;
			ChartTradeTool.linkingSeparatorPen = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_linkingSeparatorPen;
			ChartTradeTool.linkingBackgroundBrushEntered = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_linkingBackgroundDefaultBrush;
			ChartTradeTool.linkingBackgroundBrushActive = ThemeProvider.ThemeManager().ThemePack.ChartVisualTrading_linkingBackgroundHoverBrush;
			ChartTradeTool.positionMarkerImage = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.scalper_position_white.png", false);
			ChartTradeTool.orderMarkerImage = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.scalper_order_white.png", false);
			// Cloned, so this field holds its own image rather than the bitmap returned by the
			// theme pack.
			ChartTradeTool.priceEditorImageTransparent = (Image)ThemeProvider.ThemeManager().ThemePack.GetBitmap("components.sl_tp.10x14_tr_default.png", false).Clone();
			ChartTradeTool.buttonCloseTrade = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.icon_close.png", false);
			ChartTradeTool.buttonLinkedCloseTrade = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.icon_close_linked.png", false);
			ChartTradeTool.linkedOrderIcon = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.icon_linked_order.png", false);
			ChartTradeTool.linkedCancelOrderIcon = ThemeProvider.ThemeManager().ThemePack.GetBitmap("p_visual_trading.icon_linked_order_alt.png", false);
			ChartTradeTool.ProcessMove_cursor_move = ResourceLoader.LoadCursor("p_visual_trading.cursor-move.png", 0, 0);
			ChartTradeTool.ProcessMove_cursor_move_active = ResourceLoader.LoadCursor("p_visual_trading.cursor-move-active.png", 0, 0);
		}

		internal override void SelectionChanged(ToolEventState state)
		{
		}

        /// <summary>
        /// Returns point 0 when the hit test against the chart's client rectangle succeeds, and -1
        /// otherwise, including when chart or its clientControl is null, so the tool exposes a
        /// single selectable point.
        /// </summary>
        protected override int FindSelectedPoint(int x, int y)
		{
            if (chart?.clientControl != null && IsSelectCheck(x, y, chart.clientControl.ClientRectangle))
            {
                return 0;
            }
            return -1;
		}

		/// <summary>
		/// The FUNCTION_PL_IN_QUOTE_CURRENCY preference picks the path. When it is set, the cross
		/// price is 1 and the result is formatted by the account's asset balance for the quote
		/// symbol's Exp2, or as the raw amount followed by that Exp2 when no such balance exists.
		/// When it is clear, the cross rate from the base currency's Exp2 to the account base
		/// currency is used and the trading account formats the result.
		/// </summary>
		public static string FormatOrderPrice(Order order, double offset)
		{
			bool isPLinQuoteCurrency = ServiceLocator.AcquireManager().DataPoolPreferencesManager.GetBooleanPreference("FUNCTION_PL_IN_QUOTE_CURRENCY");
			AssetBalance assetBalance = isPLinQuoteCurrency && order.GetTradingAccount() != null ? order.GetTradingAccount().GetAssetBalanceByName(order.GetQuoteSymbol().Exp2) : null;
			// Order type 10000 adds the offset to the rate and every other type subtracts it; with
			// Rate 1.2000 and offset 0.0050 that gives 1.2050 or 1.1950.
			double orderPrice = order.GetOrderType() == 10000 ? order.Rate + offset : order.Rate - offset;
			double crossPrice = !isPLinQuoteCurrency ? ((DataCacheBusinessObject)order).DataCache.QuoteCrossRatesManager.GetCrossPrice(order.BaseCurrency.Exp2, order.GetTradingAccount().BaseCurrency, PriceSource.Default) : 1d;
            // An OpenPosition with a nonzero requestQuoteCrossPrice uses that value in place of
            // the looked-up cross price; a zero value keeps the looked-up price.
            if (!isPLinQuoteCurrency && order is OpenPosition miniOrder && miniOrder.requestQuoteCrossPrice != 0d)
            {
                crossPrice = miniOrder.requestQuoteCrossPrice;
            }
            // Both the order Rate and the shifted orderPrice are passed along with the cross
            // price, and only Item2 of the returned tuple is used as the profit amount.
            decimal profitAmount = ProfitCalculator.CalcSnapshotAndValidate(new ProfitCalculationArgs(order.BaseCurrency, order.GetTradingAccount(), order.GetOrderType(), (decimal)order.Amount, (decimal)order.Rate, (decimal)crossPrice, (decimal)orderPrice, null, null, order.StopLimitValueType)).Item2;
			if (isPLinQuoteCurrency)
			{
				if (assetBalance == null)
				{
					// decimal.ToString uses the current culture and full precision, with no
					// truncation, unlike the formatTruncatePrice paths.
					return profitAmount.ToString() + " " + order.GetQuoteSymbol().Exp2;
				}
				return assetBalance.formatTruncatePrice((double)profitAmount);
			}
			return order.GetTradingAccount().formatTruncatePrice((double)profitAmount);
		}

		protected override int MinDistanceForStartMoving
		{
			get
			{
				return 5;
			}
		}

        /// <summary>
        /// The hit part and starting Y are recorded only when base activation succeeds; on failure
        /// the selection and moveState keep their previous values.
        /// </summary>
        public override bool ProcessActivate(int x, int y, Rectangle screenRect)
        {
            if (base.ProcessActivate(x, y, screenRect))
            {
                ((TradeToolSelection)this.selection).CurrentSelection = GetCurrentSelection(x, y);
                this.moveState.StartY = y;
                return true;
            }
            return false;
        }

		internal override void OnMouseEnter(ChartMouseEvent e)
		{
            // Enter and move share the same logic, so a pointer that enters directly over a button
            // gets its hover state without waiting for a move.
            TradeToolState hit = GetCurrentSelection(e.Location.X, e.Location.Y);
            if (((ChartTradeTool.TradeToolSelection)selection).currentHoverPoint != hit)
            {
                ((ChartTradeTool.TradeToolSelection)selection).currentHoverPoint = hit;
                // A redraw is requested only when the hovered part changes, so moving within one
                // part causes no repaint.
                e.NeedUpdateEx = true;
            } 
		}

		internal override void OnMouseMove(ChartMouseEvent e)
		{
            TradeToolState hit = GetCurrentSelection(e.Location.X, e.Location.Y);
            if (((ChartTradeTool.TradeToolSelection)selection).currentHoverPoint != hit)
            {
                ((ChartTradeTool.TradeToolSelection)selection).currentHoverPoint = hit;
                e.NeedUpdateEx = true;
            }                       
		}

		internal override void OnMouseLeave(ChartMouseEvent e)
		{
			// Resetting hover to None makes GetTooltip return null afterwards; a redraw is
			// requested only if hover was not already None.
			if (((ChartTradeTool.TradeToolSelection)this.selection).currentHoverPoint != TradeToolState.None)
			{
				((ChartTradeTool.TradeToolSelection)this.selection).currentHoverPoint = TradeToolState.None;
				e.NeedUpdateEx = true;
			}
		}

		/// <summary>
		/// Returns no cursor at this level; virtual so subclasses can supply one from the mouse
		/// event.
		/// </summary>
		internal virtual Cursor GetCursor(ChartMouseEvent e)
		{
			return null;
		}

		internal virtual ChartTooltip GetTooltip(ChartMouseEvent e)
		{
			// Only the NofiticationButton, SLButton and TPButton hover states produce a tooltip,
			// each with a localized text and an empty rectangle; any other state, None included,
			// gives null.
			switch (((ChartTradeTool.TradeToolSelection)this.selection).currentHoverPoint)
			{
				case TradeToolState.NofiticationButton:
					return new ChartTooltip(Localizer.Translate("TradeTool.Trailing Stop"), TooltipIcon.Info, default(Rectangle));
				case TradeToolState.SLButton:
					return new ChartTooltip(Localizer.Translate("TradeTool.Drag to set SL order"), TooltipIcon.Info, default(Rectangle));
				case TradeToolState.TPButton:
					return new ChartTooltip(Localizer.Translate("TradeTool.Drag to set TP order"), TooltipIcon.Info, default(Rectangle));
				default:
					return null;
			}
		}

		public virtual void Dispose()
		{
			// With chart cleared, FindSelectedPoint returns -1 from then on.
			this.chart = null;
		}

		protected partial class TradeToolSelection : ToolSelectionBase
		{
			public TradeToolSelection(ChartToolBase2 tool) : base(tool)
			{
			}
		}
	}
}
