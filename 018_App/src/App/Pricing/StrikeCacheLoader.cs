/*
 * Builds a cache of strike price settings grouped by expiry date and series group for the
 * instruments related to a base instrument. Load gets instruments from GetFilteredInstruments,
 * builds a sorted distinct expiry list from the first non-empty result, groups each expiry's
 * strikes, then merges the non-empty groups into StrikesByExpiry under syncRoot. A LoadOptions
 * argument narrows the work: NeedsLoading skips requests the cache already covers, and Load
 * reserves the still-missing keys with empty lists so overlapping calls skip them, dropping the
 * reservations if no instruments come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using Charting;
using OrderTypes;
using TradeHistory;
namespace App.Pricing
{
    public class StrikeCacheLoader
    {
        public List<ExpiryDate> ExpiryDates;

        public Dictionary<ExpiryDate, List<StrikePriceSettings>> StrikesByExpiry = new Dictionary<ExpiryDate, List<StrikePriceSettings>>();

        public IInstrument FirstInstrument;

        private List<IInstrument> instruments;

        /// <summary>
        /// Guards StrikesByExpiry; the instrument fetch and the grouping run outside it.
        /// </summary>
        private object syncRoot = new object();

        public StrikeCacheLoader()
        {
        }

        /// <summary>
        /// Called only under syncRoot, and it may rewrite loadingParams.RequiredSeries. Without
        /// OnlyFirst, RequiredSeries must be non-null because Except throws on null. Example:
        /// required {A, B} with A cached becomes {B} and returns true; if both are cached it
        /// becomes empty and returns false.
        /// </summary>
        private bool NeedsLoading(LoadOptions loadingParams)
        {
            if (loadingParams == null)
            {
                return true;
            }
            if (loadingParams.OnlyFirst)
            {
                List<ExpiryDate> list = this.ExpiryDates;
                // OnlyFirst is satisfied once the first sorted expiry has an entry, and a reserved
                // empty placeholder list counts as one.
                if (((list != null) ? list.Count : 0) > 0 && this.StrikesByExpiry.ContainsKey(this.ExpiryDates[0]))
                {
                    return false;
                }
            }
            else
            {
                loadingParams.RequiredSeries = loadingParams.RequiredSeries.Except(this.StrikesByExpiry.Keys).ToList();
            }
            return loadingParams.OnlyFirst || loadingParams.RequiredSeries.Count > 0;
        }

        /// <summary>
        /// With null options there is no check and no reservation, so every expiry in ExpiryDates
        /// is regrouped.
        /// </summary>
        public void Load(IInstrument BaseInstrument, LoadOptions loadingParams = null)
        {
            if (loadingParams != null)
            {
                lock (this.syncRoot)
                {
                    if (!this.NeedsLoading(loadingParams))
                    {
                        return;
                    }
                    if (loadingParams.RequiredSeries != null)
                    {
                        foreach (ExpiryDate key in loadingParams.RequiredSeries)
                        {
                            // Except yields distinct items that are not yet keys, so Add cannot
                            // hit a duplicate after trimming; the empty list marks the series as
                            // taken for other callers.
                            this.StrikesByExpiry.Add(key, new List<StrikePriceSettings>());
                        }
                    }
                }
            }
            List<IInstrument> list = this.GetFilteredInstruments(BaseInstrument, loadingParams);
            if (list == null || list.Count == 0)
            {
                if (loadingParams != null && loadingParams.RequiredSeries != null)
                {
                    lock (this.syncRoot)
                    {
                        foreach (ExpiryDate key in loadingParams.RequiredSeries)
                        {
                            // Releases the reservations so a later call can try these series
                            // again.
                            this.StrikesByExpiry.Remove(key);
                        }
                    }
                }
                return;
            }
            // The list is built only on the first load that finds instruments; later calls reuse
            // it, so grouping covers only expiries seen then.
            if (this.ExpiryDates == null)
            {
                this.ExpiryDates = new List<ExpiryDate>();
                foreach (IInstrument instrumentDataContract in list)
                {
                    // Matches by calendar day and series group, ignoring time of day; a Find with
                    // no match is recognized by its Date being DateTime.MinValue.
                    if (this.ExpiryDates.Find((ExpiryDate a) => a.Date.Year == instrumentDataContract.ExpDate.Year && a.Date.Month == instrumentDataContract.ExpDate.Month && a.Date.Day == instrumentDataContract.ExpDate.Day && a.SeriesGroupName == instrumentDataContract.SeriesGroupName).Date == DateTime.MinValue)
                    {
                        this.ExpiryDates.Add(new ExpiryDate(instrumentDataContract.ExpDate, instrumentDataContract.SeriesGroupName));
                    }
                }
                this.ExpiryDates.Sort();
            }
            Dictionary<ExpiryDate, List<StrikePriceSettings>> dictionary = new Dictionary<ExpiryDate, List<StrikePriceSettings>>();
            using (List<ExpiryDate>.Enumerator enumerator2 = this.ExpiryDates.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    ExpiryDate expDate = enumerator2.Current;
                    List<StrikePriceSettings> list2 = new List<StrikePriceSettings>();
                    foreach (IInstrument instrument in list.FindAll((IInstrument instr) => expDate.Date.Year == instr.ExpDate.Year && expDate.Date.Month == instr.ExpDate.Month && expDate.Date.Day == instr.ExpDate.Day && expDate.SeriesGroupName == instr.SeriesGroupName))
                    {
                        foreach (InstrDateSettings instrDateSettings in instrument.InstrDateSettingsList)
                        {
                            foreach (StrikePriceSettings strikePriceSettings in instrDateSettings.StrikePricesList)
                            {
                                // Removes repeats by StrikePriceSettings equality across all
                                // instruments and date settings of one expiry.
                                if (!list2.Contains(strikePriceSettings))
                                {
                                    list2.Add(strikePriceSettings);
                                }
                            }
                        }
                    }
                    dictionary[expDate] = list2;
                }
            }
            lock (this.syncRoot)
            {
                foreach (KeyValuePair<ExpiryDate, List<StrikePriceSettings>> keyValuePair in dictionary)
                {
                    // Only non-empty groups are written, so entries are never removed here and a
                    // reserved key whose group is empty keeps its empty placeholder.
                    if (keyValuePair.Value.Count > 0)
                    {
                        this.StrikesByExpiry[keyValuePair.Key] = keyValuePair.Value;
                    }
                }
            }
            // The first instrument of the filtered list, which may be an expanded strike rather
            // than a base instrument.
            this.FirstInstrument = list[0];
        }

        /// <summary>
        /// The options never drop an instrument; they only decide which placeholder entries get
        /// expanded into their option chain, and every other instrument is returned unchanged.
        /// </summary>
        public List<IInstrument> GetFilteredInstruments(IInstrument BaseInstrument, LoadOptions loadingParams = null)
        {
            // Fetched once and kept; a null result is fetched again on the next call, but an empty
            // list is kept.
            if (this.instruments == null)
            {
                this.instruments = TradeApplication.Instance.TradeManager.PortfolioStore.GetInstrumentsByQuery(new MarketDataSource(BaseInstrument, null));
            }
            List<IInstrument> list = new List<IInstrument>();
            if (this.instruments == null || this.instruments.Count == 0)
            {
                return list;
            }
            for (int i = 0; i < this.instruments.Count; i++)
            {
                // A placeholder has a strike of -1 or 0 and the marker Exp2 value; only
                // placeholders are expanded.
                bool flag = (this.instruments[i].StrikePrice == -1.0 || this.instruments[i].StrikePrice == 0.0) && this.instruments[i].Exp2 == "fakeNonFixedInstrument";
                if (loadingParams != null)
                {
                    // With OnlyFirst, only index 0 can be expanded; later placeholders are
                    // returned unexpanded.
                    if (loadingParams.OnlyFirst && i > 0)
                    {
                        flag = false;
                    }
                    // This uses full DateTime equality, including time of day, unlike the day-only
                    // comparison in Load.
                    if (loadingParams.RequiredSeries != null && !loadingParams.RequiredSeries.Exists((ExpiryDate a) => a.SeriesGroupName == this.instruments[i].SeriesGroupName && a.Date == this.instruments[i].ExpDate))
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    TradeApplication.Instance.TradeManager.PortfolioStore.LoadOptionChain(delegate (List<IInstrument> strikesList)
                    {
                        // The callback writes into list; strikes appear in the result only if
                        // LoadOptionChain runs the callback before this method returns. The
                        // callback also reads the shared loop variable i.
                        if (strikesList == null)
                        {
                            // A null chain adds nothing, not even the placeholder.
                            return;
                        }
                        if (strikesList.Count == 0)
                        {
                            // An empty chain keeps the placeholder itself; a non-empty one
                            // replaces it with its strikes.
                            list.Add(this.instruments[i]);
                        }
                        list.AddRange(strikesList);
                    }, this.instruments[i].ContractID, this.instruments[i]);
                }
                else
                {
                    list.Add(this.instruments[i]);
                }
            }
            return list;
        }
    }
}
