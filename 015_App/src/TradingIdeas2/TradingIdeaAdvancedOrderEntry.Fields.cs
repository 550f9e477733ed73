using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Execution;
using Ideas;
using Instruments2;
using OrderChecks;
using OrderEntry;
using OrderEntry2;
using Resources;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

namespace TradingIdeas2
{
    using TradingIdeaData = global::TradingIdeas.TradingSignal;
    partial class TradingIdeaAdvancedOrderEntry
    {
        private bool productTypeEventsEnabled;
        private bool needsRefresh;
        private TradingIdeaData tradingIdea;
        private bool ideaWasRemoved;
        private System.EventHandler OnDataTelroNexteChanged;
        private System.Action OnQuantityTypeChanged;
        private com.TalnoNor.Trading.cache.ProductType previousProductType;
        private com.TalnoNor.Trading.cache.ProductType currentProductType;
        private bool isReadOnly;
        private AdvancedStyle.AdvancedButton btnBuySellOrder;
        private AdvancedStyle.AdvancedLabel lblLimitPriceValue;
        private AdvancedStyle.AdvancedLabel lblStopLossPrice;
        private AdvancedStyle.AdvancedLabel lblStopLossRisks;
        private AdvancedStyle.AdvancedLabel lblTakeProfitPrice;
        private AdvancedStyle.AdvancedLabel lblTakeProfitRisks;
        private System.Windows.Forms.Panel panel1;
        private AdvancedStyle.AdvancedLabel lblTakeProfit;
        private AdvancedStyle.AdvancedLabel lblLimitPrice;
        private AdvancedStyle.AdvancedLabel lblStopLoss;
        private System.ComponentModel.IContainer components;
    }
}
