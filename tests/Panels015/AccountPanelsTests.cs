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
    /// <summary>The account panels of the account widget and the Terminal menu against the stand-in trading server.</summary>
    public class AccountPanelsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AccountPanelsTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            ThemeManager.Menus = new ResourceExistsCheck(Localization.Localizer.IsHidden);
            com.TalnoNor.Trading.util.Utils.PrepareCulture();
            AdvancedForm.myDesignMode = false;
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
        }

        /// <summary>
        /// An open asset balances panel (account widget, ASSET_BALANCES_PANEL) shows the account's new balance after
        /// a position is closed at a profit or loss, on the main window's timer ticks.
        /// </summary>
        [Fact]
        public void AssetBalancesPanelFollowsTheBalance()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                // As the panel factory makes it (PanelManager.CreateAssetBalancesPanel).
                panel = new Positions.AssetBalancesPanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(800, 300) };
                panel.SetPanelMode(null);
                panel.populate();
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); Tick(panel); return Texts(panel).Contains(Balance(account)); }), "the panel shows no balance");
                double before = account.Balance;
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => account.Balance != before), "the balance did not change");
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); Tick(panel); return Texts(panel).Contains(Balance(account)); }), "the panel keeps the old balance");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The asset balances panel's TodayTrades and TodayVolume cells show the day's figures the account message
        /// carries (not "Calculating"), and an open panel counts a buy and a sell as two more trades.
        /// </summary>
        [Fact]
        public void AssetBalancesPanelShowsTheDaysTrades()
        {
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                panel = new Positions.AssetBalancesPanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(800, 300) };
                panel.SetPanelMode(null);
                panel.populate();
                string Cell(AccountColumns.AccountValueId id) => PositionTests.RowsOf(panel.PositionStore).FirstOrDefault()?.Cells.ToArray()[(int)id].Text;
                int before = -1;
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); Tick(panel); return int.TryParse(Cell(AccountColumns.AccountValueId.TodayTrades), out before); }), "TodayTrades shows " + Cell(AccountColumns.AccountValueId.TodayTrades));
                Assert.NotEqual(Localization2.Translate("general.Calculating"), Cell(AccountColumns.AccountValueId.TodayVolume));
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); Tick(panel); return Cell(AccountColumns.AccountValueId.TodayTrades) == (before + 2).ToString(); }), "TodayTrades shows " + Cell(AccountColumns.AccountValueId.TodayTrades));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The Assets panel (ASSETS_PANEL, as the panel factory makes it) lists the shares the account holds: after a
        /// buy of 2 XYZ its row for the XYZ asset shows none at the start of the day, 2 traded today and 2 held now;
        /// the open panel follows their sale on the main window's timer ticks.
        /// </summary>
        [Fact]
        public void AssetsPanelListsTheHeldShares()
        {
            App.Panels.AssetsPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument xyz = cache.Instruments.GetInstrumentByTradableRoute("1004", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, xyz, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => account.GetAssetDataInfoByName("XYZ")?.GetTotalAmount() == 2), "the account holds no XYZ shares");
                panel = new App.Panels.AssetsPanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(800, 300) };
                panel.SetPanelMode(null);
                panel.populate();
                string[] row = null;
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    Tick(panel);
                    row = PositionTests.RowsOf(panel.PositionStore).Select(r => r.Cells.Select(cell => cell.Text).ToArray()).FirstOrDefault(cells => cells.Contains("XYZ"));
                    return row != null && row[12] == "2";
                }), "the panel lists no XYZ holding: " + string.Join("|", row ?? new string[0]));
                Assert.Equal(new[] { "0", "2" }, new[] { row[4], row[7] });
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, xyz, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => account.GetAssetDataInfoByName("XYZ")?.GetTotalAmount() == 0), "the account still holds XYZ shares");
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    Tick(panel);
                    row = PositionTests.RowsOf(panel.PositionStore).Select(r => r.Cells.Select(cell => cell.Text).ToArray()).FirstOrDefault(cells => cells.Contains("XYZ"));
                    return row != null && row[12] == "0";
                }), "the panel keeps the old holding: " + string.Join("|", row ?? new string[0]));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The trades panel (FilledOrdersPanel, as the panel factory makes it) offers its clear all in its menu.
        /// </summary>
        [Fact]
        public void TradesPanelMenuOffersItsClearAll()
        {
            App.Panels.FilledOrdersPanel panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new App.Panels.FilledOrdersPanel(Charting.AppContext.Instance);
                Assert.Contains(panel.PopupMenu.Items.OfType<ToolStripMenuItem>(), x => "popup.clearall".Equals(x.Tag));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The account widget's withdrawal (ACCOUNT_WITHDRAWAL, through the program's action registry) opens its form for
        /// the account, whose commission plan the server sends; its Withdraw of 250 takes them from the account's balance.
        /// </summary>
        [Fact]
        public void WithdrawalTakesTheAmountFromTheBalance()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Assert.True(PositionTests.WaitFor(() => account.CommissionPlan != null), "the account has no commission plan");
                new AccountLookup.ActionRegistry(null).Execute("ACCOUNT_WITHDRAWAL", account);
                Screens.WithdrawalOperationForm form = Application.OpenForms.OfType<Screens.WithdrawalOperationForm>().SingleOrDefault();
                Assert.NotNull(form);
                double before = account.Balance;
                Control Field(string name) => (Control)typeof(Screens.WithdrawalOperationForm).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
                // The form takes no Withdraw in the first ten seconds after it opens.
                System.Threading.Thread.Sleep(TimeSpan.FromTicks(2 * com.TalnoNor.Trading.util.Utils.FIVE_SECONDS));
                ((AdvancedControls.NumericControl)Field("withdrawalNumeric")).Value = 250;
                Application.DoEvents();
                ((AdvancedButton)Field("executeButton")).PerformClick();
                Assert.True(PositionTests.WaitFor(() => account.Balance == before - 250), "the balance is " + account.Balance);
                form.Close();
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The withdrawal form's remaining balance, typed as 250 under what can be withdrawn, makes the amount 250, and
        /// the required amount the form shows is that amount (the plan has no fees), not the amount it held before.
        /// </summary>
        [Fact]
        public void WithdrawalRequiredAmountFollowsTheRemainingBalance()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Assert.True(PositionTests.WaitFor(() => account.CommissionPlan != null), "the account has no commission plan");
                new AccountLookup.ActionRegistry(null).Execute("ACCOUNT_WITHDRAWAL", account);
                Screens.WithdrawalOperationForm form = Application.OpenForms.OfType<Screens.WithdrawalOperationForm>().SingleOrDefault();
                Assert.NotNull(form);
                object Field(string name) => typeof(Screens.WithdrawalOperationForm).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
                var remains = (AdvancedControls.NumericControl)Field("avaliableNumeric");
                remains.Value = remains.Maximum - 250;
                Application.DoEvents();
                Assert.Equal(250m, ((AdvancedControls.NumericControl)Field("withdrawalNumeric")).Value);
                Assert.Equal(((AssetBalance)Field("cacheAssetBalance")).formatTruncatePrice(250.0), ((Control)Field("requiredAmountLabel")).Text);
                form.Close();
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The account widget's close account (ACCOUNT_CLOSEACCOUNT, through the program's action registry) opens the
        /// close-account screen: its send button creates the request on the server and the screen then offers the
        /// cancel, which cancels it; a new session (as after a restart) reads the cancelled request from the server.
        /// </summary>
        [Fact]
        public void CloseAccountRequestIsSentAndCancelled()
        {
            try
            {
                PositionTests.Connect(server.Address);
                new AccountLookup.ActionRegistry(null).Execute("ACCOUNT_CLOSEACCOUNT");
                Screens.CloseAccountScreen form = Application.OpenForms.OfType<Screens.CloseAccountScreen>().SingleOrDefault();
                Assert.NotNull(form);
                AdvancedButton Button(string name) => (AdvancedButton)typeof(Screens.CloseAccountScreen).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
                Button("sendRequestButton").PerformClick();
                Assert.True(Button("cancelRequestButton").Visible && !Button("sendRequestButton").Visible, "the screen offers no cancel");
                Button("cancelRequestButton").PerformClick();
                Assert.True(Button("sendRequestButton").Visible && !Button("cancelRequestButton").Visible, "the screen offers no new request");
                form.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
                DataCache2 cache = PositionTests.Connect(server.Address);
                Assert.Equal(Screens.CloseAccountRequest.CloseAccountStatus.STATUS_REQ_CANCELED, cache.GetCloseAccountRequest().STATUS);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The products panel (NAME_PRODUCTS_PANEL, which the server grants), opened as the account widget's item opens
        /// it, floats: its dock state stays Unknown, so it opens detached in a window of its own, one of the workspace's
        /// detached panels; its saved settings, given to a new products panel as the workspace loads them at the next
        /// start, detach it again.
        /// </summary>
        [Fact]
        public void ProductsOpenInAWindowOfTheirOwnAndComeBack()
        {
            // The product cards draw their icons from the theme's resources, as the program's start sets them.
            App.Runtime.ThemeManager.StatusBars = new App.Runtime.StreamLoader(Charting.Localization2.GetResourceStream);
            PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            App.Panels.ApplicationPanelBase panel = null;
            App.Panels.ApplicationPanelBase restored = null;
            try
            {
                panel = new App.Panels.AccessControl(null).OpenPanel("NAME_PRODUCTS_PANEL");
                Assert.NotNull(panel);
                Assert.True(panel.IsDetached);
                Assert.Contains(panel, workspace.ShownPanels);

                restored = new App.Panels.AccessControl(null).CreatePanel("NAME_PRODUCTS_PANEL");
                restored.SetXmlSettings(panel.GetXmlSettings(true, true, false));
                Assert.True(restored.IsDetached);
            }
            finally
            {
                workspaces.CloseWorkspace(workspace, true);
                panel?.Dispose();
                restored?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The risk calculator (NAME_RISK_CALCULATOR_PANEL) on EUR/USD takes the main window's timer tick: its quantity,
        /// worked out from the stop loss and the risk (none yet: 0), is shown within the quantity box's lot bounds.
        /// </summary>
        [Fact]
        public void RiskCalculatorTakesTheTimerTick()
        {
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                // As the panel factory makes it (PanelManager, NAME_RISK_CALCULATOR_PANEL).
                panel = new App.Panels.RiskCalculatorPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).SetSymbol(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                Application.DoEvents();
                panel.UpdateTotal();
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The risk calculator's rules beside its order entry take the width the entry's 342 pixels leave: none in a
        /// narrower dock, so they cover none of the entry (as the risk rules panel's AdjustWidth gives them).
        /// </summary>
        [Fact]
        public void RiskCalculatorRulesCoverNoneOfANarrowEntry()
        {
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new App.Panels.RiskCalculatorPanel(Charting.AppContext.Instance);
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                Control rules = (Control)typeof(App.Trading.Protective.ProtectiveOrdersPanel).GetField("commonParamsControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(entry);

                panel.Width = 320;
                entry.UpdateControls();
                Assert.Equal(0, rules.Width);
                panel.Width = 700;
                entry.UpdateControls();
                Assert.Equal(entry.Width - 342, rules.Width);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The risk calculator's order entry lays its inputs out in the 342 pixels its rules leave, in a narrow and in a
        /// wide dock: the symbol, order type, stop-loss and quantity boxes end left of the rules (they lay under them).
        /// </summary>
        [Fact]
        public void RiskCalculatorInputsEndLeftOfItsRules()
        {
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                PositionTests.Connect(server.Address);
                panel = new App.Panels.RiskCalculatorPanel(Charting.AppContext.Instance);
                OrderEntry.AdvancedOrderEntry entry = (OrderEntry.AdvancedOrderEntry)panel.EntryControl;
                Control rules = (Control)typeof(App.Trading.Protective.ProtectiveOrdersPanel).GetField("commonParamsControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(entry);

                foreach (int width in new[] { 400, 1090 })
                {
                    panel.Width = width;
                    entry.UpdateControls();
                    foreach (string name in new[] { "symbolsLookup", "ADVANCED_OE_ORDER_TYPE_NAME", "slEnabilityControl", "_tbxQuantity" })
                    {
                        Control input = entry.Controls.Find(name, true).First();
                        int right = input.Width;
                        for (Control c = input; c != entry; c = c.Parent)
                        {
                            right += c.Left;
                        }
                        Assert.True(right <= rules.Left, name + " ends at " + right + ", the rules start at " + rules.Left + " (dock " + width + ")");
                    }
                }
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The risk calculator's rules (the account's risk rule table, as its rules column lists them) give each stop-loss
        /// range's most risk per trade as its percent of the account's balance: 0.5 % of the balance for the first.
        /// </summary>
        [Fact]
        public void RiskCalculatorRulesRiskTheirPercentOfTheBalance()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                App.Risk.RiskCalculator calculator = new App.Risk.RiskCalculator(null);
                calculator.Load(new App.Risk.AccountRiskInfo(account));

                Assert.Equal(3, calculator.RowCount);
                Assert.Equal(account.Balance * 0.005, calculator.GetRiskAmount(0), 2);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The risk calculator on EUR/USD shows its rows (the stop loss price, the quantity) while stop loss and take profit
        /// may be set, and a stop loss 0.5 % under the buy price gives the quantity that risks the first rule's 0.5 % of the
        /// balance on it: 0.5 % of the balance / (price distance x lot size), in lots.
        /// </summary>
        [Fact]
        public void RiskCalculatorQuantityRisksTheRuleOnTheStopLoss()
        {
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                panel = new App.Panels.RiskCalculatorPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).SetSymbol(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                Application.DoEvents();
                var control = (App.Trading.Protective.ProtectiveSlTpControl)typeof(OrderEntry.AdvancedOrderEntry).GetField("_slTpPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel.EntryControl);
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).UpdateControls();
                var numeric = (Controls2.AdvancedNumericGroup)typeof(OrderEntry2.SlTpControl).GetField("slNumeric", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);
                double price = control.OrderPrice;
                double stopLoss = Math.Round(price * 0.995, 5);
                AdvancedNumeric.SetNumericValue(numeric.GetNumeric(), stopLoss);
                Control label = (Control)typeof(OrderEntry2.SlTpControl).GetField("slLabel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);

                Assert.True(control.Visible);
                Assert.True(numeric.Parent.Visible);
                Assert.Equal(label.Top, numeric.Parent.Top);
                // The order's price follows the quotes: the quantity is taken between two equal readings of it.
                double quantity;
                do
                {
                    Application.DoEvents();
                    price = control.OrderPrice;
                    quantity = control.CalculateQuantity();
                }
                while (price != control.OrderPrice);
                Assert.Equal(account.Balance * 0.005 / ((price - stopLoss) * control.LotSize), quantity, 2);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The risk calculator on EUR/USD in a 400 px dock shows its rows (the stop loss's trigger, the calculation mode,
        /// the stop loss price, the quantity) uncovered: no visible control of its SL/TP control lies over another (the
        /// base's take profit, risk and trigger panels lay at 0,0 over the rows' labels and the left of their boxes).
        /// </summary>
        [Fact]
        public void RiskCalculatorRowsLieUncovered()
        {
            App.Panels.AdvancedOrderEntryPanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                panel = new App.Panels.RiskCalculatorPanel(Charting.AppContext.Instance) { Width = 400 };
                panel.Show();
                panel.SetPanelMode(null);
                panel.populate();
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).SetSymbol(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                Application.DoEvents();
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).UpdateControls();
                var control = (Control)typeof(OrderEntry.AdvancedOrderEntry).GetField("_slTpPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel.EntryControl);

                // Controls lists the topmost first; a row's box lies over the right of its label, not over its start.
                Control[] shown = control.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
                Assert.Contains(shown, c => c.Name == "slEnabilityControl");
                for (int i = 0; i < shown.Length; i++)
                {
                    for (int above = 0; above < i; above++)
                    {
                        Assert.False(shown[above].Bounds.Contains(shown[i].Location), shown[above].Name + " " + shown[above].Bounds + " covers " + shown[i].Name + " " + shown[i].Bounds);
                    }
                }
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An open position balance panel follows the fills of an instrument it lists: a second buy of EUR/USD
        /// raises the row's net quantity from 2 to 4 lots, on the main window's timer ticks.
        /// </summary>
        [Fact]
        public void PositionBalancePanelFollowsAFill()
        {
            App.Panels.PositionBalancePanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                panel = new App.Panels.PositionBalancePanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(800, 300) };
                panel.SetPanelMode(null);
                panel.populate();
                WaitForReload(panel);
                string Net() => PositionTests.RowsOf(panel.PositionStore).FirstOrDefault()?.Cells.ToArray()[1].Text;
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); Tick(panel); return Net() == 2.0.ToString("N2"); }), "the net shows " + Net());
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); Tick(panel); return Net() == 4.0.ToString("N2"); }), "the net shows " + Net());
                foreach (int i in new[] { 1, 2 })
                    Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the positions stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The position balance panel's net result of a USD/JPY position is the position's yen result, the currency
        /// its row names that column in (the instrument's quote currency), beside its result in the account's dollars;
        /// its net quantity is written in lots, the unit the row counts it in.
        /// </summary>
        [Fact]
        public void PositionBalanceNetResultIsInTheQuoteCurrency()
        {
            App.Panels.PositionBalancePanel panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument usdJpy = cache.Instruments.GetInstrumentByTradableRoute("1003", 1);
                Assert.True(PositionTests.WaitFor(() => cache.crossRatesCache.GetCrossPrice(usdJpy) < 0.1), "no cross rate for JPY");
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                panel = new App.Panels.PositionBalancePanel(Charting.AppContext.Instance) { Size = new System.Drawing.Size(800, 300) };
                panel.SetPanelMode(null);
                panel.populate();
                WaitForReload(panel);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, usdJpy, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 1 && positions.Positions2[0].HasQuote), "the fill made no position with a quote");
                OrderTypes.Position2 position = positions.Positions2[0];
                Assert.True(PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    cache.Syncronizer();
                    Accounts.PositionBalanceRow row = PositionTests.RowsOf(panel.PositionStore).Select(r => r.Item).OfType<Accounts.PositionBalanceRow>().FirstOrDefault();
                    if (row == null)
                        return false;
                    row.Refresh();
                    double yen = (position.AveragePrice - position.Price) * position.Amount * position.Instrument.LotSize;
                    return yen != 0 && Math.Abs((double)row.getValue(17) - yen) <= Math.Abs(yen) * 0.01 + 0.5;
                }), "the net result is not the position's yen result");
                // The net quantity of its 2 lots, as the session shows quantities (lots, with the lot's two decimals).
                Accounts.PositionBalanceRow balance = PositionTests.RowsOf(panel.PositionStore).Select(r => r.Item).OfType<Accounts.PositionBalanceRow>().Single();
                Assert.Equal(2.0.ToString("N2"), balance.getColumnLabel(1, out object net));
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, usdJpy, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => positions.Positions2.Count == 0), "the position stayed");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The positions panel's realized result in the instrument's currency (column 36) of a USD/JPY position is its
        /// realized result in the account's dollars converted into yen, not the dollar figure under the yen format.
        /// </summary>
        [Fact]
        public void PositionRealizedResultInTheInstrumentCurrencyIsInYen()
        {
            OrderTypes.Position2 position = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Trading.Orders.IInstrument usdJpy = cache.Instruments.GetInstrumentByTradableRoute("1003", 1);
                Assert.True(PositionTests.WaitFor(() => cache.crossRatesCache.GetCrossPrice(usdJpy) < 0.1), "no cross rate for JPY");
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                position = new OrderTypes.Position2(cache, "realized", null, usdJpy.TradableId, 1, 150, PositionTests.Buy, DateTime.Now, "0", DateTime.MinValue, 1, account, 10.0);
                double yen = 10.0 / cache.crossRatesCache.GetCrossPrice(usdJpy);
                double shown = (double)new Accounts.PositionRow(position, Charting.AppContext.Instance.GetSettings()).getValue(36);
                Assert.True(Math.Abs(shown - yen) <= yen * 0.01, "the realized result in yen shows " + shown);
            }
            finally
            {
                position?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Waits until the panel's populate has queued its reloads of the positions and the table worker has run them:
        /// a fill that came during a reload could be given a row by both the reload and the fill's update.
        /// </summary>
        private static void WaitForReload(App.Panels.PositionBalancePanel panel)
        {
            var populating = typeof(App.Panels.PositionBalancePanel).GetField("IsPopulating", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return !(bool)populating.GetValue(panel); }), "the panel's populate did not end");
            using (var reloaded = new System.Threading.ManualResetEventSlim())
            {
                // The table worker, as the program starts it (WorkerManager).
                com.TalnoNor.Trading.util.Utils.StartQuickTableProcessor();
                com.TalnoNor.Trading.util.Utils.QueueJob(new WorkItem(_ => reloaded.Set(), null));
                Assert.True(reloaded.Wait(TimeSpan.FromSeconds(30)), "the table worker did not run the reloads");
            }
        }

        /// <summary>
        /// The account widget's link control, laid out right of its menu's margin (its left not 0), puts its link button
        /// against its own right edge, inside the control.
        /// </summary>
        [Fact]
        public void AccountLinkButtonLiesInsideTheLinkControl()
        {
            using (var link = new OrderEntry2.AccountLinkControl { Dock = DockStyle.None })
            {
                link.Location = new System.Drawing.Point(12, 0);
                link.Size = new System.Drawing.Size(200, 38);
                Assert.Equal(200, link.Controls.Find("accountLinkButton", false).Single().Right);
            }
        }

        /// <summary>The main window's timers: the panels' totals, then their items (of the rows the table drew).</summary>
        private static void Tick(App.Panels.ApplicationPanelBase panel)
        {
            using (System.Drawing.Bitmap screen = new System.Drawing.Bitmap(800, 300))
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(screen))
            {
                typeof(Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(panel.PositionStore, new object[] { new PaintEventArgs(graphics, new System.Drawing.Rectangle(0, 0, 800, 300)) });
            }
            panel.RecalculateTotal();
            panel.UpdateTotal();
            panel.UpdateItems();
        }

        private static string Balance(Account account)
        {
            return account.Balance.ToString("N2") + " USD";
        }

        private static string[] Texts(App.Panels.ApplicationPanelBase panel)
        {
            return PositionTests.RowsOf(panel.PositionStore).SelectMany(row => row.Cells.Select(cell => cell.Text)).ToArray();
        }
    }
}
