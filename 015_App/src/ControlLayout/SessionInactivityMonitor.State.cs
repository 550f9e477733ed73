using System;

namespace ControlLayout
{
    /// <summary>
    /// The watcher's state: the main window it belongs to, the timeout dialog while it is open, and
    /// the user's activity that restarts the idle count.
    /// </summary>
    public partial class SessionInactivityMonitor
    {
        private readonly Screens.MainFormBase mainForm;

        private ConfirmationDialog timeoutDialog;

        /// <summary>
        /// The user did something (the main window hands its activity event here): the idle time
        /// counts from now.
        /// </summary>
        public void OnActivity(object sender, EventArgs e)
        {
            LastCheckTime = DateTime.UtcNow;
        }
    }
}
