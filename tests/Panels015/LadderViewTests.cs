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
                panel = new App.Panels.LadderViewPanel(Core2.AppContext.Instance) { Size = new Size(600, 1400) };
                panel.Show();
                panel.populate();
                ScalperElements.ScalperControl ladder = (ScalperElements.ScalperControl)typeof(App.Panels.ScalperPanelBase).GetField("ViewPanelContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                // The symbol the user picks in the panel's symbol box.
                panel.SymbolLinking_In(cache.Instruments.GetInstrumentByTradableIdRouteId("1001", 1).InstrumentDescription);
                panel.UpdateTotal();
                // The ladder's buy column once the account and the rows' prices are in.
                ScalperRenderers.MouseTradingRenderer buy = (ScalperRenderers.MouseTradingRenderer)typeof(ScalperElements.ScalperControl).GetField("buyMouseTraidingRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    if (buy.Account != null && buy.Bounds.Height > 100 && ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, buy.Bounds.Bottom - 30) > 1)
                        return true;
                    // The rows around the market as the ladder lays them out again on a new symbol.
                    ladder.ResetScalper();
                    return false;
                }), "the ladder shows no prices");
                // The ladder scrolled well below the market (as the panel's mouse wheel does), so the walk of the
                // stand-in's price does not reach the order during the test.
                ladder.ScalperParam.ScrollDown(600);
                // It stays there a second (a new account or symbol handed on centres the rows on the market again).
                double scrolled = ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, buy.Bounds.Bottom - 30);
                int still = 0;
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    double now = ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, buy.Bounds.Bottom - 30);
                    if (now == scrolled)
                        return ++still >= 10;
                    still = 0;
                    ladder.ScalperParam.ScrollDown(600);
                    scrolled = ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, buy.Bounds.Bottom - 30);
                    return false;
                }), "the ladder does not stay scrolled");

                // The toolbar's mouse trading button.
                typeof(App.Panels.ScalperPanelBase).GetMethod("OnMouseTradingClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, System.EventArgs.Empty });
                MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
                // The buy column's lowest row.
                MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, buy.Bounds.X + 20, buy.Bounds.Bottom - 30, 0);
                double row = ladder.ScalperParam.GetPriceByPixel(buy.Bounds.Y, press.Y);
                down.Invoke(ladder, new object[] { press });
                click.Invoke(ladder, new object[] { press });
                up.Invoke(ladder, new object[] { press });
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return orders.Orders.Count == 1; }), "the click placed no order");
                Assert.Equal(10030, orders.Orders[0].OrderType);
                Assert.Equal(PositionTests.Buy, orders.Orders[0].Operation);
                Assert.Equal(row, orders.Orders[0].Price, 5);

                // The order's close button, shown while the pointer rests on the order's row.
                MouseEventArgs close = new MouseEventArgs(MouseButtons.Left, 1, buy.Bounds.Right - 7, ladder.ScalperParam.GetPixelByPrice(buy.Bounds.Y, orders.Orders[0].Price) + 2, 0);
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.None, 0, close.X, close.Y, 0) });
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
    }
}
