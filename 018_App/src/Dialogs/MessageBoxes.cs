/*
 * Each dialog call forwards its arguments to a static delegate slot that the host fills through
 * Initialize. Every overload falls back to PromptResult.OK when its slot is empty, so before
 * Initialize, or after a null is passed for a slot, no dialog appears and callers go on as if the
 * user had confirmed. Initialize replaces all seven slots at once, so any slot passed as null is
 * cleared. The ref showNextParam flag goes straight to the handler, so whatever the handler writes
 * reaches the caller. With no handler, the flag keeps the caller's value.
 */
using System;
using System.Collections.Generic;
using OrderTypes;
using LorbeVik.Cache.Orders;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.cache;

namespace Dialogs
{
    /// <summary>
    /// Общие диалоги.
    /// </summary>
    internal class MessageBoxes
    {
        /// <summary>
        /// Первый показ диалога.
        /// </summary>
        private static Func<string, string, PromptResult> showMessage1;

        /// <summary>
        /// Второй показ диалога.
        /// </summary>
        private static Func<string, string, PromptButtons, PromptIcon, bool, object, string, bool, PromptResult> showMessage2;

        /// <summary>
        /// Третий показ диалога.
        /// </summary>
        private static MessageWithAccountHandler showMessage3;

        /// <summary>
        /// Первый показ диалога в треде.
        /// </summary>
        private static Func<string, string, PromptResult> showMessageTreadSafe1;

        /// <summary>
        /// Второй показ диалога в треде.
        /// </summary>
        private static ThreadSafeMessageWithAccountHandler showMessageTreadSafe2;

        /// <summary>
        /// Третий показ диалога в треде.
        /// </summary>
        private static ThreadSafeMessageIconHandler showMessageTreadSafe3;

        /// <summary>
        /// Показ ConfirmScreen.
        /// </summary>
        private static ConfirmScreenHandler showConfirmScreen;

        /// <summary>
        /// Установить общие диалоги.
        /// </summary>
        public static void Initialize(Func<string, string, PromptResult> showMessage1,
            Func<string, string, PromptButtons, PromptIcon, bool, object, string, bool, PromptResult> showMessage2,
            MessageWithAccountHandler showMessage3,
            Func<string, string, PromptResult> showMessageTreadSafe1,
            ThreadSafeMessageWithAccountHandler showMessageTreadSafe2,
            ThreadSafeMessageIconHandler showMessageTreadSafe3,
            ConfirmScreenHandler showConfirmScreen)
        {
            // The MessageBoxes prefix is needed because each parameter has the same name as its
            // field. Without it, each line would assign the parameter to itself and leave the
            // static slot unchanged.
            MessageBoxes.showMessage1 = showMessage1;
            MessageBoxes.showMessage2 = showMessage2;
            MessageBoxes.showMessage3 = showMessage3;
            MessageBoxes.showMessageTreadSafe1 = showMessageTreadSafe1;
            MessageBoxes.showMessageTreadSafe2 = showMessageTreadSafe2;
            MessageBoxes.showMessageTreadSafe3 = showMessageTreadSafe3;
            MessageBoxes.showConfirmScreen = showConfirmScreen;
        }

        /// <summary>
        /// Показать сообщение.
        /// </summary>
        public static PromptResult ShowMessage(String message, String caption = null)
        {
            // With no handler the message is dropped and OK is returned. For example,
            // ShowMessage("text") called before Initialize yields PromptResult.OK with nothing
            // shown.
            if (showMessage1 == null) return PromptResult.OK;
            return showMessage1(message, caption);
        }

        /// <summary>
        /// Показать общий диалог.
        /// </summary>
        public static PromptResult ShowMessage(string message, string caption, PromptButtons buttons = PromptButtons.OK, PromptIcon icon = PromptIcon.None, bool playSound = true, object parentForm = null, string additionalErrorStrings = null, bool allowClosebutton = true)
        {
            // A call with exactly a message and a caption resolves to the two-parameter overload
            // above. C# prefers the candidate that needs no default values filled in. This slot is
            // therefore reached only when at least a third argument, such as buttons, is supplied.
            // A missing handler again yields OK.
            if (showMessage2 == null) return PromptResult.OK;
            return showMessage2(message, caption, buttons, icon, playSound, parentForm, additionalErrorStrings, allowClosebutton);
        }

        /// <summary>
        ///  Показать общий диалог для подтверждения ордера.
        /// </summary>
        public static PromptResult ShowMessage(string message, string caption, PromptButtons buttons, ref bool showNextParam, IInstrument ins, Account acc, object parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "")
        {
            // The flag is passed by ref, so a handler can clear it to hide the next prompt. When
            // the slot is empty, the early return leaves the flag exactly as the caller set it.
            if (showMessage3 == null) return PromptResult.OK;
            return showMessage3(message, caption, buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState, warnings);
        }

        /// <summary>
        /// Показать сообщение в тредбезопасном режиме.
        /// </summary>
        public static PromptResult ShowMessageThreadSafe(string message, string caption = null)
        {
            // This uses its own slot, separate from the non-thread-safe message handler. Setting
            // only one of them leaves the other overload returning OK silently.
            if (showMessageTreadSafe1 == null) return PromptResult.OK;
            return showMessageTreadSafe1(message, caption);
        }

        /// <summary>
        /// Показать общий диалог в тредбезопасном режиме.
        /// </summary>
        public static PromptResult ShowMessageThreadSafe(string message, string caption, PromptButtons buttons, ref bool showNextParam, IInstrument ins = null, Account acc = null, object parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true)
        {
            // Unlike the order confirmation overload, the instrument and account default to null
            // here and there is no warnings parameter. Callers can omit them, and the handler must
            // accept nulls.
            if (showMessageTreadSafe2 == null) return PromptResult.OK;
            return showMessageTreadSafe2(message, caption, buttons, ref showNextParam, ins, acc, parentForm, additionalErrorStrings, defCheckBoxState);
        }

        /// <summary>
        /// Показать диалог с иконкой в тредбезопасном режиме.
        /// </summary>
        public static PromptResult ShowMessageThreadSafe(string message, string caption, PromptButtons buttons, PromptIcon icon)
        {
            // The null-conditional invoke with the null-coalescing OK gives the same fallback as
            // the explicit null checks above, in a single expression.
            return showMessageTreadSafe3?.Invoke(message, caption, buttons, icon) ?? PromptResult.OK;
        }

        /// <summary>
        /// Открыть форму ConfirmScreen.
        /// </summary>
        public static PromptResult ShowConfirmScreen(SortedDictionary<OrderConfirmationParameter, string> confirmParams, string message, string caption, PromptButtons buttons, ref bool showNextParam, object parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "", AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Question)
        {
            // A ref argument can be passed through the null-conditional Invoke. When
            // showConfirmScreen is null the whole call is skipped, showNextParam keeps its value,
            // and OK is returned. The icon defaults to Question unless the caller overrides it.
            return showConfirmScreen?.Invoke(confirmParams, message, caption, buttons, ref showNextParam, parentForm, additionalErrorStrings, defCheckBoxState, warnings, icon) ?? PromptResult.OK;
        }

        /// <summary>
        /// Делегат показа диалога с иконкой в тредбезопасном режиме.
        /// </summary>
        public delegate PromptResult ThreadSafeMessageIconHandler(string message, string caption, PromptButtons buttons, PromptIcon icon);

        /// <summary>
        /// Делегат показа диалога для подтверждения ордера.
        /// </summary>
        public delegate PromptResult MessageWithAccountHandler(string message, string caption, PromptButtons buttons, ref bool showNextParam, IInstrument ins, Account acc, object parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "");

        /// <summary>
        /// Делегат показа общего диалога в тредбезопасном режиме.
        /// </summary>
        public delegate PromptResult ThreadSafeMessageWithAccountHandler(string message, string caption, PromptButtons buttons, ref bool showNextParam, IInstrument ins, Account acc, object parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true);

        /// <summary>
        /// Делегат показа ConfirmScreen.
        /// </summary>
        public delegate PromptResult ConfirmScreenHandler(SortedDictionary<OrderConfirmationParameter, string> confirmParams, string message, string caption, PromptButtons buttons, ref bool showNextParam, object parentForm = null, string additionalErrorStrings = null, bool defCheckBoxState = true, string warnings = "", AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.Question);
    }
}
