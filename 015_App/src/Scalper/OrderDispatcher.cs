/*
 * Translates pointer activity on a price-ladder control into trading actions, and places or
 * modifies orders at a chosen price. PlaceOrderAtPrice derives an order type from the click price
 * relative to a position, then modifies a linked order or submits a new one with a time-in-force
 * from ResolveTimeInForce. OnMouseMove uses HitTest to classify the pointer, and GetCursorForHit
 * to choose the cursor. It drives splitter resizing, block drags that fill blockDragList from
 * GetGroupedOrders and GetOrdersToMove, and main-order drags. The handlers for opened and closed
 * orders keep newOrderOpenningLogIDs and openningMatchLog in step with the IDs parsed from result
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Globals;
using IOrderEntry;
using Orders2;
using Session;

using Position3 = OrderTypes.Position2;
namespace Scalper
{
    public partial class OrderDispatcher : Control, IThemeLocalizable, IQuoteListener, ICustomToolTipControl, ILocalizableScreen
    {
        /// <summary>
        /// Side codes, compared with the values returned by getBuySell().
        /// </summary>
        private const int SIDE_BUY = 10000;
        private const int SIDE_SELL = 10001;

        /// <summary>
        /// Time-in-force codes, offered to Route.IsAllowableTif and passed to order creation.
        /// </summary>
        private const int TIF_DAY = 10008;
        private const int TIF_IOC = 10010;
        private const int TIF_FOK = 10011;
        private const int TIF_GTC = 11000;
        private const int TIF_GTD = 11003;

        /// <summary>
        /// Order-type codes chosen by PlaceOrderAtPrice and sent with the request.
        /// </summary>
        private const int PLACE_STOP = 10071;
        private const int PLACE_LIMIT = 10072;
        private const int PLACE_STOP_LIMIT = 10075;

        /// <summary>
        /// Codes compared with Order2.getType() when orders are grouped into the BUY and SELL lists
        /// of a price row.
        /// </summary>
        private const int KIND_LIMIT = 10030;
        private const int KIND_LIMIT_BALANCE = 10033;
        private const int KIND_LIMIT_BALANCE_2 = 10034;
        private const int KIND_STOP = 10073;

        /// <summary>
        /// Returns the message from the order factory's result. A modify request goes to the order
        /// from getSL() for limit or stop-limit types, and to the order from getOA() for the stop
        /// type. Otherwise a new order is created. Example: for a SIDE_BUY position at 100, a price
        /// of 105 gives PLACE_STOP, and 95 gives PLACE_LIMIT; ts forces PLACE_STOP_LIMIT on either
        /// side.
        /// </summary>
        public static string PlaceOrderAtPrice(Position2 position, double price, bool ts, PlacedFrom ModifyFromScreen)
        {
            int side = position.getBuySell();
            double LP = position.getPrice();
            int orderType = 0;
            if (side == SIDE_BUY)
            {
                if (price > LP)
                {
                    orderType = PLACE_STOP;
                }
                else
                {
                    orderType = PLACE_LIMIT;
                }
            }
            else
            {
                if (price < LP && ts != true)
                {
                    orderType = PLACE_STOP;
                }
                else
                {
                    orderType = PLACE_LIMIT;
                }
            }

            if (ts == true)
                orderType = PLACE_STOP_LIMIT;

            string BookIDTxt = "";
            // BookIDTxt is sent as an empty string unless the FUNCTION_USERSADMIN permission is
            // enabled, in which case null is sent.
            if (Session.AppContext.GetInstance().Permissions.IsFunctionEnabled("FUNCTION_USERSADMIN", null))
            {
                BookIDTxt = null;
            }

            OrderFactory omanager = position.getDataCache().getOrderFactory();
            string rtn;
            // A limit or stop-limit type reprices the existing order from getSL(), keeping its
            // lot, floor, strategy, side, time-in-force and route, and changing only the price.
            if ((orderType == PLACE_LIMIT || orderType == PLACE_STOP_LIMIT) && position.getSL() != null)
            {
                OrderRequest oparam = OrderFactory.CreateModifyRequest(position.getSL().getOrderID(), position.Instrument, position.getSL().getLot(), orderType, position.getSL().getMaxFloor(), price, 0, position.getSL().getStrategyName(), position.getAccount(), position.getSL().getBuySell(), null, position.getSL().getTimeInForce(), true, ModifyFromScreen, position.getSL().getRouteName(), null, null, null);
                rtn = omanager.PlaceOrder(oparam).Message;
            }
            else if (orderType == PLACE_STOP && position.getOA() != null)
            {
                // A stop type with an existing order from getOA() is modified in the same way,
                // rather than a second order being created.
                OrderRequest oparam = OrderFactory.CreateModifyRequest(position.getOA().getOrderID(), position.Instrument, position.getOA().getLot(), orderType, position.getOA().getMaxFloor(), price, 0, position.getOA().getStrategyName(), position.getAccount(), position.getOA().getBuySell(), null, position.getOA().getTimeInForce(), true, ModifyFromScreen, position.getOA().getRouteName(), null, null, null);
                rtn = omanager.PlaceOrder(oparam).Message;
            }
            else
            {
                // A GTD time-in-force gets an expiry one year after the end of the current day.
                // Any other time-in-force is sent with DateTime.MinValue as its expiry.
                OrderParameters oparam = omanager.CreateOrderParameters(position.Instrument, side, 0, price, 0, ResolveTimeInForce(position, orderType), orderType, position.getAccount(), position.getStrategy(), 0L, "", BookIDTxt, position.getOrderID(), -1, null, ResolveTimeInForce(position, orderType) == TIF_GTD ? Utils.getDateDayEnd().AddYears(1) : DateTime.MinValue, false, false, ModifyFromScreen, null, -1, null, null, null, null, position.ProductType, "-1", null, null, null, null, null, null, null, null);
                rtn = omanager.PlaceNewOrder(oparam).Message;
            }
            return rtn;
        }

        /// <summary>
        /// Picks the first time-in-force the position's route allows for orderType, checked in the
        /// order DAY, FOK, IOC, GTC, GTD. A null position, an unknown route or a route allowing
        /// none of them all yield TIF_DAY.
        /// </summary>
        public static int ResolveTimeInForce(Position2 position, int orderType)
        {
            if (position == null)
                return TIF_DAY;

            Route route = position.getDataCache().getRouteManager().routeExists(position.getRouteID());
            if (route != null)
            {
                if (route.IsAllowableTif(TIF_DAY, orderType))
                    return TIF_DAY;

                if (route.IsAllowableTif(TIF_FOK, orderType))
                    return TIF_FOK;

                if (route.IsAllowableTif(TIF_IOC, orderType))
                    return TIF_IOC;

                if (route.IsAllowableTif(TIF_GTC, orderType))
                    return TIF_GTC;

                if (route.IsAllowableTif(TIF_GTD, orderType))
                    return TIF_GTD;
            }

            return TIF_DAY;
        }

        /// <summary>
        /// 鼠标移动处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Stops early without a loaded instrument, so hit testing and price lookups never run
            // against a null instrument.
            base.OnMouseMove(e);

            if (instrument == null)
                return;

            if (mouseLeaved)
                MarkStopRequested();

            // mouseInfo is replaced on every move, while mouseOldInfo stays at the press point.
            // Their price difference marks the gesture as a real move.
            mouseInfo = HitTest(e.X, e.Y);

            if (mouseOldInfo != null && mouseInfo.price != mouseOldInfo.price)
                mouseMoved = true;

            if (e.Button == MouseButtons.Left && action == DragAction.BUTTON)
            {
                // The right margin follows the horizontal distance from the press point and is
                // clamped to 160–800. Example: mouseDragX 500 and e.X 200 give 300, while e.X 450
                // gives 50, which is raised to 160.
                rDragBid = mouseDragX - e.X;
                if (rDragBid < 160)
                    rDragBid = 160;
                else if (rDragBid > 800)
                    rDragBid = 800;

                RecalculateRightMargins();
            }

            if (mouseOldInfo == null)
            {
                return;
            }

            // A block drag starts only after 3 pixels of vertical travel. Setting action to NONE
            // here makes the group lookup run once per drag, not on every move.
            if (e.Button == MouseButtons.Left && action == DragAction.BLOCK && Math.Abs(mouseOldInfo.y - e.Y) >= 3)
            {
                List<MouseClickInfo> orderInfos = GetGroupedOrders(account, instrument, GetDisplayPrice, mouseOldInfo.price, null, productType);
                action = DragAction.NONE;

                if (orderInfos.Count == 0)
                {
                    return;
                }

                // SecondarySwitcher decides whether the last or the first order of the clicked row
                // is taken; see GetOrdersToMove.
                List<Order2> ss = GetOrdersToMove(orderInfos[0], mouseOldInfo.isLimitPart, SecondarySwitcher);

                for (int i = 0; i < ss.Count; i++)
                {
                    BlockDragArgs li = new BlockDragArgs();
                    li.ord = ss[i];
                    li.dragged_price = mouseInfo.price;

                    // 平仓单和TP单不能临时拖动
                    if (li.ord.IsSLOrder && !Utils.isSLDragAllowed(li.ord.Instrument, li.ord.getAccount()))
                    {
                        continue;
                    }

                    if (li.ord.IsTPOrder && !Utils.isTPDragAllowed(li.ord.Instrument, li.ord.getAccount()))
                    {
                        continue;
                    }

                    blockDragList.Add(li);
                }
            }

            // Every queued order follows the pointer's current price on each move, including moves
            // after the list was built.
            for (int i = 0; i < blockDragList.Count; i++)
                blockDragList[i].dragged_price = mouseInfo.price;

            if (e.Button == MouseButtons.Left && action == DragAction.MAIN_ORDER)
            {
                // The number of rows moved since the press is rounded to whole rows and converted
                // through the instrument into a price offset from the order's starting price. The
                // result is then clamped to the ladder's limit in the direction of travel.
                double deltaPrice = Math.Round((double)((e.Y - mouseOldInfo.y) / priceLadder.RowHeight));
                double newPrice = (double)instrument.CalculatePrice(action_main_order_price, (decimal)(int)deltaPrice, true);
                double minPrice = priceLadder.CalculateMinPriceLimit(action_main_order_price, deltaPrice > 0 ? LimitPrice.UPPER_LIMIT : LimitPrice.LOWER_LIMIT);
                if (newPrice < minPrice)
                    newPrice = minPrice;

                priceLadder.SetDraggedOrderPrice(newPrice);
            }

            // The cursor is refreshed after the drag state has changed, so it reflects the new
            // blockDragList and action.
            RefreshCursor();

            // Tooltips for the position summary are shown only when the pointer is outside
            // posInfoControl. The text comes from the key "PositionInfo." + posType + "ToolTip";
            // NONE removes and hides any current tooltip.
            if (posShowText != null && posInfoControl.isMouseInside(e.X, e.Y) == false)
            {
                PositionInfoControl.PositionInfoTypeEnum posType = posShowText.findPosType(e);
                if (posType != PositionInfoControl.PositionInfoTypeEnum.NONE)
                {
                    PanelNameAttribute.ToolTipManager.GetInstance().ShowText(this, I18n.GetTranslation("PositionInfo." + posType + "ToolTip"), true, false);
                }
                else
                {
                    PanelNameAttribute.ToolTipManager.GetInstance().RemoveCurrentToolTip(this);
                    PanelNameAttribute.ToolTipManager.GetInstance().HideToolTip();
                }
            }

            posInfoControl.MouseMove(e.X, e.Y);
            // Only a redraw flag is set; painting happens later from drawingContext.
            drawingContext.redraw = true;
        }

        private void RefreshCursor()
        {
            var newCursor = GetCursorForHit(mouseInfo);
            // The Cursor setter runs only when the chosen cursor actually differs from the current
            // one.
            if (Cursor != newCursor)
                Cursor = newCursor;
        }

        /// <summary>
        /// Stored in _marketDepthOrderClickedPart; nothing in this code reads it.
        /// </summary>
        public BalanceOrderRowPartClicked PrimarySwitcher
        {
            get { return _marketDepthOrderClickedPart; }
            set { _marketDepthOrderClickedPart = value; }
        }


        /// <summary>
        /// Passed to GetOrdersToMove during block drags, where clickedPartsDefault selects the last
        /// order of a row.
        /// </summary>
        public BalanceOrderRowPartClicked SecondarySwitcher
        {
            get { return _marketDepthOrderClickedPart2; }
            set { _marketDepthOrderClickedPart2 = value; }
        }


        /// <summary>
        /// Picks the orders one row contributes to a drag. With the default switcher the index is
        /// the last element of a list holding more than one order, and otherwise 0. Example: three
        /// BUY orders give index 2. When only one list has orders, that list is used. When both do,
        /// limitPartClicked chooses BUY and anything else chooses SELL. With IsSellBlocked the
        /// whole chosen list is returned instead of one order, and an empty row yields an empty
        /// list.
        /// </summary>
        private List<Order2> GetOrdersToMove(MouseClickInfo info, bool limitPartClicked, BalanceOrderRowPartClicked switcher)
        {
            int ii = 0;
            int ss = 0;

            if (switcher == BalanceOrderRowPartClicked.clickedPartsDefault)
            {
                if (info.BUY.Count > 1)
                {
                    ii = info.BUY.Count - 1;
                }

                if (info.SELL.Count > 1)
                {
                    ss = info.SELL.Count - 1;
                }
            }

            List<Order2> order = new List<Order2>();

            if (info.BUY.Count > 0 && info.SELL.Count == 0)
            {
                if (IsSellBlocked)
                    order.AddRange(info.BUY.ToArray());
                else
                    order.Add(info.BUY[ii]);
            }
            else if (info.SELL.Count > 0 && info.BUY.Count == 0)
            {
                if (IsSellBlocked)
                    order.AddRange(info.SELL.ToArray());
                else
                    order.Add(info.SELL[ss]);
            }
            else if (info.BUY.Count > 0 && info.SELL.Count > 0)
            {
                if (limitPartClicked)
                {
                    if (IsSellBlocked)
                        order.AddRange(info.BUY.ToArray());
                    else
                        order.Add(info.BUY[ii]);
                }
                else
                {
                    if (IsSellBlocked)
                        order.AddRange(info.SELL.ToArray());
                    else
                        order.Add(info.SELL[ss]);
                }
            }

            return order;
        }

        /// <summary>
        /// The checks run in priority order, so an active block drag, a trailing-stop or breakeven
        /// mode, or close mode wins over the splitter, level-line, auto-lots and replaced cursors.
        /// </summary>
        private Cursor GetCursorForHit(MouseInfo info)
        {
            if (info == null)
                return Cursors.Default;

            if (IsTradingEnabled && blockDragList.Count > 0)
                return createSL;

            if (IsTradingEnabled && createTrailingStopLoss)
                return trailing;

            if (IsTradingEnabled && createBreakevenStopLoss)
            {
                if ((info.overPart == OverParts.ASK || info.overPart == OverParts.BID))
                {
                    return breakEven;
                }
            }

            // In close mode the target price from the pointer's y must lie on the loss side of the
            // main position. Example: for a SIDE_BUY position at 100, a pointer at 99 shows
            // closeCursor, and one at 101 shows closeCursorNotAllowed.
            if (IsTradingEnabled && IsCloseBlocked && main_position != null)
            {
                if ((info.overPart == OverParts.ASK || info.overPart == OverParts.BID))
                {
                    bool canDrag = true;
                    double mainPositionPrice = priceLadder.GetPriceByY(info.y, panelRect.Y, panelRect.Height, visiblePriceMax, visiblePriceMin);
                    if (main_position.getBuySell() == SIDE_BUY)
                    {
                        canDrag = (mainPositionPrice < main_position.getPrice());
                    }
                    else
                    {
                        canDrag = (mainPositionPrice > main_position.getPrice());
                    }

                    if (!canDrag)
                        return closeCursorNotAllowed;
                    else
                        return closeCursor;
                }
            }

            if (info.overPart == OverParts.SPLITTER)
            {
                return Cursors.SizeWE;
            }

            // dragLine appears only when an overlay sits exactly at the hovered price, using exact
            // double equality.
            if (IsTradingEnabled && info.overPart == OverParts.ACT && ContainsLevelPrice(info.price))
            {
                return dragLine;
            }

            if (IsTradingEnabled && IsAutoLotsEnabled)
            {
                if (info.overPart == OverParts.BID || info.overPart == OverParts.ASK)
                {
                    return cursorSizeAll;
                }
            }

            if (info.overPart == OverParts.REPLACED)
            {
                return replacedCursor;
            }

            return Cursors.Default;
        }

        /// <summary>
        /// Any exception raised while scanning overlays is swallowed, and the method returns false.
        /// </summary>
        private bool ContainsLevelPrice(double price)
        {
            try
            {
                for (int i = 0; i < overlays.Count; i++)
                {
                    if (overlays[i].price == price)
                        return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The rectangles are tested in a fixed order, so the first match wins where they overlap.
        /// The splitter counts only while trading is disabled. The price is computed from y even
        /// when the point lies outside every area.
        /// </summary>
        public MouseInfo HitTest(int x, int y)
        {
            MouseInfo info = new MouseInfo();
            info.x = x;
            info.y = y;

            if (!IsTradingEnabled && splitterRect.Contains(x, y))
                info.overPart = OverParts.SPLITTER;
            else if (prevButtonRect.Contains(x, y))
                info.overPart = OverParts.PREV;
            else if (nextButtonRect.Contains(x, y))
                info.overPart = OverParts.NEXT;
            else if (switchButtonRect.Contains(x, y))
                info.overPart = OverParts.SWITCH;
            else if (panelRect.Contains(x, y))
            {
                // Inside the panel the columns are laid out as ASK from the panel's left edge to
                // x_act, then BID up to x_bid, then the remaining right strip. A point exactly on
                // x_act or x_bid falls through to the ACT branch.
                int x_ask = panelRect.X;
                int x_act = panelRect.Right - chartRenderer.MarginLeft - chartRenderer.MarginCenter;
                int x_bid = panelRect.Right - chartRenderer.MarginLeft;

                if (x > x_ask && x < x_act)
                    info.overPart = OverParts.ASK;
                else if (x > x_act && x < x_bid)
                    info.overPart = OverParts.BID;
                else if (market || parentMarketDepth)
                {
                    info.overPart = OverParts.ACT;
                    // isLimitPart is true in the left half of the MarginLeft strip. Example: Right
                    // 1000, MarginLeft 100 and MarginCenter 50 give x_act 850 and x_bid 900. Then
                    // x 920 is a limit part (950 >= 920), and x 970 is not.
                    info.isLimitPart = x_bid + chartRenderer.MarginLeft / 2 >= x;
                }
            }
            else if (rightMarketInfoRect.Contains(x, y))
                info.overPart = OverParts.RIGHT_MARKETINFO;
            else if (actButtonRect.Contains(x, y))
                info.overPart = OverParts.BUTTON_ACT;
            else if (replacedButtonRect.Contains(x, y))
                info.overPart = OverParts.REPLACED;
            else if (switchOrderButtonRect.Contains(x, y))
                info.overPart = OverParts.BUTTON_SWITCH_ORDER;
            else if (changeBracketButtonRect.Contains(x, y))
                info.overPart = OverParts.BUTTON_CHANGE_BRACKET;
            else if (untightenEngineButtonRect.Contains(x, y))
                info.overPart = OverParts.BUTTON_UNTIGHTEN_ENGINE;

            info.price = priceLadder.GetPriceByY(y, panelRect.Y, panelRect.Height, visiblePriceMax, visiblePriceMin);

            return info;
        }

        /// <summary>
        /// Builds one MouseClickInfo per distinct price from the account's open orders, plus
        /// synthetic child orders, for one instrument. A price of -1 means every price. Null
        /// account or instrument returns an empty list.
        /// </summary>
        public static List<MouseClickInfo> GetGroupedOrders(Account account, Instrument2 instrument
            , Func<Order2, double> orderProcessingHandler
            , double price = -1, MarketDepthChartRenderer marketDepthChartRenderer = null, ProductType? productType = null)
        {
            List<MouseClickInfo> rtnArray = new List<MouseClickInfo>();
            if (account == null || instrument == null)
                return rtnArray;

            List<Order2> foundOrders = new List<Order2>();
            List<Order2> allOrders = account.FDataCache.getOrderManager().getOpenOrders();
            List<Order2> mainOrders = new List<Order2>();

            for (int i = 0; i < allOrders.Count; i++)
            {
                Order2 order = allOrders[i];
                // A null productType keeps orders of every product type. Child orders are added
                // for each kept order, so their parents' product type decides them.
                if (!productType.HasValue || productType.Value == order.ProductType)
                {
                    mainOrders.Add(order);

                    AddChildOrders(order, account, mainOrders);
                }
            }

            foreach (Order2 order_2 in mainOrders)
            {
                if (NumberFormatter.EqualsInstrument(order_2.Instrument, instrument)
                    && order_2.getAccount() == account)
                {
                    // An order matches a given price within half of MinDelta. KIND_LIMIT_BALANCE
                    // orders are compared by getPrice2(). Example: MinDelta 0.01 and price 1.234
                    // match an order at 1.2365, because 0.0025 < 0.005.
                    if (price == -1 || (order_2.getType() != KIND_LIMIT_BALANCE
                        && Math.Abs(price - order_2.getPrice()) < instrument.MinDelta / 2
                        || order_2.getType() == KIND_LIMIT_BALANCE
                        && Math.Abs(price - order_2.getPrice2()) < instrument.MinDelta / 2))
                    {
                        foundOrders.Add(order_2);
                    }
                }
            }

            // Sorting before grouping fixes the order of orders inside each BUY and SELL list,
            // which GetOrdersToMove relies on when it takes the last element.
            foundOrders.Sort(TradeTimeComparer.Instance);

            if (price == -1 && marketDepthChartRenderer != null && marketDepthChartRenderer.TheyAreDrawing)
            {
                marketDepthChartRenderer.plotOrderColumnDetails(foundOrders);
            }

            var dic1 = new Dictionary<decimal, MouseClickInfo>();

            for (int i = 0; i < foundOrders.Count; i++)
            {
                Order2 lo = foundOrders[i];

                // The handler can override the grouping price; a return of -1 keeps the order's
                // own price and leaves the Adjusted flags unset.
                double priceThis = lo.getType() == KIND_LIMIT_BALANCE ? lo.getPrice2() : lo.getPrice();

                double priceAfterProcessing = orderProcessingHandler.Invoke(lo);
                if (priceAfterProcessing != -1)
                {
                    priceThis = priceAfterProcessing;
                }

                MouseClickInfo info = null;

                // Keys are decimals, so double prices that convert to the same decimal share one
                // row.
                if (!dic1.TryGetValue((decimal)priceThis, out info))
                {
                    info = new MouseClickInfo();
                    info.BUY = new List<Order2>();
                    info.SELL = new List<Order2>();
                    info.price = (double)(decimal)priceThis;
                    dic1[(decimal)priceThis] = info;
                }

                // BB adds getSize() for KIND_LIMIT orders, and SS adds getLot() for the stop and
                // balance kinds. A type in neither group still creates its price row, with both
                // lists empty.
                if (lo.getType() == KIND_LIMIT)
                {
                    info.BUY.Add(lo);
                    info.BB += lo.getSize();

                    if (priceAfterProcessing != -1)
                    {
                        info.BUYAdjusted = true;
                    }
                }
                else if (lo.getType() == KIND_STOP || lo.getType() == KIND_LIMIT_BALANCE || lo.getType() == KIND_LIMIT_BALANCE_2)
                {
                    info.SELL.Add(lo);
                    info.SS += lo.getLot();

                    if (priceAfterProcessing != -1)
                    {
                        info.SELLAdjusted = true;
                    }
                }
            }

            var values = dic1.Values.ToArray();
            rtnArray.AddRange(values);

            return rtnArray;
        }

        /// <summary>
        /// A NaN auto-order price means no child order, so only real values add synthetic entries.
        /// </summary>
        private static void AddChildOrders(Order2 mainOrder, Account account, List<Order2> orders)
        {
            if (!double.IsNaN(mainOrder.getAutoOrderSL()))
            {
                var order = CreateChildOrder(mainOrder, account, true);
                orders.Add(order);
            }

            if (!double.IsNaN(mainOrder.getAutoOrderTP()))
            {
                var order = CreateChildOrder(mainOrder, account, false);
                orders.Add(order);
            }
        }

        /// <summary>
        /// The synthetic child gets the parent's ID with "-SL" or "-TP" appended, and takes the
        /// opposite side and the parent's lot. Its type is KIND_STOP for the SL case and KIND_LIMIT
        /// otherwise, so grouping puts it in SELL or BUY respectively.
        /// </summary>
        private static Order2 CreateChildOrder(Order2 mainOrder, Account account, bool isSl)
        {
            string orderID = mainOrder.getOrderID() + (isSl ? "-SL" : "-TP");
            int side = isSl ? KIND_STOP : KIND_LIMIT;
            double price = isSl ? mainOrder.getAutoOrderSLPrice() : mainOrder.getAutoOrderTPPrice();
            int oppoSide = mainOrder.getBuySell() == SIDE_BUY ? SIDE_SELL : SIDE_BUY;
            return new Order2(account.FDataCache, account.FDataCache.getInstrumentManager(), orderID, side, oppoSide, price,
                mainOrder.getLot(), mainOrder.getAccount(), mainOrder.Instrument, mainOrder.getOrderID());
        }

        /// <summary>
        /// Only updates for the displayed instrument refresh the position info and flag both the
        /// context and the renderer for redraw.
        /// </summary>
        private void HandlePositionChanged(IDataCache sender, Position3 baseOrderPosition)
        {
            if (baseOrderPosition != null && NumberFormatter.EqualsInstrument(baseOrderPosition.Instrument, instrument))
            {
                UpdatePositionInfo(baseOrderPosition);
                drawingContext.redraw = true;
                chartRenderer.TheyAreDrawing = true;
            }
        }

        private void HandleOrderOpened(IDataCache sender, Order2 order)
        {
            // An order whose ID was parsed from a success message is moved to openningMatchLog,
            // but only once it carries a match-log ID other than empty or "-1". Until then the ID
            // stays pending.
            if (newOrderOpenningLogIDs.Contains(order.getOrderID()) && !string.IsNullOrEmpty(order.getMatchLogOrderId()) && order.getMatchLogOrderId() != "-1")
            {
                newOrderOpenningLogIDs.Remove(order.getOrderID());
                openningMatchLog.Add(order.getMatchLogOrderId());
            }

            // Every opened order also goes through the position-changed path, so the display
            // refreshes whether or not the ID was pending.
            HandlePositionChanged(sender, order);
        }

        private void ParseOpenedOrderId(string obj)
        {
            // Only messages containing the translated success text are parsed, and the first run
            // of digits in the message is recorded as a pending opening ID.
            if (obj.Contains(I18n.GetTranslation("general.trading.openedSuccessfully")))
            {
                var model = Regex.Match(obj, @"\d+")?.Value;
                if (model != null)
                {
                    newOrderOpenningLogIDs.Add(model);
                }
            }
        }

        private void HandleOrderClosed(IDataCache sender, Position2 pos)
        {
            // Closing a position drops its order ID from openningMatchLog; IDs not in the set are
            // ignored.
            if (openningMatchLog.Contains(pos.getOrderID()))
            {
                openningMatchLog.Remove(pos.getOrderID());
            }
        }

        public void ClearPendingOrders()
        {
            // Clears queued block-drag orders, resets action_drag_price to -1, and requests a
            // redraw.
            if (blockDragList.Count > 0)
                blockDragList.Clear();

            action_drag_price = -1;

            drawingContext.redraw = true;
        }

        /// <summary>
        /// Reads the live mouse buttons. With the left button held the reference is ask, and
        /// otherwise bid. Returns true when secondPrice lies on the other side of the reference
        /// from firstPrice. Example: ask 100, with 99 then 101, is true; a firstPrice equal to the
        /// reference counts as above it, so 100 then 99 is also true.
        /// </summary>
        public static bool IsCrossingPrice(double firstPrice, double secondPrice, double ask, double bid)
        {
            bool result = false;
            if (Control.MouseButtons == MouseButtons.Left)
            {
                if (firstPrice < ask)
                {
                    result = secondPrice > ask;
                }
                else
                {
                    result = secondPrice < ask;
                }
            }
            else
            {
                if (firstPrice < bid)
                {
                    result = secondPrice > bid;
                }
                else
                {
                    result = secondPrice < bid;
                }
            }

            return result;
        }
    }
}
