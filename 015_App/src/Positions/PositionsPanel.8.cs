/*
 * Handles a set of position operations for the positions panel. It closes the positions that an
 * account filter accepts, and it decides whether a row may be edited, removed or have its stop
 * loss changed. It also builds and sends stop-loss modify requests, applies breakeven to a single
 * listed row, and fills the panel. PopulateAsync checks the panel state and a permission before
 * populating. It holds lpi set while the work runs and clears it in a finally block before
 * reporting completion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using __n703841a823fdae69c88b983d;
using Accounts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core2;
using FormActivation;
using Instruments2;
using Screens;

namespace Positions
{
    [Controls2.ScreenName("PositionsPanel")]
    public partial class PositionsPanel : App.Panels.ApplicationPanelBase
    {
        /// <summary>
        /// For each position whose filter result has its flag set, a close order carrying
        /// placedFrom is built and handed on through the position's chained calls; an empty list
        /// returns at once.
        /// </summary>
        private static void UpdatePendingPositions(IList<IPosition> positions, PlacedFrom placedFrom)
        {
            if (0 == positions.Count) return;

            for (int i = 0; i < positions.Count; i++)
            {
                var p = positions[i];

                if (AccountFilterEvaluator.__n51004b621d1087515750b2e1(p, false, false).__na7fe86f7a82675533926d560)
                {
                    ClosePositionOrder order = __n0908984526987eec96e00687.__n9c7c7a9fe14cf7d7fffea94d.__n6a0b48ed251b98a9161abf72(p, placedFrom);
                    ((__na7f8801c06be0fead0fb6cf4) p).__nd964d103fa930160bceb5f50().__ne21e858161918dd63e54476c().__na2415ef9cdc32fb75fe79549(order);
                }
            }
        }

        /// <summary>
        /// Matches only when p[0] equals the position's identifier string and p[1] equals its
        /// account login, so p must hold at least two items or indexing throws.
        /// </summary>
        private static bool IsMatchingPosition(IPosition pos, string[] p)
        {
            return p[0] == ((__na7f8801c06be0fead0fb6cf4) pos).__ned7deebb4254a3a96c71c510()
                   && p[1] == ((__na7f8801c06be0fead0fb6cf4) pos).__n658a64658c17640dc4d8facf().AccountLogin;
        }

        /// <summary>
        /// Editing and removal share one rule: both are allowed only when the row does not need a
        /// quote subscription.
        /// </summary>
        private static bool IsRowEditable(ahc row)
        {
            return !NeedsQuoteSubscription(row);
        }

        private static bool IsRowRemovable(ahc row)
        {
            return !NeedsQuoteSubscription(row);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true when no quote subscription is
        /// needed, or when the position has no stop-loss limit and either the utility check is
        /// false or wgYB returns non-null.
        /// </summary>
        private static bool CanModifyStopLoss(ahc row, IPosition position)
        {
            return !NeedsQuoteSubscription(row)
                   || !((__na7f8801c06be0fead0fb6cf4) position).HasStopLossLimit
                   && (!Utils.__n6d2c80631fe1de0d4c6789ec() || position.wgYB() is not null);
        }

        /// <summary>
        /// Closing is allowed only when the evaluator's result flag is not set.
        /// </summary>
        private static bool CanClosePosition(IPosition position)
        {
            return !AccountFilterEvaluator.__nceaba4a10c96553714755cab(position).__na7fe86f7a82675533926d560;
        }

        private async Task ModifyStopLossAsync(IPosition p, PlacedFrom placedFrom)
        {
            // When the position fails the check, a refusal dialog is shown with a keyed title and
            // a message parameterized by a value from the position, and no request is sent.
            if (!Utils.__n8e354431f807506c31caa892(p))
            {
                var titles = new List<Resources.__n2827e3c2e3d2edf0c2840d9a> { new Resources.__n2827e3c2e3d2edf0c2840d9a("DealTickets.RefuseMessages.SLCannotBeModified.Title") };
                var messages = new List<Resources.__n2827e3c2e3d2edf0c2840d9a>
                {
                    new Resources.__n2827e3c2e3d2edf0c2840d9a("DealTickets.RefuseMessages.SLCannotBeModified", Resources.__n83b938b39c8e4d296888017a.Parameters, new[] { ((__na7f8801c06be0fead0fb6cf4) p).__nb4423d8dd23c9c5c8b2fce91() })
                };
                MainForm.Instance.scs.aioj(titles, messages);
            }
            else
            {
                double distance = Utils.__n10de28074cd8e0cc1a0c0523(p);
                // Only for code 10034 is the distance re-derived from the last quote: code 10000
                // uses the bid spread and 10001 the ask spread; any other code leaves price at 0,
                // so the distance becomes its own absolute value.
                if (p.wgYB() is not null && p.wgYB().__nb38883ae72b76fad18e0034c() == 10034)
                {
                    double price = 0;
                    Quote1Message lastQuote = ((__na7f8801c06be0fead0fb6cf4) p).__nf127ecac148cc2732a8ce915().LastQuote;
                    if (((__na7f8801c06be0fead0fb6cf4) p).__nec9f1523eea6516abace8136() == 10000)
                    {
                        price = lastQuote.BidSpread(((__na7f8801c06be0fead0fb6cf4) p).__n658a64658c17640dc4d8facf(), ((__na7f8801c06be0fead0fb6cf4) p).__nf127ecac148cc2732a8ce915(), true);
                    }
                    else if (((__na7f8801c06be0fead0fb6cf4) p).__nec9f1523eea6516abace8136() == 10001)
                    {
                        price = lastQuote.AskSpread(((__na7f8801c06be0fead0fb6cf4) p).__n658a64658c17640dc4d8facf(), ((__na7f8801c06be0fead0fb6cf4) p).__nf127ecac148cc2732a8ce915(), true);
                    }

                    // Subtracting as decimal avoids binary rounding: a price of 1.2050 and a
                    // distance of 1.2000 give exactly 0.0050, which the next line converts into
                    // ticks.
                    distance = Math.Abs((double) ((decimal) price - (decimal) distance));
                    distance = (double) ((__na7f8801c06be0fead0fb6cf4) p).__nf127ecac148cc2732a8ce915().CaclulateTicks(((__na7f8801c06be0fead0fb6cf4) p).AQAB(), (decimal) distance, true);
                }

                // The request is built from the position and its origin, aimed at the stop loss,
                // given the computed distance, and then sent by awaiting OAgB.
                var data = new OrderModifyRequest((__na7f8801c06be0fead0fb6cf4) p, placedFrom);
                data.LQgB(false);
                data.KAgB(RAgB.StopLoss);
                data.__n3019464a87d20f3a5bbdeb51.__n81ec1bb84a8d25449bfd47d9 = distance;
                data.KAgB(RAgB.StopLoss);
                await data.OAgB();
            }
        }

        private async Task BreakevenAsync()
        {
            // Acts only when zeo.avvj holds exactly one item, and that item must be a PositionRow
            // whose position has a non-null wgYB.
            if (zeo.avvj.Count != 1) return;

            var row = zeo.avvj[0] as PositionRow;
            if (row == null || row.Position is null || row.Position.wgYB() is null) return;

            await ModifyStopLossAsync(row.Position, PlacedFrom.PositionsPanel);
        }

        private async Task PopulateAsync()
        {
            if (zdd != PanelState.Active) return;
            if (!Core2.AppContext.AppSession().AccountData.__nc5ef53ce921c47719b9780a4()) return;
            // Without the FUNCTION_SHOW_POSITIONS permission, zeo.qox is called and population
            // stops.
            if (!zju.AccountData.__nfba914b487516558c40ca434("FUNCTION_SHOW_POSITIONS", (Account) null))
            {
                zeo.qox();

                return;
            }

            try
            {
                lpi = true;
                Populate();

                // IsAsyncPopulate chooses between the awaited path and the synchronous path.
                if (IsAsyncPopulate)
                {
                    await PopulatePositionsAsync();
                }
                else
                    PopulatePositions();

                // Command buttons are refreshed only when population finishes without throwing.
                RefreshCommandButtons();
            }
            catch
            {
            }
            finally
            {
                // This runs even when population throws, so lpi is always cleared and
                // OnPopulateFinished always fires.
                lpi = false;
                OnPopulateFinished();
            }
        }
    }
}
