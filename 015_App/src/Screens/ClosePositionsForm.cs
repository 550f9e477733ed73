/*
 * Shows a dialog that hosts a CloseAllPositionsPanel to cancel orders or close positions, either
 * all of them or a selected subset. Callers go through ShowCloseAllPositions, which checks the
 * session's connection and permission, builds the form, hands optional accounts and instruments to
 * the panel and shows it modelessly. The panel's OnClose event closes the form, and closing
 * disposes the panel and nulls the field, which ThemeChanged checks before restyling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

using App.Panels;
using OrderEntry2;
using Controls2;
using Resources;
using Instruments2;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
// The selected orders and positions the close / cancel dialog gets (the panels hand PositionBase lists).
using IPositionsBase_Position = OrderTypes.PositionBase;


namespace Screens
{
    [ScreenName("ClosePosScr")]
    public partial class ClosePositionsForm : AdvancedForm, ITEClientWindow
    {

        /// <summary>
        /// Private, so instances come from inside the class, here through ShowCloseAllPositions; a
        /// null selection means the panel works on everything.
        /// </summary>
        private ClosePositionsForm(bool orders, List<IPositionsBase_Position> selectedBaseOrdersPositions)
        {
            InitializeComponent();

            // Runs after InitializeComponent, which turned the minimize box off, so this setting
            // wins.
            MinimizeBox = true;

            DrawThemeFooter = false;

            if (orders)
            {
                Text = Charting.Localization2.Translate("screen.CloseAllPosition.CancelOrders.title");
            }
            else
            {
                Text = Charting.Localization2.Translate("screen.CloseAllPosition.ClosePositions.title");
            }

            // Any non-null list, even an empty one, swaps the generic title for the "selected"
            // wording.
            if (selectedBaseOrdersPositions != null)
            {
                if (orders)
                {
                    Text = Charting.Localization2.Translate("screen.CloseAllPosition.cancelOrder") + " " + Charting.Localization2.Translate("screen.CloseAllPosition.cancelSelected");
                }
                else
                {
                    Text = Charting.Localization2.Translate("screen.CloseAllPosition.closePosition") + " " + Charting.Localization2.Translate("screen.CloseAllPosition.closeSelected");
                }
            }

            closePanel = new CloseAllPositionsPanel(global::Charting.UserSession.Current, orders, selectedBaseOrdersPositions);
            closePanel.Dock = DockStyle.Fill;

            // Overrides the smaller minimum size set in InitializeComponent.
            this.MinimumSize = new System.Drawing.Size(445, 360);

            closePanel.OnClose += ClosePanel_OnClose;
            Controls.Add(closePanel);

            // Called once the panel exists, so the panel gets the theme along with the form.
            ThemeChanged();

            this.HelpTopic = orders ? "CancelAllOrders.helpIndex" : "ClosePos.helpIndex";
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;

            if (closePanel != null)
            {
                closePanel.ApplyTheme();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Nulling the field stops a later ThemeChanged or a second close from touching the
            // disposed panel.
            if (closePanel != null)
            {
                closePanel.Dispose();
                closePanel = null;
            }
        }

        private void ClosePanel_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        public static void ShowCloseAllPositions(bool orders, List<IPositionsBase_Position> selectedOrders, List<InstrumentDescription> allIns, List<Account> accounts)
        {
            if (!global::Charting.UserSession.Current.IsConnected) // "disconnected mode": the session's cache is not logged in
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }

            // Orders always pass this check; positions open the dialog only when the session
            // reports that function as not allowed. If neither holds, nothing is shown and no
            // message appears.
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) || orders)
            {
                ClosePositionsForm ClosePosElem = new ClosePositionsForm(orders, selectedOrders);
                // Null or empty lists leave the panel with the accounts and instruments it already
                // has.
                if (accounts != null && accounts.Count > 0)
                {
                    ClosePosElem.closePanel.SetAccounts(accounts);
                }
                if (allIns != null && allIns.Count > 0)
                {
                    ClosePosElem.closePanel.SetInstruments(allIns);
                }
                ClosePosElem.Show();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// MinimizeBox, MinimumSize and Text set here are all replaced by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.MinimumSize = new System.Drawing.Size(405,335);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClosePosScr";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Close All Positions";
            this.ResumeLayout(false);
        }
    }
}
