using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using Dialogs;
using LorbeVik.Cache.Orders;

namespace OrderEntry2
{
    /// <summary>
    /// Hands the message boxes to the trading logic's common dialogs (018's Dialogs.MessageBoxes,
    /// through which the order checks and confirmations ask the user; without them every prompt
    /// answers OK unseen). AdvancedMessageBox.RegisterCallbacks gives its seven show functions in the
    /// order MessageBoxes.Initialize takes them; the logic's prompt types hold the values of the
    /// box's (PromptResult / PromptButtons the values of DialogResult / MessageBoxButtons, PromptIcon
    /// those of AdvancedMessageBoxIcon), so each is passed over as its value, and a confirmation's
    /// parameter rows go into the confirmation dialog's parameter holder.
    /// </summary>
    public static class ConfirmationParameters
    {
        public delegate DialogResult MessageWithAccountHandler(string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings);

        public delegate DialogResult ThreadSafeMessageWithAccountHandler(string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState);

        public delegate DialogResult ConfirmScreenHandler(ConfirmationParams<OrderConfirmationParameter> confirmParams, string message, string caption, MessageBoxButtons buttons, ref bool showNextParam, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings, AdvancedMessageBoxIcon icon, string commissionInfo);

        public static void SetAdvancedMessageBoxShow(
            Func<string, string, DialogResult> showMessage,
            Func<string, string, MessageBoxButtons, AdvancedMessageBoxIcon, bool, object, string, bool, DialogResult> showMessageWithButtons,
            MessageWithAccountHandler showMessageWithAccount,
            Func<string, string, DialogResult> showMessageThreadSafe,
            ThreadSafeMessageWithAccountHandler showMessageWithAccountThreadSafe,
            Func<string, string, MessageBoxButtons, AdvancedMessageBoxIcon, DialogResult> showMessageWithIconThreadSafe,
            ConfirmScreenHandler showConfirmScreen)
        {
            MessageBoxes.Initialize(
                (message, caption) => (PromptResult)showMessage(message, caption),
                (message, caption, buttons, icon, playSound, parentForm, additionalErrorStrings, allowCloseButton) =>
                    (PromptResult)showMessageWithButtons(message, caption, (MessageBoxButtons)buttons, (AdvancedMessageBoxIcon)icon, playSound, parentForm, additionalErrorStrings, allowCloseButton),
                (string message, string caption, PromptButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings) =>
                    (PromptResult)showMessageWithAccount(message, caption, (MessageBoxButtons)buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState, warnings),
                (message, caption) => (PromptResult)showMessageThreadSafe(message, caption),
                (string message, string caption, PromptButtons buttons, ref bool showNextParam, Trading.Orders.IInstrument ins, Account acc, object parentForm, string additionalErrorStrings, bool defCheckBoxState) =>
                    (PromptResult)showMessageWithAccountThreadSafe(message, caption, (MessageBoxButtons)buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState),
                (message, caption, buttons, icon) =>
                    (PromptResult)showMessageWithIconThreadSafe(message, caption, (MessageBoxButtons)buttons, (AdvancedMessageBoxIcon)icon),
                (SortedDictionary<OrderConfirmationParameter, string> confirmParams, string message, string caption, PromptButtons buttons, ref bool showNextParam, object parentForm, string additionalErrorStrings, bool defCheckBoxState, string warnings, AdvancedMessageBoxIcon icon) =>
                {
                    var rows = new ConfirmationParams<OrderConfirmationParameter>();
                    rows.SetDictParameterText(confirmParams);
                    return (PromptResult)showConfirmScreen(rows, message, caption, (MessageBoxButtons)buttons, ref showNextParam, parentForm, additionalErrorStrings, defCheckBoxState, warnings, icon, string.Empty);
                });
        }
    }
}
