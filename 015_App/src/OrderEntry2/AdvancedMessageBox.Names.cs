using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;

namespace OrderEntry2
{
    /// <summary>
    /// The error box under the names the alerts, panels and dialogs call it by: ShowError is the
    /// error dialog on the calling thread, ShowErrorMarshaled the same dialog shown on the UI thread.
    /// </summary>
    public partial class AdvancedMessageBox
    {
        public static DialogResult ShowErrorMarshaled(string message, string caption = null)
        {
            return ShowErrorOnUiThread(message, caption);
        }

        /// <summary>
        /// The modal box on top (no show-next-time check box) under the name the dialogs and panels
        /// written for the older message box call it by: ShowWithFocus with no warnings and no
        /// button focused.
        /// </summary>
        public static DialogResult ShowWithOptions(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
            AdvancedMessageBoxIcon icon = AdvancedMessageBoxIcon.None, bool playSound = true, IWin32Window parentForm = null,
            string additionalErrorStrings = null, bool allowClosebutton = true)
        {
            return ShowWithFocus(message, caption, buttons, icon, playSound, parentForm, additionalErrorStrings, allowClosebutton);
        }
    }
}
