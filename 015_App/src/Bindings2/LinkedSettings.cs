using System.Collections;

namespace Bindings2
{
    /// <summary>
    /// The settings of the linked (bound) panels as the main window loads them from program.ini (not in the web
    /// terminal): the list as last loaded, which the panels read their link settings from.
    /// </summary>
    public static class LinkedSettings
    {
        private static ArrayList loaded = new ArrayList();

        public static void Load(ArrayList properties)
        {
            loaded = properties ?? new ArrayList();
        }
    }
}
