namespace AccountLookup
{
    /// <summary>
    /// The commands of the environment menu and the sidebar: the general settings, the login, the
    /// help, the status bar, the trading lock.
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
