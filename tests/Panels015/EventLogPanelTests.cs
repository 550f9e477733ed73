using System;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class EventLogPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public EventLogPanelTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            com.TalnoNor.Trading.util.Utils.PrepareCulture();
            AdvancedForm.myDesignMode = false;
            // The control the program's account lists post to (the main window, made on the UI thread).
            if (Bindings2.ComboBoxHelper.UiThreadControl == null)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
        }

        /// <summary>
        /// The event log panel (Terminal menu, EVENTSPANEL) lists a market order's reports (its placing and its
        /// fill) as they arrive from the server.
        /// </summary>
        [Fact]
        public void EventLogListsTheReportsOfAnOrder()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                // As the panel factory makes it (PanelManager.CreateEventsPanel).
                panel = new Positions.EventLogPanel(Trading.Core.AppContext.TerminalContext());
                panel.SetPanelMode(null);
                panel.populate();
                int before = panel.QuickTable.Rows.Count;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableIdRouteId("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return panel.QuickTable.Rows.Count > before; }), "the order's reports are not listed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
