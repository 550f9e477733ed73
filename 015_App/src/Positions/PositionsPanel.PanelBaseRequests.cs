/*
 * Handles two positions-panel requests: submitting a modify order for a position, and rebuilding
 * the panel's list. NetPlacedQueries rejects positions that fail Utils.IsBalance by posting errors
 * to EventHub. Otherwise it works out a tick value and submits a NetService modify with it.
 * PositionsPanel_RequestEvent rebuilds only in Algo mode when the user holds the show-positions
 * right, with lockList set for the whole rebuild.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Svg;

using selraren.tradingtechnologies.utilities;
using TradeLogic.Provider;
using TradeControlsBase.UI;

using TradeControlsBase.TradeTicket;
using TradeControlsBase;
using TradeControls.TradeTicket.Management;

using com.TalnoNor.Trading.Data.Product;
using com.TalnoNor.Trading.security;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using selraren.tradingtechnologies.common;
using TradeControls.Utils;
using selraren.tradingtechnologies.infrastructure.services.common;
using com.TalnoNor.Trading.cache;
using selraren.tradingtechnologies.account;
using TradeLogic.infrastructure.common;
using Panels;
using Trading.Shell;

namespace Positions
{
    [PanelName("PositionsPanel")]
    public partial class PositionsPanel : PanelBase
    {
        private async void NetPlacedQueries(TickPosition positionOrder, string placedFrom)
        {
            // A failing position produces a title message plus a detail message naming its Key,
            // and nothing is submitted.
            if (!Utils.IsBalance(positionOrder))
            {
                var exceptionMessages = new List<ErrorMessage>() { new("DealTickets.RefuseMessages.SLCannotBeModified.Title") };
                EventHub.Instance.ErrorMessages.AddRange(exceptionMessages, new List<ErrorMessage>() {
                        new("DealTickets.RefuseMessages.SLCannotBeModified", ErrorMessageType.SLCannotBeModified, new string[]{ positionOrder.Key() }, ErrorMessageDisplay.Default)
                    });

                return;
            }
            double ticks = Utils.GetAverage(positionOrder);
            if (positionOrder.Product()?.MarketType() == MarketType.COMMODITY_FUTURES_SPREAD)
            {
                // Stays 0 if the side is neither Buy nor Sell, so the difference below then equals
                // the average itself.
                double Newticks = 0.0;
                var instrumentQuote1Message = positionOrder.Instrument().LastQuote;
                if (positionOrder.Side() == IgLib.Buy)
                {
                    Newticks = instrumentQuote1Message.BidSpread(positionOrder.Quantity(), positionOrder.Instrument(), true);
                }
                else if (positionOrder.Side() == IgLib.Sell)
                {
                    Newticks = instrumentQuote1Message.AskSpread(positionOrder.Quantity(), positionOrder.Instrument(), true);
                }
                // Going through decimal keeps the subtraction exact, e.g. spread 10.5 and average
                // 10.25 give 0.25, which is then converted to ticks against the position's price.
                ticks = Math.Abs((double)((decimal)Newticks - (decimal)ticks));
                ticks = (double)positionOrder.Instrument().CaclulateTicks(positionOrder.Price(), (decimal)ticks, true);
            }
            // The price update and Modify status are set before SubmitPosition is awaited.
            NetService objNetservice = new(positionOrder, placedFrom);

            objNetservice.UpdatedPrice(ticks);
            objNetservice.Status(NetServiceStatus.Modify);
            objNetservice.RunSilently(false);

            await objNetservice.SubmitPosition();
        }
        private async void PositionsPanel_RequestEvent(object sender, RequestEventArgs e)
        {
            if (panelMode != PanelMode.Algo || !Ui.AppContext.Current().SubscriptionManagementService.IsAlgoTraderAvailable())
                return;
            // Without the right, the rows are filtered instead of rebuilt.
            if (!loginManager.SubscriptionManagementService.CheckEntUserRights("FUNCTION_SHOW_POSITIONS", null))
            {
                _uiComponentsUpdater.FilterPositions();
                return;
            }
            try
            {
                // Set before RebuildRequired and cleared in finally, so it is reset even if a
                // build step throws.
                lockList = true;
                RebuildRequired();
                if (IsAsyncPopulate)
                    await BuildAsync();
                else
                    Build();
                UpdateAccountComboBox();
            }
            catch (Exception ex)
            {
                // Exceptions are only traced, and the account combo box is not updated on failure.
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
            finally
            {
                lockList = false;
            }
        }
    }
}
