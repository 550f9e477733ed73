/*
 * Draws an open position as a line on the price chart, reusing the base order-line drawing and
 * mouse handling while turning off cancel and modify. It reads the open price, the latest quote
 * and the profit from the wrapped order, which several members cast to OpenPosition. A click on
 * the close-position element goes to the trading handler, and a click on either collapse element
 * toggles the collapsed view. Cursor and tooltip choices depend on which element part the last
 * mouse event hit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AppCore;
using ChartModel;
using DrawingEnums;
using Localization;

namespace Charting
{
    internal class PositionLineTool : OrderChartItem
    {
        /// <summary>
        /// Hidden when no order is attached or the order is flagged Removed; Draw checks this
        /// before drawing anything.
        /// </summary>
        public override bool Visible => _order != null && _order.Removed == false;
        protected override bool AllowCancelOrder => false;

        protected override bool AllowModify => false;

        protected override bool AllowClosePosition
        {
            get
            {
                // Closing is offered only when strict validation of the position passes and the
                // order is not pending. The direct cast throws if the order is not an
                // OpenPosition.
                return OrderChecker.ValidateOrderStrict((OpenPosition)_order, false, false, true, false).Result && !_order.isPending();
            }
        }

        public override double Price
        {
            get
            {
                var o = _order as OpenPosition;
                // Orders that are not open positions fall back to the base price, so only real
                // positions sit at their open price.
                if (o == null) return base.Price;
                return o.OpenPrice;
            }
        }

        public override double SlComparePrice
        {
            get
            {
                // Order type 10000 compares against the bid side of the newest quote and every
                // other type against the ask side. TpComparePrice below uses the same rule, so
                // stop-loss and take-profit are checked against the same side.
                return
                (_order.GetOrderType() != 10000) ?
                (_order.GetDataCacheBusinessObject().GetLastQuote(QuoteValid.NEW).AskSpread(_order.getProductId(),
                _order.GetDataCacheBusinessObject()))
                :
                (_order.GetDataCacheBusinessObject().GetLastQuote(QuoteValid.NEW).BidSpread(_order.getProductId(),
                _order.GetDataCacheBusinessObject()))
                ;
            }
        }

        public override double TpComparePrice
        {
            get
            {
                return 
                    (_order.GetOrderType() != 10000) ?
                        (_order.GetDataCacheBusinessObject().GetLastQuote(QuoteValid.NEW).AskSpread(_order.getProductId(),
                        _order.GetDataCacheBusinessObject()))
                        :
                        (_order.GetDataCacheBusinessObject().GetLastQuote(QuoteValid.NEW).BidSpread(_order.getProductId(),
                        _order.GetDataCacheBusinessObject()))
                    ;
            }
        }

        public PositionLineTool(ChartModel.Order order, 
            AdvancedChartPanelContext advancedChartPanelContext,
            VisualTradingTool renderer)
            : base(order, advancedChartPanelContext, renderer)
        {
        }

        public override string ID
        {
            get
            {
                // "-2" stands in as the ID when no order is attached.
                return _order != null ? _order.GetID() : "-2";
            }
        }

        public override string DescriptionText()
        {
            var position = (OpenPosition)_order;
            double profit = position.GetProfit(true);
            // With profit shown in currency, the currency's asset formats the value when it is
            // found. Otherwise the value gets two decimals and the currency code, so 1234.5 in EUR
            // becomes "1,234.50 EUR" under an English culture.
            if (position.DataCache.ProfitInCurrency)
            {
                com.TalnoNor.Trading.cache.Asset asset = ServiceLocator.GetInstance().DataCacheBO.DCache.GetAsset(position.GetCurrency());
                if (asset != null)
                    return asset.formatPrice(profit);
                return string.Concat(string.Format("{0:N2}", profit), " ", position.GetCurrency());
            }
            // Without currency display, the profit is formatted by the product's own price rules.
            return position.getProductId().formatTruncatePrice(profit);
        }

        public override void Draw(Graphics gr, ChartWindow2 window, DrawParams param)
        {
            if (!Visible)
                return;
            base.Draw(gr, window, param);
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            ChartTradeTool.TradeToolState part = _prMouse.ElementPart;
            // Dragging starts only on the SL or TP part, and only after vertical travel from the
            // last mouse point reaches MinDistanceForStartMoving. With a minimum of 5, moving from
            // y 100 to 104 does not start a drag, but moving to 105 does.
            return ((part == ChartTradeTool.TradeToolState.SL || part == ChartTradeTool.TradeToolState.TP) &&
                !(Math.Abs(_lMouse.Y - y) < MinDistanceForStartMoving));

        }
        public override void ProcessClick()
        {
            // While _partial is set, every click is ignored.
            if (!_partial)
            {
                switch (_prMouse.ElementPart)
                {
                    case ChartTradeTool.TradeToolState.None:
                    case ChartTradeTool.TradeToolState.Open:
                    case ChartTradeTool.TradeToolState.Close:
                    case ChartTradeTool.TradeToolState.SL:
                    case ChartTradeTool.TradeToolState.TP:
                    case ChartTradeTool.TradeToolState.OpenPriceDescription:
                        break;
                    case ChartTradeTool.TradeToolState.ClosePosition:
                        // The close request is sent only when chart trading is enabled; otherwise
                        // the click does nothing.
                        if (!Utils.IsChartTradingDisabled())
                        {
                            _tradingHandler.ChartVisualTrading(_order, ChartVisualAction.ClosePosition, null);
                        }

                        break;

                    case ChartTradeTool.TradeToolState.Collapsed:
                    case ChartTradeTool.TradeToolState.CollapsedExpandedElements:
                        // Either collapse element flips the collapsed view, and the mouse state is
                        // reset after the flip.
                        Collapsed = !Collapsed;
                        ResetMouse();
                        break;
                    default:
                        break;
                }
            }
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            // The sub-element part is used when the main element part is None.
            ChartTradeTool.TradeToolState part = _prMouse.ElementPart == ChartTradeTool.TradeToolState.None ? _prMouse.SubElementPart : _prMouse.ElementPart;

            switch (part)
            {
                case ChartTradeTool.TradeToolState.SL:
                    // SL and TP show no cursor when that line is not allowed. They show Cursors.No
                    // once the point was moved, and the vertical move cursor otherwise.
                    if (!AllowSL)
                        return null;
                    if (PointWasMoved)
                        return Cursors.No;
                    return Cursors.NoMoveVert;
                case ChartTradeTool.TradeToolState.TP:
                    if (!AllowTP)
                        return null;
                    if (PointWasMoved)
                        return Cursors.No;
                    return Cursors.NoMoveVert;
                case ChartTradeTool.TradeToolState.Collapsed:
                    return null;
                case ChartTradeTool.TradeToolState.None:
                case ChartTradeTool.TradeToolState.OpenPriceDescription:
                default:
                    break;
            }
            return null;
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            string text = string.Empty;


            // Parts without their own tooltip text set it to null, so the base tooltip is used.
            switch (_prMouse.SubElementPart)
            {
                case ChartTradeTool.TradeToolState.Collapsed:
                    text = Localizer.Lang("TradeTool.Position");
                    break;
                case ChartTradeTool.TradeToolState.CollapsedExpandedElements:
                    text = Localizer.Lang("TradeTool.Position P/L");
                    break;
                case ChartTradeTool.TradeToolState.ClosePosition:
                    text = Localizer.Lang("TradeTool.Close position");
                    break;
                default:
                    text = null;
                    break;

            }

            if (!string.IsNullOrEmpty(text))
                return new TooltipInfo(text, TooltipIcon.UpRight, new Rectangle());

            return base.GetTooltip(e);
        }
    }
}
