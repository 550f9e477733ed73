using System.Collections.Generic;

namespace App.Panels
{
    public partial class InstrumentDetailsPanel2
    {
        /// <summary>
        /// The instrument's details as the details panel shows them for that account, flattened to field key ->
        /// display text (the instrument cache's additional fields; MainForm registers it). The keys are the panel's
        /// visible rows for the instrument (GetInstrumentItems) and each value is the panel's own value of that row
        /// (ResolveProductTypeKey, with the product-type postfixes it resolves); rows without a value are skipped.
        /// The panel's other rendering (InstrumentDetailsPanel2.TabItemDetails.cs, left out) built the same dictionary on another
        /// data provider.
        /// </summary>
        public static Dictionary<string, string> CreateDetailsDictionary(global::Trading.Orders.IInstrument instrument,
            global::com.TalnoNor.Trading.cache.Account account)
        {
            var fields = new Dictionary<string, string>();
            if (instrument == null)
            {
                return fields;
            }
            global::TradeHistory.SessionSettings sett = global::Charting.AppContext.Instance.GetSettings();
            var provider = new VerticalPanelDataProvider2(sett)
            {
                Account = account,
                AssetBalance = account?.assetBalanceDefault
            };
            provider.Value = instrument;
            List<string> keys = GetInstrumentItems(provider, sett);
            if (keys == null)
            {
                return fields;
            }
            foreach (string key in keys)
            {
                // Duplicate keys keep the last value, as the other rendering did.
                string value = ResolveProductTypeKey(key, provider, sett);
                if (value != null)
                {
                    fields[key] = value;
                }
            }
            return fields;
        }

        /// <summary>
        /// Replaces the single placeholder key in the table list with one serialized row per
        /// pre-trade risk limit. The placeholder is removed even when there are no limits, so an
        /// instrument without limits shows no row for this key. (Taken over unchanged from the
        /// other rendering, InstrumentDetailsPanel2.TabItemDetails.cs, which is left out.)
        /// </summary>
        private static void AddPretradeRiskRows(string key, List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, TradeHistory.SessionSettings sett)
        {
            // The cast fails for any instrument that is not an InstrumentFormatter; the
            // null-conditional only covers a null instrument.
            List<global::com.TalnoNor.Trading.cache.PretradeRiskInfo> pretradeRiskInfos = ((CachedInstrument)VerticalPanelDataProvider.Value)?.PretradeRiskInfos;
            if (itemsForTable.Contains(key)) { itemsForTable.Remove(key); }
            if (pretradeRiskInfos == null || pretradeRiskInfos.Count == 0) { return; }
            for (int i = 0; i < pretradeRiskInfos.Count; i++)
            {
                global::com.TalnoNor.Trading.cache.PretradeRiskInfo pretradeRiskInfo = pretradeRiskInfos[i];
                var data = new global::com.TalnoNor.Trading.controls.panels.SymbolInfoDataContainer<global::com.TalnoNor.Trading.cache.PretradeRiskInfo>(key, pretradeRiskInfo);
                itemsForTable.Add(data.Serialize());
            }
        }
    }
}
