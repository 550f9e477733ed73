using System.Collections.Generic;

namespace App.Content2
{
    /// <summary>
    /// The full log panel's names of the collecting switch: records are kept while the panel's
    /// logging is off, and replayed when it is switched on.
    /// </summary>
    internal static partial class CollectionSwitch
    {
        public static void setEventCacheActive(bool active) => IsCollecting = active;
    }
}
