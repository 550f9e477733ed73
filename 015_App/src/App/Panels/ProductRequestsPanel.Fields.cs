using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using com.TalnoNor.Trading.controls.element;
using Core2;
using Entitlements;
using Formatting;
using OrderEntry2;
using QuickTableControls;
using Resources;

namespace App.Panels
{
    partial class ProductRequestsPanel
    {
        private object syncLock;
        private int historyLoad;
        private QuickTable quickTable;
        private NewTradeSelector dateRangeBar;
        private Panel headerPanel;
        private Panel gridPanel;
    }
}
