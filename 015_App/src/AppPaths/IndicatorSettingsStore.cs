using System.Collections;
using System.Collections.Generic;

namespace AppPaths
{
    /// <summary>
    /// The settings last given to an indicator, kept under its script's settings key (the file the
    /// script was loaded from) while the program runs: another indicator of the same script takes
    /// them (Apply), so a test of an indicator runs with the inputs it was last given.
    /// </summary>
    public class IndicatorSettingsStore
    {
        private static readonly IndicatorSettingsStore instance = new IndicatorSettingsStore();

        private readonly Dictionary<string, ArrayList> settings = new Dictionary<string, ArrayList>();

        public static IndicatorSettingsStore Instance()
        {
            return instance;
        }

        /// <summary>
        /// Keeps the settings under the key in place of those kept before. A null key keeps nothing.
        /// </summary>
        public void Keep(string key, ArrayList properties)
        {
            if (key == null)
                return;
            lock (settings)
            {
                settings[key] = properties;
            }
        }

        /// <summary>
        /// Gives the group the settings kept under the key; with none kept the group is left as it is.
        /// </summary>
        public void Apply(string key, ISettingsGroup group)
        {
            ArrayList kept;
            lock (settings)
            {
                if (key == null || !settings.TryGetValue(key, out kept))
                    return;
            }
            group.callBack(new ArrayList(kept));
        }
    }
}
