namespace Modules
{
    /// <summary>
    /// Starts the program's add-on modules: the plug-in panels (ExternalComponentLoader) and the
    /// client API (ClientApi.dll with its settings.xml beside the program, when present).
    /// </summary>
    public static class ModuleManager
    {
        public static void Initialize()
        {
            Trading.Plugins.PluginStarter.Start();
            TradeHistory.ClientApiLoader.InitClientApi();
        }
    }
}
