/*
 * Defines two price-ladder cells for protective orders. StopLossOrderCell stands for a stop-loss,
 * or for the limit leg of a stop-limit stop-loss, and StopLimitOrderCell stands for a stop-limit
 * order. Each cell works out the price it is drawn at, which actions are permitted, and the text
 * shown next to it. Dragging a cell or clicking one of its buttons sends a VisualTradingAction to
 * the VisualTradingController. The callbacks passed with that action clear the cell's busy state
 * and pending price, and on success they move the cell on the renderer to the order's new price.
 */
using Pricing;
using HistoryRequests2;
using VisualTradingAction = ChartStyles.VisualTradingAction;
using CellState = Scalper.ToolState;
namespace Scalper
{
    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;
    using Instruments2;
    using Core2;
    // Inside the block, after Core2 (whose AccountFilter would hide an alias at the file's top).
    using AccountFilter = TradeHistory.AccountFilter;
    using Calculations;
    using Charting;
    using Execution;
    using Resources;
    using ScalperRenderers;

    /// <summary>
    /// A cell may hold its own stop order (order) or only its parent. When order is null, prices
    /// are read from the parent's protective stop settings.
    /// </summary>
    internal class StopLossOrderCell : PendingOrderTool
    {
        // The cell at a stop-limit's limit price; the mouse-trading renderer marks it as IsTeilOrder.
        private bool isStopLimit;
        // The trailing button's image and the trailing back colours of a buy / sell parent (set by ThemeChanged).
        private Image trailingImage;
        private SolidBrush trailingBuyBrush;
        private SolidBrush trailingSellBrush;

        /// <summary>
        /// Exposes isStopLimit under the name the renderer uses.
        /// </summary>
        public bool IsTeilOrder
        {
            get { return isStopLimit; }
            set { isStopLimit = value; }
        }

        protected override string OrderTypeString
        {
            get
            {
                return this.isStopLimit ? "SLL" : "SL";
            }
        }

        /// <summary>
        /// A stop-limit cell that has its own order adds "-SLL" to the base id. Without that suffix
        /// it is left as base.Id.
        /// </summary>
        public override String Id
        {
            get
            {
                return (!this.isStopLimit || this.order == null) ? base.Id : base.Id + "-" + this.OrderTypeString;
            }
        }

        /// <summary>
        /// Dragging also requires stop-losses to be allowed for the parent's symbol and account.
        /// </summary>
        public override bool AllowDrag
        {
            get
            {
                return base.AllowDrag && Utils.IsStopLossAllowed(this.parentOrder.Symbol, this.parentOrder.GetAccount());
            }
        }

        public override bool AllowSL
        {
            get
            {
                // Adding a stop-loss from this cell is offered only for orders, never for an open
                // position, and only when stop-losses are allowed for the symbol and account.
                return !(this.parentOrder is OrderTypes.Position2) && Utils.IsStopLossAllowed(this.parentOrder.Symbol, this.parentOrder.GetAccount());
            }
        }

        public override bool AllowClose
        {
            get
            {
                // A stop-limit cell can be cancelled only after its limit is activated; a
                // stop-limit cell without its own stop order cannot be cancelled here.
                return  (!this.isStopLimit || (this.order != null && ((OrderTypes.PositionBase) this.order).IsActivatedLimit)) && base.AllowClose;
            }
        }

        /// <summary>
        /// Stop-limit cell: the own order's price, or else the parent's stop-loss limit price.
        /// Stop-loss cell: the own order's stop price when its order type is 10033, otherwise its
        /// price; with no own order, the parent's stop price. The result is NaN when the parent is
        /// not a ProtectiveOrder or supplies no price.
        /// </summary>
        public override double ValidPrice
        {
            get
            {
                return this.isStopLimit ? ((this.order == null) ? (this.parentOrder as OrderTypes.ProtectiveOrder)?.GetStopLossLimitPrice() ?? double.NaN : this.order.GetPrice()) : ((this.order != null) ? ((this.order.GetOrderType() == 10033) ? this.order.GetStopPrice() : this.order.GetPrice()) : (this.parentOrder as OrderTypes.ProtectiveOrder)?.GetStopPrice() ?? double.NaN);
            }
        }

        /// <summary>
        /// Shows the profit or loss of the parent's quantity if it were closed at the stop. During
        /// a drag, pendingPrice is set and is used after rounding to the instrument's point size.
        /// Otherwise the stop is derived from the parent's price by the trigger type: a percent
        /// offset, another offset through GetOffsetPrice (which also receives StopPrice for ticks),
        /// or, for a plain price, ValidPrice. If ValidPrice is NaN, the parent's own price is used,
        /// which shows zero profit or loss.
        /// </summary>
        protected override string ToolInfoText
        {
            get
            {
                OrderTypes.PositionBase parentBaseOrderPosition = this.ParentBaseOrderPosition;
                if (parentBaseOrderPosition != null)
                {
                    double num = parentBaseOrderPosition.GetPrice();
                    double num2;
                    if (double.IsNaN(this.pendingPrice))
                    {
                        OrderTriggerState slTpHolder = parentBaseOrderPosition.SlTpHolder;
                        if (slTpHolder.StopTriggerType != App.Alerts.OffsetType.Price)
                        {
                            if (slTpHolder.StopTriggerType == App.Alerts.OffsetType.Percent)
                            {
                                num2 = PriceCalculator.GetPercentOffsetPrice(parentBaseOrderPosition.GetInstrument(), parentBaseOrderPosition.GetSide() == 10000, true, num, slTpHolder.StopPrice);
                            }
                            else
                            {
                                num2 = PriceCalculator.GetOffsetPrice(parentBaseOrderPosition.GetInstrument(), parentBaseOrderPosition.GetSide() == 10000, num, slTpHolder.StopPrice, slTpHolder.StopTriggerType == App.Alerts.OffsetType.Ticks ? slTpHolder.StopPrice : double.NaN);
                            }
                        }
                        else if (!double.IsNaN(this.ValidPrice))
                        {
                            num2 = this.ValidPrice;
                        }
                        else
                        {
                            num2 = num;
                        }
                    }
                    else
                    {
                        num2 = (double) parentBaseOrderPosition.GetInstrument().RoundPriceToNearestPointSize(this.pendingPrice);
                    }
                    return TradingChartTool.FormatProfitLoss(parentBaseOrderPosition, num, num2, parentBaseOrderPosition.GetQuantity());
                }
                return String.Empty;
            }
        }

        private bool IsTrailing
        {
            get
            {
                return this.parentOrder.SlTpHolder.IsTrailing();
            }
        }

        /// <summary>
        /// Follows the same rule as AllowClose, so a stop-limit cell qualifies only once its limit
        /// is activated. It also needs a parent, and the trade-allowance check for action 10034
        /// must pass for the parent's account, instrument and product category.
        /// </summary>
        private bool CanToggleTrailing
        {
            get
            {
                return (!this.isStopLimit || this.order != null && ((OrderTypes.PositionBase) this.order).IsActivatedLimit) && this.parentOrder != null && TradeHistory.TradeAllowance.Evaluate(new AccountFilter(new List<Account> { this.parentOrder.GetAccount() }, this.parentOrder.GetInstrument(), 10034, this.parentOrder.ProductCategory)).IsAllowed;
            }
        }

        /// <summary>
        /// Subscribes to changes only when the cell has its own order, so a cell built from the
        /// parent alone is never repositioned by OnStopOrderChanged.
        /// </summary>
        public StopLossOrderCell(OrderTypes.ProtectiveOrder order, OrderTypes.PositionBase parent, MouseTradingRenderer traidingRenderer) : base(order, parent, traidingRenderer)
        {
            if (this.order != null)
            {
                this.order.AddChangedHandler(new EventHandler(this.OnStopOrderChanged));
            }
            this.ThemeChanged();
        }

        /// <summary>
        /// A trailing stop moves by itself. The cell is removed from wherever it is (NaN means any
        /// price) and placed again at the order's current price, rounded to the point size.
        /// </summary>
        private void OnStopOrderChanged(object sender, EventArgs e)
        {
            if (this.IsTrailing)
            {
                base.renderer.TryRemoveToolAt(double.NaN, this);
                base.renderer.PlaceTool((double) ((OrderTypes.PositionBase) this.order).GetInstrument().RoundPriceToNearestPointSize(((OrderTypes.PositionBase) this.order).GetPrice()), this);
            }
        }

        /// <summary>
        /// Detaches the handler attached in the constructor, under the same condition that order is
        /// not null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (this.order != null)
            {
                this.order.RemoveChangedHandler(new EventHandler(this.OnStopOrderChanged));
            }
        }

        /// <summary>
        /// isBusy is set before the request is sent. OnComplete clears it and clears the pending
        /// price of this cell and of the first linked tool, whether or not the change succeeded. A
        /// stop computed by price distance is changed through ModifyAttachedStopLoss, and on
        /// success the first linked tool is removed at the new price. Otherwise the change uses
        /// ModifyStopLoss or ModifyStopLossLimit and keeps the current trailing flag.
        /// </summary>
        public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
        {
            ChartStyles.UpdateCallback @object = delegate
            {
                this.isBusy = false;
                this.pendingPrice = double.NaN;
                if (this.linkedTools != null && this.linkedTools.Count > 0)
                {
                    PendingOrderTool tool = this.linkedTools[0] as PendingOrderTool;
                    if (tool != null)
                    {
                        tool.pendingPrice = double.NaN;
                    }
                }
            };
            this.isBusy = true;
            if (this.ParentBaseOrderPosition.SlTpHolder.isSlCalcByPriceDistance())
            {
                ChartStyles.UpdateCallback handler = delegate
                {
                    if (this.linkedTools != null)
                    {
                        if (this.linkedTools.Count > 0)
                        {
                            base.renderer.scalperRenderer.TryRemoveToolAt(newPrice, this.linkedTools[0]);
                        }
                    }

                    this.pendingPrice = double.NaN;
                };
                visualTradingController.VisualTrading(this.parentOrder, VisualTradingAction.ModifyAttachedStopLoss, new ChartStyles.TradingContext
                {
                    NewPrice = newPrice,
                    OnSuccess = handler,
                    OnComplete = @object
                });
                return;
            }
            ChartStyles.UpdateCallback handler2 = delegate
            {
                if (base.renderer.TryRemoveToolAt(newPrice, this))
                {
                    // On success the cell moves from the dropped price to ValidPrice, the price
                    // the order reports after the change, which can differ from newPrice.
                    base.renderer.PlaceTool(this.ValidPrice, this);
                }
                this.pendingPrice = double.NaN;
            };
            visualTradingController.VisualTrading(this.parentOrder, this.isStopLimit ? VisualTradingAction.ModifyStopLossLimit : VisualTradingAction.ModifyStopLoss, new ChartStyles.TradingContext
            {
                NewPrice = newPrice,
                IsTrailingStop = this.IsTrailing,
                OnSuccess = handler2,
                OnComplete = @object
            });
        }

        /// <summary>
        /// The X button is the last 15 px of the cell. With a width of 100, only X from 86 to 99
        /// counts as a hit. A hit returns true even when cancelling is not allowed, so the click is
        /// still consumed.
        /// </summary>
        public override bool ProcessButtonXClick(System.Drawing.Point location, int cellRectWidth, VisualTradingController visualTradingController)
        {
            if (location.X <= cellRectWidth - 15 || location.X >= cellRectWidth)
            {
                return false;
            }
            if (this.AllowClose && visualTradingController != null)
            {
                visualTradingController.VisualTrading(this.parentOrder, VisualTradingAction.CancelStopLoss, null);
            }
            return true;
        }

        /// <summary>
        /// Turns trailing on or off by resending the current stop price with the opposite trailing
        /// flag. Both callbacks only clear isBusy; the cell moves through OnStopOrderChanged.
        /// Returning this marks the click as handled, and null means it fell outside the button or
        /// toggling is not allowed.
        /// </summary>
        public override BaseTradingTool ProcessAdditionalButtonClick(System.Drawing.Point location, System.Drawing.Rectangle cellRect, VisualTradingController visualTradingController)
        {
            if (!this.CanToggleTrailing)
            {
                return null;
            }
            if (visualTradingController == null)
            {
                return null;
            }
            if (this.GetTrailingButtonRect(cellRect).Contains(location))
            {
                ChartStyles.UpdateCallback @object = delegate
                {
                    this.isBusy = false;
                };
                ChartStyles.UpdateCallback object2 = delegate
                {
                    this.isBusy = false;
                };
                bool slMode = !this.IsTrailing;
                double price = (this.order == null) ? (this.parentOrder as OrderTypes.ProtectiveOrder)?.GetStopPrice() ?? double.NaN : this.order.GetPrice();
                visualTradingController.VisualTrading(this.parentOrder, VisualTradingAction.ModifyStopLoss, new ChartStyles.TradingContext
                {
                    NewPrice = price,
                    IsTrailingStop = slMode,
                    OnSuccess = @object,
                    OnComplete = object2
                });
                this.isBusy = true;
                return this;
            }
            return null;
        }

        /// <summary>
        /// A stop-limit cell accepts any price. For a position on side 10000, a price above the
        /// open price is rejected, and on the other side a price below it is rejected. For an
        /// order, the price is first rounded to the point size and compared with the order price,
        /// and equality is also rejected. For example, on side 10000 with the order at 100.00, a
        /// new price of 100.00 is invalid.
        /// </summary>
        public override bool IsValidNewPrice(double newPrice)
        {
            if (this.isStopLimit)
            {
                return true;
            }
            bool flag = false;
            if (this.parentOrder is OrderTypes.Position2)
            {
                flag = ((this.parentOrder.GetSide() == 10000) ? (newPrice > this.parentOrder.GetOpenPrice()) : (newPrice < this.parentOrder.GetOpenPrice()));
            }
            else
            {
                double num = this.parentOrder.GetPrice();
                flag = ((this.parentOrder.GetSide() == 10000) ? ((double) this.parentOrder.GetInstrument().RoundPriceToNearestPointSize(newPrice) >= num) : ((double) this.parentOrder.GetInstrument().RoundPriceToNearestPointSize(newPrice) <= num));
            }
            return !flag;
        }

        private bool ShowTrailingButton
        {
            get
            {
                return this.CanToggleTrailing && (this.State == CellState.Hover || this.State == CellState.Selected);
            }
        }

        /// <summary>
        /// A trailing stop gets a side-coloured back brush, which is also passed on as the button
        /// background. restWidth is the width still free to the left. The 15 px strip ending there
        /// is always filled, and it shrinks by 16 px (the button plus a 1 px gap) when the trailing
        /// button is drawn.
        /// </summary>
        protected override void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {
            if (this.IsTrailing)
            {
                backBrush = ((this.parentOrder.GetSide() == 10000) ? this.trailingBuyBrush : this.trailingSellBrush);
            }
            Rectangle destRect = new Rectangle(cellRect.Left + restWidth - 15, cellRect.Y, 15, cellRect.Height);
            gr.FillRectangle(backBrush, destRect);
            if (this.ShowTrailingButton)
            {
                Rectangle rectangle = this.GetTrailingButtonRect(cellRect);
                gr.FillRectangle(backBrush, rectangle);
                gr.DrawImageUnscaledAndClipped(this.trailingImage, rectangle);
                restWidth -= 16;
            }
        }

        /// <summary>
        /// A stop-limit cell without an activated limit draws no X button, which matches AllowClose
        /// refusing to cancel it. When the cell is selected rather than hovered and the trailing
        /// button is shown, the button area is shifted 1 px right.
        /// </summary>
        protected override void DrawButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth, Image buttonImage)
        {
            if (isStopLimit && (order == null || !((OrderTypes.PositionBase)order).IsActivatedLimit))
                return;
            if (this.ShowTrailingButton && this.State != CellState.Hover)
            {
                cellRect = new Rectangle(cellRect.X + 1, cellRect.Y, cellRect.Width, cellRect.Height);
            }
            base.DrawButton(gr, cellRect, backBrush, ref restWidth, buttonImage);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.trailingImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.superDomTrStop_14x14.png", false);
            this.trailingBuyBrush = AppContext2.Instance.ThemeColors.Brushes.ChartVisualTradingTrailingBuyBackBrush;
            this.trailingSellBrush = AppContext2.Instance.ThemeColors.Brushes.ChartVisualTradingTrailingSellBackBrush;
        }

        /// <summary>
        /// The pointer still counts as hovering while it is over the trailing button as well as the
        /// cell.
        /// </summary>
        public override bool StillHover(Point location, Rectangle cellRect)
        {
            return cellRect.Contains(location) || this.GetTrailingButtonRect(cellRect).Contains(location);
        }

        /// <summary>
        /// Sits just left of the X button with a 1 px gap. For cellRect.Right 200, it spans x 169
        /// to 183.
        /// </summary>
        private Rectangle GetTrailingButtonRect(Rectangle cellRect)
        {
            return new Rectangle(cellRect.Right - 30 - 1, cellRect.Top, 15, cellRect.Height);
        }
    }

    /// <summary>
    /// The cell at a stop-limit order's own price. Its parent is itself a ProtectiveOrder, and
    /// permissions and cancelling are checked against that parent.
    /// </summary>
    internal class StopLimitOrderCell : PendingOrderTool
    {
        protected override string OrderTypeString => "STL";

        /// <summary>
        /// Falls back to the parent's price when the cell has no own order.
        /// </summary>
        public override double ValidPrice => ((OrderTypes.PositionBase) this.order)?.GetPrice() ?? this.parentOrder.GetPrice();

        public override bool AllowClose
        {
            get
            {
                return TradeHistory.TradeAllowance.CheckOrderCancel((OrderTypes.ProtectiveOrder) this.parentOrder, false, false, false).IsAllowed;
            }
        }

        /// <summary>
        /// Shows the formatted quantity and the translated time-in-force name. For time-in-force
        /// 11003 or 11005, the local expiry is added: with the time when 11005 is used or the
        /// FUNCTION_SHOW_TIME_FOR_GTD function is allowed, and as a short date otherwise.
        /// </summary>
        protected override string ToolInfoText
        {
            get
            {
                if (this.ParentOrder == null)
                {
                    return String.Empty;
                }
                String str = Trading.Orders.LotLimits.FormatVolume(this.ParentOrder.Symbol, this.OrderQty, Charting.AppContext.Instance.GetSettings().IsQuantityInLots, this.ParentOrder.ProductCategory);
                string key = "property." + ActiveTradeManager.GetTifName(this.ParentOrder.GetTimeInForce());
                string str2 = Localization2.Translate(key);
                if (this.ParentOrder.GetTimeInForce() == 11003 || this.ParentOrder.GetTimeInForce() == 11005)
                {
                    DateTime expiry = Charting.AppContext.Instance.GetSettings().ToLocalTime(this.ParentOrder.ExpireTime, this.ParentOrder.GetDataCache());
                    string str3 = !UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD") && this.ParentOrder.GetTimeInForce() != 11005 ? expiry.ToShortDateString() : expiry.ToString("dd.MM.yyyy HH:mm");
                    str2 = str2 + " (" + str3 + ")";
                }
                return str + " " + str2;
            }
        }

        /// <summary>
        /// Null when the parent is not a ProtectiveOrder, which ToolInfoText checks before using
        /// it.
        /// </summary>
        private OrderTypes.ProtectiveOrder ParentOrder
        {
            get
            {
            	return this.ParentBaseOrderPosition as OrderTypes.ProtectiveOrder;
            }
        }

        public override bool AllowSL
        {
            get
            {
                return TradeHistory.TradeAllowance.CheckOrderSl(this.ParentOrder).IsAllowed;
            }
        }

        public override bool AllowTP
        {
            get
            {
                return TradeHistory.TradeAllowance.CheckOrderTp(this.ParentOrder).IsAllowed;
            }
        }

        protected override OrderTypes.PositionBase ParentBaseOrderPosition => this.parentOrder;

        /// <summary>
        /// Rebinds the cell to another parent order. ValidPrice's fallback, the permission checks
        /// and the info text all follow the new parent.
        /// </summary>
        public void SetOrder(OrderTypes.ProtectiveOrder order)
        {
            this.parentOrder = order;
        }

        public StopLimitOrderCell(OrderTypes.ProtectiveOrder order, OrderTypes.ProtectiveOrder parent, MouseTradingRenderer traidingRenderer) : base(order, parent, traidingRenderer)
        {
            this.ThemeChanged();
        }

        /// <summary>
        /// Uses the same 15 px hit area as the stop-loss X button, but cancels the whole parent
        /// order.
        /// </summary>
        public override bool ProcessButtonXClick(System.Drawing.Point location, int cellRectWidth, VisualTradingController visualTradingController)
        {
            if (location.X <= cellRectWidth - 15 || location.X >= cellRectWidth)
            {
                return false;
            }
            if (this.AllowClose && visualTradingController != null)
            {
                visualTradingController.VisualTrading(this.parentOrder, VisualTradingAction.ORDER_CANCEL, null);
            }
            return true;
        }

        /// <summary>
        /// On success the cell moves from the dropped price to the parent's reported price and the
        /// linked tools are reset. OnComplete only clears isBusy.
        /// </summary>
        public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
        {
            ChartStyles.UpdateCallback @object = delegate
            {
                if (this.renderer.TryRemoveToolAt(newPrice, this))
                {
                    this.renderer.PlaceTool(this.parentOrder.GetPrice(), this);
                }
                OrderTool.ResetAssignedTools(this.linkedTools);
            };
            ChartStyles.UpdateCallback object2 = delegate
            {
                this.isBusy = false;
            };
            this.isBusy = true;
            visualTradingController.VisualTrading(this.parentOrder, VisualTradingAction.ModifyStopLimit, new ChartStyles.TradingContext
            {
                NewPrice = newPrice,
                OnSuccess = @object,
                OnComplete = object2
            });
        }
    }
}
