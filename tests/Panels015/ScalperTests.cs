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
    /// <summary>The scalper panel (Terminal menu, SCALPERPANEL) against the stand-in trading server.</summary>
    public class ScalperTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ScalperTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A shown scalper given EUR/USD draws its ladder (the price rows around the market) into its back buffer
        /// and is repainted, and its paint copies the rows onto the screen.
        /// </summary>
        [Fact]
        public void ScalperLadderShowsThePriceRowsOfItsSymbol()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.ScalperPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                // The scalper follows the main window's background tick.
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.ScalperPanel(Charting.AppContext.Instance) { Size = new Size(500, 700) };
                panel.Show();
                Scalper.ScalperControl ladder = (Scalper.ScalperControl)typeof(App.Panels.ScalperPanel).GetField("scalperControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                // The symbol the user picks in the panel's symbol box.
                ladder.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);

                // The ladder's host draws it into the back buffer and has it repainted, then runs AfterRefresh.
                Core2.ChartPanelHost host = (Core2.ChartPanelHost)typeof(Scalper.ScalperControl).GetField("panelHost", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                bool shown = false;
                AdvancedControls.RefreshHandler look = null;
                look = () => { if (TextPixels(ladder) > 1000) shown = true; else host.AfterRefresh = look; };
                host.AfterRefresh = look;

                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return shown; }), "the ladder shows no rows");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// With mouse trading switched on in the scalper's toolbar, a left click on a row of its ladder scrolled
        /// below the market sends a buy limit order at that row's price, which comes back as a working order; a left click in
        /// the orders column at that row cancels it.
        /// </summary>
        [Fact]
        public void ScalperClickPlacesAndCancelsALimitOrder()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.ScalperPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.ScalperPanel(Charting.AppContext.Instance) { Size = new Size(500, 1400) };
                panel.Show();
                Scalper.ScalperControl ladder = (Scalper.ScalperControl)typeof(App.Panels.ScalperPanel).GetField("scalperControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                ladder.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return TextPixels(ladder) > 1000; }), "the ladder shows no rows");
                panel.populate();
                // The panels' timer tick.
                panel.UpdateTotal();
                // The position limit set in the scalper's settings, and its Autocenter switched off so the ladder stays where it is scrolled.
                ladder.callBack(new System.Collections.ArrayList { new ChartStyles.PropertyItem("property.LimitPosition", "10", 3, null), new ChartStyles.PropertyItem("property.Autocenter", false, 4, null) });
                // The toolbar's mouse trading button.
                typeof(App.Panels.ScalperPanel).GetMethod("mouseTrading_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, System.EventArgs.Empty });

                // The ladder scrolled well below the market (as the panel's mouse wheel does), so the walk of
                // the stand-in's price does not reach the order during the test.
                ladder.ScrollDown(600);
                MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                // The lowest row of the ladder, well below the market.
                Point row = new Point(ladder.Width / 3, ladder.Height);
                while (ladder.HitTest(row.X, row.Y).Area != Scalper.HitTestArea.SLBarLeft)
                    row.Y--;
                row.Y -= 6;
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return ladder.HitTest(row.X, row.Y).Price > 1; }), "the ladder has no prices");
                double price = ladder.HitTest(row.X, row.Y).Price;
                click.Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X, row.Y, 0) });
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1), "the click placed no order");
                Assert.Equal(10030, orders.Orders[0].OrderType);
                Assert.Equal(PositionTests.Buy, orders.Orders[0].Operation);
                Assert.Equal(price, orders.Orders[0].Price, 5);

                // The order shows in the ladder's orders column (drawn as the ladder's host draws it), which then takes clicks.
                MethodInfo draw = typeof(Scalper.ScalperControl).GetMethod("PaintContent", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    using (Bitmap buffer = new Bitmap(ladder.Width, ladder.Height))
                    using (Graphics graphics = Graphics.FromImage(buffer))
                        draw.Invoke(ladder, new object[] { graphics });
                    return ladder.HitTest(ladder.Width - 3, row.Y).Area == Scalper.HitTestArea.Line;
                }), "the orders column takes no click: " + ladder.HitTest(ladder.Width - 3, row.Y).Area + " at " + ladder.HitTest(row.X, row.Y).Price + " for the order at " + price + ", orders " + orders.Orders.Count);
                click.Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.Left, 1, ladder.Width - 3, row.Y, 0) });
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the click cancelled no order");
                Assert.Empty(orders.Positions2);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A shown scalper given EUR/USD moves its best bid with the market's quotes, and a scalper restored from its
        /// saved settings (as a workspace restores it) shows the market again and follows it.
        /// </summary>
        [Fact]
        public void ScalperBidFollowsTheMarketAlsoWhenRestored()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.ScalperPanel panel = null;
            App.Panels.ScalperPanel restored = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.ScalperPanel(Charting.AppContext.Instance) { Size = new Size(500, 700) };
                panel.Show();
                Scalper.ScalperControl ladder = (Scalper.ScalperControl)typeof(App.Panels.ScalperPanel).GetField("scalperControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                ladder.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.populate();
                AssertBidMoves(ladder);

                restored = new App.Panels.ScalperPanel(Charting.AppContext.Instance) { Size = new Size(500, 700) };
                restored.callBack(panel.Properties);
                restored.Show();
                restored.populate();
                AssertBidMoves((Scalper.ScalperControl)typeof(App.Panels.ScalperPanel).GetField("scalperControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(restored));
            }
            finally
            {
                restored?.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A shown scalper given EUR/USD and scrolled far below the market (as its mouse wheel scrolls it) brings the market
        /// back onto its rows on its next paints while its Autocenter setting is on, as a scalper restored with the workspace does.
        /// </summary>
        [Fact]
        public void ScalperLadderCentresTheMarketWhileAutocenterIsOn()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.ScalperPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.ScalperPanel(Charting.AppContext.Instance) { Size = new Size(330, 450) };
                panel.Show();
                Scalper.ScalperControl ladder = (Scalper.ScalperControl)typeof(App.Panels.ScalperPanel).GetField("scalperControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                ladder.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return TextPixels(ladder) > 1000; }), "the ladder shows no rows");
                ladder.ScrollDown(600);

                // The ladder drawn as its host draws it, until the best bid is on its rows.
                MethodInfo draw = typeof(Scalper.ScalperControl).GetMethod("PaintContent", BindingFlags.NonPublic | BindingFlags.Instance);
                PriceLadder.PriceLevelCalculator scale = (PriceLadder.PriceLevelCalculator)typeof(Scalper.ScalperControl).GetField("scaleSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                FieldInfo bestBid = typeof(Scalper.ScalperControl).GetField("bestBid", BindingFlags.NonPublic | BindingFlags.Instance);
                Rectangle rows = (Rectangle)typeof(Scalper.ScalperControl).GetField("ladderRect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                double bid = 0;
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    using (Bitmap buffer = new Bitmap(ladder.Width, ladder.Height))
                    using (Graphics graphics = Graphics.FromImage(buffer))
                        draw.Invoke(ladder, new object[] { graphics });
                    bid = (double)bestBid.GetValue(ladder);
                    return bid <= scale.BasePrice && bid >= scale.PriceAtHeight(rows.Height, bid, bid);
                }), "the bid " + bid + " stays off the rows " + scale.BasePrice + " to " + scale.PriceAtHeight(rows.Height, bid, bid));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Two working buy stop-limit orders of one ladder level (stop 1.5, limit 1.501, well above the market), moved
        /// together to a stop of 1.6 as the scalper's drag of that level sends them, both work on with the stop at 1.6 and
        /// the limit 0.001 above it.
        /// </summary>
        [Fact]
        public void ScalperMovesBothStopLimitOrdersOfALevelToTheDroppedPrice()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
            try
            {
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                var account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                for (int i = 0; i < 2; i++)
                    cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 1.501, 1.5, 10008, 10033, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, System.DateTime.MinValue, false, false));
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 2), "the stop-limit orders are not working");

                Scalper.ScalperControl.RunModifyOrdersAsync(new object[] { new System.Collections.Generic.List<OrderTypes.ProtectiveOrder>(orders.Orders), 1.6 }).Wait();

                Assert.True(PositionTests.WaitFor(() => orders.Orders.TrueForAll(o => System.Math.Abs(o.GetStopPrice() - 1.6) < 1e-6 && System.Math.Abs(o.GetPrice() - 1.601) < 1e-6)),
                    "the orders work at " + string.Join(", ", orders.Orders.ConvertAll(o => o.GetStopPrice() + " / " + o.GetPrice())));
            }
            finally
            {
                cache.ConnectionManager.CancelOrderList(orders.Orders.ConvertAll(o => o.PositionId), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                PositionTests.WaitFor(() => orders.Orders.Count == 0);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The ladder's best bid (as its rows are built) is set and then changes with the stand-in's quotes.</summary>
        private static void AssertBidMoves(Scalper.ScalperControl ladder)
        {
            FieldInfo bestBid = typeof(Scalper.ScalperControl).GetField("bestBid", BindingFlags.NonPublic | BindingFlags.Instance);
            double first = 0;
            Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return (first = (double)bestBid.GetValue(ladder)) > 0; }),
                "the ladder shows no bid: instrument " + (ladder.Instrument == null ? "none" : ladder.Instrument.LastQuote == null ? "without a quote" : "quoted") + ", account " + ladder.TradingAccount);
            Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return (double)bestBid.GetValue(ladder) != first; }), "the ladder's bid stays at " + first);
        }

        /// <summary>The pixels of the ladder's paint (onto a bitmap) that stand out of its background.</summary>
        private static int TextPixels(Control ladder)
        {
            using (Bitmap screen = new Bitmap(ladder.Width, ladder.Height))
            {
                using (Graphics graphics = Graphics.FromImage(screen))
                {
                    typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(ladder, new object[] { new PaintEventArgs(graphics, new Rectangle(Point.Empty, ladder.Size)) });
                }
                Color background = screen.GetPixel(ladder.Width / 2, ladder.Height / 2);
                int count = 0;
                for (int x = 0; x < screen.Width; x++)
                    for (int y = 0; y < screen.Height; y++)
                        if (System.Math.Abs(screen.GetPixel(x, y).GetBrightness() - background.GetBrightness()) > 0.3f)
                            count++;
                return count;
            }
        }
    }
}
