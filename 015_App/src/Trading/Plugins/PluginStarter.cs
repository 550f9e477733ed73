/*
 * Startup entry point that loads plug-in panels through the shared loader singleton.
 */
namespace Trading.Plugins
{
    public class PluginStarter
    {
        public static void Start()
        {
            ExternalComponentLoader.Instance.LoadPlugins();
        }
    }
}
