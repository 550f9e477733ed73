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
    /// <summary>The ladder view panel's auto-centre (its toolbar's auto-centre button, on by default) against the stand-in.</summary>
    public class LadderCentreTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public LadderCentreTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// After a click on the ladder and a turn of its mouse wheel that takes the market out of its rows, the next
        /// mouse move over the ladder centres it on the market again.
        /// </summary>
        [Fact]
        public void LadderCentresOnTheMarketAgainAfterAClickAndTheWheel()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.LadderViewPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.LadderViewPanel(Charting.AppContext.Instance) { Size = new Size(600, 900) };
                panel.Show();
                panel.populate();
                ScalperElements.ScalperControl ladder = (ScalperElements.ScalperControl)typeof(App.Panels.ScalperPanelBase).GetField("ViewPanelContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                panel.SymbolLinking_In(cache.Instruments.GetInstrumentByTradableRoute("1001", 1).InstrumentDescription);
                ScalperRenderers.MouseTradingRenderer buy = (ScalperRenderers.MouseTradingRenderer)typeof(ScalperElements.ScalperControl).GetField("buyMouseTraidingRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
                Scalper2.ScalperLadder rows = ladder.ScalperParam;
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return buy.Bounds.Height > 100 && rows.GetPriceByPixel(buy.Bounds.Y, buy.Bounds.Bottom - 30) > 1; }), "the ladder shows no prices");

                // A click in the price column, next to the buy column.
                MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, buy.Bounds.Right + 10, buy.Bounds.Y + 100, 0);
                foreach (string name in new[] { "OnMouseDown", "OnMouseClick", "OnMouseUp" })
                    typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ladder, new object[] { press });
                // The wheel turned 80 notches up, over the price column.
                typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ladder, new object[] { new MouseEventArgs(MouseButtons.None, 0, press.X, press.Y, 80 * SystemInformation.MouseWheelScrollDelta) });
                Assert.True(rows.ComputeBottomPrice() > rows.BestAsk, "the wheel left the market in the rows");

                MouseEventArgs move = new MouseEventArgs(MouseButtons.None, 0, press.X, press.Y + 20, 0);
                Assert.True(PositionTests.WaitFor(() =>
                {
                    typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ladder, new object[] { move });
                    // The main window's background tick.
                    Screens.MainForm.Instance.RaiseBackgrTick();
                    Application.DoEvents();
                    return rows.BestAsk < rows.CurrentPrice && rows.BestAsk > rows.ComputeBottomPrice();
                }), "the ladder did not centre on the market again");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The ladder view panel centred on the market (its spread collapsed, as it starts) builds the rows its view
        /// shows and no more: its bottom moves down only by the ticks of the spread it hides.
        /// </summary>
        [Fact]
        public void CentredLadderBuildsTheRowsOfItsView()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            App.Panels.LadderViewPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                _ = Screens.MainForm.Instance.Handle;
                panel = new App.Panels.LadderViewPanel(Charting.AppContext.Instance) { Size = new Size(600, 900) };
                panel.Show();
                panel.populate();
                ScalperElements.ScalperControl ladder = (ScalperElements.ScalperControl)typeof(App.Panels.ScalperPanelBase).GetField("ViewPanelContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                panel.SymbolLinking_In(cache.Instruments.GetInstrumentByTradableRoute("1001", 1).InstrumentDescription);
                Scalper2.ScalperLadder rows = ladder.ScalperParam;
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    return rows.CenterRowOffset > 10 && rows.BestBid > 0 && rows.BestAsk < rows.CurrentPrice && rows.BestBid > rows.ComputeBottomPrice() && rows.Levels.Count > 0;
                }), "the ladder does not show the market");
                Application.DoEvents();
                // The rows from the top down to the ask and from the bid down to the bottom, both ends counted.
                Assert.True(rows.Levels.Count <= rows.CenterRowOffset + 2, "the ladder builds " + rows.Levels.Count + " rows for a view of " + rows.CenterRowOffset);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
