using System;
using System.Collections;
using System.Collections.Generic;

namespace Builder
{
    /// <summary>The optimization algorithm's settings as items of the builder's settings grid.</summary>
    internal static class OptimizerHelper
    {
        /// <summary>
        /// One grid item per setting, named by the prefix and the setting's key (the key ApplyProperties looks up), in
        /// the keys' alphabetical order: a check box for a flag, a whole-number or number editor for a number, text
        /// for the rest.
        /// </summary>
        internal static ArrayList ToProperties(Hashtable values, string prefix)
        {
            var list = new ArrayList();
            if (values == null)
                return list;
            var keys = new List<string>();
            foreach (object key in values.Keys)
                keys.Add(key.ToString());
            keys.Sort(StringComparer.Ordinal);
            foreach (string key in keys)
            {
                object value = values[key];
                int type = value is bool ? 4 : value is int ? 0 : value is double ? 1 : 3;
                list.Add(new PropertyItem(prefix + key, type == 3 && value != null ? value.ToString() : value, type, "property.General"));
            }
            return list;
        }
    }
}
