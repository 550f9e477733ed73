/*
 * Shows confirmation dialogs for orders and account-group operations. ConfirmOrder asks modally
 * only when the account has no linked account, moves the dialog onto the main form's thread when
 * needed, and counts only OK as approval. ConfirmGroupOperation either gets its result at once
 * from the group dialog's static Confirm call or, when mamMode is set, opens the dialog and just
 * flags that confirmation is in progress.
 */
using Panels;
using System;
using System.Windows.Forms;
using TradeGraphics;
using LorbeVik;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using static Calendar;

namespace Panels
{
    /// <summary>
    /// Окна подтверждения заявок       
    /// </summary>
    public class OrderConfirmation: iTradeControlsGlobalConfirms
    {
        public OrderConfirmation() : base()
        {
        }
        
        public bool ConfirmOrder(List<Account> accounts, Account account, InstrumentDescription instrDescr, double amount, double origLotSize, int orderType, int duration, DateTime expireTime, double disclosedQty, ProductType productType)
        {
            using (NetTrader.OrderConfirmDialog box = new NetTrader.OrderConfirmDialog(accounts, instrDescr, amount, origLotSize, orderType, duration, expireTime, disclosedQty, productType))
            {
                // Accounts with a linked account are approved without a prompt, though the dialog
                // is still built and then disposed.
                if (account.LinkedAccount == null)
                {
                    DialogResult res;

                    if (Ui2.ComboHelper.mainForm != null && Ui2.ComboHelper.mainForm.InvokeRequired)
                    {
                        // Invoke runs ShowDialog on the main form's UI thread and hands its result
                        // back to this caller.
                        res = (DialogResult)Ui2.ComboHelper.mainForm.Invoke(new Func<DialogResult>(box.ShowDialog));
                    }
                    else
                    {
                        res = box.ShowDialog();
                    }

                    if (res == DialogResult.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
        }


        public void ConfirmGroupOperation(List<Account> accounts, AccountGroup accGroup, bool mamMode, string confirmMessage, ref MamLogQueueItem.MamLogOpResult res, ref bool isConfirmProcess)
        {
            if (!mamMode)
            {
                res = NetTrader.GroupConfirmDialog.Confirm(accGroup, confirmMessage, accounts);
                return;
            }
            // In this branch res is left unchanged; only isConfirmProcess records that the opened
            // dialog is still pending.
            var box = new NetTrader.GroupConfirmDialog(accGroup, confirmMessage, accounts);
            box.PrepareView();
            box.Open();
            isConfirmProcess = true;
        }
    }
}
