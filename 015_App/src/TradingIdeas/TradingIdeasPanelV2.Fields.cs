using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using App.Panels;
using Bindings2;
using cl;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.TradingIdeas;
using com.TalnoNor.Trading.util;
using KAkB;
using OrderEntry2;
using Resources;
using RssManagement;
using Screens;
using LorbeVik.Cache.Instruments;
using TradingIdeas2;
using Task = System.Threading.Tasks.Task;

namespace TradingIdeas
{
    partial class TradingIdeasPanelV2
    {
        private bool isNoData;
        private TradingIdeasListControl<TradingIdeaControl> _listControlUser;
        private RiskDisclosureControl tradingIdeaDetachedControl;
        private Panel pnlContent;
        /// <summary>The ideas cache the panel listens to (followed when the data cache changes).</summary>
        private TradingIdeas.TradingIdeaCache cache;
        /// <summary>The one open panel (ShowPanel opens at most one).</summary>
        private static TradingIdeasPanelV2 m_panel;
        /// <summary>Set while the panel itself reloads the list, so the list's filter events are not taken as the user's.</summary>
        private bool suppressLoadStateEvents;
    }
}
