/*
 * Keeps one shared table of indicator property values, keyed by window name, created on the first
 * GetInstance call. SaveProperties snapshots a window's DynProperty values, and ApplyProperties
 * later copies matching values onto an ActionBase's properties and passes the list to its
 * callBack. ClearAll drops every snapshot.
 */
using System.Collections.Generic;
using System.Collections;

using Charting;

namespace Charting3
{
    /**
     * Синглтон. Хранение данных для всплывающих окон настроек индикаторов
     */
    public class ChartPropertyStore
    {
        static ChartPropertyStore instance;

        /// <summary>
        /// Maps window name, then property name, to the saved value.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> wndData;

        private ChartPropertyStore()
        {
            wndData = new Dictionary<string, Dictionary<string, object>>();
        }

        public static ChartPropertyStore GetInstance()
        {
            if (instance == null)
                instance = new ChartPropertyStore();

            return instance;
        }

        public void SaveProperties(string name, ArrayList props)
        {
            if (!wndData.ContainsKey(name))
                wndData.Add(name, new Dictionary<string, object>());

            // Each save replaces the whole previous snapshot, so a property left out this time
            // does not keep an older value.
            wndData[name].Clear();

            for (int i = 0; i < props.Count; i++)
            {
                DynProperty p = props[i] as DynProperty;
                // Properties in the hidden and General groups are never stored, and
                // non-DynProperty entries are skipped.
                if (p != null && p.Group != "property.hidden" && p.Group != "property.General")
                {
                    wndData[name][p.Name] = p.Value;
                }
            }
        }

        public void ApplyProperties(string name, ActionBase caller)
        {
            if (wndData.ContainsKey(name))
            {
                Dictionary<string, object> data = wndData[name];
                ArrayList props = caller.Properties;
                for (int i = 0; i < props.Count; i++)
                {
                    DynProperty p = props[i] as DynProperty;
                    // Saved values with no matching property name are ignored. Parameters-group
                    // properties keep their current value.
                    if (p != null && data.ContainsKey(p.Name) && p.Group != "property.Parameters")//обновляем только нефиктивные свойства
                    {
                        p.Value = data[p.Name];
                    }
                }
                // callBack runs only when a snapshot exists for the name.
                caller.callBack(props);
            }
        }

        public void ClearAll()
        {
            wndData.Clear();
        }
    }
}
