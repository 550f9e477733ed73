/*
 * Turns pointer position and movement into ladder behaviour: it classifies points into screen
 * regions, picks the cursor, resizes the side panel, scrolls the price scale and drags orders to
 * new prices. OnMouseMove calls HitTest for a fresh hoverInfo and compares it with mouseDownInfo
 * to decide whether a drag starts or continues. GroupOrders collects the account's orders for one
 * instrument and adds synthetic stop-loss and take-profit orders built by CreateProtectiveOrder.
 * It buckets them into OrderLevelInfo entries by price, and SelectOrdersForSide then picks which
 * of a level's orders to move. The order event handlers move ids from openedOrderIds to
 * trackedPositionIds and back out, and flag the view for redraw.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using Localization;
using IOrderEntryView;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using CoreTypes;
using Calendar;
using System.Text.RegularExpressions;
using com.TalnoNor.Trading.cache;

namespace App.Scalper
{
    public partial class ScalperControl : Control, ILocalizable, IQuoteListener, IThemeable, IStyleable
    {
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Without an instrument there is no price mapping, so hover info, cursor, drag state
            // and redraw are all left unchanged.
            if (instrument == null)
            {
                return;
            }
            if (cancelOnMouseMove)
            {
                RequestCancel();
            }
            // Recomputed on every move, even with no button held, because GetCursorFor and the
            // drag code below both read it.
            hoverInfo = HitTest(e.X, e.Y);
            // Only ever set to true here, so it records that the pointer reached another price row
            // at some point after the press.
            if ((mouseDownInfo != null) && (hoverInfo.Price != mouseDownInfo.Price))
            {
                priceChangedSinceMouseDown = true;
            }
            if ((e.Button == MouseButtons.Left) && (dragMode == DragMode.ResizePanel))
            {
                // Width is measured from the right edge to the pointer, so dragging left widens
                // the panel; it is clamped to 160..800, e.g. rightEdge 1000 and X 900 gives 100,
                // raised to 160.
                sidePanelWidth = rightEdge - e.X;
                if (sidePanelWidth < 160)
                {
                    sidePanelWidth = 160;
                }
                else if (sidePanelWidth > 800)
                {
                    sidePanelWidth = 800;
                }
                LayoutControls();
            }
            // Everything below needs the recorded press, so plain hovering stops here.
            if (mouseDownInfo == null)
            {
                return;
            }
            // A vertical move of at least 3 pixels turns a press in the orders column into a drag.
            // dragMode is reset to None right away, so orders are collected once per drag and
            // later moves only update their target price.
            if ((e.Button == MouseButtons.Left) && (dragMode == DragMode.MoveOrders) && (Math.Abs(mouseDownInfo.Y - e.Y) >= 3))
            {
                // Passing the pressed price limits the result to orders within half a tick of it,
                // and only the first level returned is used.
                List<CoreTypes.OrderLevelInfo> levels = GroupOrders(account, instrument, GetOrderPrice, mouseDownInfo.Price, null, SelectedProductType);
                dragMode = DragMode.None;
                if (levels.Count == 0)
                {
                    return;
                }
                List<Order> ordersToDrag = SelectOrdersForSide(levels[0], mouseDownInfo.IsLimitPart, SecondarySwitcher);
                for (int i = 0; i < ordersToDrag.Count; i++)
                {
                    OrderDragItem dragItem = new OrderDragItem();
                    dragItem.Order = ordersToDrag[i];
                    dragItem.TargetPrice = hoverInfo.Price;
                    // Stop-loss and take-profit orders join the drag only when the instrument and
                    // account allow placing that kind of order; other orders are always added.
                    if (!dragItem.Order.IsStopLossOrder() || Utils.CanPlaceStopLoss(dragItem.Order.Instrument, dragItem.Order.GetAccount()))
                    {
                        if (!dragItem.Order.IsTakeProfitOrder() || Utils.CanPlaceTakeProfit(dragItem.Order.Instrument, dragItem.Order.GetAccount()))
                        {
                            draggedOrders.Add(dragItem);
                        }
                    }
                }
            }
            // Every dragged order follows the hover price, including on the move that created the
            // drag items.
            for (int j = 0; j < draggedOrders.Count; j++)
            {
                draggedOrders[j].TargetPrice = hoverInfo.Price;
            }
            if ((e.Button == MouseButtons.Left) && (dragMode == DragMode.ScrollPrice))
            {
                // Whole rows moved since the press, e.g. a 45 pixel offset with a row height of 20
                // gives 2 rows.
                double _price = Math.Round((double) ((e.Y - mouseDownInfo.Y) / priceScale.RowHeight));
                // Steps from the price under the pointer at press time by that many ticks.
                double newPrice = (double) instrument.CalculatePrice(mouseDownPrice, (decimal) ((int) _price), true);
                // The boundary is taken upward for a positive row count and downward for zero or
                // negative counts, and the new centre is only clamped from below.
                double boundaryPrice = priceScale.GetBoundaryPrice(mouseDownPrice, !(_price > 0.0) ? Calendar.PriceStep.Down : Calendar.PriceStep.Up);
                if (newPrice < boundaryPrice)
                {
                    newPrice = boundaryPrice;
                }
                priceScale.SetCenterPrice(newPrice);
            }
            UpdateCursor();
            if (positionInfoControl != null)
            {
                // Tooltip text comes from the key "PositionInfo.<type>ToolTip", so each info type
                // needs a matching localization entry.
                com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum infoType = positionInfoControl.GetInfoTypeAt(e);
                if (infoType != com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.None)
                {
                    AppSettings.ToolTipHelper.ToolTipService().ShowToolTip(this, Localization.Localizer.GetString("PositionInfo." + infoType.ToString() + "ToolTip"), true, false);
                }
                else
                {
                    // Leaving every info item both hides the tooltip and resets the service, so
                    // the next item shows its own tooltip.
                    AppSettings.ToolTipHelper.ToolTipService().HideToolTip(this);
                    AppSettings.ToolTipHelper.ToolTipService().Reset();
                }
            }
            // A redraw is requested on every move so hover highlights and drag targets stay
            // current.
            renderer.NeedsRedraw = true;
        }

        private void UpdateCursor()
        {
            // The cursor is only assigned when it differs, which avoids setting the same cursor on
            // every mouse move.
            Cursor _new = GetCursorFor(hoverInfo);
            if (Cursor != _new)
            {
                Cursor = _new;
            }
        }

        public PopType PrimarySwitcher
        {
            get
            {
                return primarySwitcher;
            }
            set
            {
                primarySwitcher = value;
            }
        }

        /// <summary>
        /// OnMouseMove passes this value to SelectOrdersForSide to choose the first or last order
        /// of a level.
        /// </summary>
        public PopType SecondarySwitcher
        {
            get
            {
                return secondarySwitcher;
            }
            set
            {
                secondarySwitcher = value;
            }
        }

        /// <summary>
        /// Chooses the orders to move from one price level. With auto refresh, every order on the
        /// chosen side is taken; otherwise one is taken, the last when switcher is Last and the
        /// first otherwise. For example, three limit orders, no stops, Last and no auto refresh
        /// gives LimitOrders[2]. When both sides have orders, limitPartClicked decides the side.
        /// </summary>
        private List<Calendar.Order> SelectOrdersForSide(CoreTypes.OrderLevelInfo info, bool limitPartClicked, PopType switcher)
        {
            int limitIndex = 0;
            int stopIndex = 0;
            if (switcher == PopType.Last)
            {
                if (info.LimitOrders.Count > 1)
                {
                    limitIndex = info.LimitOrders.Count - 1;
                }
                if (info.StopOrders.Count > 1)
                {
                    stopIndex = info.StopOrders.Count - 1;
                }
            }
            List<Calendar.Order> list = new List<Calendar.Order>();
            if ((info.LimitOrders.Count > 0) && (info.StopOrders.Count == 0))
            {
                if (IsAutoRefresh)
                {
                    list.AddRange(info.LimitOrders.ToArray());
                }
                else
                {
                    list.Add(info.LimitOrders[limitIndex]);
                }
                return list;
            }
            if ((info.StopOrders.Count > 0) && (info.LimitOrders.Count == 0))
            {
                if (IsAutoRefresh)
                {
                    list.AddRange(info.StopOrders.ToArray());
                }
                else
                {
                    list.Add(info.StopOrders[stopIndex]);
                }
                return list;
            }
            // Reached only when both lists are empty, which yields an empty list.
            if ((info.LimitOrders.Count == 0) || (info.StopOrders.Count == 0))
            {
                return list;
            }
            if (!limitPartClicked)
            {
                if (IsAutoRefresh)
                {
                    list.AddRange(info.StopOrders.ToArray());
                }
                else
                {
                    list.Add(info.StopOrders[stopIndex]);
                }
                return list;
            }
            if (IsAutoRefresh)
            {
                list.AddRange(info.LimitOrders.ToArray());
                return list;
            }
            list.Add(info.LimitOrders[limitIndex]);
            return list;
        }

        /// <summary>
        /// Checks run in a fixed priority: an active drag, copy mode, cancel mode over the ladder,
        /// a locked price, the splitter, a level in the orders column, quick OCO over the ladder, a
        /// link, then the default cursor. The first match wins.
        /// </summary>
        private Cursor GetCursorFor(HitTestResult info)
        {
            if (info == null)
            {
                return Cursors.Default;
            }
            if (IsTradingActive && (draggedOrders.Count > 0))
            {
                return dragCursor;
            }
            if (IsTradingActive && copyMode)
            {
                return copyCursor;
            }
            if (IsTradingActive && cancelMode)
            {
                if ((info.Kind == HitTestKind.LadderLeft) || (info.Kind == HitTestKind.LadderRight))
                {
                    return cancelCursor;
                }
            }
            if (IsTradingActive && IsPriceLocked && (lockedOrder != null))
            {
                if ((info.Kind == HitTestKind.LadderLeft) || (info.Kind == HitTestKind.LadderRight))
                {
                    bool isAllowed = true;
                    // Uses the same GetPriceAtY mapping as HitTest, so this equals the hover row's
                    // price.
                    double hoverPrice = priceScale.GetPriceAtY(info.Y, ladderBounds.Y);
                    // Side 10000 allows only prices below the locked order's price; any other side
                    // allows only prices above it.
                    if (((Calendar.Order) lockedOrder).GetSide() == 10000)
                    {
                        isAllowed = hoverPrice < lockedOrder.Price;
                    }
                    else
                    {
                        isAllowed = hoverPrice > lockedOrder.Price;
                    }
                    return !isAllowed ? blockedCursor : allowedCursor;
                }
            }
            if (info.Kind == HitTestKind.Splitter)
            {
                return Cursors.SizeWE;
            }
            if ((IsTradingActive && (info.Kind == HitTestKind.OrderColumn)) && HasLevelAtPrice(info.Price))
            {
                return levelCursor;
            }
            if (IsTradingActive && IsQuickOcoEnabled)
            {
                if ((info.Kind == HitTestKind.LadderRight) || (info.Kind == HitTestKind.LadderLeft))
                {
                    return quickOcoCursor;
                }
            }
            if (info.Kind == HitTestKind.Link)
            {
                return handCursor;
            }
            return Cursors.Default;
        }

        /// <summary>
        /// Compares with exact double equality. Any exception raised while scanning priceLevels
        /// yields false instead of propagating.
        /// </summary>
        private bool HasLevelAtPrice(double price)
        {
            try
            {
                for (int i = 0; i < priceLevels.Count; i++)
                {
                    if (priceLevels[i].Price == price)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Regions are tested in a fixed order and the first one containing the point wins. The
        /// splitter counts only while trading is inactive, and Kind keeps its default when nothing
        /// matches. Price is computed for every point, even outside the ladder.
        /// </summary>
        public HitTestResult HitTest(int x, int y)
        {
            HitTestResult result = new HitTestResult();
            result.X = x;
            result.Y = y;
            if (!IsTradingActive && splitterBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.Splitter;
            }
            else if (topButtonBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.TopButton;
            }
            else if (bottomButtonBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.BottomButton;
            }
            else if (headerBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.Header;
            }
            else if (ladderBounds.Contains(x, y))
            {
                int ladderLeft = ladderBounds.X;
                // Columns are laid out from the right as orders, then volume, with the rest on the
                // left. For example, Right 500, orders width 60 and volume width 80 give starts of
                // 360 and 440: x 100 is LadderLeft, x 400 is LadderRight, and x 450 is the orders
                // column.
                int rightColumnStart = (ladderBounds.Right - marketDepthPanel.OrdersColumnWidth) - marketDepthPanel.VolumeColumnWidth;
                int ordersColumnStart = ladderBounds.Right - marketDepthPanel.OrdersColumnWidth;
                if ((x > ladderLeft) && (x < rightColumnStart))
                {
                    result.Kind = HitTestKind.LadderLeft;
                }
                else if ((x > rightColumnStart) && (x < ordersColumnStart))
                {
                    result.Kind = HitTestKind.LadderRight;
                }
                else if (showOrdersColumn || hasOrders)
                {
                    result.Kind = HitTestKind.OrderColumn;
                    // The left half of the orders column, including its midpoint, is the limit
                    // part; in the example above that is 440 + 30 = 470 >= 450.
                    result.IsLimitPart = (ordersColumnStart + (marketDepthPanel.OrdersColumnWidth / 2)) >= x;
                }
            }
            else if (leftPanelBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.LeftPanel;
            }
            else if (rightPanelBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.RightPanel;
            }
            else if (linkBounds.Contains(x, y))
            {
                result.Kind = HitTestKind.Link;
            }
            else if (toolButton1Bounds.Contains(x, y))
            {
                result.Kind = HitTestKind.ToolButton1;
            }
            else if (toolButton2Bounds.Contains(x, y))
            {
                result.Kind = HitTestKind.ToolButton2;
            }
            else if (toolButton3Bounds.Contains(x, y))
            {
                result.Kind = HitTestKind.ToolButton3;
            }
            result.Price = priceScale.GetPriceAtY(y, ladderBounds.Y);
            return result;
        }

        /// <summary>
        /// A price of -1 means all prices, and a null productType means all product types.
        /// orderProcessingHandler returns -1 to keep an order's own price, or returns a replacement
        /// price for grouping. Synthetic protective orders go through the same filters as real
        /// ones. Levels are keyed by the price as a decimal, so equal prices merge.
        /// </summary>
        public static List<CoreTypes.OrderLevelInfo> GroupOrders(Account account, Instrument2 instrument, Func<Calendar.Order, double> orderProcessingHandler, double price = -1.0, MarketDepthPanel marketDepthChartRenderer = null, ProductType? productType = null)
        {
            List<OrderLevelInfo> list = new List<OrderLevelInfo>();
            if ((account == null) || (instrument == null))
            {
                return list;
            }
            List<Calendar.Order> orders = new List<Calendar.Order>();
            List<Order> allOrders = account.FDataCache.GetOrderCache().GetOrders();
            List<Order> candidates = new List<Order>();
            for (int i = 0; i < allOrders.Count; i++)
            {
                Calendar.Order order = allOrders[i];
                // Protective orders are derived only from orders that pass the product-type
                // filter.
                if (!productType.HasValue || (productType.Value == order.ProductType))
                {
                    candidates.Add(order);
                    AddProtectiveOrders(order, account, candidates);
                }
            }
            foreach (Calendar.Order candidate in candidates)
            {
                if (NumberFormat.IsSameInstrument(candidate.Instrument, instrument) && (candidate.GetAccount() == account))
                {
                    if (price == -1.0)
                    {
                        orders.Add(candidate);
                        continue;
                    }
                    // Matching allows half a tick, e.g. MinDelta 0.01 accepts orders within 0.005
                    // of the price; type 10033 is matched on its trigger price instead of Price.
                    if ((candidate.GetOrderType() != 10033) && (Math.Abs((double) (price - candidate.Price)) < (instrument.MinDelta / 2.0)))
                    {
                        orders.Add(candidate);
                        continue;
                    }
                    if ((candidate.GetOrderType() == 10033) && (Math.Abs((double) (price - candidate.GetTriggerPrice())) < (instrument.MinDelta / 2.0)))
                    {
                        orders.Add(candidate);
                    }
                }
            }
            orders.Sort(CreatedTimeComparer.Instance);
            // Order brushes are refreshed only on the unfiltered pass and only when the panel has
            // flagged a change.
            if ((price == -1.0) && ((marketDepthChartRenderer != null) && marketDepthChartRenderer.OrdersChanged))
            {
                marketDepthChartRenderer.UpdateOrderBrushes(orders);
            }
            Dictionary<decimal, OrderLevelInfo> dictionary = new Dictionary<decimal, OrderLevelInfo>();
            for (int j = 0; j < orders.Count; j++)
            {
                double processedPrice;
                Calendar.Order order = orders[j];
                OrderLevelInfo level = null;
                // Type 10033 is placed at its trigger price unless the handler overrides the
                // price.
                double levelPrice = (order.GetOrderType() == 10033) ? order.GetTriggerPrice() : order.Price;
                if ((processedPrice = orderProcessingHandler(order)) != -1.0)
                {
                    levelPrice = processedPrice;
                }
                // Any order type creates its level here, even one that is added to neither list
                // below.
                if (!dictionary.TryGetValue((decimal) levelPrice, out level))
                {
                    level = new OrderLevelInfo();
                    level.LimitOrders = new List<Order>();
                    level.StopOrders = new List<Order>();
                    level.Price = (double) ((decimal) levelPrice);
                    dictionary[(decimal) levelPrice] = level;
                }
                // Limit levels sum the remaining amount, while stop levels below sum the full
                // Amount.
                if (order.GetOrderType() == 10030)
                {
                    level.LimitOrders.Add(order);
                    level.LimitAmount += order.GetRemainingAmount();
                    // A price supplied by the handler marks the level as moved, so it shows where
                    // an order's grouping price differs from its own.
                    if (processedPrice != -1.0)
                    {
                        level.LimitOrderMoved = true;
                    }
                    continue;
                }
                if ((order.GetOrderType() == 10073) || (order.GetOrderType() == 10033) || (order.GetOrderType() == 10034))
                {
                    level.StopOrders.Add(order);
                    level.StopAmount += order.Amount;
                    if (processedPrice != -1.0)
                    {
                        level.StopOrderMoved = true;
                    }
                }
            }
            list.AddRange(new List<OrderLevelInfo>(dictionary.Values));
            return list;
        }

        /// <summary>
        /// A NaN stop-loss or take-profit means none is set, so no synthetic order is added for it.
        /// </summary>
        private static void AddProtectiveOrders(Calendar.Order mainOrder, Account account, List<Calendar.Order> orders)
        {
            if (!double.IsNaN(mainOrder.GetStopLoss()))
            {
                Calendar.Order stopLossOrder = CreateProtectiveOrder(mainOrder, account, true);
                orders.Add(stopLossOrder);
            }
            if (!double.IsNaN(mainOrder.GetTakeProfit()))
            {
                Calendar.Order takeProfitOrder = CreateProtectiveOrder(mainOrder, account, false);
                orders.Add(takeProfitOrder);
            }
        }

        /// <summary>
        /// The synthetic id is the parent id plus "-SL" or "-TP". A stop-loss becomes type 10073,
        /// which GroupOrders files as a stop, and a take-profit becomes 10030, filed as a limit.
        /// The side is flipped: 10000 becomes 10001 and any other side becomes 10000.
        /// </summary>
        private static Calendar.Order CreateProtectiveOrder(Calendar.Order mainOrder, Account account, bool isSl)
        {
            string id = mainOrder.Id + (isSl ? "-SL" : "-TP");
            int orderType = isSl ? 10073 : 10030;
            double orderPrice = isSl ? mainOrder.GetStopLossPrice() : mainOrder.GetTakeProfitPrice();
            int side = (mainOrder.GetSide() == 10000) ? 10001 : 10000;
            return new Calendar.Order(account.FDataCache, account.FDataCache.GetServerTime(), id, orderType, side, orderPrice, mainOrder.Amount, mainOrder.GetAccount(), mainOrder.Instrument, mainOrder.Id);
        }

        /// <summary>
        /// Only orders for this control's instrument matter. OrdersChanged makes the next
        /// unfiltered GroupOrders call refresh the order brushes.
        /// </summary>
        private void OnOrderUpdated(DataCache sender, Calendar.Order order)
        {
            if ((order != null) && NumberFormat.IsSameInstrument(order.Instrument, instrument))
            {
                RemoveTrackedOrder(order);
                renderer.NeedsRedraw = true;
                marketDepthPanel.OrdersChanged = true;
            }
        }

        private void OnOrderOpened(DataCache sender, Calendar.Order order)
        {
            // An id taken from a status message is moved into position tracking once the order
            // carries a real position id, meaning not empty and not "-1"; until then it stays in
            // openedOrderIds.
            if (openedOrderIds.Contains(order.Id) && !string.IsNullOrEmpty(order.GetPositionId()) && (order.GetPositionId() != "-1"))
            {
                openedOrderIds.Remove(order.Id);
                trackedPositionIds.Add(order.GetPositionId());
            }
            OnOrderUpdated(sender, order);
        }

        private void OnStatusMessage(string obj)
        {
            if (obj.Contains(Localizer.GetString("general.trading.openedSuccessfully")))
            {
                // The first run of digits in the success message is taken as the order id.
                string orderId = Regex.Match(obj, @"\d+")?.Value;
                if (orderId != null)
                {
                    openedOrderIds.Add(orderId);
                }
            }
        }

        private void OnOrderClosed(DataCache sender, IPosition order)
        {
            // Positions that were never tracked are ignored.
            if (trackedPositionIds.Contains(((Calendar.Order) order).GetPositionId()))
            {
                trackedPositionIds.Remove(((Calendar.Order) order).GetPositionId());
            }
        }

        /// <summary>
        /// Also resets dragPrice to -1 and forces a redraw so drag markers disappear.
        /// </summary>
        public void ClearDraggedOrders()
        {
            if (draggedOrders.Count > 0)
            {
                draggedOrders.Clear();
            }
            dragPrice = -1.0;
            renderer.NeedsRedraw = true;
        }

        /// <summary>
        /// Reads the current global button state: with the left button held the reference is ask,
        /// otherwise bid. The result is true when secondPrice lies beyond the reference on the
        /// other side from firstPrice. With ask 100, the pair 99 to 101 gives true and 100 to 100
        /// gives false. The pair 100 to 99 gives true, because a first price equal to the reference
        /// counts as above it.
        /// </summary>
        public static bool IsCrossingPrice(double firstPrice, double secondPrice, double ask, double bid)
        {
            if (MouseButtons == System.Windows.Forms.MouseButtons.Left)
            {
                return ((firstPrice < ask) ? (secondPrice > ask) : (secondPrice < ask));
            }
            return ((firstPrice < bid) ? (secondPrice > bid) : (secondPrice < bid));
        }
    }
}
