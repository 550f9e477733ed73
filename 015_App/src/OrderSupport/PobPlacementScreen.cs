using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using Resources;
using BrokerAccount = OrderTypes.GroupOperation;

namespace OrderSupport
{
    /// <summary>
    /// The confirmation the order builder asks for before it places one order for a group of accounts
    /// (OrderDialogs.ShowOrderDialog): it shows the order - instrument, quantity, type, validity,
    /// expiry, disclosed quantity, product type - and the accounts it goes to, and answers OK to place
    /// it or Cancel to drop it.
    /// </summary>
    [Controls2.ScreenNameAttribute("PobPlacementScr")]
    public class PobPlacementScreen : AdvancedForm, IThemeable
    {
        private readonly AdvancedLabel messageLabel;
        private readonly AdvancedButton okButton;
        private readonly AdvancedButton cancelButton;

        public PobPlacementScreen(List<BrokerAccount> accounts, InstrumentDescription instDescr, double amount, double origLotSize,
            int orderType, int duration, DateTime expireTime, double disclosedQty, ProductType productType)
        {
            messageLabel = new AdvancedLabel();
            okButton = new AdvancedButton();
            cancelButton = new AdvancedButton();

            SuspendLayout();
            messageLabel.AutoSize = true;
            messageLabel.Location = new Point(20, 20);
            messageLabel.MaximumSize = new Size(380, 0);
            messageLabel.TextAlign = ContentAlignment.TopLeft;
            messageLabel.Text = Describe(accounts, instDescr, amount, origLotSize, orderType, duration, expireTime, disclosedQty, productType);

            okButton.Size = new Size(90, 26);
            okButton.Text = Charting.Localization2.Translate("mamConfirmScreen.OK");
            okButton.DialogResult = DialogResult.OK;
            cancelButton.Size = new Size(90, 26);
            cancelButton.Text = Charting.Localization2.Translate("mamConfirmScreen.Cancel");
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.Add(messageLabel);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Charting.Localization2.Translate("mamConfirmScreen.Text");
            ResumeLayout(false);

            // The buttons sit under the text, right-aligned; the form grows with the account list.
            Size text = messageLabel.GetPreferredSize(new Size(380, 0));
            int buttonsTop = messageLabel.Top + text.Height + 20;
            ClientSize = new Size(420, buttonsTop + okButton.Height + 15);
            cancelButton.Location = new Point(ClientSize.Width - 20 - cancelButton.Width, buttonsTop);
            okButton.Location = new Point(cancelButton.Left - 10 - okButton.Width, buttonsTop);
            ThemeChanged();
        }

        /// <summary>
        /// The order's lines and the accounts' names, one a line. The quantity is shown in lots and,
        /// where the lot size is known, in units too (lots x lot size).
        /// </summary>
        private static string Describe(List<BrokerAccount> accounts, InstrumentDescription instDescr, double amount, double origLotSize,
            int orderType, int duration, DateTime expireTime, double disclosedQty, ProductType productType)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(instDescr != null ? instDescr.InstrumentName : string.Empty);
            string quantity = amount.ToString("0.########");
            if (origLotSize > 0 && origLotSize != 1)
            {
                quantity += " (" + (amount * origLotSize).ToString("0.########") + ")";
            }
            sb.AppendLine(Charting.Localization2.Translate("panel.newOrderEntry.amountLabel") + " " + quantity);
            sb.AppendLine(OrderTypes.OrderTypeMapper.GetOrderTypeName(orderType) + ", " + Charting.ActiveTradeManager.GetTifName(duration));
            if (expireTime != DateTime.MinValue && expireTime != default(DateTime))
            {
                sb.AppendLine(expireTime.ToString("g"));
            }
            if (disclosedQty > 0)
            {
                sb.AppendLine(disclosedQty.ToString("0.########"));
            }
            sb.AppendLine(Charting.Localization2.Translate("panel.newOrderEntry.ProductType") + " " + productType);
            if (accounts != null)
            {
                sb.AppendLine();
                sb.AppendLine(Charting.Localization2.Translate("panel.newOrderEntry.accountLabel"));
                foreach (BrokerAccount account in accounts)
                {
                    if (account != null)
                    {
                        sb.AppendLine(account.AccountName);
                    }
                }
            }
            return sb.ToString().TrimEnd();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
        }
    }
}
