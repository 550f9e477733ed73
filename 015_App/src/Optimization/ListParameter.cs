/*
 * Ranges an optimization parameter over the indexes of a list. Min is 0, Max is Count - 1,
 * precision is 0 and Use is false, and every setter is ignored.
 */
using System;

using System.Collections;

namespace Optimization
{
	internal class ListParameter : OptimizationParameter2
	{
		private ArrayList values;

        internal ListParameter(ArrayList values)
        {
            this.values = values;
        }

        internal override double Max
        {
            get { return values.Count - 1; }
            set { }
        }
        internal override double Min
        {
            get
            {
                return 0;
            }
            set { }
        }
        internal override int Precision
        {
            get { return 0; }
            set { }
        }
        internal override bool Use
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// The value is truncated, so 1.7 selects index 1. An index outside the list returns the
        /// number itself.
        /// </summary>
        internal override object ValueAt(double value)
        {
            int index = (int)value;
            if (index < 0 || index >= values.Count)
            {
                return value;
            }

            return values[index];
        }
	}
}
