using System.Windows.Forms;

namespace Screens
{
    public partial class MainForm
    {
        /// <summary>The status bar on the main window's caption (the script IDE writes its status only when it exists and on its thread).</summary>
        public Control StatusBar
        {
            get { return statusBarControl; }
        }

        /// <summary>Shows a status text in the caption's status line.</summary>
        public void SetStatusText(string text)
        {
            if (statusLabel != null)
            {
                statusLabel.Text = text;
            }
        }
    }
}
