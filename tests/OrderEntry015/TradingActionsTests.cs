using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Charting;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.OrderEntry015
{
    /// <summary>The positions and working orders panels' actions on the stand-in's positions and orders.</summary>
    public class TradingActionsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TradingActionsTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Reverse (the positions panel's reverse items) turns a bought position into a sold one of the same amount.
        /// </summary>
        [Fact]
        public void ReverseTurnsThePositionOver()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");

                Positions.PositionsPanel.ReversePositionsAsync(new List<Position2> { positions.Positions2[0] }, com.TalnoNor.Trading.util.PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU).Wait();

                Assert.True(PositionTests.WaitFor(() => { Position2[] now = positions.Positions2.ToArray(); return now.Length == 1 && now[0].Operation == PositionTests.Sell; }), "the position was not reversed");
                Assert.Equal(2, positions.Positions2[0].Amount);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Reverse turns over the position it is given (the reverse request names its position), not an older position
        /// of the same instrument.
        /// </summary>
        [Fact]
        public void ReverseTurnsOverItsOwnPosition()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1), "the first fill made no position");
                string older = positions.Positions2[0].PositionId;
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 2), "the second fill made no position");

                Positions.PositionsPanel.ReversePositionsAsync(new List<Position2> { positions.Positions2.Single(p => p.PositionId != older) }, com.TalnoNor.Trading.util.PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU).Wait();

                Assert.True(PositionTests.WaitFor(() => positions.Positions2.ToArray().Any(p => p.Operation == PositionTests.Sell)), "no position was turned over");
                Assert.Equal(PositionTests.Buy, positions.Positions2.Single(p => p.PositionId == older).Operation);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the positions stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Cancel all (the cancel of a list of orders, as the close-all dialog sends it) cancels every order of the list;
        /// linking two orders as OCO (the orders panel's LinkAsOCO) binds each to the other with no failed reply, and the
        /// fill of one cancels the other.
        /// </summary>
        [Fact]
        public void CancelAllCancelsEachOrderAndOcoOrdersCancelEachOther()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                foreach (double price in new[] { 0.5, 0.6, 0.7 })
                    cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, account, price));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 3), "the orders are not working");

                cache.ConnectionManager.CancelOrderList(orders.Orders.Select(o => o.PositionId).ToList(), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "orders of the list stayed: " + orders.Orders.Count);

                cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, account, 0.5));
                cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, account, 0.6));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 2), "the orders are not working");
                List<Connections.OrderResult> replies = new List<Connections.OrderResult>();
                Positions.OrdersPanel.ModifyOrders(orders.Orders.ToList(), reply => { lock (replies) replies.Add(reply); });
                Assert.True(PositionTests.WaitFor(() => orders.Orders.All(o => o.BoundOrderId != "-1" && o.BoundOrderId != null)), "the orders were not linked");
                Assert.True(replies.All(r => r.Success), "a link was refused");
                Assert.Equal(orders.Orders[1].PositionId, orders.Orders[0].BoundOrderId);

                ProtectiveOrder first = orders.Orders[0];
                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(first.PositionId, first.Instrument, 1, first.OrderType, first.TimeInForce, 5, 0, first.BoundOrderId, account, first.Operation, null, DateTime.MinValue, false, ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the other order of the OCO pair stayed");
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Sell, 1, double.NaN, double.NaN, 10008, 10031, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => ((PositionOrderCache)cache.OpenOrdersCache).Positions2.Count == 0), "the filled order's position stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The results of an instrument quoted in another currency than the account's are converted at the server's
        /// cross rates: the session's cross rate of USD/JPY's quote currency (JPY) into the account's (USD) is the inverse
        /// of its price, not 1, and a bought lot's result in the account's currency (the account's balance is in USD) is
        /// a few dollars, not the yen value of the lot.
        /// </summary>
        [Fact]
        public void YenResultsAreConvertedAtTheCrossRate()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument usdJpy = cache.Instruments.GetInstrumentByTradableRoute("1003", 1);
                Assert.True(PositionTests.WaitFor(() => cache.crossRatesCache.GetCrossPrice(usdJpy) < 0.1), "no cross rate for JPY");
                Assert.InRange(cache.crossRatesCache.GetCrossPrice(usdJpy), 1 / 200.0, 1 / 100.0);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Assert.Equal("USD", account.Currency);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, usdJpy, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");
                positions.Positions2[0].RecalculateValues();
                Assert.InRange(positions.Positions2[0].GetOpenValue(true), -100, 100);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, usdJpy, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A USD/JPY position's result in the account's dollars follows the yen price: the server's risk plan asks
        /// for one cross price at the open and the close, so a lot bought a yen below the current price (its open
        /// cross price the inverse of its open price, as the server names it) has gained 100,000 yen at the current
        /// cross rate, not the near 0 of converting each leg at its own cross price.
        /// </summary>
        [Fact]
        public void YenPositionsResultInDollarsFollowsTheYenPrice()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument usdJpy = cache.Instruments.GetInstrumentByTradableRoute("1003", 1);
                Assert.True(PositionTests.WaitFor(() => cache.crossRatesCache.GetCrossPrice(usdJpy) < 0.1), "no cross rate for JPY");
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                decimal cross = (decimal)cache.crossRatesCache.GetCrossPrice(usdJpy);
                decimal price = Math.Round(1 / cross, 3);

                var result = Trading.Orders.PositionCalculator.CalculateProfit(new Trading.Orders.PositionValuationInput(usdJpy, account, PositionTests.Buy, 1m, price - 1m, 1m / (price - 1m), price, 0m, 0m, ProductType.General));

                Assert.InRange(result.grossPL, 100000m * cross - 5m, 100000m * cross + 5m);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The SL/TP checks of a working order (the orders panel's Quick SL/TP, whose menu needs both) pass: they take
        /// the stop and limit types an instrument allows from its trading-session status, which the server sends.
        /// </summary>
        [Fact]
        public void WorkingOrdersStopLossAndTakeProfitAreAllowedByTheTradingSession()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, account, 0.5));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the order is not working");

                Assert.True(TradeAllowance.CheckOrdersSl(orders.Orders.ToArray()).IsBlocked, "the stop loss was refused");
                Assert.True(TradeAllowance.CheckOrdersTp(orders.Orders.ToArray()).IsBlocked, "the take profit was refused");
                cache.ConnectionManager.CancelOrderList(new List<string> { orders.Orders[0].PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the order stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A position's Quick SL/TP presets (SL, then TP 500 ticks, as the positions panel's menu dispatches them) go out
        /// as the position's modify requests without the modify screen: the position gets its take profit 500 ticks above
        /// its open price and keeps its stop loss 500 ticks below.
        /// </summary>
        [Fact]
        public void PositionsQuickTakeProfitSendsItsPreset()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");
                Position2 position = positions.Positions2[0];

                Positions.ActionDispatcher.Dispatch(new Positions.PositionActionArgs { Position = position, Offset = 500, SltpSelection = new OrderEntry.QuickSlTpParams(true, true, false), PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return position.GetStopLossOrder() != null; }), "the position got no stop loss");
                Positions.ActionDispatcher.Dispatch(new Positions.PositionActionArgs { Position = position, Offset = 500, SltpSelection = new OrderEntry.QuickSlTpParams(true, false, true), PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU });

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return position.GetTakeProfitOrder() != null; }), "the position got no take profit");
                Assert.Equal(10030, position.GetTakeProfitOrder().OrderType);
                Assert.Equal(position.Price + 0.005, position.GetTakeProfitOrder().Price, 5);
                Assert.Equal(position.Price - 0.005, position.GetStopLossOrder().Price, 5);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0 && !positions.Orders.Any(o => o.OrderType == 10030)), "the position or its take profit stayed");
            }
            finally
            {
                CloseModifyScreens();
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Remove TP of a position's Quick SL/TP (as the positions panel's menu dispatches it) takes the position's take
        /// profit away and keeps its stop loss: the change carries the stop loss alone.
        /// </summary>
        [Fact]
        public void PositionsRemoveTakeProfitKeepsOnlyTheStopLoss()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(Protected(cache, eurUsd, account, 1.5));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1 && positions.Positions2[0].GetStopLossOrder() != null && positions.Positions2[0].GetTakeProfitOrder() != null), "the position or its protection is not there");
                Position2 position = positions.Positions2[0];

                Positions.ActionDispatcher.Dispatch(new Positions.PositionActionArgs { Position = position, Offset = 0, SltpSelection = new OrderEntry.QuickSlTpParams(true, false, true), PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU });

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return position.GetTakeProfitOrder() == null; }), "the take profit stayed");
                Assert.Equal(0.5, position.GetStopLossOrder().Price, 5);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0 && positions.Orders.Count == 0), "the position or its stop loss stayed");
            }
            finally
            {
                CloseModifyScreens();
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Breakeven (the positions panel's row menu) on a position in profit moves its stop loss to the position's open
        /// price (its breakeven price: the stand-in takes no fees) and keeps its take profit. A buy and a sell are opened
        /// in two accounts, so that one of them comes 20 points into profit as the market moves either way.
        /// </summary>
        [Fact]
        public void PositionsBreakevenMovesTheStopLossToTheOpenPrice()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.PositionsPanel panel = null;
            bool warnings = com.TalnoNor.Trading.util.Utils.ShowWarningsSetting;
            using (StandInServer twoAccounts = StandInServer.WithAccounts(2))
            {
                try
                {
                    com.TalnoNor.Trading.util.Utils.ShowWarningsSetting = false;
                    DataCache2 cache = PositionTests.Connect(twoAccounts.Address);
                    PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                    List<Account> accounts = cache.AccountCache.FindUserByLogin("demo").Accounts;
                    Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                    panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                    panel.Show();
                    panel.SetPanelMode(FormActivation.PanelState.Normal);
                    panel.populate();
                    cache.ConnectionManager.PlaceOrder(Protected(cache, eurUsd, accounts[0], 1.5));
                    var sellSlTp = new HistoryRequests2.OrderTriggerState { StopPrice = 1.5, TrailingPrice = 0.5 };
                    cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Sell, 2, double.NaN, double.NaN, 10008, 10031, accounts[1], eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: sellSlTp));
                    Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return panel.PositionStore.Rows.Count == 2 && positions.Positions2.All(p => p.GetStopLossOrder() != null && p.GetTakeProfitOrder() != null); }), "the positions or their protection are not listed");

                    QuickTableControls.TableRow row = null;
                    Func<bool> inProfit = () =>
                    {
                        Application.DoEvents();
                        row = PositionTests.RowsOf(panel.PositionStore).FirstOrDefault(r => { Position2 p = ((Accounts.PositionRow)r.Item).Position; return com.TalnoNor.Trading.util.Utils.IsOpenPriceValid(p.Instrument.LastQuote, p.Operation, p.Price + (p.Operation == PositionTests.Buy ? 0.0002 : -0.0002), p.Account, p.Instrument); });
                        return row != null;
                    };
                    Assert.True(PositionTests.WaitFor(inProfit) || PositionTests.WaitFor(inProfit), "neither position came into profit");
                    Position2 position = ((Accounts.PositionRow)row.Item).Position;
                    double takeProfit = position.GetTakeProfitOrder().Price;
                    panel.PositionStore.SelectRow(row);
                    panel.OnBreakevenClick(null, EventArgs.Empty);

                    Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return position.GetStopLossOrder()?.Price == position.Price; }), "the stop loss did not move to the open price");
                    Assert.Equal(takeProfit, position.GetTakeProfitOrder().Price);
                }
                finally
                {
                    com.TalnoNor.Trading.util.Utils.ShowWarningsSetting = warnings;
                    panel?.Dispose();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// The ladder moving a take profit onto a position that has only a stop loss (ScalperControl.ModifyPositionAction)
        /// sends the position's change with its legs as they stand: the take profit is placed and the stop loss stays.
        /// </summary>
        [Fact]
        public void LadderGivesAPositionATakeProfitAndKeepsItsStopLoss()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");
                Position2 position = positions.Positions2[0];
                Positions.ActionDispatcher.Dispatch(new Positions.PositionActionArgs { Position = position, Offset = 500, SltpSelection = new OrderEntry.QuickSlTpParams(true, true, false), PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return position.GetStopLossOrder() != null; }), "the position got no stop loss");

                Scalper.ScalperControl.ModifyPositionAction(position, position.Price + 0.005, false, com.TalnoNor.Trading.util.PlacedFrom.SCALPER);

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return position.GetTakeProfitOrder() != null; }), "the position got no take profit");
                Assert.Equal(position.Price + 0.005, position.GetTakeProfitOrder().Price, 5);
                Assert.Equal(position.Price - 0.005, position.GetStopLossOrder().Price, 5);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                CloseModifyScreens();
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Modify on a selected position with a stop loss and take profit (the positions panel's row menu) is enabled
        /// and opens the position's modify screen.
        /// </summary>
        [Fact]
        public void PositionsModifyOpensTheScreenOfAProtectedPosition()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.PositionsPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                cache.ConnectionManager.PlaceOrder(Protected(cache, eurUsd, account, 1.5));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return panel.PositionStore.Rows.Count == 1 && positions.Positions2[0].GetStopLossOrder() != null; }), "the position or its stop loss is not listed");

                panel.PositionStore.SelectRow(PositionTests.RowsOf(panel.PositionStore)[0]);
                panel.OnPopupOpening(panel, new System.ComponentModel.CancelEventArgs());
                ToolStripMenuItem modify = (ToolStripMenuItem)typeof(Positions.PositionsPanel).GetField("modifyMenuItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
                Assert.True(panel.ValidateSelection().IsBlocked, "the selection may not be modified");
                Assert.True(modify.Enabled, "Modify is disabled: " + modify.ToolTipText);
                modify.PerformClick();

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Any(); }), "no modify screen opened");
                Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single().Close();
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                foreach (Form open in Application.OpenForms.OfType<Screens.ModifyOrderScreen>().ToList())
                    open.Close();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The positions panel's row menu offers Modify and Quick SL/TP for a selected position while its instrument
        /// trades (the stand-in's trading calendar gives it an open session).
        /// </summary>
        [Fact]
        public void PositionsMenuOffersModifyAndQuickSltpWhileTheMarketTrades()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.PositionsPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return panel.PositionStore.Rows.Count == 1 && eurUsd.Session?.CurrentSessionPeriod != null; }), "the position or its session is not there");

                panel.PositionStore.SelectRow(PositionTests.RowsOf(panel.PositionStore)[0]);
                panel.OnPopupOpening(panel, new System.ComponentModel.CancelEventArgs());
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                Assert.True(((ToolStripMenuItem)typeof(Positions.PositionsPanel).GetField("modifyMenuItem", flags).GetValue(panel)).Available, "Modify is not offered");
                Assert.True(((ToolStripMenuItem)typeof(Positions.PositionsPanel).GetField("quickSltpMenuItem", flags).GetValue(panel)).Available, "Quick SL/TP is not offered");
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The positions panel's View > Show Totals item shows the totals row (the table's AllowReorder) and, when the
        /// row menu opens again, its check mark tells that the row is shown.
        /// </summary>
        [Fact]
        public void PositionsShowTotalsItemIsCheckedWhileTheTotalsShow()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.PositionsPanel panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.PositionStore.AllowReorder = false;
                ToolStripMenuItem totals = (ToolStripMenuItem)typeof(Positions.PositionsPanel).GetField("showTotalsMenuItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
                totals.PerformClick();
                panel.OnPopupOpening(panel, new System.ComponentModel.CancelEventArgs());

                Assert.True(panel.PositionStore.AllowReorder, "the totals row is not shown");
                Assert.True(totals.Checked, "Show Totals is not checked");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Reverse on the positions panel with no row selected sends nothing and fails with no error in the log.
        /// </summary>
        [Fact]
        public void PositionsReverseWithNothingSelectedLogsNoError()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            Positions.PositionsPanel panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new Positions.PositionsPanel(Charting.AppContext.Instance, false);
                panel.Show();
                string log = com.TalnoNor.Trading.util.Utils.TraceFilePath;
                long before = System.IO.File.Exists(log) ? new System.IO.FileInfo(log).Length : 0;

                panel.ReversePositionItemClick(null, EventArgs.Empty);

                byte[] text = System.IO.File.Exists(log) ? System.IO.File.ReadAllBytes(log) : new byte[0];
                Assert.DoesNotContain("ReversePositionItem_Click", System.Text.Encoding.UTF8.GetString(text, (int)before, text.Length - (int)before));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A filled take profit closes the position it belongs to, not an older position of the same instrument.
        /// </summary>
        [Fact]
        public void FilledTakeProfitClosesItsOwnPosition()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");
                string older = positions.Positions2[0].PositionId;

                cache.ConnectionManager.PlaceOrder(Protected(cache, eurUsd, account, 1.5));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 2 && positions.Orders.Any(o => o.OrderType == 10030)), "the second position has no take profit");

                // Moved below the market, the take profit fills.
                ProtectiveOrder tp = positions.Orders.First(o => o.OrderType == 10030);
                cache.ConnectionManager.ReplaceOrder(Indicators.OrderExecutor.CreateModifyOrderMessage(tp.PositionId, tp.Instrument, 2, tp.OrderType, tp.TimeInForce, 0.6, 0, tp.BoundOrderId, account, tp.Operation, null, DateTime.MinValue, false, ActiveTradeManager.PlacedFrom.OTHER));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1 && !positions.Orders.Any()), "the take profit did not fill");

                Assert.Equal(older, positions.Positions2[0].PositionId);
                cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The orders panel's Quick SL/TP preset "SL 50 ticks" (the modify screen's quick path, as the panel's menu opens
        /// it) gives a working buy limit at 0.5 its stop loss 50 ticks below the order's price.
        /// </summary>
        [Fact]
        public void OrdersQuickStopLossIsSetItsTicksFromTheOrdersPrice()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, cache.AccountCache.FindUserByLogin("demo").Accounts[0], 0.5));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the order is not working");

                Screens.ModifyOrderScreen.OpenModifyScreen(orders.Orders[0], 50, true, false, false, true, null, com.TalnoNor.Trading.util.PlacedFrom.ORDERS_PANEL_CONTEXT_MENU);

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders[0].HasSL; }), "the order got no stop loss");
                Assert.Equal(0.4995, orders.Orders[0].SlTpHolder.SlPrice, 5);
                cache.ConnectionManager.CancelOrderList(new List<string> { orders.Orders[0].PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the order stayed");
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen of a working buy limit at 0.5 with its stop loss at 0.4995: its trailing stop button turned on
        /// shows the stop as 50 ticks, turned off again as the price 0.4995.
        /// </summary>
        [Fact]
        public void ModifyScreensTrailingStopButtonKeepsTheStopLossPrice()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                ProtectiveOrder order = OpenModifyScreenOfAnOrderWithStopLoss(0.4995);
                OrderEntry2.SlTpControl slTp = ModifyScreenSlTp();

                slTp.IsSlTrailingStop = true;
                Assert.Equal(50, slTp.GetSlTpHolder().StopPrice, 5);
                slTp.IsSlTrailingStop = false;
                Assert.Equal(0.4995, slTp.GetSlTpHolder().StopPrice, 5);
                Cancel(order);
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen of a working buy limit at 0.5 with a stop limit (stop 0.4995, limit 0.4990): its trailing stop
        /// button turned on and off again gives back the stop at 0.4995 and the limit 5 ticks below it, at 0.4990.
        /// </summary>
        [Fact]
        public void ModifyScreensTrailingStopButtonKeepsTheStopLimitPrice()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                ProtectiveOrder order = OpenModifyScreenOfAnOrderWithStopLoss(0.4995, 0.4990);
                OrderEntry2.SlTpControl slTp = ModifyScreenSlTp();

                slTp.IsSlTrailingStop = true;
                slTp.IsSlTrailingStop = false;
                Assert.Equal(0.4995, slTp.GetSlTpHolder().StopPrice, 5);
                Assert.Equal(0.4990, slTp.GetSlTpHolder().LimitPrice, 5);
                Cancel(order);
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen's quantity step is the order instrument's lot step: the modify panel's order state holds the
        /// order's instrument, from which AdvancedOrderEntry.CalculateQuantityStep takes it for the quantity boxes.
        /// </summary>
        [Fact]
        public void ModifyScreensQuantityStepsByTheOrdersLotStep()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                ProtectiveOrder order = OpenModifyScreenOfAnOrderWithStopLoss(0.4995);
                System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                object panel = typeof(Screens.ModifyOrderScreen).GetField("modifyPanel", field).GetValue(Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single());
                decimal step = (decimal)typeof(OrderEntry.AdvancedOrderEntry).GetMethod("CalculateQuantityStep", field).Invoke(panel, null);

                Assert.Equal(Trading.Orders.LotLimits.GetLotStep(order.Account, order.Instrument, order.ProductCategory), step);
                Cancel(order);
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen of a working order gives each row its own place (ModifyOrderPanel.UpdateControls also places
        /// the rows ModifyOrderPanel2 adds): the order number, the order type, the market price, the amount and the
        /// duration stand one below the other, and the amount's numeric lies within its row.
        /// </summary>
        [Fact]
        public void ModifyScreensRowsStandOneBelowTheOther()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                ProtectiveOrder order = OpenModifyScreenOfAnOrderWithStopLoss(0.4995);
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                object panel = typeof(Screens.ModifyOrderScreen).GetField("modifyPanel", flags).GetValue(Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single());
                int Top(string name)
                {
                    Type type = panel.GetType();
                    while (type.GetField(name, flags) == null)
                        type = type.BaseType;
                    return ((Control)type.GetField(name, flags).GetValue(panel)).Top;
                }
                int[] tops = new[] { "orderNumberValue", "orderTypeValueLabel", "marketPricePanel", "lotsInput", "tiffButtonList" }.Select(Top).ToArray();

                Assert.True(tops.Zip(tops.Skip(1), (above, below) => above < below).All(x => x), "the rows' tops: " + string.Join(", ", tops));
                object quantity = typeof(OrderEntry.AdvancedOrderEntry).GetField("lotsInput", flags).GetValue(panel);
                Control amount = (Control)typeof(OrderEntry2.QuantityControl).GetField("amountNumeric", flags).GetValue(quantity);
                Assert.True(amount.Visible && amount.Bottom <= amount.Parent.Height, "the amount's numeric lies at " + amount.Bounds + " in " + amount.Parent.Size);
                Cancel(order);
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen's panel works on the session (ModifyOrderPanel sets the order entry's session): the limits
        /// it makes for the order's instrument and account (CreateParamSettings, which its UpdateInterface applies)
        /// carry the account's quantity range.
        /// </summary>
        [Fact]
        public void ModifyScreensPanelMakesTheOrdersLimitsOnTheSession()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                ProtectiveOrder order = OpenModifyScreenOfAnOrderWithStopLoss(0.4995);
                OrderEntry.ModifyOrderPanel panel = (OrderEntry.ModifyOrderPanel)typeof(Screens.ModifyOrderScreen).GetField("modifyPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single());

                var limits = (Dictionary<string, OrderEntry.ControlParameter>)typeof(OrderEntry.AdvancedOrderEntry).GetMethod("CreateParamSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panel, new object[] { order.Account.ToString(), order.Instrument, order.OrderType, order.ProductCategory });
                Assert.True(limits["Quantity"].maxAmount > limits["Quantity"].minAmount, "no quantity range");
                Cancel(order);
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen's Modify sends the order's change and the screen closes once the answer is handled (the
        /// request marks the screen's token handled, which the screen's close reads).
        /// </summary>
        [Fact]
        public void ModifyScreenClosesAfterItsModifyIsSent()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            try
            {
                ProtectiveOrder order = OpenModifyScreenOfAnOrderWithStopLoss(0.4995);
                Screens.ModifyOrderScreen screen = Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single();

                typeof(Screens.ModifyOrderScreen).GetMethod("ModifyBtn_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(screen, new object[] { null, EventArgs.Empty });

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return !Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Any(); }), "the modify screen stayed open");
                Cancel(order);
            }
            finally
            {
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The modify screen of a working order says nothing and stays when its order is linked as OCO with another (a
        /// change the screen did not send); once the order is cancelled it says so and asks to be closed.
        /// </summary>
        [Fact]
        public void ModifyScreenAsksToCloseOnlyWhenItsOrderLeaves()
        {
            Panels015.MarketPanelsTests.SetUpThemes();
            List<string> said = new List<string>();
            // Answers the screen's message boxes, keeping what they said.
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (OrderEntry2.AdvancedMessageBox box in Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList())
                {
                    said.AddRange(Descendants(box).Select(c => c.Text));
                    box.DialogResult = DialogResult.OK;
                }
            };
            answer.Start();
            try
            {
                if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
                {
                    Control uiThread = new Control();
                    uiThread.CreateControl();
                    Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
                }
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, account, 0.5));
                cache.ConnectionManager.PlaceOrder(Limit(cache, eurUsd, account, 0.6));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 2), "the orders are not working");
                ProtectiveOrder order = orders.Orders[0];
                Screens.ModifyOrderScreen.OpenModifyScreen(order, 0, false, false, false, false);
                Application.DoEvents();
                OrderEntry.ModifyOrderPanel panel = (OrderEntry.ModifyOrderPanel)typeof(Screens.ModifyOrderScreen).GetField("modifyPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single());
                int closeRequests = 0;
                panel.CloseRequested += () => closeRequests++;

                Positions.OrdersPanel.ModifyOrders(orders.Orders.ToList(), reply => { });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.All(o => o.BoundOrderId != "-1" && o.BoundOrderId != null); }), "the orders were not linked");
                DateTime settle = DateTime.UtcNow.AddSeconds(1);
                while (DateTime.UtcNow < settle)
                    Application.DoEvents();
                Assert.Equal(0, closeRequests);

                cache.ConnectionManager.CancelOrderList(new List<string> { order.PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return closeRequests == 1; }), "the screen did not ask to close");
                Assert.Contains("screen.modifyOrder.orderWasCanceledMessage", said);
                cache.ConnectionManager.CancelOrderList(orders.Orders.Select(o => o.PositionId).ToList(), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the other order stayed");
            }
            finally
            {
                answer.Dispose();
                CloseModifyScreens();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        /// <summary>A working buy limit at 0.5 with the stop loss at the price given (a stop limit with the limit price given), and its modify screen opened as the orders panel's Modify opens it.</summary>
        private ProtectiveOrder OpenModifyScreenOfAnOrderWithStopLoss(double stopLoss, double stopLimit = double.NaN)
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            DataCache2 cache = PositionTests.Connect(server.Address);
            PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
            Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
            App.Messages.OrderRequestMessage limit = Limit(cache, eurUsd, cache.AccountCache.FindUserByLogin("demo").Accounts[0], 0.5);
            limit.ExecutionStyle = new HistoryRequests2.OrderTriggerState { StopPrice = stopLoss, LimitPrice = stopLimit };
            cache.ConnectionManager.PlaceOrder(limit);
            Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1 && orders.Orders[0].HasSL), "the order with its stop loss is not working");
            Screens.ModifyOrderScreen.OpenModifyScreen(orders.Orders[0], 0, false, false, false, false);
            Application.DoEvents();
            return orders.Orders[0];
        }

        private static OrderEntry2.SlTpControl ModifyScreenSlTp()
        {
            System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            object panel = typeof(Screens.ModifyOrderScreen).GetField("modifyPanel", field).GetValue(Application.OpenForms.OfType<Screens.ModifyOrderScreen>().Single());
            return (OrderEntry2.SlTpControl)typeof(OrderEntry.AdvancedOrderEntry).GetField("_slTpPanel", field).GetValue(panel);
        }

        private static void Cancel(ProtectiveOrder order)
        {
            // An open modify screen of the order would say that it was cancelled.
            CloseModifyScreens();
            PositionOrderCache orders = (PositionOrderCache)order.DataCache.OpenOrdersCache;
            order.DataCache.ConnectionManager.CancelOrderList(new List<string> { order.PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
            Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the order stayed");
        }

        private static void CloseModifyScreens()
        {
            foreach (Form screen in Application.OpenForms.OfType<Screens.ModifyOrderScreen>().ToList())
                screen.Close();
            // A quick SL/TP's screen is never shown and stays on the main window's ticks: it is closed as its own
            // close does for a hidden screen, so that no finalizer disposes its controls off this thread.
            System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var ticks = (Delegate)typeof(Screens.MainFormBase).GetField("GuiTick1", field).GetValue(Screens.MainForm.Instance);
            foreach (Screens.ModifyOrderScreen screen in (ticks?.GetInvocationList() ?? new Delegate[0]).Select(d => d.Target).OfType<Screens.ModifyOrderScreen>().Distinct().ToList())
            {
                typeof(Screens.ModifyOrderScreen).GetMethod("OnFormClosing", field, null, new[] { typeof(object), typeof(FormClosingEventArgs) }, null).Invoke(screen, new object[] { screen, new FormClosingEventArgs(CloseReason.None, false) });
                screen.Dispose();
            }
        }

        /// <summary>A market buy of two lots with a stop loss at 0.5 and the take profit given.</summary>
        private static App.Messages.OrderRequestMessage Protected(DataCache2 cache, Trading.Orders.IInstrument instrument, Account account, double takeProfit)
        {
            var slTp = new HistoryRequests2.OrderTriggerState { StopPrice = 0.5, TrailingPrice = takeProfit };
            return cache.ConnectionManager.CreateOrderMessage(instrument, PositionTests.Buy, 2, double.NaN, double.NaN, 10008, 10031, account, instrument.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false, sltpHolder: slTp);
        }

        /// <summary>A day limit buy of one lot, as the order ticket makes it.</summary>
        private static App.Messages.OrderRequestMessage Limit(DataCache2 cache, Trading.Orders.IInstrument instrument, Account account, double price)
        {
            return cache.ConnectionManager.CreateOrderMessage(instrument, PositionTests.Buy, 1, price, double.NaN, 10008, 10030, account, instrument.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false);
        }
    }
}
