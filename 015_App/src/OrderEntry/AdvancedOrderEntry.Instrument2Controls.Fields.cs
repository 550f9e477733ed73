using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountDetails;
using AccountDetails2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Globals;
using IOrderEntry;
using Orders2;
using ParamControls;
using Selection;
using SlTp;
using UiCommon;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool isStopLimitReplaced;
        private bool isPopulatingTifs;
        private MarginInfoControl marginInfoControl;
        private MarketDataPanel marketDataPanel;
    }
}
