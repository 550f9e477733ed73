/*
 * Maps funding-rate keys to markup and resolves an instrument's markup from the most specific key
 * to the least: group plus instrument id, then group alone, then the key with both parts null.
 * Adding under an equal key replaces the earlier markup.
 */
using System;
using System.Collections.Generic;
using Trading.Orders;
using LorbeVik.Cache.Instruments;
using Funding;

namespace com.TalnoNor.Trading.cache.FundingRateMarkupPlan
{
    [System.Serializable]
    public class FundingRatesPlanCache
    {
        /// <summary>
        /// FundingRateKey compares by its GroupId and InstrumentId values, so keys built fresh at
        /// lookup time find entries that were added with other instances.
        /// </summary>
        Dictionary<FundingRateKey, MarkupData> _fundingRateMarkupDataDictionary;
        public FundingRatesPlanCache()
        {
            _fundingRateMarkupDataDictionary = new Dictionary<FundingRateKey, MarkupData>();
        }

        public void AddFundingRateMarkupData(FundingRateEntry data)
        {
            if (data == null)
                return;
            _fundingRateMarkupDataDictionary[data.Key] = data.Markup;
        }

        public MarkupData GetMarkupData(global::Trading.Orders.IInstrument instrument)
        {
            if (instrument == null)
                return null;

            // First try instrument id and group id combination
            var key = new FundingRateKey(instrument.GroupId, instrument.Id);
            if (_fundingRateMarkupDataDictionary.TryGetValue(key, out var data))
                return data;

            // Then try instrument group id
            key = new FundingRateKey(instrument.GroupId);
            if (_fundingRateMarkupDataDictionary.TryGetValue(key, out data))
                return data;

            // Then try no group (ANY)
            key = new FundingRateKey();
            // For example, an instrument with group 3 and id A tries (3, A), then (3, null), then
            // (null, null), and gets null if none of them match.
            if (_fundingRateMarkupDataDictionary.TryGetValue(key, out data))
                return data;

            // Else there are no data
            return null;
        }

        internal void Clear()
        {
            _fundingRateMarkupDataDictionary.Clear();
        }
    }
}
