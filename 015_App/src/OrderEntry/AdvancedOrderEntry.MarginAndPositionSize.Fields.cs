using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using Bindings2;
using Controls2;
using Core2;
using Instruments2;
using Interaction;
using OrderEntry2;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using App.Shared;
using OrderParams = OrderTypes.OrderTypeBase;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool stopLimitReplacedByStop;
        private CancellationTokenSource marginRequestCancellation;
        private VwapPanel vwapPanel;
        protected MarginInfoControl marginInfoControl;
        // The order type chosen in the order-type combo (its item's value), with its parameters.
        protected OrderParams advancedOrderType;
    }
}
