/*
 * Turns settings text into constraints: a comparison symbol becomes a CompareMode, and a target
 * name with a number and a symbol becomes a ValueConstration.
 */
using com.TalnoNor.Trading.controls.builder.cache;

using System;
using System.Web;

namespace Optimization
{
    class ConditionFactory
    {
        /// <summary>
        /// Only "&gt;=", "&lt;=" and "==" are recognized; any other text, null included, gives
        /// Default.
        /// </summary>
        public static CompareMode ParseCompareMode(string value)
        {
            CompareMode c = CompareMode.Default;
            switch (value)
            {
                case ">=":
                    c = CompareMode.MoreOrEqual;
                    break;
                case "<=":
                    c = CompareMode.LessOrEqual;
                    break;
                case "==":
                    c = CompareMode.Equal;
                    break;
                default:
                    c = CompareMode.Default;
                    break;
            }
            return c;

        }

        /// <summary>
        /// The name must match a Target name exactly. It returns null for an unknown name, for the
        /// name "Default", or for an unrecognized symbol. For example, ("Profit", 100, "&gt;=")
        /// yields Profit, MoreOrEqual, 100.
        /// </summary>
        public static ValueConstration CreateValueConstration(string name, double value, string compareMode)
        {
            Target tgt = Target.Default;
            foreach (Target p in Enum.GetValues(typeof(Target)))
            {
                if (p.ToString() == name)
                {
                    tgt = p;
                }
            }
            CompareMode m = ParseCompareMode(compareMode);
            if (tgt != Target.Default && m != CompareMode.Default)
            {
                return new ValueConstration(tgt, m, value);
            }

            return null;
        }
    }
}
