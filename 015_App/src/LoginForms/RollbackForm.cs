/*
 * Shows a dialog that asks the user to confirm rolling back a cached order, and sends the rollback
 * request when they confirm. The static entry point builds the form and shows it only if the
 * order's connection permits position administration; otherwise it shows an error message. The
 * form displays the order's open price in a disabled text box and paints position details in
 * OnPaint. It repaints whenever the main form raises its refresh event, subscribing in the
 * constructor and unsubscribing in OnClosed. Theme colors are applied at construction and again
 * whenever ThemeChanged is called.
 */
using System;
using AppPaths;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Theming;
using System.Windows.Forms;
using System.Drawing;
using App.ConnectionSetup;
using App.Trading.Ui;
using Forms2;
using Strategy;
using TradeRequests;
using BrokerModels;

namespace LoginForms
{
    public partial class RollbackForm : AdvancedForm
    {
        /// <summary>
        /// Cancel button: its Click handler closes the form without sending anything, and it is
        /// also the form's CancelButton, so Escape triggers it.
        /// </summary>
        private AdvancedButton hdy;
        /// <summary>
        /// Confirm button: its Click handler sends the rollback request, and it is the form's
        /// AcceptButton, so pressing Enter also sends the request.
        /// </summary>
        private AdvancedButton hdz;
        /// <summary>
        /// Shows the order's formatted open price; the constructor disables it, so the user cannot
        /// edit it.
        /// </summary>
        private AdvancedTextBox hea;
        private AdvancedLabel heb;

        /// <summary>
        /// Private, so callers go through OpenRollbackDialog. hef must run first because every
        /// later line sets properties on controls that hef creates.
        /// </summary>
        private RollbackForm(CachedOrder position, PlacementInfo.PlacedFrom placedFrom) : base(false)
        {

            hef();
            FormBorderStyle = FormBorderStyle.FixedSingle;
            DoubleBuffered = true;
            OriginSource = placedFrom;
            Position2 = position;

            // The localized title is followed by the order's own description, so each open dialog
            // names its order.
            Text = Localization.Localizer.GetString("screen.rollback.title") + " " + position.GetDescription();

            hea.Enabled = false;

            hdy.Text = Localization.Localizer.GetString("screen.rollback.close");
            hdz.Text = Localization.Localizer.GetString("screen.rollback.ok");
            heb.Text = Localization.Localizer.GetString("screen.rollback.orderPrice");
            // The price is formatted by the order's instrument, not by a general number format.
            hea.Text = position.GetInstrument().formatPrice(position.GetOpenPrice(), true);

            hdz.Style = AdvancedButtonStyle.Blue;
            // Called here because ThemeChanged colors BorderedPanel, which exists only after hef
            // has run.
            ThemeChanged();

            // This subscription keeps the form referenced by the main form until OnClosed removes
            // it.
            MainForm.Instance.RefreshRequested += OnRefreshRequested;
        }

        /// <summary>
        /// Creates and lays out all child controls in the designer style; layout is suspended while
        /// properties are set and resumed at the end so layout runs once.
        /// </summary>
        private void hef()
        {
            hdy = new AdvancedButton();
            hdz = new AdvancedButton();
            hea = new AdvancedTextBox();
            heb = new AdvancedLabel();
            BorderedPanel = new PanelControl();
            ((System.ComponentModel.ISupportInitialize)(hdy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(hdz)).BeginInit();
            BorderedPanel.SuspendLayout();
            SuspendLayout();
            // 
            // button1
            // 
            hdy.BackColor = System.Drawing.Color.Transparent;
            hdy.Checked = false;
            // Cancel is the button's starting result; hei only closes the form.
            hdy.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            hdy.Image = null;
            hdy.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            hdy.Location = new System.Drawing.Point(275, 289);
            hdy.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            hdy.Name = "button1";
            hdy.Size = new System.Drawing.Size(98, 25);
            hdy.StandartContextMenuBehaviour = true;
            hdy.TabIndex = 0;
            hdy.TabStop = true;
            hdy.Style = AdvancedButtonStyle.Standard;
            hdy.Text = "cancel";
            hdy.Click += new System.EventHandler(hei);
            // 
            // button2
            // 
            hdz.BackColor = System.Drawing.Color.Transparent;
            hdz.Checked = false;
            // OK is only the starting value; hej replaces it with the outcome of the send.
            hdz.DialogResult = System.Windows.Forms.DialogResult.OK;
            hdz.Image = null;
            hdz.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            hdz.Location = new System.Drawing.Point(171, 289);
            hdz.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            hdz.Name = "button2";
            hdz.Size = new System.Drawing.Size(98, 25);
            hdz.StandartContextMenuBehaviour = true;
            hdz.TabIndex = 1;
            hdz.TabStop = true;
            hdz.Style = AdvancedButtonStyle.Standard;
            hdz.Text = "perform";
            hdz.Click += new System.EventHandler(hej);
            // 
            // textBox1
            // 
            hea.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            hea.BackColor = System.Drawing.Color.Transparent;
            hea.Location = new System.Drawing.Point(170, 12);
            hea.MaxLength = 32767;
            hea.Multiline = false;
            hea.Name = "textBox1";
            hea.PasswordChar = '\0';
            hea.ReadOnly = false;
            hea.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            hea.SelectionLength = 0;
            hea.SelectionStart = 0;
            hea.Size = new System.Drawing.Size(200, 21);
            hea.TabIndex = 3;
            hea.WordWrap = true;
            // 
            // label2
            // 
            heb.CustomBackColor = System.Drawing.Color.Empty;
            heb.CustomForeColor = System.Drawing.Color.Empty;
            heb.Location = new System.Drawing.Point(18, 12);
            heb.Name = "label2";
            heb.Size = new System.Drawing.Size(84, 21);
            heb.TabIndex = 4;
            heb.Text = "Order price:";
            heb.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            heb.TextAlignment = System.Drawing.StringAlignment.Near;
            heb.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // advancedMainBorderedPanel1
            // 
            BorderedPanel.Controls.Add(heb);
            BorderedPanel.Controls.Add(hea);
            // The panel sits near the bottom of the 395×323 client area and leaves the upper part
            // free for the painted position info.
            BorderedPanel.Location = new System.Drawing.Point(2, 240);
            BorderedPanel.Name = "advancedMainBorderedPanel1";
            BorderedPanel.Size = new System.Drawing.Size(391, 40);
            BorderedPanel.TabIndex = 5;
            // 
            // TradeOperationScr
            // 
            AcceptButton = hdz;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            CancelButton = hdy;
            ClientSize = new System.Drawing.Size(395, 323);
            Controls.Add(BorderedPanel);
            Controls.Add(hdz);
            Controls.Add(hdy);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TradeOperationScr";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            // This placeholder title is replaced in the constructor by the localized title.
            Text = "Trade Operation";
            ((System.ComponentModel.ISupportInitialize)(hdy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(hdz)).EndInit();
            BorderedPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Shows the specified element.
        /// 
        /// </summary>
        /// <param name="position">Позиция, над которой совершаем какуето операцию.</param>
        /// <param name="placedFrom">константы из TradePlacedFromConstants</param>
        public static void OpenRollbackDialog(CachedOrder position, PlacementInfo.PlacedFrom placedFrom)
        {
            // The form is created before the permission check, so the check below decides only
            // whether it is shown.
            var tradeOperationScr = new RollbackForm(position, placedFrom);
            // The check uses the permissions of the order's own connection, so the same user may
            // be allowed on one connection and refused on another.
            if (position.GetConnection().GetPermissions().IsAllowed("FUNCTION_POSITIONSADMIN", null))
            {
                // Show is modeless, so this method returns at once and the caller never receives
                // the DialogResult set in hej.
                tradeOperationScr.Show();
            }
            else
            {
                // The English sentence is passed as the localization key and the caption is not
                // localized.
                MessageBoxHelper.ShowErrorDialog(Localization.Localizer.GetString("Administration of positions is not allowed for your account"), "Authentication error");
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws the order's details straight onto the form surface in the label's font; the
            // constant arguments are passed through unchanged.
            PanelPainter.DrawPositionInfo(e.Graphics, Position2, heb.Font, 0d, false, "panel.closePosition.QunatityToClose");
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribes before base processing so that a refresh raised after closing no longer
            // reaches this form.
            MainForm.Instance.RefreshRequested -= OnRefreshRequested;
            base.OnClosed(e);
        }

        private void OnRefreshRequested()
        {
            // Refresh invalidates and repaints right away, so OnPaint redraws with the order's
            // current data.
            Refresh();
        }

        private void hei(object sender, EventArgs e)
        {
            Close();
        }

        private void hej(object sender, EventArgs e)
        {
            // The request is built from the order and the source recorded when the dialog was
            // opened.
            OperationRequest a = RequestFactory.CreateRollbackRequest(Position2, OriginSource);
            bool done = Position2.GetConnection().GetTradingProxy().SendRequest(a);
            // If SendRequest returns true the result is OK; if it returns false the result is No.
            // For example, a request the proxy does not accept closes the dialog with No.
            DialogResult result = done ? DialogResult.OK : DialogResult.No;
            DialogResult = result;
            // The button's result is set as well, so it matches the form's result while Close
            // runs.
            hdz.DialogResult = result;
            Close();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Each separator color comes from the current theme, so switching themes and calling
            // this method recolors the form without rebuilding it.
            BorderedPanel.BorderColors.SetBackGroundColorTop(ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_SeparatorTopColor);
            BorderedPanel.BorderColors.BackGroundColorBottom = ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_SeparatorBottomColor;
            BorderedPanel.BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_BackgroundColor;
            BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_InfoAreaColor;
        }
    }
}
