/*
 * Turns an instrument's details for one account into a flat map from field key to display value.
 * It configures a VerticalPanelDataProvider2 with the session settings, the account, the panel
 * items and four tab item providers. It then loads the provider and copies each loaded row's key
 * and value into the map. AddPretradeRiskRows replaces a key in a table item list with one
 * serialized entry per pretrade risk info of the provider's instrument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LorbeVik.Abstractions.Instruments;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Settlement;
using LorbeVik.Trading.Brokers.Algorithmic;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.amConditions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.panels;
using com.TalnoNor.Trading.glcore;
using com.TalnoNor.Trading.resource;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    [Controls2.ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : MarketDepth.VerticalApplicationPanel, ILocalizable, Resources.IThemeable, IQuoteListener, IDetailsPanelProvider
    {
        /// <summary>
        /// The account must not be null, because its default asset balance is read straight away.
        /// The returned map holds one entry per distinct FieldKey among the loaded rows.
        /// </summary>
        public static Dictionary<string, string> CreateDetailsDictionary(Instrument instrument, Account account)
        {
            Core2.SessionSettings sett = Core2.AppContext.AppSession().GetSessionSettings();
            VerticalPanelDataProvider2 VerticalPanelDataProvider = new VerticalPanelDataProvider2(sett);
            VerticalPanelDataProvider.Account = account;
            VerticalPanelDataProvider.AssetBalance = account.assetBalanceDefault;
            VerticalPanelDataProvider.PanelItemSource = GetPanelItems();
            // This dictionary starts empty, unlike the six groups from BuildPanelItemGroups, and
            // reaches BuildPanelItems only through the lambda below.
            Dictionary<string, VerticalPanelDataProviderItem> dynTypesItem = new Dictionary<string, VerticalPanelDataProviderItem>();
            (Dictionary<string, VerticalPanelDataProviderItem> sessTypesItem, Dictionary<string, VerticalPanelDataProviderItem> mgnTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> fTypesItem, Dictionary<string, VerticalPanelDataProviderItem> tStCTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> rebTypesItem, Dictionary<string, VerticalPanelDataProviderItem> limWornTypesItem) = BuildPanelItemGroups();
            VerticalPanelDataProvider.SessionTabItems = new MarketDepth.SessionTabItemsProvider(ResolveProductTypeKey);
            VerticalPanelDataProvider.MarginTabItems = new MarketDepth.MarginTabItemsProvider(GetInstrumentItems);
            // The lambda captures the local item groups, so each call of this method gives the
            // contract face tab its own set.
            VerticalPanelDataProvider.ContractFaceTabItems = new MarketDepth.ContractFaceTabItemsProvider((VerticalPanelDataProvider2 vdataProvider, Core2.SessionSettings settings) => {
                return BuildPanelItems(vdataProvider, settings, sessTypesItem, mgnTypesItem, fTypesItem, tStCTypesItem, rebTypesItem, dynTypesItem, limWornTypesItem);
            });
            VerticalPanelDataProvider.NotesTabItems = new MarketDepth.NotesTabItemsProvider(ConfigureDataProvider);
            VerticalPanelDataProvider.Instrument = instrument;
            VerticalPanelDataProvider.LoadItems(VerticalPanelDataProvider, sett);
            Dictionary<string, string> instrumentFields = new Dictionary<string, string>();
            for (int i = 0; i < VerticalPanelDataProvider.Items.Count; i++)
            {
                MarketDepth.AccountDetailRow item = VerticalPanelDataProvider.Items[i];
                // Indexer assignment rather than Add, so a repeated FieldKey keeps the last row's
                // value instead of throwing.
                instrumentFields[item.FieldKey] = item.DataValue;
            }

            return instrumentFields;
        }
        private static void AddPretradeRiskRows(string key, List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, Core2.SessionSettings sett)
        {
            // With a null Instrument the result is null and the method returns early. An
            // Instrument that is not an InstrumentFormatter makes the cast throw.
            List<PretradeRiskInfo> pretradeRiskInfos = ((InstrumentFormatter)VerticalPanelDataProvider.Instrument)?.PretradeRiskInfos;
            // The key is removed even when there are no risk infos, so in that case it simply
            // disappears from the list.
            if (itemsForTable.Contains(key)) { itemsForTable.Remove(key); }
            if (pretradeRiskInfos == null || pretradeRiskInfos.Count == 0) { return; }
            for (int i = 0; i < pretradeRiskInfos.Count; i++)
            {
                PretradeRiskInfo pretradeRiskInfo = pretradeRiskInfos[i];
                // Each info is appended at the end of the list, so two infos add two serialized
                // strings after the existing items.
                var data = new SymbolInfoDataContainer<PretradeRiskInfo>(key, pretradeRiskInfo);
                itemsForTable.Add(data.Serialize());
            }
        }
    }
}
