using System;
using System.Reflection;

namespace Runtime.Script
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class SimpleNumericAttribute : Attribute
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public int? DecimalPlaces { get; set; }

        public double? Increment { get; set; }

        public SimpleNumericAttribute(double min, double max)
        {
            Minimum = min;
            Maximum = max;
        }

        /// <summary>
        /// The increment follows from the decimals: 2 decimals give gives a step of 0.01.
        /// </summary>
        public SimpleNumericAttribute(int decimals)
        {
            DecimalPlaces = decimals;
            Increment = Math.Pow(10.0, -decimals);
        }

        public SimpleNumericAttribute(int decimals, double increment)
        {
            DecimalPlaces = decimals;
            Increment = increment;
        }

        public SimpleNumericAttribute(double min, double max, int decimals, double increment)
        {
            Minimum = min;
            Maximum = max;
            DecimalPlaces = decimals;
            Increment = increment;
        }

        /// <summary>
        /// The same with the names the newer scripts give: precision for the decimals, step for the increment.
        /// </summary>
        public SimpleNumericAttribute(double min, double max, long precision, double step)
            : this(min, max, (int)precision, step)
        {
        }
    }
}
