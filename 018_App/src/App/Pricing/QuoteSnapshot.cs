/*
 * Keeps a quote's pricing mode, price and two fixed five-slot arrays, and can produce an
 * independent copy of them.
 */
using System;

namespace App.Pricing
{
    public class QuoteSnapshot
    {
        public PricingMode Mode = PricingMode.Standard;

        public double[] Values = new double[5];

        public double Price;

        public bool[] Flags = new bool[5];

        /// <summary>
        /// The nested index initializers write into the five-slot arrays the new instance's field
        /// initializers create, so the copy shares no array with this one; exactly slots 0 to 4 are
        /// copied.
        /// </summary>
        public QuoteSnapshot Clone()
        {
            return new QuoteSnapshot
            {
                Mode = this.Mode,
                Values =
                {
                    [0] = this.Values[0],
                    [1] = this.Values[1],
                    [2] = this.Values[2],
                    [3] = this.Values[3],
                    [4] = this.Values[4]
                },
                Price = this.Price,
                Flags =
                {
                    [0] = this.Flags[0],
                    [1] = this.Flags[1],
                    [2] = this.Flags[2],
                    [3] = this.Flags[3],
                    [4] = this.Flags[4]
                }
            };
        }

    }
}
