using System;
using System.Collections.Generic;

namespace CbRates
{
    /// <summary>
    /// One central-bank rate row of a rate information response (code 449): when it was made and
    /// its values by key. The data cache hands the list on to the SymbolListChanged subscribers as
    /// it arrives.
    /// </summary>
    public class CbRateInfo
    {
        public DateTime CreatedAt;
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public CbRateInfo(DateTime createdAt)
        {
            CreatedAt = createdAt;
        }

        /// <summary>
        /// A repeated key keeps the last value.
        /// </summary>
        public void AddValue(string key, string value)
        {
            Values[key] = value;
        }
    }
}
