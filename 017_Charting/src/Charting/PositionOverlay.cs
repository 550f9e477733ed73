/*
 * Draws an open position as a line on a trading chart and handles mouse input on it, building on
 * the order-line tool it derives from. The line is drawn only while a renderer exists and has
 * positions visible, and its price is the position's open price. Clicks on the id or button areas
 * toggle the collapsed view, and the close button hands a close request to the chart context.
 * Cancel and modify are refused, while closing depends on the order validator. The constructor
 * registers a changed-handler that requests chart redraws, and Dispose removes it again.
 */
using System;
using System.Drawing;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using System.Windows.Forms;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using TextFormats = Localization.TextFormats;
using StringFormats = Localization.TextFormats;
using PositionItem = OrderTypes.Position2;

namespace Charting
{
    class PositionOverlay : OrderChartTool
    {
        public override bool Visible { get { return renderer != null && renderer.PositionsVisible; } }

        protected override bool AllowCancelOrder { get { return false; } }
        protected override bool AllowModify { get { return false; } }
        /// <summary>
        /// The direct cast requires Value to be a position item, and the result is whatever the
        /// validator allows for it.
        /// </summary>
        protected override bool AllowClosePosition { get { return OrderValidator.ValidateClosePosition((PositionItem)Value, null, true).Allowed; } }

        public override double Price
        {
            get
            {
                var p = Value as PositionItem;
                // The as-cast yields null when Value is another PositionBase kind, and the base
                // price is then used instead.
                return p == null ? base.Price : p.GetOpenPrice();
            }
        }

        public override bool? IsAllowOTHTrading { get { return false; } }
        /// <summary>018's positions carry no out-of-hours flag: null (not set).</summary>
        public override bool? IsAllowOTHTradingSL { get { return null; } }
        public override bool? IsAllowOTHTradingTP { get { return null; } }

        /// <summary>
        /// The market price a stop-loss is checked against: the bid for a long position (it
        /// closes by selling), the ask for a short one; NaN without a quote.
        /// </summary>
        public override double SlComparePrice => ClosingPrice();
        /// <summary>The market price a take-profit is checked against (the same closing side).</summary>
        public override double TpComparePrice => ClosingPrice();

        private double ClosingPrice()
        {
            // NaN is returned when there is no instrument or no last quote, so any comparison a
            // caller makes against it is false.
            var instrument = Value?.GetInstrument();
            var q = instrument?.LastQuote;
            if (q == null)
                return double.NaN;
            // A side code of 10000 selects the BidSpread quote, and any other side selects
            // AskSpread; both are taken for the position's account and instrument.
            return Value.GetSide() == 10000 ? q.BidSpread(Value.GetAccount(), instrument) : q.AskSpread(Value.GetAccount(), instrument);
        }

        /// <summary>
        /// Dispose removes the same handler that is registered here, so the two must stay paired.
        /// </summary>
        public PositionOverlay(PositionItem pos, ChartStyles.ChartPanelContext advancedChartPanelContext, VisualTradingChartTool renderer)
            : base(pos, advancedChartPanelContext, renderer)
        {
            // Add subscription for description change
            Value.AddChangedHandler(Value_OnDescriptionChanged);
        }

        void Value_OnDescriptionChanged(object sender, EventArgs e)
        {
            // A collapsed line skips the redraw request; an expanded line asks the chart to
            // refresh so the change shows.
            if (!Collapsed) NotifyChartUpdate();
        }

        public override string ID
        {
            get
            {
                var p = Value as PositionItem;
                // "-2" is the ID whenever Value is not a position item.
                return p == null ? "-2" : p.PositionId;
            }
        }

        public override string DescriptionText()
        {
            var p = (PositionItem)Value;
            var value = p.GetOpenPrice();
            var instrument = p.GetInstrument();
            // Without an instrument, the open price falls back to the N2 format, which uses two
            // decimals and group separators.
            return instrument != null ? instrument.formatPrice(value, true) : value.ToString("N2");
        }

        public override void Draw(System.Drawing.Graphics gr, ChartWindow window, DrawParams param)
        {
            // This repeats the Visible test, so nothing is drawn while positions are hidden or no
            // renderer exists.
            if (renderer == null || !renderer.PositionsVisible) return;
            base.Draw(gr, window, param);
        }

        public override void Dispose()
        {
            if (Value != null) Value.RemoveChangedHandler(Value_OnDescriptionChanged);
            base.Dispose();
        }

        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            HitArea sh = MovingState.CurrentStart;
            // A drag may start only from the stop-loss or take-profit hotspot, and only after a
            // vertical move of at least MinDistanceForStartMoving. For example, with a minimum of
            // 5 and a press at y=100, y=95 or y=105 starts the drag but y=97 does not.
            return (sh == HitArea.HotSpotSLTrigger || sh == HitArea.HotSpotTPTrigger) && Math.Abs(MovingState.StartY - y) >= MinDistanceForStartMoving;
        }

        public override void ProcessClick()
        {
            // A click that arrives while a drag has started is ignored.
            if (IsDraggableStarted) return;

            var sh = MovingState.CurrentStart;
            switch (sh)
            {
                // Line and label areas, the SL/TP hotspots and any unlisted area produce no click
                // action.
                case HitArea.LineOnly:
                case HitArea.LineLeftLabel:
                case HitArea.LineLeftLabelAndButtons:
                case HitArea.HotSpotSLTrigger:
                case HitArea.HotSpotTPTrigger:
                case HitArea.LineRightLabel:
                case HitArea.LineRightLabelAndButtons:
                case HitArea.LineCenterLabel:
                case HitArea.LineCenterLabelAndButtons:
                case HitArea.LineLeftLabelOnly:
                case HitArea.LineRightLabelOnly:
                case HitArea.LineCenterLabelOnly:
                case HitArea.LineCenterLabelOutside:
                default:
                    return;

                // The id and button areas flip between the collapsed and expanded view, and
                // ResetMouse is then called.
                case HitArea.Id:
                case HitArea.ButtonsOnly:
                case HitArea.LineCenterLabelButtonsOnly:
                    Collapsed = !Collapsed;
                    ResetMouse();
                    break;

                // The position is passed to the context cast as a visual-trading host, so the
                // context must implement that interface or the cast throws.
                case HitArea.ButtonClose:
                    ((ChartStyles.IVisualTradingHost)context).VisualTrading(Value, ChartStyles.VisualTradingAction.PositionClose, null);
                    break;
            }
        }

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // When no start area is recorded, the area from MouseDownOverPortion decides the
            // cursor instead.
            switch (MovingState.CurrentStart == HitArea.None ? MovingState.MouseDownOverPortion : MovingState.CurrentStart)
            {
                case HitArea.HotSpotSLTrigger:
                    // A hotspot gets its own cursor only if the level can be modified: a
                    // vertical-move cursor when unlocked, and the no-entry cursor when locked.
                    return !CanModifyStopLoss ? null : !IsLocked ? Cursors.NoMoveVert : Cursors.No;

                case HitArea.HotSpotTPTrigger:
                    return !CanModifyTakeProfit ? null : !IsLocked ? Cursors.NoMoveVert : Cursors.No;

                case HitArea.Id: return null;

                case HitArea.None:
                case HitArea.LineOnly:
                case HitArea.ButtonClose:
                case HitArea.LineLeftLabel:
                case HitArea.LineLeftLabelAndButtons:
                case HitArea.ButtonsOnly:
                case HitArea.LineRightLabel:
                case HitArea.LineRightLabelAndButtons:
                case HitArea.LineCenterLabel:
                case HitArea.LineCenterLabelAndButtons:
                case HitArea.LineLeftLabelOnly:
                case HitArea.LineRightLabelOnly:
                case HitArea.LineCenterLabelOnly:
                case HitArea.LineCenterLabelOutside:
                case HitArea.LineCenterLabelButtonsOnly:
                default:
                    return null;
            }
        }
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            var tt = String.Empty;
            // Only the id, the P/L buttons area and the close button get a translated tooltip,
            // aligned top-left with an empty rectangle. Other areas, or an empty translation, fall
            // through to the base tooltip.
            switch (MovingState.MouseDownOverPortion)
            {
                case HitArea.Id:
                    tt = Localization2.Translate("TradeTool.Position");
                    break;
                case HitArea.ButtonsOnly:
                    tt = Localization2.Translate("TradeTool.Position P/L");
                    break;
                case HitArea.ButtonClose:
                    tt = Localization2.Translate("TradeTool.Close position");
                    break;
                default:
                    tt = null;
                    break;
            }

            if (!string.IsNullOrEmpty(tt))
                return new ChartTooltip(tt, TooltipTypes.TooltipAlignment.TL, new Rectangle());

            return base.GetTooltip(e);
        }

        #region Fields

        /// <summary>
        /// This is set from outside, and while it is true ProcessClick returns at once.
        /// </summary>
        public bool IsDraggableStarted { get; set; }
        /// <summary>
        /// When true, the SL/TP hotspots show the no-entry cursor instead of the vertical-move one.
        /// </summary>
        public bool IsLocked { get; set; }
        /// <summary>The position the line stands for (the order line's order).</summary>
        public OrderTypes.PositionBase Value { get => order; set => order = value; }

        #endregion
    }
}
