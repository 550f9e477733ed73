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
    /// <summary>The scalper's ladder around the market, where its price scale leaves out the prices between the bid and the ask.</summary>
    public class ScalperSpreadTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ScalperSpreadTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A shown scalper given EUR/USD draws the best bid's row right under the best ask's row, and a click on
        /// that row is priced at the bid.
        /// </summary>
        [Fact]
        public void ScalperRowUnderTheAskIsTheBid()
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
                panel = new App.Panels.ScalperPanel(Charting.AppContext.Instance) { Size = new Size(500, 700) };
                panel.Show();
                Scalper.ScalperControl ladder = (Scalper.ScalperControl)typeof(App.Panels.ScalperPanel).GetField("scalperControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                ladder.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                PriceLadder.PriceLevelCalculator scale = (PriceLadder.PriceLevelCalculator)Field(ladder, "scaleSettings");

                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    Rectangle rect = (Rectangle)Field(ladder, "ladderRect");
                    double bid = (double)Field(ladder, "bestBid");
                    double ask = (double)Field(ladder, "bestAsk");
                    if (bid == 0 || ask <= bid)
                        return false;
                    int askY = scale.PixelForPrice(ask, rect.Y, rect.Height, bid, ask);
                    int bidY = scale.PixelForPrice(bid, rect.Y, rect.Height, bid, ask);
                    return bidY == askY + scale.PixelsPerTick && System.Math.Abs(ladder.HitTest(rect.X + 5, bidY + 1).Price - bid) < scale.TickSize / 2;
                }), "the bid's row is not under the ask's");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static object Field(Scalper.ScalperControl ladder, string name)
        {
            return typeof(Scalper.ScalperControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ladder);
        }
    }
}
