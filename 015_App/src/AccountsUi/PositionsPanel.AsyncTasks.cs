/*
 * Holds two async helpers of the positions panel. The first checks whether an order may be
 * modified; if it may not, it shows a localized error, otherwise it works out a slippage value and
 * sends a PURGE modify request. The second rebuilds the position rows, awaited or synchronously,
 * and then refreshes the buttons while the base flag lgv is held true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace AccountsUi
{
    [ControlName("PositionsPanel")]
    public partial class PositionsPanel : Panels.ApplicationPanel
    {
        private async Task PlaceOrderAsync(Calendar.Order _product, __n91962bd20190edd52cac00f5._12._f placedFrom)
        {
            // If this check fails, a title and an error message carrying the order's Id go to the
            // ticker's order messaging, and no request is built.
            if (!Utils.__n5f54951f21b6758aec5b1d36(_product))
            {
                List<Localization.ResourceMessage> title = new List<Localization.ResourceMessage>() { new Localization.ResourceMessage("DealTickets.RefuseMessages.SLCannotBeModified.Title") };
                List<Localization.ResourceMessage> msg = new List<Localization.ResourceMessage>()
                {
                    new Localization.ResourceMessage("DealTickets.RefuseMessages.SLCannotBeModified", Localization.MessageSeverity.Error, new string[] { ((DataCacheBusinessObject)_product).Id }, Localization.MessageOptions.None)
                };
                NetTrader.MainForm.Ticker.OrderMessaging.SendMessages(title, msg);
                return;
            }

            double marketSlippage = Utils.__n8d55e09f1fd2e266c6d80776(_product);
            // Only for this one nested code is the slippage recomputed. The side code picks the
            // bid or ask spread, and any other side leaves track at 0, so the result is just the
            // absolute value of the starting slippage.
            if (_product.__n36482e35f392709b98b3f805() != null && _product.__n36482e35f392709b98b3f805().__nd629c9353528bd09ad90b313() == 10034)
            {
                double track = 0.0;
                Quote1Message quote = _product.__n8b559af4437151add79622bb().LastQuote;
                if (_product.__n4b35ac66e29bc2c151444cfb() == 10000)
                    track = quote.BidSpread(_product.__nc09964f415e8477b2caad9a0(), _product.__n8b559af4437151add79622bb());
                else if (_product.__n4b35ac66e29bc2c151444cfb() == 10001)
                    track = quote.AskSpread(_product.__nc09964f415e8477b2caad9a0(), _product.__n8b559af4437151add79622bb());

                // Subtracting in decimal keeps the difference exact, e.g. 1.3 minus 1.1 gives 0.2
                // rather than 0.19999999999999996.
                marketSlippage = Math.Abs((double)((decimal)track - (decimal)marketSlippage));
                // When this flag is set, the price distance is converted to a tick count before it
                // is stored.
                if (Utils.__n3b8a62f47a75328130ced005())
                    marketSlippage = (double)_product.__n8b559af4437151add79622bb().CaclulateTicks(_product.__n7499500c6d8c817850975788(), (decimal)marketSlippage, true);
            }

            // The request is configured with the slippage, PURGE mode and a false flag before the
            // awaited call, so all settings are in place first.
            Calendar.ModifyRequestData _ticket = new Calendar.ModifyRequestData(_product, placedFrom);
            _ticket.__n4cd300263fe106248a074ddc(marketSlippage);
            _ticket.__n489f3edbdcf44b4cba775d61(Calendar.ModifyMode.PURGE);
            _ticket.__n716b1a75e0b46e97adb9b262(false);
            await _ticket.__nfb1b71f2a1fb430d5a0aa634();
        }

        private async Task RefreshPositionsAsync()
        {
            // Users matching this condition without the FUNCTION_SHOW_POSITIONS right get
            // ahmt.smz() instead of a rebuild.
            if (ahlh == PanelState.PositionsPanel && AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n3da1af5a18c5eb2093c4ca3f() && !ahry.__n9da5bb750a8199ca7dc13853.__nb961f9c3f98c7ace7eb4e4cb("FUNCTION_SHOW_POSITIONS", (Account)null))
            {
                ahmt.smz();
                return;
            }

            try
            {
                // Any exception is swallowed, so a failed rebuild silently skips lnl and
                // RefreshButtons, while finally still resets lgv.
                base.lgv = true;
                if (IsAsyncPopulate)
                    await RebuildPositionRowsAsync();
                else
                    RebuildPositionRows();
                lnl();

                RefreshButtons();
            }
            catch (Exception) { }
            finally { base.lgv = false; }
        }
    }
}
