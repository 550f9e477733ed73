using System.Windows.Forms;

namespace ControlLayout
{
    /// <summary>
    /// Stand-in for the WPF login window (WPF is not run here). The login this program shows is
    /// App.MutualClosing.LoginScreen: TryFindLoginScreen tells whether one of those is open.
    /// </summary>
    internal class LoginScreenWPF
    {
        private LoginScreenWPF(Form window)
        {
            Window = window;
        }

        /// <summary>The open login form.</summary>
        public Form Window { get; }

        public static bool TryFindLoginScreen(out LoginScreenWPF screen)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is App.MutualClosing.LoginScreen && form.Visible)
                {
                    screen = new LoginScreenWPF(form);
                    return true;
                }
            }
            screen = null;
            return false;
        }
    }
}
