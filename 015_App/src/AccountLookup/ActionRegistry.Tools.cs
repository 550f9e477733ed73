namespace AccountLookup
{
    /// <summary>
    /// The commands of the tools menu: the script IDE, the futures fair value, installing plug-in
    /// panels, the scripts lookup.
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterToolsActions()
        {
            Register("TOOLS_EVOCODE", (object parameter) => (mainForm as Screens.MainForm)?.StartEvoCode(null, null));
            Register("TOOLS_FUTURES_FAIR_VALUE", (object parameter) => Screens.FuturesFairValueScreen.ShowScreen());
            Register("TOOLS_INSTALL_PRO_PANELS", (object parameter) => Trading.Plugins.ExternalComponentLoader.Instance.ImportFromDialog());
            // The scripts lookup (the script explorer, SCRIPTEXPLORER) over every script, as the panel factory opens it.
            Register("TOOLS_SCRIPTSERVER", (object parameter) =>
            {
                App.Panels.ScriptsLookupScreen lookup = new App.Panels.ScriptsLookupScreen(Resources.ScriptLookupMode.All, Charting.AppContext.Instance, false);
                lookup.RefreshTree();
                lookup.Show();
            });
        }
    }
}
