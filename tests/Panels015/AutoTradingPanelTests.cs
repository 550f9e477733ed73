using Charting;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class AutoTradingPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AutoTradingPanelTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The trading system list (tools menu, AUTOTRADINGPANEL) is the auto-trading panel the panel factory makes, and
        /// its rows follow the trade manager's strategies: a strategy attached to the manager gets a row and becomes the
        /// selected one, and loses its row when the manager removes it.
        /// </summary>
        [Fact]
        public void TradingSystemListFollowsTheTradeManagersStrategies()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var panel = (App.AutoTrading.AutoTradingPanel)new App.Panels.AccessControl(Core2.AppContext.AppSession()).CreatePanel("AUTOTRADINGPANEL");
            var strategy = new Indicators.CustomColumnFactory();
            try
            {
                Assert.Equal(0, panel.MainTable.Rows.Count);
                manager.ChangeStrategy(strategy, ItemAction.Add, ChangeType.All);
                Assert.Single(panel.MainTable.Rows);
                Assert.Same(strategy, ((App.Panels.AutoTradingItem)panel.MainTable.Rows[0].Item).Strategy);
                Assert.Same(strategy, panel.CurrentStrategy);

                manager.skipRemoveConfirm = true;
                manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                Assert.Empty(panel.MainTable.Rows);
            }
            finally
            {
                manager.skipRemoveConfirm = false;
                panel?.destroy();
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
