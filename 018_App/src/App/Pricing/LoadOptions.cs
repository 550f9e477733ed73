/*
 * Holds the options for a strike cache load: whether only the first expiry is wanted, and which
 * expiry series are required.
 */
using System.Collections.Generic;
using OrderTypes;

namespace App.Pricing
{
    public class LoadOptions
    {
        public bool OnlyFirst;

        public List<ExpiryDate> RequiredSeries;

        public LoadOptions(bool onlyFirst = false, List<ExpiryDate> RequiredSeries = null)
        {
            this.OnlyFirst = onlyFirst;
            this.RequiredSeries = RequiredSeries;
        }
    }
}
