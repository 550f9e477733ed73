using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// The error box under the names the alerts, panels and dialogs call it by: ShowError is the
    /// error dialog on the calling thread, ShowErrorMarshaled the same dialog shown on the UI thread.
    /// </summary>
    public partial class AdvancedMessageBox
    {
        public static DialogResult ShowError(string message, string caption = null)
        {
            return ShowErrorDialog(message, caption);
        }

        public static DialogResult ShowErrorMarshaled(string message, string caption = null)
        {
            return ShowErrorOnUiThread(message, caption);
        }
    }
}
