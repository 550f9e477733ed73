namespace Modules
{
    /// <summary>
    /// Starts the program's add-on modules: the script builder (BuilderManager, which reads the main
    /// window made just before), the plug-in panels (ExternalComponentLoader) and the client API
    /// (ClientApi.dll with its settings.xml beside the program, when present).
    /// </summary>
    public static class ModuleManager
    {
        public static void Initialize()
        {
            Builder.BuilderManager.Startup();
            Trading.Plugins.PluginStarter.Start();
            TradeHistory.ClientApiLoader.InitClientApi();
        }
    }
}
