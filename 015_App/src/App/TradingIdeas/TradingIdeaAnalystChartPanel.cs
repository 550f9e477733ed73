/*
 * Three embedded controls for a trading idea view. The analyst chart panel captures its own
 * on-screen chart area, without the bottom button strip, into a temporary JPEG. It raises
 * SnapshotSaved with the file path and then closes. The chart control stacks a toolbar, which
 * holds a trading-account lookup and a period combo, over a host panel that contains a
 * stripped-down ChartPanel. Both toolbar controls push their selections into that chart, and
 * setting IdeaSignal loads the signal's instrument. The comment control wraps a CommentEditor and
 * resizes itself whenever the editor reports a new state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountLookup;
using AppSettings;
using CoreTypes;
using Localization;
using ModelBinding;
using OrderEntry;
using Orders2;
using Panels;
using Theming;
using TradingIdeaData;
using WidgetKit;

namespace App.TradingIdeas
{
    [ControlName("TradingIdeaAnalystChartPanel")]
    partial class AnalystChartPanel : AdvancedChartPanel2
    {
        public AnalystChartPanel()
            : base(app: AppContext2.AppContext.CurrentUser(),
                   isMainChart: false,
                   chartMode: ChartMode.Standard)
        {
            // The bottom strip is 39 pixels high and holds only the snapshot button. The click
            // handler subtracts its height from the capture rectangle so the button never appears
            // in the image.
            bottomPanel = new Panel();
            bottomPanel.Dock = DockStyle.Bottom;
            bottomPanel.Height = 39;
            this.Controls.Add(bottomPanel);
            snapshotButton = new AdvancedButton();
            snapshotButton.AdvancedButtonStyle = AdvancedButtonStyle.Circular;
            snapshotButton.Click += snapshotButton_Click;
            snapshotButton.Width = 160;
            snapshotButton.Height = 25;
            // The button is right-aligned with a 15 pixel right margin, 10 pixels below the top of
            // the strip. With a Width of 600 its X is 600 - 160 - 15 = 425. OnResize repeats this
            // calculation because the width at construction time need not be the final width.
            snapshotButton.Location = new Point(Width - snapshotButton.Width - 15, 10);
            snapshotButton.Text = "Take snapshot";
            bottomPanel.Controls.Add(snapshotButton);
            OrderEntryVisible = false;
            // Both calls come after snapshotButton is assigned, so their null checks pass. The
            // button therefore gets its theme font, and its literal text is replaced by the
            // localized term.
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Builds the screen rectangle to capture, starting at the panel's top-left corner in
        /// screen coordinates. Its height is the panel height minus the bottom strip, so a 500
        /// pixel panel gives 500 - 39 = 461 rows.
        /// </summary>
        void snapshotButton_Click(object sender, EventArgs e)
        {
            Point pointToScreen = this.PointToScreen(Point.Empty);
            int context = this.Height - bottomPanel.Height;

            // When detached, the capture starts 20 pixels lower and is 20 pixels shorter. This
            // keeps the bottom edge on the strip boundary, so 461 rows become 441.
            if (IsDetached)
            {
                int margin = 20;
                pointToScreen = new Point(pointToScreen.X, pointToScreen.Y + margin);
                context = context - margin;
            }

            int width = this.Width - 2;

            // Uses a random name in the temp directory with a .jpg extension. The callback chooses
            // the image format from the extension, so this path always leads to the JPEG branch.
            string tempPath = Path.GetTempPath();
            string temporaryName = Path.ChangeExtension(Path.GetRandomFileName(), "jpg");
            string temporary = Path.Combine(tempPath, temporaryName);

            // The exporter hands the captured image and this same path to TakeSnapshotCallback,
            // which saves the file and notifies listeners.
            ImageExporter.RenderToImage(TakeSnapshotCallback, new Rectangle(pointToScreen.X, pointToScreen.Y, width, context), Size.Empty, temporary);
        }

        /// <summary>
        /// A null image returns without saving, without raising SnapshotSaved and without closing
        /// the panel.
        /// </summary>
        void TakeSnapshotCallback(Image im, string path)
        {
            if (im == null) return;

            Bitmap image = null;
            try
            {
                String fileName = Path.GetFileName(path);
                // Saves a new Bitmap built from the image it receives. That copy is disposed in
                // the finally block, and the image passed in is left untouched.
                image = new Bitmap(im);

                // The extension match is case-sensitive. Any other extension, including ".JPG",
                // falls through to the default branch and is also saved as JPEG.
                switch (Path.GetExtension(fileName))
                {
                    case ".jpg":
                        image.Save(path, ImageFormat.Jpeg);
                        break;
                    case ".bmp":
                        image.Save(path, ImageFormat.Bmp);
                        break;
                    case ".png":
                        image.Save(path, ImageFormat.Png);
                        break;
                    default:
                        image.Save(path, ImageFormat.Jpeg);
                        break;
                }

                // Listeners are notified and the panel closes only after Save succeeds. If Save
                // throws, the localized error box is shown instead and the panel stays open.
                SnapshotSaved?.Invoke(path);
                Close();
            }
            catch (Exception)
            {
                AdvancedMessageBox.ShowError(Localizer.ResolveTerm("file_store_error"), null);
            }
            finally
            {
                image?.Dispose();
            }
        }

        /// <summary>
        /// Keeps the snapshot button anchored to the right edge as the panel width changes. The
        /// null check covers resizes that happen before the constructor has created the button.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (snapshotButton != null)
            {
                snapshotButton.Location = new Point(Width - snapshotButton.Width - 15, 10);
            }
        }

        /// <summary>
        /// Extends the base list of forbidden toolbar buttons with the mouse-trade, order-entry and
        /// template-list buttons, so this chart offers no trading or template actions.
        /// </summary>
        protected override List<AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                var list = base.ForbiddenButtons;
                list.AddRange(new List<AdvancedChartToolbarButtonsType>(){
                AdvancedChartToolbarButtonsType.mouseTrade,
                AdvancedChartToolbarButtonsType.oe,
                AdvancedChartToolbarButtonsType.templateList
            });
                return list;
            }
        }

        /// <summary>
        /// Applies the theme font to the button first and then lets the base class restyle the rest
        /// of the chart.
        /// </summary>
        public override void ThemeChanged()
        {
            if (snapshotButton != null)
            {
                snapshotButton.Font = ThemeManager.Current2().ThemePalette.Font_13px_regular;
            }
            base.ThemeChanged();
        }

        /// <summary>
        /// The base class localizes first, then the button text is set from the snapshot term.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (snapshotButton != null)
            {
                snapshotButton.Text = Localizer.ResolveTerm("panel.tradingIdeasV2.AnalystOE.TakeSnapShot");
            }
        }
    }

    [ControlName("TradingIdeaChartControl")]
    partial class ChartControl : Control, IDisposable, HasGuid, NewImageCreatedEvent, IContentControl
    {
        public string Guid => guidValue;

        /// <summary>
        /// Assigning a signal immediately reloads the embedded chart for that signal's instrument.
        /// </summary>
        public TradingIdeaSignal IdeaSignal
        {
            get { return signalValue; }
            set
            {
                signalValue = value;
                ShowSignalInstrument();
            }
        }

        void ShowSignalInstrument()
        {
            // The setter can run before the chart exists; in that case nothing is loaded.
            if (chartPanel == null) return;

            // A null signal or null instrument info leaves the ticker null, and populate still
            // runs. Afterwards the cursor drawing tool is selected, so the chart opens in plain
            // pointer mode.
            chartPanel.ticker = signalValue?.instrumentInfo()?.InstrumentDescription;
            chartPanel.populate();

            ((ICommandExecutor<ChartCommandType>)chartPanel.chartView.CommandHandler).ExecuteCommand(new ChartCommand(ChartCommandType.drawing_selected), AdvancedChartDrawingType.Cursor);
        }

        /// <summary>
        /// Order matters here. The chart panel is created before the period combo's index is set,
        /// because setting that index fires a handler that calls chartPanel.ApplyTimeFrame.
        /// </summary>
        public ChartControl(AppContext2.AppContext app)
        {
            guidValue = IDGenerator.NewId();
            application = app;
            this.Padding = new Padding(4, 0, 4, 4);

            toolbar = new AutoHideToolstrip();
            toolbar.Dock = DockStyle.Top;
            toolbar.Height = 28;
            toolbar.TabStop = false;
            toolbar.Padding = new Padding(2, 1, 5, 0);
            toolbar.ImageSize = 8;
            this.Controls.Add(toolbar);

            chartHost = new Panel();
            // The host starts 25 pixels down and is 28 pixels shorter than the control.
            // LayoutChildren later resizes it but does not move it.
            chartHost.Location = new Point(0, 25);
            chartHost.Size = new Size(Width, Height - 28);
            chartHost.BackColor = System.Drawing.Color.Gray;
            this.Controls.Add(chartHost);

            accountLookup = new AdvancedAccountLookup();
            accountLookup.SelectedItemsChanged += accountLookup_SelectedItemsChanged;
            toolbar.ControlItems.Add(accountLookup);

            periodCombo = new AdvancedComboBox();
            periodCombo.Size = new Size(90, 25);
            periodCombo.SelectedIndexChanged += periodCombo_SelectedIndexChanged;
            periodCombo.ToolStripItemText = Localizer.ResolveTerm("chart.autoHideToolStripItem.dataPeriod");
            toolbar.ControlItems.Add(periodCombo);

            chartPanel = new ChartPanel();
            chartPanel.Location = new Point(0, 0);
            chartHost.Controls.Add(chartPanel);

            string allUsersSymbol = Utils.allUsersSymbol;
            // Only accounts of type Trading are offered. A null result from the query leaves the
            // filtered list empty.
            List<Account> accounts = AccountQueries.RetrieveAccounts(application.ActiveSession, null, false);
            List<Account> filteredAccounts = new List<Account>();

            if (accounts != null)
            {
                foreach (Account obj in accounts)
                {
                    if (obj.AccountType == AccountType.Trading)
                        filteredAccounts.Add(obj);
                }
            }

            accountLookup.AddItemsWithClear(new List<object>(filteredAccounts), true, allUsersSymbol);

            // The lookup is shown only when it holds more than one item and BranchWithoutComments
            // is false. With a single item it stays hidden.
            if (accountLookup.Items.Count > 1 && !BrandingSettings.BranchWithoutComments())
            {
                accountLookup.Visible = true;
            }
            else
            {
                accountLookup.Visible = false;
            }

            addDefaultItemsToDataPeriodLookup();

            // Index 1 is the five-minute series, the second item added. Setting it raises
            // SelectedIndexChanged, which applies that timeframe to the chart.
            periodCombo.SelectedIndex = 1;

            Localize();
            ThemeChanged();
        }

        private void periodCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Expects every combo item to be a ComboItem whose value is a ChartSeries, as added by
            // addDefaultItemsToDataPeriodLookup.
            ChartSeries tfInfo = (ChartSeries)((Utils.ComboItem)periodCombo.SelectedItem).value;
            chartPanel.ApplyTimeFrame(tfInfo);
        }

        private void accountLookup_SelectedItemsChanged(string name)
        {
            // Resolves the account by display name through the current user's session, not through
            // the stored application. The result goes to the chart and is then forwarded to
            // AccountSelected listeners.
            Account selectedAccount = AppContext2.AppContext.CurrentUser().ActiveSession.GetAccounts().GetAccountFromDisplayName(name);
            chartPanel.Account = selectedAccount;
            AccountSelected?.Invoke(selectedAccount);
        }

        private void addDefaultItemsToDataPeriodLookup()
        {
            // Builds nine series that share the same data source and differ only in timeframe: 1,
            // 5, 15 and 30 minutes, 1 and 4 hours, then daily, weekly and monthly.
            ChartSeries oneMinuteTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.MINUTE, 1), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries fiveMinutesTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.MINUTE, 5), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries fifteenMinutesTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.MINUTE, 15), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries thirtyMinutesTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.MINUTE, 30), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries oneHourTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.HOUR, 1), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries fourHoursTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.HOUR, 4), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries dailyTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.DAILY, 1), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries weeklyTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.WEEKLY, 1), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);
            ChartSeries monthlyTFInfo = new ChartSeries(ChartSeries.TimeFrames(TimePeriods.MONTHLY, 1), -1, ChartDataSource.Create(ChartDataType.L2_TRADE_BIDASK_CHANGE, -1, ""), null, null);

            // Clearing first means a repeated call replaces the items instead of duplicating them.
            // The add order fixes the indices 0 to 8 that the constructor relies on.
            periodCombo.Items.Clear();

            periodCombo.Items.Add(new Utils.ComboItem(oneMinuteTFInfo.ToString(), oneMinuteTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(fiveMinutesTFInfo.ToString(), fiveMinutesTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(fifteenMinutesTFInfo.ToString(), fifteenMinutesTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(thirtyMinutesTFInfo.ToString(), thirtyMinutesTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(oneHourTFInfo.ToString(), oneHourTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(fourHoursTFInfo.ToString(), fourHoursTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(dailyTFInfo.ToString(), dailyTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(weeklyTFInfo.ToString(), weeklyTFInfo));
            periodCombo.Items.Add(new Utils.ComboItem(monthlyTFInfo.ToString(), monthlyTFInfo));
        }

        /// <summary>
        /// The toolbar and the host both take the full width, and the host leaves 28 pixels for the
        /// toolbar. A 400 pixel control gives a 372 pixel host, and the chart fills the host
        /// exactly.
        /// </summary>
        public void LayoutChildren()
        {
            toolbar.Width = chartHost.Width = Width;
            chartHost.Height = Height - 28;
            chartPanel.Width = chartHost.Width;
            chartPanel.Height = chartHost.Height;
        }

        /// <summary>
        /// Detaches both handlers before disposing their controls, so late events cannot reach this
        /// control, then disposes the chart and the base control.
        /// </summary>
        public void Dispose()
        {
            accountLookup.SelectedItemsChanged -= accountLookup_SelectedItemsChanged;
            accountLookup.Dispose();
            periodCombo.SelectedIndexChanged -= periodCombo_SelectedIndexChanged;
            periodCombo.Dispose();
            chartPanel?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The null-conditional calls let this run at any point, including during construction.
        /// </summary>
        public void ThemeChanged()
        {
            if (toolbar != null)
            {
                toolbar.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            }
            accountLookup?.ThemeChanged();
            chartPanel?.ThemeChanged();
            periodCombo?.ThemeChanged();
        }

        public void Localize()
        {
            if (accountLookup != null)
            {
                ToolTipHelper.ToolTipService().UpdateToolTip(accountLookup, Localizer.ResolveTerm("usersLookup.Tooltip.Text"), false, false);
                accountLookup.ToolStripItemText = Localizer.ResolveTerm("autoHideToolStripItem.accountLookUp");
            }
            chartPanel?.Localize();
            ToolTipHelper.ToolTipService().UpdateToolTip(accountLookup, Localizer.ResolveTerm("chart.ChartPanel.accountLookup.ToolTip"), false, false);
            accountLookup.ToolStripItemText = Localizer.ResolveTerm("autoHideToolStripItem.accountLookUp");
        }
    }

    /// <summary>
    /// A chart form reduced for embedding: no trading, orders, positions, trades, header, linking,
    /// templates or overlay.
    /// </summary>
    class ChartPanel : AdvancedChartPanel2
    {
        public ChartPanel()
            : base(app: AppContext2.AppContext.CurrentUser(),
                   isMainChart: false,
                   chartMode: ChartMode.Standard)
        {
            #region turn off unnecessary chart settings

            this.AllowMouseTrading = false;
            this.ShowOrders = false;
            this.ShowPositions = false;
            this.ShowTrades = false;
            // Turning off TopLevel and removing the border lets this form be added as a child
            // control of chartHost.
            this.TopLevel = false;
            this.ShowHeader = this.ShowTitle = false;
            this.ShowTrades = false;
            this.ShowOrders = false;
            this.ShowPositions = false;
            this.SupportsLinking = false;
            this.AllowTemplates = false;

            this.Visible = true;

            this.IsChildPanel = true;

            FormBorderStyle = FormBorderStyle.None;
            this.UseCompactMode = true;

            SaveDeafaultSettings(true);


            this.ShowOverlay = false;
            #endregion
            // Sets the handler of every ChartActionKind value to null, so no chart action handler
            // is left in place.
            foreach (ChartActionKind val in Enum.GetValues(typeof(ChartActionKind)))
            {
                this.chartView.ActionHandlers[val] = (null);
            }
            ((IChartToolbarOwner)chartView).DataLineButton.Visible = false;
            chartView.TradesButton.Visible = false;
            chartView.AnalystPanelButton.Visible = false;

            // Hides every toolbar item of the three listed types and leaves all other items
            // unchanged.
            foreach (ToolbarItem item in chartView.Toolbar.Items)
            {
                if (item is ToolButtonTInfo || item is PriceScalePane || item is AdvancedToolStripDropDownButton)
                    item.Visible = false;
            }

            chartView.rightMenu.commentsStripBtn.Visible = false;
        }

        /// <summary>
        /// Sends the series through the chart's command handler as a period_selected command, the
        /// same route the chart's own period selection uses.
        /// </summary>
        public void ApplyTimeFrame(ChartSeries tfInfo)
        {
            ((ICommandExecutor<ChartCommandType>)chartView.CommandHandler).ExecuteCommand(new ChartCommand(ChartCommandType.period_selected), tfInfo);
        }
    }

    [ControlName("TradingIdeaCommentControl")]
    partial class CommentControl : Control, IDisposable, HasGuid, NewImageCreatedEvent, IContentControl
    {

        public string Guid => guidValue;

        /// <summary>
        /// A null assignment is stored, but the editor keeps showing the previous comments.
        /// </summary>
        public TradingIdeaSignal Signal
        {
            get
            {
                return signalValue;
            }

            set
            {
                signalValue = value;

                if (signalValue != null)
                {
                    commentPanel.comments = signalValue.ReconstructedComments();
                }
            }
        }

        /// <summary>
        /// The signal must not be null, because its comments are read directly. The signal is not
        /// stored, so Signal returns its field unchanged until it is assigned.
        /// </summary>
        public CommentControl(TradingIdeaSignal signal)
        {
            guidValue = IDGenerator.NewId();
            commentPanel = new CommentEditor(signal.ReconstructedComments());
            commentPanel.Dock = DockStyle.Fill;
            commentPanel.PanelStateChanged += commentPanel_PanelStateChanged;
            this.Controls.Add(commentPanel);
        }

        /// <summary>
        /// When expanded, the control takes the editor's reported height. Otherwise the height is
        /// capped at 100, so 140 becomes 100 and 60 stays 60. ContentResized then lets the
        /// container lay itself out again.
        /// </summary>
        private void commentPanel_PanelStateChanged(CommentEditor.PanelState panelState, int height)
        {
            if (panelState == CommentEditor.PanelState.Expanded)
            {
                Height = commentPanel.Height = height;
            }
            else
            {
                if (height >= 100)
                {
                    Height = commentPanel.Height = 100;
                }
                else
                {
                    Height = commentPanel.Height = height;
                }
            }

            ContentResized?.Invoke();
        }

        public void ThemeChanged()
        {
            if (commentPanel != null)
            {
                commentPanel.ThemeChanged();
            }
        }

        public void Localize()
        {
        }

        /// <summary>
        /// The refreshing flag blocks re-entrant calls while CommentsChanged runs. Any exception is
        /// swallowed, and the finally block always clears the flag, so a later refresh can still
        /// run.
        /// </summary>
        public void RefreshContent()
        {
            if (refreshing)
            {
                return;
            }

            try
            {
                refreshing = true;

                if (commentPanel != null)
                {
                    commentPanel.CommentsChanged();
                }

                return;
            }
            catch
            {
                return;
            }
            finally
            {
                refreshing = false;
            }
        }
    }
}
