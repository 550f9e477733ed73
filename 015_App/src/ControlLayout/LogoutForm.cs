using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLayout
{
    /// <summary>
    /// The modal step that signs the user out after inactivity: once shown it runs the session's logout
    /// (LoginManager.Logout, the main window's environment logout action) and closes.
    /// </summary>
    internal class LogoutForm : Form
    {
        private bool forceHttpLogin;

        private LogoutForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(1, 1);
        }

        public static LogoutForm Create()
        {
            return new LogoutForm();
        }

        /// <summary>The next sign-in is asked for through the login form (kept with the form; nothing else reads it).</summary>
        public void EnableForceHttpLogin()
        {
            forceHttpLogin = true;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Charting.AppContext.Instance?.GetLoginManager().Logout();
            Close();
        }
    }
}
