using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>The matrix panel (Terminal menu, NEW_MATRIXPANEL) against the stand-in trading server.</summary>
    public class MatrixTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public MatrixTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// With mouse trading switched on in the matrix's toolbar, a left click on a row of its ladder below the market
        /// sends a buy limit order at that row's price; a left click on the order in the orders column cancels it.
        /// </summary>
        [Fact]
        public void MatrixClickPlacesAndCancelsALimitOrder()
        {
            App.Panels.MatrixPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                panel = OpenMatrix(cache);
                Scalper.ScalperControl ladder = panel.scalperControl;
                // The position limit set in the matrix's settings (its Autocenter off, so the ladder stays where it is
                // scrolled), and its toolbar's mouse trading button.
                ladder.callBack(new System.Collections.ArrayList { new ChartStyles.PropertyItem("property.LimitPosition", "10", 3, null), new ChartStyles.PropertyItem("property.Autocenter", false, 4, null) });
                typeof(App.Panels.ScalperPanel).GetMethod("mouseTrading_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, System.EventArgs.Empty });

                // The ladder painted (onto a bitmap here) until it shows the market, then scrolled well below it.
                MethodInfo paint = typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance);
                System.Func<bool> drawn = () =>
                {
                    Application.DoEvents();
                    using (Bitmap buffer = new Bitmap(ladder.Width, ladder.Height))
                    using (Graphics graphics = Graphics.FromImage(buffer))
                        paint.Invoke(ladder, new object[] { new PaintEventArgs(graphics, new Rectangle(Point.Empty, ladder.Size)) });
                    return true;
                };
                Assert.True(PositionTests.WaitFor(() => drawn() && ladder.HitTest(ladder.Width / 3, ladder.Height / 2).Price > 1), "the ladder has no prices");
                ladder.ScrollDown(600);
                MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Point row = new Point(ladder.Width / 3, ladder.Height);
                while (ladder.HitTest(row.X, row.Y).Area != Scalper.HitTestArea.SLBarLeft)
                    row.Y--;
                row.Y -= 6;
                double price = ladder.HitTest(row.X, row.Y).Price;
                click.Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X, row.Y, 0) });
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the click placed no order");
                Assert.Equal(price, orders.Orders[0].Price, 5);

                Assert.True(PositionTests.WaitFor(() => drawn() && ladder.HitTest(ladder.Width - 3, row.Y).Area == Scalper.HitTestArea.Line), "the orders column takes no click");
                click.Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.Left, 1, ladder.Width - 3, row.Y, 0) });
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the click cancelled no order");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The matrix's Buy/Sell pane (the ladder's side panel) takes the ladder's symbol and account, and its buy market
        /// button sends a filled order; the quantity the pane sets on the ladder (0.01 lots) comes back from the saved settings.
        /// </summary>
        [Fact]
        public void MatrixPaneTradesTheLaddersSymbolAndAccount()
        {
            App.Panels.MatrixPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                panel = OpenMatrix(cache);
                var pane = (OrderEntry.NewStyleOrderEntryPanel2)typeof(Scalper.ScalperControl).GetField("tradeDetailsUc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel.scalperControl);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return pane.SelectedSymbol == panel.scalperControl.Instrument; }), "the pane has no symbol");
                Assert.Same(panel.scalperControl.TradingAccount, pane.SelectedAccount);
                typeof(OrderEntry.NewStyleOrderEntryPanel).GetMethod("OnBuyMarketClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pane, new object[] { null, System.EventArgs.Empty });
                Assert.True(PositionTests.WaitFor(() => cache.OpenOrdersCache.Positions.Count == 1), "the pane placed no order");

                var restored = new App.Panels.MatrixPanel(Charting.AppContext.Instance);
                restored.callBack(panel.Properties);
                Assert.Equal("0.01", ChartStyles.PropertyItem.Find(restored.Properties, "property.WorkingQty0").Value);
                restored.Dispose();
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// With the buy buttons above the sell buttons (the inverted order), the pane's cancel area spans its buttons
        /// from the top one (add bid) down to sell market.
        /// </summary>
        [Fact]
        public void CancelAreaSpansInvertedButtons()
        {
            App.Panels.MatrixPanel panel = null;
            bool reversed = com.TalnoNor.Trading.util.Utils.IsReversedButtonsOrder;
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            try
            {
                panel = OpenMatrix(PositionTests.Connect(server.Address));
                var pane = (OrderEntry.NewStyleOrderEntryPanel2)typeof(Scalper.ScalperControl).GetField("tradeDetailsUc", hidden).GetValue(panel.scalperControl);
                com.TalnoNor.Trading.util.Utils.IsReversedButtonsOrder = true;
                pane.PrepareOrderAction(null);

                Control cancel = (Control)typeof(OrderEntry.AdvancedOrderEntry).GetField("cancelPanel", hidden).GetValue(pane);
                Control addBid = (Control)typeof(OrderEntry.NewStyleOrderEntryPanel).GetField("addBidButton", hidden).GetValue(pane);
                Control sellMarket = (Control)typeof(OrderEntry.NewStyleOrderEntryPanel).GetField("sellMarketButton", hidden).GetValue(pane);
                Assert.True(addBid.Top < sellMarket.Top, "the order is not inverted");
                Assert.Equal(addBid.Top, cancel.Top);
                Assert.Equal(sellMarket.Bottom, cancel.Bottom);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsReversedButtonsOrder = reversed;
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The matrix on the EUR/USD ladder of the connected demo account, orders sent without confirmation.</summary>
        private static App.Panels.MatrixPanel OpenMatrix(DataCache2 cache)
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
            _ = Screens.MainForm.Instance.Handle;
            var panel = new App.Panels.MatrixPanel(Charting.AppContext.Instance) { Size = new Size(500, 1400) };
            panel.Show();
            _ = panel.Handle;
            panel.scalperControl.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
            // The account is handed on once the symbol is quoted.
            Assert.True(PositionTests.WaitFor(() => panel.scalperControl.Instrument.LastQuote != null), "the symbol has no quote");
            panel.populate();
            panel.UpdateTotal();
            return panel;
        }
    }
}
