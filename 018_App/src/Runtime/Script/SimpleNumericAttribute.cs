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

        public SimpleNumericAttribute(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// The increment follows from precision: a precision of 2 gives a step of 0.01.
        /// </summary>
        public SimpleNumericAttribute(int precision)
        {
            DecimalPlaces = precision;
            Increment = Math.Pow(10.0, -precision);
        }

        public SimpleNumericAttribute(int precision, double increment)
        {
            DecimalPlaces = precision;
            Increment = increment;
        }

        public SimpleNumericAttribute(double minimum, double maximum, int precision, double increment)
        {
            Minimum = minimum;
            Maximum = maximum;
            DecimalPlaces = precision;
            Increment = increment;
        }
    }
}
