/*
 * Holds per-order option values and provides the dialog callbacks that a trading helper calls
 * before placing single or basket orders. OrderOptions is a plain settings holder whose ToString
 * reduces it to its enabled flag. OrderDialogs has three static callbacks. ShowOrderDialog opens a
 * modal placement screen, marshalled onto the registered UI-thread control when needed, and skips
 * the screen when the account already has a hedge group cache. ConfirmGroupOrder turns a Yes/No
 * basket prompt into a bool, and ShowOrderConfirmation confirms allocations without asking.
 */
using com.TalnoNor.Trading.cache;
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.communications.server.response.portfolio_management;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.logic;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.logic.trading;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using TalnoNor.Cache;
using App.ConnectionSetup;
using BrokerModels;
using ControlLayout;

using AccountGroup = OrderTypes.AccountGroup;
using BrokerAccount = OrderTypes.GroupOperation;
namespace OrderSupport
{
    /// <summary>
    /// A new instance starts enabled, with an empty caption, ratio and multiplier of 1, precision
    /// 2, and zero tolerance, deviation and limit.
    /// </summary>
    public class OrderOptions
    {
        private decimal _tolerance;
        private decimal _deviation;
        private decimal _limit;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public decimal Tolerance
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        }

        public decimal Deviation
        {
            get { return _deviation; }
            set { _deviation = value; }
        }

        public decimal Ratio
        {
            get { return _ratio; }
            set { _ratio = value; }
        }

        public decimal Multiplier
        {
            get { return _multiplier; }
            set { _multiplier = value; }
        }

        public int Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        public decimal Limit
        {
            get { return _limit; }
            set { _limit = value; }
        }

        /// <summary>
        /// Serializes only the enabled flag, as "1" or "0"; every other setting is left out of the
        /// string.
        /// </summary>
        public override string ToString()
        {
            if (!_isEnabled)
            {
                return "0";
            }

            return "1";
        }

        private bool _isEnabled = true;
        private string _caption = "";
        private decimal _ratio = 1m;
        private decimal _multiplier = 1m;
        private int _precision = 2;
    }

    public static partial class OrderDialogs
    {
        /// <summary>
        /// Returns true to let placement go ahead. When the account's hedgeAccGroupCache is set,
        /// the screen is built but never shown and true is returned without asking the user. The
        /// account must be non-null because that field is read directly.
        /// </summary>
        public static bool ShowOrderDialog(List<BrokerAccount> accounts, BrokerAccount account, InstrumentDescription instDescr,
        double amount, double origLotSize, int orderType, int duration, DateTime expireTime, double disclosedQty, ProductType productType)
        {
            using (PobPlacementScreen answerForm = new PobPlacementScreen(accounts, instDescr, amount, origLotSize, orderType, duration, expireTime, disclosedQty, productType))
            {
                answerForm.TopMost = true;
                if (account.hedgeAccGroupCache == null)
                {
                    DialogResult result;
                    // The modal dialog is marshalled to the main UI thread (the control the main form
                    // registers as the UI thread's) when called from another thread, since WinForms
                    // windows must be shown on the thread that owns them.
                    if (Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
                    {
                        // Invoke blocks until ShowDialog finishes on the UI thread and passes back
                        // its DialogResult, so the result check below works the same on either
                        // path.
                        result = (DialogResult)Bindings2.ComboBoxHelper.UiThreadControl.Invoke(new Func<DialogResult>(answerForm.ShowDialog));
                    }
                    else
                    {
                        result = answerForm.ShowDialog();
                    }
                    if (result == DialogResult.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Only an explicit Yes counts as confirmation; No, Cancel or closing the prompt all return
        /// false.
        /// </summary>
        public static bool ConfirmGroupOrder(List<BrokerAccount> accounts, AccountGroup accGroup, string confirmMessage)
        {
            return BasketPlacementScreen.ShowMamConfirmation(accGroup, confirmMessage, accounts) == DialogResult.Yes;
        }

        public static bool ShowOrderConfirmation(List<BrokerAccount> accounts, AccountGroup accGroup, string confirmMessage)
        {
            // No prompt is shown here: the screen refreshes its keys, confirms the allocations
            // directly, and the method returns true whatever happened.
            BasketPlacementScreen screen = new BasketPlacementScreen(accGroup, confirmMessage, accounts);
            screen.UpdateKeys();
            screen.ConfirmAllocations();
            return true;
        }
    }
}
