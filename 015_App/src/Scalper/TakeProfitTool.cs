/*
 * Take profit tool for a parent order or position. Dragging and adding are allowed only when take
 * profits are allowed for the instrument and account. Dragged prices are checked against the
 * parent's price, and the info text shows the profit or loss at the current or dragged level. When
 * a drag ends, ProcessMoveFinish asks the trading controller to move an existing take profit or
 * place a new one. It passes callbacks that clear pendingPrice on this tool and, on cancel, also
 * on the first linked pending tool. ProcessButtonXClick reacts to clicks in the right-edge strip
 * that DrawAdditionalButton paints.
 */
using Charting;
using com.TalnoNor.Trading.util;
using Execution;
using Instruments2;
using Pricing;
using ScalperRenderers;
using System.Drawing;

using HistoryRequests2;
namespace Scalper
{
    internal partial class TakeProfitTool : PendingOrderTool
    {
        // Set while the new take profit it placed awaits the answer; a reset clears it.
        private bool isPending;

        public override bool AllowDrag
        {
            get
            {
                if (base.AllowDrag)
                {
                    return Utils.IsTakeProfitAllowed(parentOrder.InstrumentKey, parentOrder.GetAccountKey());
                }
                return false;
            }
        }

        public override bool AllowTP
        {
            get
            {
                // A Position2 parent never offers adding a take profit from this tool.
                if (parentOrder is OrderTypes.Position2)
                {
                    return false;
                }
                return Utils.IsTakeProfitAllowed(parentOrder.InstrumentKey, parentOrder.GetAccountKey());
            }
        }

        protected override string OrderTypeString => "TP";

        public override double ValidPrice
        {
            get
            {
                // Without its own order the tool falls back to the take profit price held by a
                // protective parent, and to NaN for any other parent.
                OrderTypes.ProtectiveOrder order = base.orderItem;
                if (order != null)
                {
                    return ((OrderTypes.PositionBase)order).GetPrice();
                }
                return (parentOrder as OrderTypes.ProtectiveOrder)?.GetTpPrice() ?? double.NaN;
            }
        }

        protected override string ToolInfoText
        {
            get
            {
                OrderTypes.PositionBase parentBaseOrderPosition = ParentBaseOrderPosition;
                if (parentBaseOrderPosition == null)
                {
                    return string.Empty;
                }
                double openPrice = parentBaseOrderPosition.GetPrice();
                double price;
                IInstrument instrument = parentBaseOrderPosition.GetInstrument();
                // With no drag in progress, the price is computed from the trailing settings when
                // IsTrailingPriceUnset holds. Otherwise the known take profit price is used, and
                // when that is NaN the open price is used.
                if (double.IsNaN(pendingPrice))
                {
                    OrderTriggerState slTpHolder = parentBaseOrderPosition.SlTpHolder;
                    if (slTpHolder.IsTrailingPriceUnset)
                    {
                        price = PriceCalculator.CalculatePositionSlTp(instrument, parentBaseOrderPosition.GetSide() == 10000, false, openPrice, slTpHolder.TrailingPrice, slTpHolder.LimitTriggerType);
                    }
                    else if (!double.IsNaN(ValidPrice))
                    {
                        price = ValidPrice;
                    }
                    else
                    {
                        price = openPrice;
                    }
                }
                else
                {
                    // During a drag the cursor price is snapped to the instrument's point size
                    // before the profit is formatted.
                    price = (double)instrument.RoundPriceToNearestPointSize(pendingPrice);
                }
                return TradingChartTool.FormatProfitLoss(parentBaseOrderPosition, openPrice, price, parentBaseOrderPosition.GetQuantity());
            }
        }

        public TakeProfitTool(OrderTypes.ProtectiveOrder order, OrderTypes.PositionBase parent, MouseTradingRenderer traidingRenderer)
            : base(order, parent, traidingRenderer)
        {
            ThemeChanged();
        }

        public override void ProcessMoveFinish(Resources.VisualTradingController visualTradingController, double newPrice)
        {
            // Cancel path for both actions: it clears the pending state here and on the first
            // linked tool, so both draw at their stored prices again.
            ChartStyles.UpdateCallback lst = delegate
            {
                isPending = false;
                pendingPrice = double.NaN;
                if (linkedTools?[0] is PendingOrderTool pendingTool)
                {
                    pendingTool.pendingPrice = double.NaN;
                }
            };
            OrderTypes.PositionBase position = ParentBaseOrderPosition;
            // An existing take profit is moved. On success the first linked tool is removed at the
            // new price and the drag price is cleared.
            if (position.SlTpHolder.HasTakeProfit())
            {
                ChartStyles.UpdateCallback item = delegate
                {
                    if (linkedTools != null && linkedTools.Count > 0)
                    {
                        renderer.scalperRenderer.TryRemoveToolAt(newPrice, linkedTools[0]);
                    }
                    pendingPrice = double.NaN;
                };
                visualTradingController.VisualTrading(position, ChartStyles.VisualTradingAction.MoveTakeProfit, new ChartStyles.TradingContext
                {
                    NewPrice = newPrice,
                    OnSuccess = item,
                    OnCancel = lst
                });
                return;
            }
            // A new take profit: on success, if this tool can be taken off the dropped price, it
            // is placed back at ValidPrice.
            ChartStyles.UpdateCallback lst2 = delegate
            {
                if (renderer.TryRemoveToolAt(newPrice, this))
                {
                    renderer.PlaceTool(ValidPrice, this);
                }
                pendingPrice = double.NaN;
            };
            // Marks the placement as awaiting an answer. Of the two callbacks, only the cancel one
            // clears it.
            isPending = true;
            visualTradingController.VisualTrading(position, ChartStyles.VisualTradingAction.PlaceTakeProfit, new ChartStyles.TradingContext
            {
                NewPrice = newPrice,
                OnSuccess = lst2,
                OnCancel = lst
            });
        }

        public override bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)
        {
            // The hit zone is the 14 px strictly inside the right 15 px of the cell. A click there
            // is consumed even when removal is not allowed.
            if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
            {
                if (AllowClose)
                {
                    visualTradingController?.VisualTrading(parentOrder, ChartStyles.VisualTradingAction.RemoveTakeProfit, null);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The check runs against a flag that marks the price as wrong. For a Position2 parent with
        /// side 10000 and average price 50, a new price of 52 leaves the flag false, so it is
        /// valid, and 48 sets the flag, so it is rejected. Other sides mirror this.
        /// </summary>
        public override bool IsValidNewPrice(double newPrice)
        {
            bool flag = false;
            if (parentOrder is OrderTypes.Position2)
            {
                flag = parentOrder.GetSide() == 10000 ? (newPrice < parentOrder.AveragePrice) : (newPrice > parentOrder.AveragePrice);
            }
            else
            {
                // For an order parent the new price is rounded to the point size first. With side
                // 10000 it must end up strictly above the order price, and otherwise strictly
                // below it.
                double num = parentOrder.GetPrice();
                flag = ((parentOrder.GetSide() != 10000) ? ((double)parentOrder.GetInstrument().RoundPriceToNearestPointSize(newPrice) >= num) : ((double)parentOrder.GetInstrument().RoundPriceToNearestPointSize(newPrice) <= num));
            }
            return !flag;
        }

        protected override void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {
            // Fills a 16 px column ending at restWidth and lowers restWidth by that amount, so the
            // remaining width excludes the column.
            gr.FillRectangle(backBrush, new Rectangle(cellRect.Left + restWidth - 15 - 1, cellRect.Y, 16, cellRect.Height));
            restWidth -= 16;
        }
    }
}
