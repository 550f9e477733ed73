using System;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderTypes;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;
using com.TalnoNor.Trading.cache;

namespace Tests.OrderEntry015
{
    public class MarketOrderSlTpTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public MarketOrderSlTpTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A market buy from the order entry with a stop loss below the market and a take profit above it: the entry's
        /// SL/TP rows measure the legs from the market (not from the order's price box, which a market order leaves at
        /// 0), so the rows take both prices and show the stop's risk for the entry's quantity, and the filled position
        /// gets its stop loss and take profit orders at them.
        /// </summary>
        [Fact]
        public void MarketOrderFromTheOrderEntryOpensItsPositionWithTheStopLossAndTakeProfit()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            App.Panels.AdvancedOrderEntryPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            DataCache2 cache = null;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                cache = PositionTests.Connect(server.Address);
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel = new App.Panels.AdvancedOrderEntryPanel(Charting.AppContext.Instance, null, false);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Enabled);
                panel.populate();
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                Application.DoEvents();
                entry.SetSymbol(eurUsd);
                entry.SelectOrderType(10031);
                Application.DoEvents();
                com.TalnoNor.Trading.message.Quote1Message quote = eurUsd.GetLastValidQuote(10031);
                Assert.NotNull(quote);
                double sl = Math.Round(quote.Bid - 0.005, 5);
                double tp = Math.Round(quote.Ask + 0.005, 5);
                System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                OrderEntry2.SlTpControl slTp = (OrderEntry2.SlTpControl)typeof(OrderEntry.AdvancedOrderEntry).GetField("_slTpPanel", field).GetValue(entry);
                slTp.ApplyHolder(new HistoryRequests2.OrderTriggerState { StopPrice = sl, TrailingPrice = tp });
                // Leaving the TP box keeps the typed price (it is not turned into a whole even number).
                ((AdvancedNumeric)typeof(OrderEntry2.SlTpControl).GetField("tpNumeric", field).GetValue(slTp)).IsFocused = false;
                // The entry's timer checks the inputs.
                entry.Tick();
                Application.DoEvents();
                Assert.True(slTp.IsSlCorrectValue, "the SL row refused a stop loss below the market");
                Assert.True(slTp.IsTpCorrectValue, "the TP row refused a take profit above the market");
                // The SL row's risk: the entry's quantity (0.01 lot, 1000 EUR) over the half cent to the stop, about 5 USD,
                // and that distance in percent of the price, about 0.5 %.
                string risk = ((Label)typeof(OrderEntry2.SlTpControl).GetField("slPriceRiskRiskLabel", field).GetValue(slTp)).Text;
                System.Text.RegularExpressions.Match figures = System.Text.RegularExpressions.Regex.Match(risk, @"^([\d.]+) USD \(([\d.]+) %\)$");
                Assert.True(figures.Success, risk);
                Assert.InRange(double.Parse(figures.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 4.5, 6.5);
                Assert.InRange(double.Parse(figures.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), 0.4, 0.6);
                entry.SubmitOrder();

                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1 && positions.Positions2[0].StopLossOrder != null && positions.Positions2[0].TakeProfitOrder != null),
                    "the position did not get its stop loss and take profit");
                Position2 position = positions.Positions2[0];
                Assert.Equal(sl, position.StopLossOrder.Price, 5);
                Assert.Equal(tp, position.TakeProfitOrder.Price, 5);

                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Sell, position.Amount, double.NaN, double.NaN, 10008, 10031, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0 && ((PositionOrderCache)cache.OpenOrdersCache).Orders.Count == 0), "the closed position's stop loss and take profit stayed");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                panel?.Dispose();
                WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
