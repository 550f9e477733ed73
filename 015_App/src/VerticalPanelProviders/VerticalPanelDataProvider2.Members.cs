using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.cache;
using ThemeSettings = TradeHistory.SessionSettings;
using PanelItem = MarketDepth.AccountDetailRow;

namespace VerticalPanelProviders
{
    /// <summary>
    /// The provider's data and hooks under the names its panels use. One object is shown (Value:
    /// the instrument of the instrument details, the account rows of the account details), read
    /// through the other names the panels give it; the rows it can show are AllItems; the panel
    /// supplies the ids to show, the extra rows and the value of a row through its hooks.
    /// </summary>
    public partial class VerticalPanelDataProvider2
    {

        /// <summary>The settings the values are formatted with.</summary>
        public ThemeSettings Settings { get; set; }

        /// <summary>The account the values are shown for, and its asset balance.</summary>
        public Account Account { get; set; }
        public AssetBalance AssetBalance { get; set; }

        /// <summary>Every row the provider can show, in their order.</summary>
        public List<VerticalPanelDataProviderItem> AllItems { get; set; }

        /// <summary>The rows shown now, with their values (LoadVisibleItems fills them).</summary>
        public List<PanelItem> VisibleItems { get; set; }

        /// <summary>The value of a row (id) as text.</summary>
        public Func<string, VerticalPanelDataProvider2, ThemeSettings, string> GetValueDelegate;
        /// <summary>The ids of the rows to show; null shows every row.</summary>
        public Func<VerticalPanelDataProvider2, ThemeSettings, List<string>> GetItemsDelegate;
        /// <summary>Rows built for the current data beside AllItems (margins, fees ... by product type).</summary>
        public Func<VerticalPanelDataProvider2, ThemeSettings, List<VerticalPanelDataProviderItem>> GetPanelItemsDelegate;
        /// <summary>Called when the provider's rows are let go (the panel frees what it built for them): the
        /// provider's ValueChanged, raised before a new value replaces the old one.</summary>
        public Action<VerticalPanelDataProvider2> ConfigureDelegate
        {
            get => this.configureDelegate;
            set { this.configureDelegate = value; this.ValueChanged = value == null ? null : new Events.SenderEventHandler(sender => value(this)); }
        }
        private Action<VerticalPanelDataProvider2> configureDelegate;

        public string GetItemValue(string id, VerticalPanelDataProvider2 provider, ThemeSettings sett)
        {
            return this.GetValueDelegate != null ? this.GetValueDelegate(id, provider, sett) : string.Empty;
        }

        public List<string> GetVisibleIds(VerticalPanelDataProvider2 provider, ThemeSettings sett)
        {
            return this.GetItemsDelegate?.Invoke(provider, sett);
        }

        public List<VerticalPanelDataProviderItem> GetExtraItems(VerticalPanelDataProvider2 provider, ThemeSettings sett)
        {
            return this.GetPanelItemsDelegate?.Invoke(provider, sett);
        }
    }
}
