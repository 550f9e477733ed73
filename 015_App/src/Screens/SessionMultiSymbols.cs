using System.Collections.Generic;

namespace Screens
{
    /// <summary>
    /// The session's multi-symbol list: the list in use, and one set aside while the data cache has not loaded
    /// yet (Set), which Refresh takes up.
    /// </summary>
    public class SessionMultiSymbols
    {
        private List<MultiSymbolItem> items = new List<MultiSymbolItem>();
        private List<MultiSymbolItem> pending;

        /// <summary>The list in use (what the settings keep when program.ini has none).</summary>
        public object DefaultValue()
        {
            return items;
        }

        public void Replace(List<MultiSymbolItem> list)
        {
            items = list ?? new List<MultiSymbolItem>();
            pending = null;
        }

        public void Set(List<MultiSymbolItem> list)
        {
            pending = list;
        }

        /// <summary>A list set aside before the cache loaded comes into use.</summary>
        public void Refresh()
        {
            if (pending != null)
            {
                items = pending;
                pending = null;
            }
        }
    }
}
