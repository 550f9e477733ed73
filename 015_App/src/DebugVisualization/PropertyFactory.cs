using System;
using System.Collections;
using System.Drawing.Design;
using System.Web;
using com.TalnoNor.Trading.util;


namespace DebugVisualization
{
    /// <summary>
    /// Builds editable property items from plain optimizer settings, one item per key, grouped
    /// under the general property category.
    /// </summary>
    internal class PropertyFactory
    {
        public static ConnectionField CreatePropertyItem(object key, object val)
        {
            ConnectionField p = null;
            string k = key.ToString();
            // The written FPType kinds are the program's property type codes, as the builder's own
            // settings use them (BackTestSettings, BuilderSettings): bool 4, int with bounds 0,
            // double with bounds 1, string 3, a choice of strings 27, an int chosen from a combo 185.

            if (val is Boolean)
            {
                p = new ConnectionField(k, val, 4, "property.General");
            }
            else if (val is Int32)
            {
                p = new ConnectionField(k, val, 0, "property.General");
            }
            else if (val is Double || val is Decimal)
            {
                p = new ConnectionField(k, val, 1, "property.General");
                p.Increment = 0.01;
                p.DecimalPlaces = 2;
            }
            else if (val is string)
            {
                p = new ConnectionField(k, val, 3, "property.General");
            }
            else
            {
                // Only bool, int, double, decimal and string values get an item; any other type
                // yields null so the caller can tell it was skipped.
                return null;
            }
            // (The written code re-set each item's values source to itself here,
            // p.SetValuesSource(p.GetValuesSource()); the program's property items have no values
            // source.)
            switch (k)
            {
                // This key replaces the item built above with an optimization-type field.
                case "Optimize":
                    // The optimize direction, an int the settings then offer as a choice (Maximize /
                    // Minimize ComboItems set by BackTestSettings): the program's int-combo type 185,
                    // as BackTestSettings' other int choices (Range, OrderTriggerMode, OptAlgoType).
                    p = new ConnectionField(k, val, 185, "property.General");
                    break;
                // Probabilities are bounded to the closed range 0 to 1.
                case "Mutation probability":
                case "Crossover probability":
                    p.MinValue = 0;
                    p.MaxValue = 1;
                    break;
                // Keys are matched by exact display text; a renamed setting loses its bounds
                // silently.
                case "Chromosomes count":
                    p.MinValue = 3;
                    p.MaxValue = 999;
                    break;
                case "Particles count":
                    p.MinValue = 2;
                    p.MaxValue = 999;
                    break;
                case "Maximum of iterations":
                    p.MinValue = 1;
                    p.MaxValue = 9999;
                    break;
            }

            return p;
        }

        /// <summary>
        /// Enum values become string lists; everything else goes through CreatePropertyItem. Any
        /// exception is handled once and the items built so far are returned.
        /// </summary>
        public static ArrayList CreatePropertyItems(Hashtable props, string parentGroup = "")
        {
            ArrayList list = new ArrayList();
            try
            {
                ConnectionField spec;
                foreach (object key in props.Keys)
                {
                    object val = props[key];
                    if (val is Enum)
                    {
                        Type enumType = val.GetType();
                        ArrayList mainsign = new ArrayList();
                        // Walks enum values from 0 upward and stops at the first number with no
                        // named member, whose ToString is just the digits. Only contiguous values
                        // starting at 0 are listed, so an enum that starts at 1 gives an empty
                        // list.
                        for (int i = 0; i < int.MaxValue; i++)
                        {
                            object o = Enum.ToObject(enumType, i);
                            if (o.ToString() == i.ToString())
                            {
                                break;
                            }
                            mainsign.Add(o.ToString());
                        }

                        spec = new ConnectionField(key.ToString(), val.ToString(), 27,
                            "property.General", (string[]) mainsign.ToArray(typeof(string)));
                    }
                    else
                    {
                        spec = CreatePropertyItem(key.ToString(), val);
                    }

                    // CreatePropertyItem returns null for unsupported types; such a value is
                    // skipped.
                    if (spec == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(parentGroup))
                    {
                        spec.SetParentCategory(parentGroup);
                    }

                    // Hashtable key order is not defined, so item order may differ between runs.
                    list.Add(spec);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            return list;
        }
    }
}
