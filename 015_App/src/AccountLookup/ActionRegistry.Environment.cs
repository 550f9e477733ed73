namespace AccountLookup
{
    /// <summary>
    /// The commands of the environment menu, the sidebar and the account menu: the general settings,
    /// the login and logout, the help, the status bar, the trading lock, the password changes.
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterEnvironmentActions()
        {
            // The general settings window, on the group of settings the caller names (a panel's
            // settings link passes its group, e.g. "property.Rss").
            Register("ENVIROMENT_SETTINGS", (object parameter) =>
            {
                string group = parameter as string;
                if (!string.IsNullOrEmpty(group))
                {
                    App.Binding.PropertiesForm.lastGroupKey = group;
                }
                App.Binding.PropertiesForm.ShowSettings();
            });
            Register("ENVIROMENT_LOGIN", (object parameter) => Screens.MainFormBase.TryLogin(true));
            // The sidebar's login and logout buttons both send this (and the session's logout): a connected
            // session is logged out, a disconnected one logs in again.
            Register("ENVIROMENT_LOGOUT", (object parameter) =>
            {
                Connections.ConnectionList connections = TradeHistory.TradeApplication.Instance.Connections;
                if (connections.FirstActive != null && connections.FirstActive.State != global::Connections.ConnectionState.Disconnected)
                    connections.DisconnectAll();
                else
                    Screens.MainFormBase.TryLogin(true);
            });
            Register("ENVIROMENT_PASSWORD", (object parameter) => Screens.ChangePasswordDialog.ShowChangePasswordDialog());
            Register("ENVIROMENT_TRADING_PASSWORD", (object parameter) =>
            {
                using (Screens.ChangePasswordScreen screen = new Screens.ChangePasswordScreen(TradeHistory.TradeApplication.Instance.TradeManager.DCache))
                {
                    screen.ShowDialog(mainForm);
                }
            });
            Register("ENVIROMENT_HELP", (object parameter) => ControlLayout.UiHelper.OpenHelpTopic(mainForm, parameter as string));
            // The status bar's trading lock when the user may not act from the interface: it only locks.
            Register("ENVIROMENT_LOCKTRADING", (object parameter) => com.TalnoNor.Trading.util.Utils.IsOverrideActive = true);
            Register("ENVIROMENT_SHOW_STATUSBAR", (object parameter) =>
            {
                Screens.MainForm main = mainForm as Screens.MainForm;
                if (main != null)
                {
                    main.StatusBarVisible = !main.StatusBarVisible;
                }
            });
        }
    }
}
