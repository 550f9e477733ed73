/*
 * Maps values to a logarithmic scale around the inherited Reference, and FromScale undoes ToScale;
 * for example, a value equal to Reference maps to 0.
 */
using System;

    namespace Charting
    {
        public class LogConverter : ValueConverter // Logarithmic
        {
            public double LogBase = 2.71;  // base

            public override double ToScale(double originalValue)
            {
                // A zero value becomes 1e-7, so that Math.Log does not return negative infinity.
                if (originalValue == 0)
                {
                    originalValue = 0.0000001;
                }

                return Math.Log(originalValue / Reference, LogBase);
            }

            public override double FromScale(double value)
            {
                return Math.Pow(LogBase, value) * Reference;
            }
        }
    }
