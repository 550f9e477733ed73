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
    /// <summary>The instruments info panel (Terminal menu) against the stand-in trading server.</summary>
    public class InstrumentDetailsPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public InstrumentDetailsPanelTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
        }

        /// <summary>
        /// An open panel is populated again at each session start (MainForm.ReinitializeModules, e.g. after a restart
        /// with the saved workspace): its fees group keeps its info tooltip, and the session start goes on.
        /// </summary>
        [Fact]
        public void PanelPopulatesAgainAtEachSessionStart()
        {
            App.Panels.InstrumentDetailsPanel2 panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new App.Panels.InstrumentDetailsPanel2(Charting.AppContext.Instance) { Size = new System.Drawing.Size(400, 600) };
                panel.SetPanelMode(null);
                panel.populate();
                panel.ReInitialize();
                panel.ReInitialize();
                Application.DoEvents();
                Assert.True(panel.PositionStore.ColumnSettingsByName.ContainsKey("InstrumentDetailsPanel.4.Fees"));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An instrument whose price limits are taken off the previous close (its limit kind) shows "None" for the side
        /// the server set no limit on (NaN), not a limit price of 0, beside the limit of the side that has one.
        /// </summary>
        [Fact]
        public void SideWithoutALimitShowsNone()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                eurUsd.InstrumentDayInfo.Update(new com.TalnoNor.Trading.message.InstrumentDayBarMessage { InstrumentBarType = eurUsd.HistoryType, PreviousClosePrice = 1.1, TodayClosePrice = 1.2 });
                eurUsd.Limits.LimitKind = InstrumentLimits.QuoteFeedState.Ready;
                eurUsd.Limits.UpperLimit = double.NaN;
                eurUsd.Limits.LowerLimit = 10;
                Assert.NotEqual(Localization2.Translate("InstrumentDetailsPanel.None"), eurUsd.Limits.FormatLowerLimit());
                Assert.Equal(Localization2.Translate("InstrumentDetailsPanel.None"), eurUsd.Limits.FormatUpperLimit());
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
