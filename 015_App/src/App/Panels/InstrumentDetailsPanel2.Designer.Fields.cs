using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using Account = com.TalnoNor.Trading.cache.Account;
using VerticalPanelDataProviderItem = com.TalnoNor.Trading.controls.cache.VerticalPanelDataProviderItem;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        /// <summary>The symbol lookup in the panel's header.</summary>
        private AdvancedSymbolLookup instrumentsLookup;

        /// <summary>The account linked to the panel (null: the current account).</summary>
        private Account linkedAccount;

        private ToolStripMenuItem sortMenuItem;

        /// <summary>The info icon of the fee rows (LoadIcons2 loads them from the theme).</summary>
        private static Bitmap infoIconDefault;
        private static Bitmap infoIconHover;

        /// <summary>The row settings of each group, by row key (saved and restored in Properties/callBack).</summary>
        private Dictionary<string, VerticalPanelDataProviderItem> dayPeriodItems = new Dictionary<string, VerticalPanelDataProviderItem>();
        private Dictionary<string, VerticalPanelDataProviderItem> instrumentItems = new Dictionary<string, VerticalPanelDataProviderItem>();
        private Dictionary<string, VerticalPanelDataProviderItem> feeItems = new Dictionary<string, VerticalPanelDataProviderItem>();
        private Dictionary<string, VerticalPanelDataProviderItem> marginItems = new Dictionary<string, VerticalPanelDataProviderItem>();
        private Dictionary<string, VerticalPanelDataProviderItem> limitItems = new Dictionary<string, VerticalPanelDataProviderItem>();
        private Dictionary<string, VerticalPanelDataProviderItem> rebateItems = new Dictionary<string, VerticalPanelDataProviderItem>();
        private string[] instrumentKeys = new string[0];
        private string[] marginKeys = new string[0];
        private string[] limitKeys = new string[0];
        private Dictionary<string, VerticalPanelDataProviderItem> ExchangeCommission;
        private Dictionary<string, VerticalPanelDataProviderItem> Extension;
        private Dictionary<string, VerticalPanelDataProviderItem> tickSizeCostTypesItem = new Dictionary<string, VerticalPanelDataProviderItem>();
        private Dictionary<string, VerticalPanelDataProviderItem> dynamicTypesItem = new Dictionary<string, VerticalPanelDataProviderItem>();
    }
}
