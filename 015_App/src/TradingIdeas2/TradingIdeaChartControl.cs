/*
 * Builds the chart area of a trading-idea card: a toolbar with an account picker and a bar-period
 * combo, above a gray container holding a view-only ChartPanel. Setting Signal loads the chart
 * with the instrument of the signal's latest version and sets its drawing tool to Line. Choosing a
 * period sends that time frame to the chart. Choosing accounts gives the chart the first of them
 * and raises AccountSelected. The picker offers only manual-type accounts. ResizeLayout sizes the
 * parts to the control, and Dispose unhooks the two toolbar handlers before it frees the controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cash;
using TradingIdeaInfo = global::TradingIdeas.TradingSignal;
namespace TradingIdeas2
{
    [Controls2.ScreenName("TradingIdeaChartControl")]
    internal partial class TradingIdeaChartControl : Control, IDisposable, Resources.IThemeable, ILocalizable, CellBase
    {
        public String Guid
        {
            get { return this.guid; }
        }

        public TradingIdeaInfo Signal
        {
            get { return this.signal; }
            set
            {
                // Every assignment reloads the chart through UpdateChart, including a repeat of
                // the same signal and null.
                this.signal = value;
                this.UpdateChart();
            }
        }

        public com.TalnoNor.Trading.cache.Account Account
        {
            get
            {
                // Returns whatever account the chart holds, which UserLookup_OnAccountsSelected
                // sets.
                return this.chart != null ? this.chart.Account : null;
            }
        }

        private void UpdateChart()
        {
            // Does nothing until the chart exists. A null signal, or one with no latest version,
            // gives the chart a null instrument before populate runs.
            if (this.chart == null) return;
            this.chart.Instrument = this.signal?.GetLatestVersion()?.Instrument;
            this.chart.populate();
            // Runs after populate, so each signal change resets the chart's drawing tool to Line.
            this.chart.ChartView.CommandExecutor
            .ExecuteCommand(new Charting.ChartItemCommand(Charting.ChartPropertyKey.DrawingType),
            com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line);
        }

        public TradingIdeaChartControl(Charting.AppContext app)
        {
            // Each instance gets a new id, which the Guid property exposes.
            this.guid = GuidFactory.NewGuid();
            this.app = app;

            this.toolbar = new Positions.ButtonPanel();
            this.toolbar.Dock = DockStyle.Top;
            this.toolbar.Height = 29;
            this.toolbar.TabStop = false;
            this.toolbar.Padding = new Padding(0);
            this.toolbar.Spacing = 4;
            this.Controls.Add(this.toolbar);

            this.chartContainer = new Panel();
            // The top at 28 and the height of the control's height less 28 match ResizeLayout, so
            // the two must be kept in step.
            this.chartContainer.Location = new Point(0, 28);
            this.chartContainer.Size = new Size(this.Width, this.Height - 28);
            this.chartContainer.BackColor = Color.Gray;
            this.Controls.Add(this.chartContainer);

            this.UserLookup = new AccountLookup.AccountLookup2();
            this.UserLookup.ForceShow = true;
            this.UserLookup.SelectedItemsChanged += new Action<List<com.TalnoNor.Trading.cache.Account>>(this.UserLookup_OnAccountsSelected);
            this.toolbar.Buttons.Add(this.UserLookup);

            this.ComboPeriod = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.ComboPeriod.Size = new Size(90, 25);
            this.ComboPeriod.SelectedIndexChanged += new EventHandler(this.ComboPeriod_SelectedIndexChanged);
            this.ComboPeriod.ToolStripItemText = Charting.Localization2.Translate("chart.autoHideToolStripItem.dataPeriod");
            this.toolbar.Buttons.Add(this.ComboPeriod);

            this.chart = new ChartPanel();
            // At x = -1, and one pixel wider than the container once ResizeLayout runs, the
            // chart's left border pixel falls outside the container.
            this.chart.Location = new Point(-1, 1);
            this.chartContainer.Controls.Add(this.chart);

            bool betaVersionOn = BetaSettings.BetaMode.IsEnabled();

            // In beta mode every cached account is a candidate; otherwise
            // GetFilteredAccounts(false, true, false) narrows the list first.
            List<com.TalnoNor.Trading.cache.Account> accounts = betaVersionOn ? global::Charting.UserSession.Current.GetAccountCache().GetAccounts() : global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(false, true, false);
            com.TalnoNor.Trading.cache.Account firstAccount = com.TalnoNor.Trading.cache.Account.GetDefaultAccout();

            List<com.TalnoNor.Trading.cache.Account> manualTradeAccounts = new List<com.TalnoNor.Trading.cache.Account>();

            // A null list leaves manualTradeAccounts empty. Otherwise only accounts whose type is
            // manual are kept, whatever the source list.
            if (accounts != null)
            {
                foreach (com.TalnoNor.Trading.cache.Account account in accounts)
                {
                    if (account.AccountType == com.TalnoNor.Trading.cache.AccountType.manual)
                    {
                        manualTradeAccounts.Add(account);
                    }
                }
            }

            this.UserLookup.AddItems(manualTradeAccounts, true, firstAccount, true);
            // The picker is enabled only when there is more than one choice. In beta mode this is
            // judged by the cache's total account count. Otherwise it is judged by the picker's
            // own items, and only while the feature toggle does not limit the view to one chart.
            // Example: outside beta, with the toggle off and two items, ShowEnabled is true.
            if (betaVersionOn)
            {
                this.UserLookup.ShowEnabled = global::Charting.UserSession.Current.GetAccountCache().AccountCount > 1;
            }
            else
            {
                this.UserLookup.ShowEnabled = !FeatureToggles.ShowOnlyOneChart() && this.UserLookup.Items.Count > 1;
            }

            // The list must exist before SelectedIndex is set. Index 1 is five minutes, the second
            // of the nine entries PopulateDataIntervals adds.
            this.PopulateDataIntervals();
            this.ComboPeriod.SelectedIndex = 1;
            this.Localize();
            this.ThemeChanged();
        }

        private void ComboPeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The item's value is cast straight to TimeFrame, and every item PopulateDataIntervals
            // adds holds one.
            Parties.TimeFrame tfInfo = (Parties.TimeFrame)(this.ComboPeriod.SelectedItem as com.TalnoNor.Trading.util.Utils.ComboItem).value;
            this.chart.SetTimeFrame(tfInfo);
        }

        private void UserLookup_OnAccountsSelected(List<com.TalnoNor.Trading.cache.Account> accounts)
        {
            // One account drives the chart: GetFirstAccount picks it from the selection, and
            // AccountSelected subscribers receive the same account after the chart has it.
            com.TalnoNor.Trading.cache.Account account = com.TalnoNor.Trading.cache.Account.GetFirstAccount(accounts);
            this.chart.Account = account;

            if (this.AccountSelected != null)
            {
                this.AccountSelected(account);
            }
        }

        /// <summary>
        /// Populates the available data periods.
        /// </summary>
        private void PopulateDataIntervals()
        {
            // All periods are plain time bars (the chart's default bar kind) of the instrument's
            // default history type; the list runs from one minute to one month in increasing order.
            Parties.TimeFrame onemin = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Minute, 1), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame fivemin = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Minute, 5), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame fifteenmin = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Minute, 15), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame thirtymin = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Minute, 30), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame onehour = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Hour, 1), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame fourhour = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Hour, 4), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame oneday = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Day, 1), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame oneWeek = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Week, 1), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);
            Parties.TimeFrame oneMonth = new Parties.TimeFrame(Parties.TimeFrame.GetPeriodMinutes(TimePeriods.Month, 1), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), null, false);

            // Clearing first means a repeated call rebuilds the list instead of appending to it.
            // Each entry shows the time frame's ToString.
            this.ComboPeriod.Items.Clear();
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(onemin.ToString(), onemin));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(fivemin.ToString(), fivemin));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(fifteenmin.ToString(), fifteenmin));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(thirtymin.ToString(), thirtymin));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(onehour.ToString(), onehour));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(fourhour.ToString(), fourhour));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(oneday.ToString(), oneday));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(oneWeek.ToString(), oneWeek));
            this.ComboPeriod.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(oneMonth.ToString(), oneMonth));
        }

        public void ResizeLayout()
        {
            // The toolbar and the container span the full width, and the container leaves a
            // 28-pixel band at the top. Example: a 500 x 300 control gives a 500 x 272 container
            // and a 501 x 272 chart.
            this.toolbar.Width = this.chartContainer.Width = this.Width;
            this.chartContainer.Height = this.Height - 28;

            this.chart.Width = this.chartContainer.Width + 1;
            this.chart.Height = this.chartContainer.Height;
        }

        public new void Dispose()
        {
            // Handlers are removed before disposal, so later selection changes no longer reach the
            // chart. Removing with a new delegate works because delegates for the same method and
            // target compare equal.
            this.UserLookup.SelectedItemsChanged -= new Action<List<com.TalnoNor.Trading.cache.Account>>(this.UserLookup_OnAccountsSelected);
            this.UserLookup.Dispose();

            this.ComboPeriod.SelectedIndexChanged -= new EventHandler(this.ComboPeriod_SelectedIndexChanged);
            this.ComboPeriod.Dispose();

            this.chart?.Dispose();

            base.Dispose();
        }

        public void ThemeChanged()
        {
            if (this.toolbar != null)
            {
                // The toolbar takes the theme's window background, and each part restyles itself;
                // the null checks let this run before the parts exist.
                this.toolbar.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            }

            this.UserLookup?.ThemeChanged();
            this.chart?.ThemeChanged();
            this.ComboPeriod?.ThemeChanged();
        }

        public void Localize()
        {
            // The picker's tooltip and strip label come from translation keys, and then the chart
            // and the picker retranslate their own content.
            if (this.UserLookup != null)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this.UserLookup, Charting.Localization2.Translate("usersLookup.Tooltip.Text"), false, false);
                this.UserLookup.ToolStripItemText = Charting.Localization2.Translate("autoHideToolStripItem.accountLookUp");
            }

            this.chart?.Localize();
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.UserLookup, Charting.Localization2.Translate("chart.ChartPanel.accountLookup.ToolTip"), false, false);
            this.UserLookup.ToolStripItemText = Charting.Localization2.Translate("autoHideToolStripItem.accountLookUp");
            this.UserLookup?.Localize();
        }
    }
}
