/*
 * Shows a dialog that closes several opposing positions against each other in one request, and
 * decides whether such a close is allowed. The constructor lays out the form, fills the grid from
 * the given positions and sums their signed amounts into the total. The static
 * IsMutualCloseAllowed overloads check a selection before the form is built, and the static
 * ClosePositions builds and sends the request. The instance ClosePositions reads the combo choices
 * and passes OnPositionsClosed as the callback. A theme handler is registered in the constructor
 * and removed in OnClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountsPanel;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Dispatch;
using Localization;
using OrderEntry;
using OrderEntry2;
using QuickTables;
using TradingRequests;

namespace App.Gui.Login
{
    /// <summary>
    /// The dialog keeps the positions list it was given and reads it both to build the grid and,
    /// later, to build the close request.
    /// </summary>
    [ControlName("MutualClosingScr")]
    public class MutualClosingForm : AdvancedForm, IThemeAware
    {
        private QuickTable2 positionsGrid;
        /// <summary>
        /// Signed net amount built in the constructor: amounts on side 10000 are added and all
        /// others subtracted, in lots or in units according to the user's setting.
        /// </summary>
        private decimal total;
        private List<IPosition> positions;
        private IContainer components = null;
        private AdvancedButton closeButton;
        private AdvancedButton cancelButton;
        private AdvancedLabel nameInstrumentLabel;
        private AdvancedLabel instrumentLabel;
        private AdvancedLabel totalLabel;
        private AdvancedLabel nameTotalLabel;
        private AdvancedLabel powerOfAttorneyLabel;
        private AdvancedComboBox powerOfAttorneyList;
        private AdvancedLabel receivedByLabel;
        private AdvancedComboBox receivedByList;
        private Panel panel1;
        private Panel panel2;
        private Panel tablePanel;
        /// <summary>
        /// Kept in a field so that OnClosed can remove the same delegate instance that was
        /// registered.
        /// </summary>
        private ThemeChangedHandler themeChangedHandler;

        public void Open()
        {
            // Trading permission is checked with no particular account, and the form is shown
            // modeless only when it is granted; otherwise a message box is shown and the form is
            // never displayed.
            if (AppContext2.AppContext.CurrentUser().Permissions.IsAllowed("FUNCTION_TRADING", (Account)null))
            {
                this.Show();
                return;
            }

            AdvancedMessageBox.ShowWithOptions(
                Localizer.GetString("Trade operations is not allowed for your account"),
                "Authentication error",
                MessageBoxButtons.OK,
                AdvancedMessageBoxIcon.None,
                true,
                this,
                null,
                true);
        }

        public MutualClosingForm(List<IPosition> positions)
        {
            this.positions = positions;
            // Controls must exist before ApplyLocalization sets their texts and before the layout
            // code below moves them.
            InitializeComponent();
            ApplyLocalization();

            // Each optional row moves everything below it down. Power of attorney adds 24 to
            // offset. Received-by adds another 24, and panel1 grows by 24 each time. With both
            // enabled, the form and the lower controls move 48 and panel1 grows 24 + 24 = 48.
            int offset = 0;
            bool powerOfAttorneyEnabled = ChannelFeatures.IsEnabled();
            if (powerOfAttorneyEnabled)
            {
                // The power-of-attorney choices are built from the first position's account.
                NewStyleOrderEntryPanel2.PopulatePowerOfAttorney(powerOfAttorneyList, ((Order)positions[0]).GetAccount());
                // The account check compares object references, so the combo is enabled only when
                // every position returns the very same account object as the first one.
                bool sameAccount = positions.Count > 0
                    && positions.Count(x => (object)((Order)x).GetAccount() == (object)((Order)positions[0]).GetAccount()) == positions.Count;
                powerOfAttorneyList.Enabled = powerOfAttorneyLabel.Enabled = sameAccount;
                offset += 24;
                panel1.Height += offset;
            }
            powerOfAttorneyList.Visible = powerOfAttorneyLabel.Visible = powerOfAttorneyEnabled;

            ReceivedByFeatures.IsEnabled();
            if (ReceivedByFeatures.IsEnabled())
            {
                NewStyleOrderEntryPanel2.PopulateReceivedBy(receivedByList);
                receivedByList.Visible = receivedByLabel.Visible = true;
                // In the designer both optional rows sit at the same height, so the received-by
                // row is pushed down by whatever the power-of-attorney row has already added to
                // offset.
                receivedByLabel.Location = new Point(receivedByLabel.Location.X, receivedByLabel.Location.Y + offset);
                receivedByList.Location = new Point(receivedByList.Location.X, receivedByList.Location.Y + offset);
                offset += 24;
                panel1.Height += 24;
            }
            else
            {
                receivedByList.Visible = receivedByLabel.Visible = false;
            }

            // The grid panel, total panel and buttons all move by the same offset so the gap left
            // by the optional rows is preserved.
            this.Height += offset;
            tablePanel.Location = new Point(tablePanel.Location.X, tablePanel.Location.Y + offset);
            panel2.Location = new Point(panel2.Location.X, panel2.Location.Y + offset);
            closeButton.Location = new Point(closeButton.Location.X, closeButton.Location.Y + offset);
            cancelButton.Location = new Point(cancelButton.Location.X, cancelButton.Location.Y + offset);

            positionsGrid = new QuickTable2();
            // The grid is initialized with an item built from null before any real rows are added.
            positionsGrid.Initialize(new MutualClosingItem(null), null);
            positionsGrid.Dock = DockStyle.Fill;
            tablePanel.Controls.Add(positionsGrid);

            for (int i = 0; i < positions.Count; i++)
            {
                IPosition position = positions[i];
                // Null entries get no row and add nothing to the total.
                if (position != null)
                {
                    positionsGrid.AddItem(new MutualClosingItem(position));
                    Order order = (Order)position;
                    if (order.GetSide() == 10000)
                    {
                        // Example with lot display off: a side 10000 position of 2 with lot size
                        // 100 adds 200, and a side 10001 position of 1 with lot size 100 subtracts
                        // 100, giving a total of 100. With lot display on, the same positions give
                        // 2 - 1 = 1.
                        total += (decimal)(AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots() ? order.Amount : order.Amount * order.Instrument.LotSize);
                    }
                    else
                    {
                        total -= (decimal)(AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots() ? order.Amount : order.Amount * order.Instrument.LotSize);
                    }
                }
            }

            if (this.positions.Count > 0)
            {
                // All positions are expected to share one instrument, so only the first one's name
                // is shown.
                instrumentLabel.Text = ((Order)positions[0]).GetInstrument().DisplayName;
            }
            else
            {
                instrumentLabel.Text = "";
            }

            if (AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots())
            {
                totalLabel.Text = total.ToString();
            }
            else
            {
                totalLabel.Text = total.ToString("G");
            }

            this.Icon = Localizer.GetIcon("resources.Panels.positionsPanel.ico");
            // ThemeChanged is called once right after registering so the first colors match the
            // current theme; it must come after the grid is created because it calls into the
            // grid.
            ThemeManager.Current2().AddThemeChangedHandler(themeChangedHandler = new ThemeChangedHandler(ThemeChanged));
            ThemeChanged();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Without this the theme manager would go on holding and calling a form that is
            // already closed.
            ThemeManager.Current2().RemoveThemeChangedHandler(themeChangedHandler);
            base.OnClosed(e);
        }

        public void ThemeChanged()
        {
            this.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            positionsGrid.ThemeChanged();
            instrumentLabel.CustomForeColor = totalLabel.CustomForeColor = ThemeManager.Current2().ThemePalette.ContentColor;
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are released here, and only when called from Dispose rather
            // than from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A selection qualifies only if it has at least two positions, one product type, one
        /// account and one instrument, and at least one position on side 10000 and one on side
        /// 10001. The first position's account id and instrument name are recorded and each later
        /// position must match them. Users with partial-close permission on the first account may
        /// close unequal amounts; others need the signed amounts to cancel exactly. Example: side
        /// 10000 amount 5 and side 10001 amount 3 give a net of 2, so the selection is allowed only
        /// with that permission.
        /// </summary>
        public static bool IsMutualCloseAllowed(IPosition[] list)
        {
            if (list.Length < 2)
            {
                return false;
            }

            bool hasBuy = false;
            bool hasSell = false;
            string accountId = "-1";
            string instrumentName = "";
            decimal netAmount = 0m;
            ProductType productType = ((Order)list[0]).ProductType;

            foreach (IPosition position in list)
            {
                Order order = (Order)position;
                if (productType != order.ProductType)
                {
                    return false;
                }
                if (!hasBuy && order.GetSide() == 10000)
                {
                    hasBuy = true;
                }
                if (!hasSell && order.GetSide() == 10001)
                {
                    hasSell = true;
                }
                if (accountId == "-1")
                {
                    accountId = order.GetAccount().AccountId;
                }
                else if (order.GetAccount().AccountId != accountId)
                {
                    return false;
                }
                if (instrumentName == "")
                {
                    instrumentName = order.GetInstrument().FullName;
                }
                else if (order.GetInstrument().FullName != instrumentName)
                {
                    return false;
                }
                if (order.GetSide() == 10000)
                {
                    // Raw amounts are summed here, not the lot-scaled values the constructor uses
                    // for the displayed total.
                    netAmount += (decimal)order.Amount;
                }
                if (order.GetSide() == 10001)
                {
                    netAmount -= (decimal)order.Amount;
                }
            }

            if (AppContext2.AppContext.CurrentUser().Permissions.IsAllowed("FUNCTION_PARTIAL_CLOSE", ((Order)list[0]).GetAccount()))
            {
                return hasBuy && hasSell;
            }

            return hasBuy && hasSell && netAmount == 0m;
        }

        /// <summary>
        /// The count is checked before PositionItem rows whose Position is null are dropped, so the
        /// array overload checks the count again after filtering.
        /// </summary>
        public static bool IsMutualCloseAllowed(ArrayList list)
        {
            if (list.Count < 2)
            {
                return false;
            }

            List<IPosition> positions = new List<IPosition>();

            foreach (PositionItem item in list)
            {
                if (item.Position != null)
                {
                    positions.Add(item.Position);
                }
            }

            return IsMutualCloseAllowed(positions.ToArray());
        }

        private void OnPositionsClosed(CallbackArgs parameter)
        {
            // The trading callback may run off the UI thread, so the call is re-posted to the
            // form's thread before closing.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ResultCallback(OnPositionsClosed), new object[] { parameter });
                return;
            }

            this.Close();
        }

        private void ClosePositions()
        {
            string powerOfAttorney = "-1";

            // The power-of-attorney choice is read whenever an item is selected, whether or not
            // its row is shown; with no selection the default string is sent.
            if (powerOfAttorneyList.SelectedItem != null)
            {
                powerOfAttorney = (string)((Utils.ComboItem)powerOfAttorneyList.SelectedItem).value;
            }

            int? receivedBy = null;

            // Received-by is sent only when its row is shown and an item is chosen, otherwise
            // null.
            if (receivedByList.Visible && receivedByList.SelectedItem != null)
            {
                receivedBy = (int)((Utils.ComboItem)receivedByList.SelectedItem).value;
            }

            ClosePositions(new ArrayList(positions), new ResultCallback(OnPositionsClosed), powerOfAttorney, receivedBy);
        }

        /// <summary>
        /// The request takes its instrument, price, account and product type from the first
        /// position, and lists the position id of every position. The amount is the smallest single
        /// Amount among the positions, so for amounts 5 and 3 the request carries 3. The list must
        /// be non-empty, and the request is sent through the first position's data cache, with the
        /// result reported to closePositionsCallback.
        /// </summary>
        public static void ClosePositions(ArrayList positions, ResultCallback closePositionsCallback, string powerOfAttorney = "-1", int? receivedBy = null)
        {
            ClosePositionsRequest request = new ClosePositionsRequest();
            IClosePositionsRequest closeRequest = request;
            ArrayList positionIds = new ArrayList();
            IPosition first = (IPosition)positions[0];

            closeRequest.SetTimeout(50000);
            closeRequest.SetInstrument(((Order)positions[0]).GetInstrument());
            closeRequest.SetInstrumentDescription(closeRequest.GetInstrument().InstrumentDescription);

            double amount = ((Order)positions[0]).Amount;

            foreach (IPosition position in positions)
            {
                if (amount > ((Order)position).Amount)
                {
                    amount = ((Order)position).Amount;
                }
            }

            closeRequest.SetAmount(amount);
            closeRequest.SetPrice(Utils.ValueOrDefault(first.Price, 0d));
            request.PositionIds = positionIds;

            foreach (IPosition position in positions)
            {
                positionIds.Add(((Order)position).GetPositionId());
            }

            closeRequest.Account = ((Order)first).GetAccount();
            closeRequest.SetPlacedFrom(PlacedFrom.MutualClosing);
            closeRequest.Source = ClientInfo.ClientType.Desktop;
            closeRequest.SetProductType(((Order)first).ProductType);
            closeRequest.SetPowerOfAttorney(powerOfAttorney);
            closeRequest.SetReceivedBy(receivedBy);

            ((DataCacheBusinessObject)positions[0]).DataCache.GetTradingService().SendClosePositions(request, closePositionsCallback);
        }

        /// <summary>
        /// Designer-style layout: these positions are the base values the constructor shifts when
        /// optional rows are shown. closeButton is the accept button and cancelButton the cancel
        /// button, so Enter and Escape reach them.
        /// </summary>
        private void InitializeComponent()
        {
            this.closeButton = new AdvancedButton();
            this.cancelButton = new AdvancedButton();
            this.nameInstrumentLabel = new AdvancedLabel();
            this.instrumentLabel = new AdvancedLabel();
            this.powerOfAttorneyLabel = new AdvancedLabel();
            this.receivedByLabel = new AdvancedLabel();
            this.powerOfAttorneyList = new AdvancedComboBox();
            this.receivedByList = new AdvancedComboBox();
            this.totalLabel = new AdvancedLabel();
            this.nameTotalLabel = new AdvancedLabel();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.tablePanel = new Panel();
            ((ISupportInitialize)this.closeButton).BeginInit();
            ((ISupportInitialize)this.cancelButton).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            this.closeButton.AccessibleRole = AccessibleRole.PushButton;
            this.closeButton.Checked = false;
            this.closeButton.Cursor = Cursors.Default;
            this.closeButton.DialogResult = DialogResult.None;
            this.closeButton.Image = null;
            this.closeButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.closeButton.Location = new Point(153, 198);
            this.closeButton.MinimumDropDownSize = new Size(0, 0);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(98, 25);
            this.closeButton.StandartContextMenuBehaviour = true;
            this.closeButton.TabIndex = 4;
            this.closeButton.TabStop = true;
            this.closeButton.AdvancedButtonStyle = AdvancedButtonStyle.Ok;
            this.closeButton.Text = "<close>";
            this.closeButton.Tooltip = null;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);

            this.cancelButton.AccessibleRole = AccessibleRole.PushButton;
            this.cancelButton.Checked = false;
            this.cancelButton.Cursor = Cursors.Default;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.Location = new Point(255, 198);
            this.cancelButton.MinimumDropDownSize = new Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(98, 25);
            this.cancelButton.StandartContextMenuBehaviour = true;
            this.cancelButton.TabIndex = 0;
            this.cancelButton.TabStop = true;
            this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Cancel;
            this.cancelButton.Text = "<cancel>";
            this.cancelButton.Tooltip = null;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

            this.nameInstrumentLabel.AutoSize = true;
            this.nameInstrumentLabel.CustomBackColor = Color.Empty;
            this.nameInstrumentLabel.CustomForeColor = Color.Empty;
            this.nameInstrumentLabel.Location = new Point(0, 0);
            this.nameInstrumentLabel.Name = "nameInstrumentLabel";
            this.nameInstrumentLabel.Size = new Size(51, 13);
            this.nameInstrumentLabel.TabIndex = 0;
            this.nameInstrumentLabel.Text = "Symbol";
            this.nameInstrumentLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.nameInstrumentLabel.TextAlignment = StringAlignment.Near;
            this.nameInstrumentLabel.TextLineAlignment = StringAlignment.Center;

            this.instrumentLabel.CustomBackColor = Color.Empty;
            this.instrumentLabel.CustomForeColor = Color.Empty;
            this.instrumentLabel.Location = new Point(115, 0);
            this.instrumentLabel.MaximumSize = new Size(270, 0);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.Size = new Size(270, 13);
            this.instrumentLabel.AutoEllipsis = true;
            this.instrumentLabel.UseCompatibleTextRendering = true;
            this.instrumentLabel.WordWrap = false;
            this.instrumentLabel.TabIndex = 1;
            this.instrumentLabel.Text = "<instrument>";
            this.instrumentLabel.TextAlign = ContentAlignment.TopLeft;

            this.powerOfAttorneyLabel.AutoSize = true;
            this.powerOfAttorneyLabel.CustomBackColor = Color.Empty;
            this.powerOfAttorneyLabel.CustomForeColor = Color.Empty;
            this.powerOfAttorneyLabel.Location = new Point(0, 22);
            this.powerOfAttorneyLabel.Name = "powerOfAttorneyLabel";
            this.powerOfAttorneyLabel.Size = new Size(51, 13);
            this.powerOfAttorneyLabel.TabIndex = 0;
            this.powerOfAttorneyLabel.Text = "PowerOfAttorney";
            this.powerOfAttorneyLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.powerOfAttorneyLabel.TextAlignment = StringAlignment.Near;
            this.powerOfAttorneyLabel.TextLineAlignment = StringAlignment.Center;

            this.receivedByLabel.AutoSize = true;
            this.receivedByLabel.CustomBackColor = Color.Empty;
            this.receivedByLabel.CustomForeColor = Color.Empty;
            this.receivedByLabel.Location = new Point(0, 22);
            this.receivedByLabel.Name = "receivedByLabel";
            this.receivedByLabel.Size = new Size(51, 13);
            this.receivedByLabel.TabIndex = 0;
            this.receivedByLabel.Text = "Received By";
            this.receivedByLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.receivedByLabel.TextAlignment = StringAlignment.Near;
            this.receivedByLabel.TextLineAlignment = StringAlignment.Center;

            this.powerOfAttorneyList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.powerOfAttorneyList.DroppedDown = false;
            this.powerOfAttorneyList.Location = new Point(115, 20);
            this.powerOfAttorneyList.MaxDisplayedItems = 10;
            this.powerOfAttorneyList.MaxDropDownWidth = 400;
            this.powerOfAttorneyList.MinDropDownWidth = 20;
            this.powerOfAttorneyList.Name = "powerOfAttorneyList";
            this.powerOfAttorneyList.SelectedIndex = -1;
            this.powerOfAttorneyList.SelectedItem = null;
            this.powerOfAttorneyList.Size = new Size(100, 21);
            this.powerOfAttorneyList.TabIndex = 2;

            this.receivedByList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.receivedByList.DroppedDown = false;
            this.receivedByList.Location = new Point(115, 20);
            this.receivedByList.MaxDisplayedItems = 10;
            this.receivedByList.MaxDropDownWidth = 400;
            this.receivedByList.MinDropDownWidth = 20;
            this.receivedByList.Name = "receivedByList";
            this.receivedByList.SelectedIndex = -1;
            this.receivedByList.SelectedItem = null;
            this.receivedByList.Size = new Size(100, 21);
            this.receivedByList.TabIndex = 3;

            this.totalLabel.AutoSize = true;
            this.totalLabel.CustomBackColor = Color.Empty;
            this.totalLabel.CustomForeColor = Color.Empty;
            this.totalLabel.Dock = DockStyle.Left;
            this.totalLabel.Location = new Point(41, 0);
            this.totalLabel.MaximumSize = new Size(270, 0);
            this.totalLabel.Name = "totalLabel";
            this.totalLabel.Size = new Size(49, 13);
            this.totalLabel.TabIndex = 3;
            this.totalLabel.Text = "<total>";
            this.totalLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.totalLabel.TextAlignment = StringAlignment.Near;
            this.totalLabel.TextLineAlignment = StringAlignment.Center;

            this.nameTotalLabel.AutoSize = true;
            this.nameTotalLabel.CustomBackColor = Color.Empty;
            this.nameTotalLabel.CustomForeColor = Color.Empty;
            this.nameTotalLabel.Dock = DockStyle.Left;
            this.nameTotalLabel.Location = new Point(0, 0);
            this.nameTotalLabel.Name = "nameTotalLabel";
            this.nameTotalLabel.Size = new Size(41, 13);
            this.nameTotalLabel.TabIndex = 2;
            this.nameTotalLabel.Text = "Total";
            this.nameTotalLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.nameTotalLabel.TextAlignment = StringAlignment.Near;
            this.nameTotalLabel.TextLineAlignment = StringAlignment.Center;

            this.panel1.Controls.Add(this.receivedByList);
            this.panel1.Controls.Add(this.receivedByLabel);
            this.panel1.Controls.Add(this.powerOfAttorneyList);
            this.panel1.Controls.Add(this.powerOfAttorneyLabel);
            this.panel1.Controls.Add(this.instrumentLabel);
            this.panel1.Controls.Add(this.nameInstrumentLabel);
            this.panel1.Location = new Point(10, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(343, 36);
            this.panel1.TabIndex = 8;

            this.panel2.Controls.Add(this.totalLabel);
            this.panel2.Controls.Add(this.nameTotalLabel);
            this.panel2.Location = new Point(10, 168);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(343, 20);
            this.panel2.TabIndex = 9;

            this.tablePanel.Location = new Point(12, 26);
            this.tablePanel.Name = "tablePanel";
            this.tablePanel.Size = new Size(340, 135);
            this.tablePanel.TabIndex = 10;

            this.AutoSize = true;
            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(367, 256);
            this.Controls.Add(this.tablePanel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.closeButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "MutualClosingScr";
            this.StartPosition = FormStartPosition.CenterScreen;
            ((ISupportInitialize)this.closeButton).EndInit();
            ((ISupportInitialize)this.cancelButton).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the designer's placeholder texts with localized strings, sets the tooltips of
        /// both combos, and attaches the F1 help handler.
        /// </summary>
        private void ApplyLocalization()
        {
            this.Text = Localizer.GetString("screen.mutual.title");
            this.nameInstrumentLabel.Text = Localizer.GetString("screen.mutual.instrument");
            this.nameTotalLabel.Text = Localizer.GetString("screen.mutual.total");
            this.closeButton.Text = Localizer.GetString("screen.mutual.ok");
            this.cancelButton.Text = Localizer.GetString("screen.mutual.cancel");
            this.powerOfAttorneyLabel.Text = Localizer.GetString("screen.mutual.powerOfAttorney");
            this.receivedByLabel.Text = Localizer.GetString("screen.mutual.ReceivedBy");
            ToolTipHelper.ToolTipService().SetToolTip(this.powerOfAttorneyList, Localizer.GetString("screen.mutual.powerOfAttorney.Tooltip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.receivedByList, Localizer.GetString("screen.mutual.ReceivedBy.Tooltip"), false, false);
            this.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
        }

        /// <summary>
        /// The close request goes out with OnPositionsClosed as its callback, and the form closes
        /// straight after sending rather than waiting for the result.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            this.ClosePositions();
            this.Close();
        }

        /// <summary>
        /// Help is shown over the main window under the "mutual" topic rather than over this
        /// dialog.
        /// </summary>
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Ui2.ComboHelper.ShowHelp(NetTrader.MainForm.Instance, "mutual");
        }

        /// <summary>
        /// Closes the dialog without sending anything.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
