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
    /// <summary>The ladder view panel (Terminal menu, LadderViewPanel) against the stand-in trading server.</summary>
    public class LadderViewTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public LadderViewTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// With mouse trading switched on in the panel's toolbar, a left click in the ladder's buy column on a row below the
        /// market sends a buy limit order at that row's price through the panel's order entry, which comes back as a
        /// working order; a click on the close button at the right edge of the order's row cancels it.
        /// </summary>
        [Fact]
        public void LadderClickPlacesALimitOrderAndItsCloseButtonCancelsIt()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.LadderViewPanel panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            bool confirmCancel = com.TalnoNor.Trading.util.Utils.ConfirmOrderCanceling;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                com.TalnoNor.Trading.util.Utils.ConfirmOrderCanceling = false;
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.LadderViewPanel(Charting.AppContext.Instance) { Size = new Size(600, 1400) };
                panel.Show();
                panel.populate();
                ScalperElements.ScalperControl ladder = (ScalperElements.ScalperControl)typeof(App.Panels.ScalperPanelBase).GetField("ViewPanelContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                // The symbol the user picks in the panel's symbol box.
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.SymbolLinking_In(eurUsd.InstrumentDescription);
                panel.UpdateTotal();
                // The ladder's buy column once the account and the rows' prices are in.
                ScalperRenderers.MouseTradingRenderer buy = (ScalperRenderers.MouseTradingRenderer)typeof(ScalperElements.ScalperControl).GetField("buyMouseTraidingRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    // The rows around the market, laid out by the ladder itself at the symbol's first quote.
                    return buy.Account != null && buy.Bounds.Height > 100 && ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, buy.Bounds.Bottom - 30) > 1;
                }), "the ladder shows no prices");
                // The toolbar's mouse trading button.
                typeof(App.Panels.ScalperPanelBase).GetMethod("OnMouseTradingClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, System.EventArgs.Empty });
                MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
                // A row of the buy column well below the market (the ladder scrolled to it as the panel's mouse wheel
                // does), pressed with no event run between this check and the press, so the walk of the stand-in's
                // price does not reach the order during the test. Clear of the order buttons' block in the ladder's
                // bottom corner, which takes the clicks on it.
                ScalperRenderers.OrderPanelRenderer buttons = (ScalperRenderers.OrderPanelRenderer)typeof(ScalperElements.ScalperControl).GetField("newOrderRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                MouseEventArgs press = null;
                double row = 0;
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    row = System.Math.Round(eurUsd.GetLastValidQuote(10031).Bid - 0.002, 5);
                    int y = ladder.ScalperParam.GetPixelByPrice(buy.Bounds.Y, row) + 2;
                    press = new MouseEventArgs(MouseButtons.Left, 1, buy.Bounds.X + 20, y, 0);
                    if (y > buy.Bounds.Y + 30 && y < buy.Bounds.Bottom - 10 && !buttons.ContainsPoint(press.X, y) && ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, y) == row)
                        return true;
                    Scroll(ladder, buy, row);
                    return false;
                }), "the ladder shows no row below the market");
                down.Invoke(ladder, new object[] { press });
                click.Invoke(ladder, new object[] { press });
                up.Invoke(ladder, new object[] { press });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 1; }), "the click placed no order");
                Assert.Equal(10030, orders.Orders[0].OrderType);
                Assert.Equal(PositionTests.Buy, orders.Orders[0].Operation);
                Assert.Equal(row, orders.Orders[0].Price, 5);

                // The order's close button, shown while the pointer rests on the order's row (scrolled back to it
                // when the ladder has centred on the market again). The ladder lays out its order cells anew as the
                // order's updates come in: the pointer leaves the column and comes back until it rests on the cell
                // the ladder holds for the order now.
                MouseEventArgs close = null;
                MethodInfo move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
                System.Collections.IDictionary cells = (System.Collections.IDictionary)typeof(ScalperRenderers.MouseTradingRenderer).GetField("toolsCollection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(buy);
                FieldInfo hovered = typeof(ScalperRenderers.MouseTradingRenderer).GetField("hoverTool", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    double price = orders.Orders[0].Price;
                    close = new MouseEventArgs(MouseButtons.Left, 1, buy.Bounds.Right - 7, ladder.ScalperParam.GetPixelByPrice(buy.Bounds.Y, price) + 2, 0);
                    if (close.Y <= buy.Bounds.Y + 30 || close.Y >= buy.Bounds.Bottom - 10 || buttons.ContainsPoint(close.X, close.Y))
                    {
                        Scroll(ladder, buy, price);
                        return false;
                    }
                    move.Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.None, 0, close.X, buy.Bounds.Y - 5, 0) });
                    move.Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.None, 0, close.X, close.Y, 0) });
                    Scalper.BaseTradingTool cell = (Scalper.BaseTradingTool)hovered.GetValue(buy);
                    return cell != null && cell.State == Scalper.ToolState.Active_ButtonEnable && ReferenceEquals(cells[price], cell);
                }), "the order's row does not show");
                down.Invoke(ladder, new object[] { close });
                click.Invoke(ladder, new object[] { close });
                up.Invoke(ladder, new object[] { close });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 0; }), "the close button left the order working");
                // Cancelled, not filled.
                Assert.Empty(orders.Positions);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                com.TalnoNor.Trading.util.Utils.ConfirmOrderCanceling = confirmCancel;
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working buy limit below the market with a stop-limit stop loss shows in the ladder, with mouse trading on, a
        /// cell at the stop loss's limit price that has no order of its own; a click on that cell's close button is taken,
        /// and the stop loss stays, as its limit is not activated.
        /// </summary>
        [Fact]
        public void LadderStopLimitCellTakesAClickOnItsCloseButton()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.LadderViewPanel panel = null;
            DataCache2 cache = PositionTests.Connect(server.Address);
            PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
            try
            {
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.LadderViewPanel(Charting.AppContext.Instance) { Size = new Size(600, 1400) };
                panel.Show();
                panel.populate();
                ScalperElements.ScalperControl ladder = (ScalperElements.ScalperControl)typeof(App.Panels.ScalperPanelBase).GetField("ViewPanelContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.SymbolLinking_In(eurUsd.InstrumentDescription);
                panel.UpdateTotal();
                ScalperRenderers.MouseTradingRenderer buy = (ScalperRenderers.MouseTradingRenderer)typeof(ScalperElements.ScalperControl).GetField("buyMouseTraidingRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                ScalperRenderers.MouseTradingRenderer sell = (ScalperRenderers.MouseTradingRenderer)typeof(ScalperElements.ScalperControl).GetField("sellMouseTraidingRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return buy.Account != null && buy.Bounds.Height > 100; }), "the ladder shows no prices");
                typeof(App.Panels.ScalperPanelBase).GetMethod("OnMouseTradingClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, System.EventArgs.Empty });

                double bid = eurUsd.GetLastValidQuote(10031).Bid;
                App.Messages.OrderRequestMessage limit = cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, System.Math.Round(bid - 0.002, 5), double.NaN, 10008, 10030, cache.AccountCache.FindUserByLogin("demo").Accounts[0], eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, System.DateTime.MinValue, false, false);
                limit.ExecutionStyle = new HistoryRequests2.OrderTriggerState { StopPrice = System.Math.Round(bid - 0.003, 5), LimitPrice = System.Math.Round(bid - 0.0035, 5) };
                cache.ConnectionManager.PlaceOrder(limit);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 1 && orders.Orders[0].HasSL), "the order with its stop loss is not working");

                FieldInfo tools = typeof(ScalperRenderers.MouseTradingRenderer).GetField("toolsCollection", BindingFlags.NonPublic | BindingFlags.Instance);
                Scalper.StopLossOrderCell cell = null;
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    foreach (ScalperRenderers.MouseTradingRenderer column in new[] { buy, sell })
                        foreach (object tool in ((System.Collections.IDictionary)tools.GetValue(column)).Values)
                            if (tool is Scalper.StopLossOrderCell stop && stop.IsTeilOrder)
                                cell = stop;
                    return cell != null;
                }), "the ladder shows no cell at the stop loss's limit price");

                // The close button at the right edge of the cell.
                Assert.True(cell.ProcessButtonXClick(new Point(buy.Bounds.Width - 5, 5), buy.Bounds.Width, null));
                Assert.True(orders.Orders[0].HasSL);
            }
            finally
            {
                cache.ConnectionManager.CancelOrderList(orders.Orders.ConvertAll(o => o.PositionId), null, null, ActiveTradeManager.PlacedFrom.OTHER);
                PositionTests.WaitFor(() => orders.Orders.Count == 0);
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A ladder view whose settings were taken while no account was picked in it (its saved account is empty) is
        /// restored from them, as a workspace restores it.
        /// </summary>
        [Fact]
        public void LadderSavedWithNoAccountPickedIsRestored()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.LadderViewPanel panel = null;
            App.Panels.LadderViewPanel restored = null;
            try
            {
                PositionTests.Connect(server.Address);
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.LadderViewPanel(Charting.AppContext.Instance);
                System.Collections.ArrayList saved = panel.Properties;
                restored = new App.Panels.LadderViewPanel(Charting.AppContext.Instance);
                Assert.Null(Record.Exception(() => restored.callBack(saved)));
            }
            finally
            {
                restored?.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        // Scrolls the ladder's rows towards a price (as its mouse wheel does) and lays them out again.
        private static void Scroll(ScalperElements.ScalperControl ladder, ScalperRenderers.MouseTradingRenderer column, double price)
        {
            if (price < ladder.ScalperParam.GetPriceByPixel(column.Bounds.Y, column.Bounds.Y + column.Bounds.Height / 2))
                ladder.ScalperParam.ScrollDown(20);
            else
                ladder.ScalperParam.ScrollUp(20);
            ladder.ScalperParam.RebuildLevels();
        }
    }
}
