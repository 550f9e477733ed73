using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using App.Trading.Ui;
using BrokerModels;
using ControlLayout;

namespace TradeControls.Trading
{
    static class PretradeRiskGuard
    {
        private const int LimitOrderType = 10030;

        /// <summary>
        /// Returns true when the order may go ahead. Only limit orders on instruments that have
        /// price-limit info are checked. The user can override a breach by answering Yes, and that
        /// breach is then logged.
        /// </summary>
        public static bool ValidatePretradeRisk(IInstrument instrument, Account account, int orderType, int side, double price)
        {
            // The confirmation dialog must run on the UI thread (the control the main form registers
            // as the UI thread's), so calls from other threads are marshalled there and block until
            // the user answers.
            if (Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
                return (bool)Bindings2.ComboBoxHelper.UiThreadControl.Invoke(new Func<IInstrument, Account, int, int, double, bool>(ValidatePretradeRisk), instrument, account, orderType, side, price);
            
            // A null instrument, or one with no price-limit data, is always allowed.
            if (instrument == null || instrument.PretradeRiskInfos.Count == 0)
                return true;

            if (orderType != LimitOrderType)
                return true;

            string error = PretradeRiskInfo.GetErrorByPretradeRisk(instrument, account, side, price);

            if (String.IsNullOrEmpty(error))
                return true;

            // Any answer other than Yes, including closing the dialog, rejects the order.
            if (OrderEntry2.AdvancedMessageBox.ShowWithFocus(error, Charting.Localization2.Translate("screen.PriceLimits.Title"), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.ConfimeationRegularSizeOne) != DialogResult.Yes)
                return false;

            // The accepted warning goes to the program's log at INFO level (Utils.Log).
            global::com.TalnoNor.Trading.util.Utils.Log(error);

            return true;
        }
    }       
}
