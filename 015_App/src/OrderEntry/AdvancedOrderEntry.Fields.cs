using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AccountLookup;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using Controls2;
using Instruments2;
using OrderEntry2;
using Resources;
using LorbeVik.Cache.Instruments;
using UiCommands;
using App.Shared;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    partial class AdvancedOrderEntry
    {
        private static bool limitOrderButtonsVisible;
        private decimal? receivedQuantity;
        private bool isBreakEvenEnabled;
        private decimal stopLossValue;
        private bool isOcoEnabled;
        private OrderParameters orderParams;
        private bool isAdvancedQuantityVisible;
        private bool isTrailingStopEnabled;
        private bool otherTradingAllowed;
        private decimal takeProfitValue;
        private bool careModeEnabled;
        private bool isTakeProfitEnabled;
        private bool isPriceLocked;
        private bool isStopLossEnabled;
        private bool isQuantityLocked;
        private bool canShowMarketButton;
        private OrderBuilder orderBuilder;
        private bool isAdvancedDurationVisible;
        private bool isAutoRefreshEnabled;
        private bool isInitialized;
        private bool isAdvancedPriceVisible;
        private bool orderEntryReadOnly;
        private bool canShowLimitButton;
        private double? trailingPercent;
        private bool isAdvancedCommentVisible;
        private AccountLookup2 accountList;
        private string uniqueId;
        private bool isAdvancedExpiryVisible;
        private decimal? receivedPrice;
    }
}
