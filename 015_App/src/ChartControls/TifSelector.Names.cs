using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace ChartControls
{
    /// <summary>A time in force with its expiry date, the value of a TIF setting (the selector edits both).</summary>
    public class ExpiryValue
    {
        public int timeInForce;
        public DateTime date;
    }

    /// <summary>
    /// The TIF selector's names: the order types a TIF setting is for (kept on the setting; none set = every kind), and
    /// the permitted routes as routing ids (the session's routes, by name) and back to their route.
    /// </summary>
    internal static class TifSelectorNames
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ChartStyles.PropertyItem, ArrayList> orderTypesByProperty =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ChartStyles.PropertyItem, ArrayList>();

        extension(ChartStyles.PropertyItem property)
        {
            public ArrayList orderTypes
            {
                get { return orderTypesByProperty.TryGetValue(property, out var list) ? list : null; }
                set
                {
                    orderTypesByProperty.Remove(property);
                    if (value != null)
                        orderTypesByProperty.Add(property, value);
                }
            }
        }

        extension(global::RouteCaches.IRouteLookup routes)
        {
            public IEnumerable<string> GeneratePermissionRoutingIDs() =>
                (routes.Routes ?? new List<com.TalnoNor.Trading.cache.Route>()).Where(r => r != null).Select(r => r.Name);
        }
    }
}
