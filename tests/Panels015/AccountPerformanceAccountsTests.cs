using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.Runtime;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.AccountPerfomanceControl;
using com.TalnoNor.Trading.util;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Transfers;
using Xunit;

namespace Tests.Panels015
{
    public class AccountPerformanceAccountsTests
    {
        public AccountPerformanceAccountsTests()
        {
            MarketPanelsTests.SetUpThemes();
            ThemeManager.Menus = new ResourceExistsCheck(Localization.Localizer.IsHidden);
            Utils.PrepareCulture();
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
        }

        /// <summary>
        /// The account performance panel (as the panel factory makes it) of a user with two accounts: its account list
        /// starts on its "All" entry, which the single-select list takes as its first account, and the panel shows that
        /// account's figures of the day (the opening deposit: start capital 0, final capital 100000, net P/L 0); for the
        /// other account, after a trade closed in it, it shows that account's final capital and the trade's result as net P/L.
        /// </summary>
        [Fact]
        public void PanelShowsTheFiguresOfItsAccount()
        {
            App.Panels.AccountPerformancePanel panel = null;
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                try
                {
                    DataCache2 cache = PositionTests.Connect(server.Address);
                    List<Account> accounts = cache.AccountCache.FindUserByLogin("demo").Accounts.OrderBy(x => x.AccountLogin).ToList();
                    panel = new App.Panels.AccountPerformancePanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(900, 600) };
                    panel.SetPanelMode(null);
                    App.Panels.BacktestContext figures = (App.Panels.BacktestContext)panel.CurrentPerformItems;
                    Reload(panel, panel.populate);
                    Assert.Same(accounts[0], panel.SelectedAccounts.Single());
                    Assert.Equal(new[] { 0, 100000d, 0 }, new[] { figures.StartPrice, figures.EndPrice, figures.Report.NetProfit[StatisticRowType.Total] });

                    Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                    int trades = cache.TradeCache.Items.Count;
                    Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, accounts[1])).Success);
                    Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == trades + 1), "the buy was not filled");
                    Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, accounts[1])).Success);
                    Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == trades + 2 && accounts[1].Balance != 100000), "the sell was not filled");
                    panel.SetAccounts(accounts[1].ToList());
                    Reload(panel, panel.populate);
                    Assert.Same(accounts[1], panel.SelectedAccounts.Single());
                    Assert.Equal(new[] { 0, accounts[1].Balance, accounts[1].Balance - 100000 }, new[] { figures.StartPrice, figures.EndPrice, Math.Round(figures.Report.NetProfit[StatisticRowType.Total], 2) });
                }
                finally
                {
                    panel?.Dispose();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// The panel's final capital is the account's balance after a withdrawal (as the withdrawal window sends it) and a
        /// transfer to the user's other account (as the transfer window sends it): both are the account's balance operations.
        /// </summary>
        [Fact]
        public void FinalCapitalFollowsWithdrawalsAndTransfers()
        {
            App.Panels.AccountPerformancePanel panel = null;
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                try
                {
                    DataCache2 cache = PositionTests.Connect(server.Address);
                    List<Account> accounts = cache.AccountCache.FindUserByLogin("demo").Accounts.OrderBy(x => x.AccountLogin).ToList();
                    Connection.ReserveWithdrawOperation withdrawal = new Connection.ReserveWithdrawOperation { OperationTypeId = 3, TransferAmount = -250, AccountId = accounts[0].AccountId, RequestId = Guid.NewGuid().ToString() };
                    cache.SendToVendor(withdrawal);
                    Assert.True(PositionTests.WaitFor(() => accounts[0].Balance == 99750), "the balance is " + accounts[0].Balance);
                    cache.GetTransferManager().PerformTransfer(accounts[0], accounts[1], -100, accounts[0].assetBalanceDefault.Asset);
                    Assert.True(PositionTests.WaitFor(() => accounts[0].Balance == 99650), "the balance is " + accounts[0].Balance);

                    panel = new App.Panels.AccountPerformancePanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(900, 600) };
                    panel.SetPanelMode(null);
                    App.Panels.BacktestContext figures = (App.Panels.BacktestContext)panel.CurrentPerformItems;
                    Reload(panel, panel.populate);
                    Assert.Same(accounts[0], panel.SelectedAccounts.Single());
                    Assert.Equal(99650, figures.EndPrice);
                }
                finally
                {
                    panel?.Dispose();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// The performance table's Drawdowns rows follow the rule of the panel's drawdown chart over an account's balance
        /// operations of a period after its opening deposit: a withdrawal of 250, a transfer of 300 in from the user's other
        /// account and a withdrawal of 100 (100,000 → 99,750 → 100,050 → 99,950) fall 250, then 100, still open at the end:
        /// maximal 250, average 175 and absolute (the first balance less the last) 50, as the chart's figures.
        /// </summary>
        [Fact]
        public void DrawdownRowsFollowTheDrawdownChart()
        {
            Form form = null;
            AccountPerformance.AccountPerformancePanel provider = null;
            using (StandInServer server = StandInServer.WithAccounts(2))
            {
                try
                {
                    DataCache2 cache = PositionTests.Connect(server.Address);
                    List<Account> accounts = cache.AccountCache.FindUserByLogin("demo").Accounts.OrderBy(x => x.AccountLogin).ToList();
                    Thread.Sleep(1000);
                    DateTime start = DateTime.Now;
                    cache.SendToVendor(new Connection.ReserveWithdrawOperation { OperationTypeId = 3, TransferAmount = -250, AccountId = accounts[0].AccountId, RequestId = Guid.NewGuid().ToString() });
                    Assert.True(PositionTests.WaitFor(() => accounts[0].Balance == 99750), "the balance is " + accounts[0].Balance);
                    cache.GetTransferManager().PerformTransfer(accounts[1], accounts[0], -300, accounts[1].assetBalanceDefault.Asset);
                    Assert.True(PositionTests.WaitFor(() => accounts[0].Balance == 100050), "the balance is " + accounts[0].Balance);
                    cache.SendToVendor(new Connection.ReserveWithdrawOperation { OperationTypeId = 3, TransferAmount = -100, AccountId = accounts[0].AccountId, RequestId = Guid.NewGuid().ToString() });
                    Assert.True(PositionTests.WaitFor(() => accounts[0].Balance == 99950), "the balance is " + accounts[0].Balance);

                    provider = new AccountPerformance.AccountPerformancePanel(new App.Panels.BacktestContext());
                    provider.Accounts = new List<Account> { accounts[0] };
                    ManualResetEventSlim loaded = new ManualResetEventSlim();
                    provider.ReloadDataFinished += loaded.Set;
                    Assert.True(provider.ReloadData(start, DateTime.Now.AddDays(1), false, true));
                    Assert.True(loaded.Wait(20000), "the reload did not end");
                    form = new Form { Size = new System.Drawing.Size(700, 450), StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(0, 0) };
                    AccountPerformanceUi.AccountPerformancePanel view = new AccountPerformanceUi.AccountPerformancePanel(Charting.AppContext.Instance, Charting.AppContext.Instance.GetSettings()) { Dock = DockStyle.Fill };
                    form.Controls.Add(view);
                    form.Show();
                    Application.DoEvents();
                    view.UpdateData2(provider);

                    List<AccountPerformanceUi.AccountPerformanceRow> table = Descendants(view).OfType<QuickTableControls.QuickTable>().Single().Rows
                        .Select(x => x.Item).OfType<AccountPerformanceUi.AccountPerformanceRow>().ToList();
                    double[] rows = new[] { AccountPerfomanceDataType.DrawdownsMaximal, AccountPerfomanceDataType.DrawdownsAverage, AccountPerfomanceDataType.DrawdownsAbsolute }
                        .Select(x => Math.Round(table.Single(y => y.DataType == x).Values2.MainValue, 2)).ToArray();
                    Assert.Equal(new[] { 250d, 175, 50 }, rows);
                    Assert.Equal(new[] { provider.samples[0], provider.samples[2], provider.samples[4] }.Select(x => Math.Round(x, 2)), rows);
                }
                finally
                {
                    form?.Close();
                    provider?.Dispose();
                    TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>Runs the step that reloads the panel's data (its period selector's reload) and waits for the reload's end.</summary>
        private static void Reload(App.Panels.AccountPerformancePanel panel, Action step)
        {
            ManualResetEventSlim loaded = new ManualResetEventSlim();
            AdvancedControls.RefreshHandler done = loaded.Set;
            AccountPerformance.AccountPerformancePanel provider = (AccountPerformance.AccountPerformancePanel)typeof(App.Panels.AccountPerformancePanel)
                .GetField("accountsData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
            provider.ReloadDataFinished += done;
            try
            {
                step();
                Assert.True(loaded.Wait(20000), "the reload did not end");
            }
            finally
            {
                provider.ReloadDataFinished -= done;
            }
        }
    }
}
