/*
 * Shows a copy-trading panel in which each active account gets a row for picking follower accounts
 * and starting or stopping copying onto them. CopyTradingPanel hosts one CopyTradingTable and
 * watches the session's connection list; its handlers only record a change, which RecalculateTotal
 * later pushes to the table. The table rebuilds its rows when the follower service reports new
 * data, and each CopyTradingRowControl sends START or STOP requests through that same shared
 * service. A row disables its buttons from the click until a matching error or status event
 * arrives, and also while the session is not connected.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using AccountMenu;
using App.Panels;
using Bindings2;
using Connection;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Resources;
using __nea952cebd9d84b68f296905b;
using __nff646edf76bd0a578f7a4cf9;
using __n37f387c3473431186dc3dd11;

#endregion Using Directives

namespace CopyTrading
{
    [ScreenName("CopyTradingPanel")]
    internal class CopyTradingPanel : ApplicationPanelBase
    {
        private CopyTradingTable copyTradingTable;
        /// <summary>
        /// Connection state seen at the last check, compared against the current state so that only
        /// real transitions set connectionChanged.
        /// </summary>
        private bool lastIsConnected;
        /// <summary>
        /// Set by the connection-list handlers and cleared by RecalculateTotal, which is where the
        /// change is applied to the table.
        /// </summary>
        private bool connectionChanged;

        public CopyTradingPanel(Core2.AppContext app) :
            base(app)
        {
            isLayoutSuspended = false;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            isFixedHeight = false;
            // The same width and height go to both MinimumSize and SetSizeLimited, so the panel
            // can never shrink below them.
            MinimumSize = panelMinimumSize = new Size(528, 86);
            SetSizeLimited(528, 86);
            PositionOnOwner();
            // Takes the starting state now, so the first handler call after construction flags
            // only a real change and not the initial one.
            lastIsConnected = Core2.AppContext.AppSession().__n5056800ae8f26f81d2908650().__n54cdcfc912d1297b7eed1e63() == __n0bda45bfd72f2b9c56c612a1.CONNECTED;
            
            Core2.AppContext.AppSession().__n5e2dbd11b5ccaff9211211ba().__n93f6cffc09a015b90b80cf02(connectList_AccountCollectionChanged);
            Core2.AppContext.AppSession().__n5e2dbd11b5ccaff9211211ba().__n1f6440ffe8da5bfe012a6f6d(connectList_StatusChanged);
            
            // The object taken from the account data cache becomes the table's follower service,
            // and the table hands it on to every row it builds.
            copyTradingTable = new CopyTradingTable(app.AccountData.DCache.__n3ba02a3d1f1dbde8e910b204()){AutoSize = true, AutoSizeMode=AutoSizeMode.GrowAndShrink, Dock=DockStyle.Top};
            Controls.Add(copyTradingTable);
            // These run after the table is added so that the overrides below forward theme and
            // text to it.
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Account list changes and status changes both lead to the same comparison, so the panel
        /// reacts the same way to either event.
        /// </summary>
        private void connectList_AccountCollectionChanged(object sender, EventArgs e)
        {
            validateConnectedState();
        }

        private void connectList_StatusChanged(TradingAccount arg1, __na4a879da6fcd446bd7309b2d arg2)
        {
            validateConnectedState();
        }

        /// <summary>
        /// Repeated events with an unchanged state do nothing. For example, going from connected to
        /// disconnected sets the flag once, and a second disconnected event leaves it as it is.
        /// </summary>
        private void validateConnectedState()
        {
            bool isConnected = Core2.AppContext.AppSession().__n5056800ae8f26f81d2908650().__n54cdcfc912d1297b7eed1e63() == __n0bda45bfd72f2b9c56c612a1.CONNECTED;
            if (isConnected != lastIsConnected)
            {
                lastIsConnected = isConnected;
                connectionChanged = true;
            }
        }

        /// <summary>
        /// Rebuilds the rows first when the follower data is dirty, then pushes a pending
        /// connection change to the rows.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (copyTradingTable == null)
                return;

            copyTradingTable.RefreshIfDirty();
            if (connectionChanged)
            {
                // The flag is cleared before the state is applied, so a transition recorded
                // afterwards is picked up on the next call.
                connectionChanged = false;
                copyTradingTable.SetConnectionState(lastIsConnected);
            }
        }

        public override void populate()
        {
            base.populate();
            // Rebuilds every time it is called, unlike RefreshIfDirty, which rebuilds only after
            // the follower service has flagged new data; the null check covers the time after
            // Dispose has cleared the table.
            copyTradingTable?.RebuildRows();
        }

        public override void Localize()
        {
            base.Localize();
            copyTradingTable?.Localize();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            copyTradingTable?.ThemeChanged();
        }
        public override string ToString()
        {
            // Returns a fixed key-like name; the localized title shown to users comes from
            // PanelHeader.
            return "NAME_COPY_TRADING_PANEL";
        }
        public override string PanelHeader => Localizer.GetString("panel.CopyTrading");

        /// <summary>
        /// Disposing the table also unsubscribes it from the follower service and disposes its
        /// rows. The connection-list handlers are then removed using the same method groups that
        /// were added in the constructor, so the delegates match.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (copyTradingTable != null)
                {
                    copyTradingTable.Dispose();
                    copyTradingTable = null;
                }

                ConnectList connectList = Core2.AppContext.AppSession().__n5e2dbd11b5ccaff9211211ba();
                if (connectList != null)
                {
                    connectList.__n3d215aceddd2208f3456ae01(connectList_AccountCollectionChanged);
                    connectList.__nbb9056f6472dfc564527c037(connectList_StatusChanged);
                }
            }
            base.Dispose(disposing);
        }
    }

    [ScreenName("CopyTradingRowControl")]
    public class CopyTradingRowControl : UserControl, IThemeable, ILocalizable, CellBase
    {
        /// <summary>
        /// The same service instance is shared by every row of a table, so its events reach all
        /// rows, and each handler filters by this row's account id.
        /// </summary>
        private __n48e929c225af4d946b5ae6b7 followerService;
        /// <summary>
        /// Follower ids captured at the last refresh; the status handler compares against them to
        /// skip refreshes when nothing has changed.
        /// </summary>
        private List<int> lastFollowerIds;
        private bool isAlternateRow;
        private __nff57c42c66eb90d10b0392d3 rowInfo;
        /// <summary>
        /// When true, it overrides normal enabling of Start and Stop. It is set on a click until a
        /// response arrives, and by the table while the session is disconnected.
        /// </summary>
        private bool forceDisabled;
        private readonly string rowGuid;
        private IContainer components;
        private __n6837ac807bbada3d996f00c6 fromAccountPanel;
        private __n6837ac807bbada3d996f00c6 toAccountsPanel;
        private AccountsMultiCheckBoxSelector followersComboBox;
        private AdvancedButton startButton;
        private AdvancedButton stopButton;

        /// <summary>
        /// The setter refreshes followers and buttons, so it touches child controls and may only be
        /// assigned after InitializeComponent has run.
        /// </summary>
        public __nff57c42c66eb90d10b0392d3 RowInfo
        {
            get
            {
                return rowInfo;
            }
            private set
            {
                rowInfo = value;
                refreshRow();
            }
        }
        public string Guid => rowGuid;
        private void refreshRow()
        {
            updateFollowers();
            updateButtonsVisibility();
        }

        /// <summary>
        /// Re-posts itself to the UI thread when called from elsewhere. A row counts as started
        /// when its account has any follower ids. For example, ids {5, 7} show Stop and lock the
        /// selector, while no ids show Start, enabled only if something is checked and the row is
        /// not force-disabled.
        /// </summary>
        private void updateButtonsVisibility()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(updateButtonsVisibility));
                return;
            }

            bool isStarted = RowInfo.__n1e8ebd8646c4b0e36d1d0b51().FollowerIDs.Any();
            startButton.Visible = !isStarted;
            stopButton.Visible = isStarted;
            followersComboBox.Enabled = !isStarted;
            if (!isStarted)
            {
                startButton.Enabled = !forceDisabled && followersComboBox.IsAnyItemChecked;
            }
            else
            {
                stopButton.Enabled = !forceDisabled;
            }
        }

        /// <summary>
        /// Reloads the selector from the row info's account and flag pairs, then takes the
        /// follower-id snapshot that the status handler compares against.
        /// </summary>
        private void updateFollowers()
        {
            List<Tuple<Account, bool>> data = RowInfo.__n21d15c7339f8c14f0fdba154();
            followersComboBox.LoadAccounts(data);
            followersComboBox.RefreshButtonText();
            lastFollowerIds = RowInfo.__n1e8ebd8646c4b0e36d1d0b51().FollowerIDs.ToList();
        }

        /// <summary>
        /// InitializeComponent must run before RowInfo is assigned, because the RowInfo setter
        /// updates the selector and buttons. The service handlers are attached afterwards, and
        /// disposal detaches them.
        /// </summary>
        public CopyTradingRowControl(__nff57c42c66eb90d10b0392d3 copyTradingRowInfo, __n48e929c225af4d946b5ae6b7 followerService)
        {
            rowGuid = GuidFactory.__nd271244bfa04d6a51a496c79();
            InitializeComponent();

            RowInfo = copyTradingRowInfo;
            this.followerService = followerService;
            this.fromAccountPanel.Paint += fromAccountPanel_Paint;
            this.followerService.__n7e0c251aded352861bf48e2a(followerService_OnAccountStatusChanged);
            this.followerService.__n0d01ca1c66aa4ff59df8d83e(followerService_OnErrorOccurred);
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Ignores responses for other accounts by comparing the response's account id, as a
        /// string, with this row's account id.
        /// </summary>
        private void followerService_OnErrorOccurred(__nc92156d0c1f97450fddaba3c response)
        {
            if (response.__nbe1b523472f7cbe8cfa4a7d2().ToString() != RowInfo.__n1e8ebd8646c4b0e36d1d0b51().AccountId)
            {
                return;
            }

            // Only errors for the START and STOP requests the row sends concern it; they release the
            // lock taken on click.
            if (response.__n2d08fc01e64497ad7be12f28() != __n43f22d3ccf6bea9dd52c0c66.START && response.__n2d08fc01e64497ad7be12f28() != __n43f22d3ccf6bea9dd52c0c66.STOP)
            {
                return;
            }

            // Reads Processed and then sets it, so only the first handler to see a response shows
            // the error; every matching row still gets re-enabled.
            bool shouldShowErrorMessage = !response.Processed;
            response.Processed = true;
            // Marshalled through a shared UI-thread control, because the response can arrive off
            // the UI thread.
            ComboBoxHelper.UiThreadControl.BeginInvoke(new Action(() =>
            {
                SetForceDisabled(false);
                if (shouldShowErrorMessage)
                {
                    followerService.__n97a5fca9829c7ee8938d8a22(response.__n2d08fc01e64497ad7be12f28(), response.__n24c59a9b00794a676d1e4e2a());
                }
            }));
        }

        /// <summary>
        /// Filters by account id, then runs the comparison on a background task.
        /// </summary>
        private void followerService_OnAccountStatusChanged(Account acc)
        {
            if (acc.AccountId != RowInfo.__n1e8ebd8646c4b0e36d1d0b51().AccountId)
            {
                return;
            }

            Task.Run(() =>
            {
                // If the follower ids still equal the snapshot, the row is left locked. For
                // example, a snapshot of [] followed by a status of [12] releases the lock and
                // refreshes the row, which then shows Stop.
                if (lastFollowerIds.SequenceEqual(RowInfo.__n1e8ebd8646c4b0e36d1d0b51().FollowerIDs))
                {
                    return;
                }

                SetForceDisabled(false);
                refreshRow();
            });
        }

        /// <summary>
        /// Draws the source account's type into the left panel, using the label width and flag the
        /// table computed across all accounts, so every row lines up.
        /// </summary>
        private void fromAccountPanel_Paint(object sender, PaintEventArgs e)
        {
            AccountTypeMenuItem.DrawAccountType(e.Graphics,
                                fromAccountPanel.Bounds,
                                Font,
                                RowInfo.__n1e8ebd8646c4b0e36d1d0b51(),
                                RowInfo.__n633930be0779212ab1661c2f,
                                true,
                                false,
                                8,
                                RowInfo.__n4b3ebadb960ad5f3d1c7914f);
        }

        /// <summary>
        /// Uses the alternate row color when isAlternateRow is set, then rebuilds both button
        /// styles from the current theme.
        /// </summary>
        public void ThemeChanged()
        {
            com.TalnoNor.Trading.ThemeColors colors = AppContext2.Current2().ThemeColors.Colors;
            BackColor = !isAlternateRow ? colors.TableRowBackColor : colors.TableAlternativeRowBackColor;
            applyButtonStyles(colors);
        }

        /// <summary>
        /// Each setter receives four colors from the theme. The plain color fills both the first
        /// and third slots, the hover color the second, and the disabled color the last.
        /// </summary>
        private void applyButtonStyles(com.TalnoNor.Trading.ThemeColors colors)
        {
            ButtonStyle2 stopButtonStyle = ButtonStyle2.CreateFromStyle(AdvancedButtonStyle.Default);
            stopButtonStyle.SetBaseBrushes(colors.CopyTradingRowControl_Button_Stop_BackColor,
                                          colors.CopyTradingRowControl_Button_Stop_BackColor_Hover,
                                          colors.CopyTradingRowControl_Button_Stop_BackColor,
                                          colors.CopyTradingRowControl_Button_Stop_BackColor_Disabled);
            stopButtonStyle.SetBorderColors(colors.CopyTradingRowControl_Button_Stop_BorderColor,
                                            colors.CopyTradingRowControl_Button_Stop_BorderColor_Hover,
                                            colors.CopyTradingRowControl_Button_Stop_BorderColor,
                                            colors.CopyTradingRowControl_Button_Stop_BorderColor_Disabled);
            stopButtonStyle.SetForeground(colors.CopyTradingRowControl_Button_Stop_ForegroundColor,
                                          colors.CopyTradingRowControl_Button_Stop_ForegroundColor_Hover,
                                          colors.CopyTradingRowControl_Button_Stop_ForegroundColor,
                                          colors.CopyTradingRowControl_Button_Stop_ForegroundColor_Disabled);
            stopButton.ApplyStyles(stopButtonStyle);

            ButtonStyle2 startButtonStyle = ButtonStyle2.CreateFromStyle(AdvancedButtonStyle.Default);
            startButtonStyle.SetBaseBrushes(colors.CopyTradingRowControl_Button_Start_BackColor,
                                          colors.CopyTradingRowControl_Button_Start_BackColor_Hover,
                                          colors.CopyTradingRowControl_Button_Start_BackColor,
                                          colors.CopyTradingRowControl_Button_Start_BackColor_Disabled);
            startButtonStyle.SetBorderColors(colors.CopyTradingRowControl_Button_Start_BorderColor,
                                            colors.CopyTradingRowControl_Button_Start_BorderColor_Hover,
                                            colors.CopyTradingRowControl_Button_Start_BorderColor,
                                            colors.CopyTradingRowControl_Button_Start_BorderColor_Disabled);
            startButtonStyle.SetForeground(colors.CopyTradingRowControl_Button_Start_ForegroundColor,
                                          colors.CopyTradingRowControl_Button_Start_ForegroundColor_Hover,
                                          colors.CopyTradingRowControl_Button_Start_ForegroundColor,
                                          colors.CopyTradingRowControl_Button_Start_ForegroundColor_Disabled);
            startButton.ApplyStyles(startButtonStyle);
        }

        /// <summary>
        /// Start's enabled state depends on IsAnyItemChecked, so each change in the selection
        /// re-evaluates the buttons.
        /// </summary>
        private void followersComboBox_ValueSelectionChanged(object sender, EventArgs e)
        {
            followersComboBox.RefreshButtonText();
            updateButtonsVisibility();
        }

        /// <summary>
        /// If the service check fails, nothing is locked or sent. Otherwise the row locks before
        /// sending, and stays locked until an error or status event for this account arrives.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            if (!followerService.__n60683b6b0c2bd17c364f1ddf())
                return;

            SetForceDisabled(true);
            sendRequestToStartOrStopFollowing(__n43f22d3ccf6bea9dd52c0c66.START, followersComboBox.GetCheckedAccounts());
        }

        /// <summary>
        /// Follows the same guard-lock-send order as Start, but always sends an empty follower
        /// list.
        /// </summary>
        private void buttonStop_Click(object sender, EventArgs e)
        {
            if (!followerService.__n06cd61219f0138ffd5b88349())
                return;

            SetForceDisabled(true);
            sendRequestToStartOrStopFollowing(__n43f22d3ccf6bea9dd52c0c66.STOP, Enumerable.Empty<Account>());// На данном этапе остановить слежением за всем аккаунтами
        }

        /// <summary>
        /// Keeps the tooltip text consistent with whether Start can currently be pressed.
        /// </summary>
        private void buttonStart_EnabledChanged(object sender, EventArgs e)
        {
            updateStartButtonTooltip();
        }

        /// <summary>
        /// Re-posts itself with its argument when called off the UI thread, because the status
        /// handler and the table can call it from elsewhere.
        /// </summary>
        public void SetForceDisabled(bool forceDisabled)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(SetForceDisabled), new object[] { forceDisabled });
                return;
            }

            this.forceDisabled = forceDisabled;
            updateButtonsVisibility();
        }

        /// <summary>
        /// A non-numeric source account id returns without sending anything. Follower ids that do
        /// not parse are dropped, so ["12", "x", "30"] becomes [12, 30]. Any exception raised while
        /// parsing or sending is caught and ignored.
        /// </summary>
        private void sendRequestToStartOrStopFollowing(__n43f22d3ccf6bea9dd52c0c66 status, IEnumerable<Account> accounts)
        {
            try
            {
                if (!int.TryParse(RowInfo.__n1e8ebd8646c4b0e36d1d0b51().AccountId, out int accountId))
                    return;

                List<int> followerIds = accounts
                    .Select(acc => int.TryParse(acc.AccountId, out int id) ? (int?)id : null)
                    .Where(id => id.HasValue)
                    .Select(id => id.Value)
                    .ToList();
                followerService.__nd83dd4be31efce8facc570d3(status, accountId, followerIds);
            }
            catch { }
        }

        /// <summary>
        /// Sets the Start tooltip through updateStartButtonTooltip because its text depends on
        /// whether the button is enabled.
        /// </summary>
        public void Localize()
        {
            startButton.Text = Localizer.GetString("panel.CopyTrading.RowControl.ButtonStart.Text");
            updateStartButtonTooltip();

            stopButton.Text = Localizer.GetString("panel.CopyTrading.RowControl.ButtonStop.Text");
            stopButton.Tooltip = Localizer.GetString("panel.CopyTrading.RowControl.ButtonStop.Tooltip");
        }

        private void updateStartButtonTooltip()
        {
            startButton.Tooltip = startButton.Enabled ?
                Localizer.GetString("panel.CopyTrading.RowControl.ButtonStart.Tooltip") :
                Localizer.GetString("panel.CopyTrading.RowControl.ButtonStart.TooltipDisabled");
        }

#region IDisposable implementation

        /// <summary>
        /// Detaches exactly the two handlers the constructor attached, using the same method
        /// groups.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (followerService != null)
                {
                    followerService.__n43f6a192341a685b08015fa7(followerService_OnAccountStatusChanged);
                    followerService.__ne05b829dbee5c41c765a083a(followerService_OnErrorOccurred);
                }
            }
            base.Dispose(disposing);
        }

#region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.fromAccountPanel = new __n6837ac807bbada3d996f00c6();
            this.toAccountsPanel = new __n6837ac807bbada3d996f00c6();
            this.followersComboBox = new AccountsMultiCheckBoxSelector();
            this.startButton = new AdvancedButton();
            this.stopButton = new AdvancedButton();
            this.fromAccountPanel.SuspendLayout();
            this.toAccountsPanel.SuspendLayout();
            this.SuspendLayout();

            //
            // _fromAccountPanel
            //
            this.fromAccountPanel.Name = "_fromAccoutPanel";
            this.fromAccountPanel.Dock = DockStyle.Left;
            this.fromAccountPanel.Width = 250;

            //
            // _toAccountsPanel
            //
            this.toAccountsPanel.Name = "_toAccoutsPanel";
            this.toAccountsPanel.Dock = DockStyle.Fill;
            this.toAccountsPanel.Controls.Add(this.followersComboBox);
            this.toAccountsPanel.Controls.Add(this.startButton);
            this.toAccountsPanel.Controls.Add(this.stopButton);

            //
            // _followersComboBox
            //
            this.followersComboBox.Name = "_followersComboBox";
            this.followersComboBox.Size = new Size(200, 25);
            this.followersComboBox.Location = new Point(8, 0);
            this.followersComboBox.AllItemsText = "All";
            this.followersComboBox.ItemsCheckedText = "Items selected";
            this.followersComboBox.NoItemsText = "Select followers";
            this.followersComboBox.afml = false;
            this.followersComboBox.ValueSelectionChanged += this.followersComboBox_ValueSelectionChanged;

            //
            // _btnStart
            //
            this.startButton.Name = "_btnStart";
            this.startButton.Text = "Start";
            this.startButton.Size = new Size(35, 16);
            this.startButton.Location = new Point(224, 4);
            this.startButton.Visible = true;
            this.startButton.Click += new EventHandler(this.buttonStart_Click);
            this.startButton.EnabledChanged += this.buttonStart_EnabledChanged;

            //
            // _btnStop
            //
            this.stopButton.Name = "_btnStop";
            this.stopButton.Text = "Stop";
            this.stopButton.Size = new Size(35, 16);
            this.stopButton.Location = new Point(224, 4);
            this.stopButton.Visible = false;
            this.stopButton.Click += new EventHandler(this.buttonStop_Click);

            //
            // CopyTradingRowControl
            //
            this.Name = "CopyTradingRowControl";
            this.Size = new Size(433, 25);
            this.Controls.Add(this.toAccountsPanel);
            this.Controls.Add(this.fromAccountPanel);
            this.fromAccountPanel.ResumeLayout(false);
            this.toAccountsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

#endregion
#endregion IDisposable implementation
    }

    [ScreenName("CopyTradingTable")]
    public class CopyTradingTable : UserControl, IThemeable, ILocalizable, CellBase
    {
        /// <summary>
        /// Passed unchanged to every row built by RebuildRows.
        /// </summary>
        private __n48e929c225af4d946b5ae6b7 followerService;
        /// <summary>
        /// Set by the service's data event and consumed by RefreshIfDirty, so many events between
        /// two checks cause only one rebuild.
        /// </summary>
        private bool isDirty;
        private readonly string tableGuid;
        private IContainer components;
        private __n6837ac807bbada3d996f00c6 mainPanel;
        private __n6837ac807bbada3d996f00c6 labelsPanel;
        private __n6837ac807bbada3d996f00c6 itemsListPanel;
        private AdvancedLabel fromAccountLabel;
        private AdvancedLabel toAccountsLabel;

        public String Guid => tableGuid;
        /// <summary>
        /// Theme and text are not applied here; the hosting panel calls ThemeChanged and Localize
        /// after adding the table.
        /// </summary>
        public CopyTradingTable(__n48e929c225af4d946b5ae6b7 followerService)
        {
            tableGuid = GuidFactory.__nd271244bfa04d6a51a496c79();
            InitializeComponent();
            this.followerService = followerService;
            this.followerService.__nc2289af5a816ddff3ebf5ca8(followerService_OnDataChanged);
        }
            
        private void followerService_OnDataChanged()
        {
            isDirty = true;
        }

        /// <summary>
        /// Runs on the UI thread and replaces every row with a fresh row for each active account,
        /// in the order set by the account comparer.
        /// </summary>
        internal void RebuildRows()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(RebuildRows));
                return;
            }

            this.SuspendLayout();
            List<Account> accounts = 
                Core2.AppContext.AppSession()
                    .AccountData.__n5de8853def396fb0010a140a()
                    .Accounts.ToList()
                    .Where(acc => acc.AccountTradeStatus == __nbe37b645d565f15e3de6ebe2.ACTIVE).ToList();
            accounts.Sort(new __n8a86f4d5be2fa4647ddcb5ae());

            // Removes the old rows before the new ones are added.
            itemsListPanel.Controls.Clear();

            // Measured over all listed accounts, so each row reserves the same width for the
            // account-type label.
            int widthForAccountLabel = AccountTypeMenuItem.GetMaxAccountTypeWidth(accounts.ToList());
            // True if any account has a known preferred instrument type, and then passed to every
            // row alike.
            bool shouldShowMainInstrumentCombobox = accounts.Any(acc=>acc.PrefferedInstrumentType != InstrumentType.UNKNOWN);

            foreach (var data in accounts)
            {                
                // Each row info receives its own copy of the full active-account list along with
                // the shared width and flag.
                CopyTradingRowControl ctr = new CopyTradingRowControl(new __nff57c42c66eb90d10b0392d3(data, accounts.ToList())
                {
                    __n4b3ebadb960ad5f3d1c7914f = widthForAccountLabel,
                    __n633930be0779212ab1661c2f = shouldShowMainInstrumentCombobox
                },
                                                                      followerService) 
                { Dock = DockStyle.Top };
                Control ctrr = ctr;        
                itemsListPanel.Controls.Add(ctrr);
                // Docked controls are laid out from the highest index down, so putting each new
                // row at index 0 makes it dock last. The sorted first account therefore ends up at
                // the top.
                itemsListPanel.Controls.SetChildIndex(ctrr, 0); //used for inverse children docking in panel
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Sets the table's own colors, then walks every descendant so that rows and any other
        /// themeable controls pick up the new theme.
        /// </summary>
        public void ThemeChanged()
        {
            com.TalnoNor.Trading.ThemeColors theme = AppContext2.Current2().ThemeColors.Colors;
            BackColor = itemsListPanel.BackColor = theme.TableBackcolor;
            labelsPanel.BackColor = theme.TableHeaderBackColor;
            fromAccountLabel.CustomForeColor = toAccountsLabel.CustomForeColor = theme.TableHeaderForeColor;
            applyThemeToChildren(this);
        }

        /// <summary>
        /// Depth-first walk. It recurses even into controls that are themed themselves, so their
        /// themeable descendants are also reached.
        /// </summary>
        private void applyThemeToChildren(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if(child is IThemeable controlToThemed)
                    controlToThemed.ThemeChanged();
                if (child.HasChildren)
                    applyThemeToChildren(child);
            }
        }

        public void Localize()
        {
            fromAccountLabel.Text = Localizer.GetString("panel.CopyTrading.item.fromAccount");
            toAccountsLabel.Text = Localizer.GetString("panel.CopyTrading.item.toAccount");
        }

        /// <summary>
        /// Disconnected locks every row and connected releases it, which also clears any lock left
        /// over from a pending click.
        /// </summary>
        internal void SetConnectionState(bool lastIsConnected)
        {
            foreach (var control in itemsListPanel.Controls)
            {
                if (control is CopyTradingRowControl)
                {
                    (control as CopyTradingRowControl).SetForceDisabled(!lastIsConnected);
                }
            }
        }

        /// <summary>
        /// The flag is cleared before rebuilding, so a data event during the rebuild marks the
        /// table dirty again for the next check.
        /// </summary>
        public void RefreshIfDirty()
        {
            if (!isDirty)
                return;
            isDirty = false;
            RebuildRows();
        }

#region IDisposable implementation

        /// <summary>
        /// Unsubscribes from the service, then removes and disposes rows one at a time from index 0
        /// until the list panel is empty.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (followerService != null)
                {
                    followerService.__n38328b47a770df87beea2c26(followerService_OnDataChanged);
                }
                this.SuspendLayout();
                while (itemsListPanel.Controls.Count>0)
                {
                    Control buttonControl = itemsListPanel.Controls[0];
                    itemsListPanel.Controls.Remove(buttonControl);
                    buttonControl.Dispose();
                }
                this.ResumeLayout();
            }
            base.Dispose(disposing);
        }

#region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainPanel = new __n6837ac807bbada3d996f00c6();
            this.labelsPanel = new __n6837ac807bbada3d996f00c6();
            this.itemsListPanel = new __n6837ac807bbada3d996f00c6();
            this.fromAccountLabel = new AdvancedLabel();
            this.toAccountsLabel = new AdvancedLabel();
            this.mainPanel.SuspendLayout();
            this.labelsPanel.SuspendLayout();
            this.itemsListPanel.SuspendLayout();
            this.SuspendLayout();

            //
            // _mainPanel
            //
            this.mainPanel.Name = "_mainPanel";
            this.mainPanel.AutoSize = true;
            this.mainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.mainPanel.Controls.Add(this.itemsListPanel);
            this.mainPanel.Controls.Add(this.labelsPanel);
            this.mainPanel.Dock = DockStyle.Top;

            //
            // _labelsPanel
            //
            this.labelsPanel.Name = "_labelsPanel";
            this.labelsPanel.Dock = DockStyle.Top;
            this.labelsPanel.Height = 25;
            this.labelsPanel.Controls.Add(this.toAccountsLabel);
            this.labelsPanel.Controls.Add(this.fromAccountLabel);

            //
            //_itemsListPanel
            //
            this.itemsListPanel.Name = "_itemsListPanel";
            this.itemsListPanel.Dock = DockStyle.Top;
            this.itemsListPanel.AutoSize = true;
            this.itemsListPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            
            //
            // _fromAccountColumnLabel
            //
            this.fromAccountLabel.Name = "_fromAccountColumnLabel";
            this.fromAccountLabel.Location = new Point(12, 0);
            this.fromAccountLabel.Text = "From account";

            //
            // _toAccountsColumnLabel
            //
            this.toAccountsLabel.Name = "_toAccountsColumnLabel";
            this.toAccountsLabel.Location = new Point(255, 0);            
            this.toAccountsLabel.Text = "To accounts";           
            
            //
            // CopyTradingTable
            //
            this.Controls.Add(this.mainPanel);
            this.Name = "CopyTradingTable";

            this.mainPanel.ResumeLayout(false);
            this.labelsPanel.ResumeLayout(false);
            this.itemsListPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

#endregion
#endregion IDisposable implementation

    }
}
