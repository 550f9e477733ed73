using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using OrderEntry2;
using QuantityEnums;
using Resources;
using TableItems;
using LorbeVik.Cache.Instruments;
using UiCommon;
using App.Shared;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool isSilentExpireTimeChange;
        private bool isOnflyCurrencyExchange;
    }
}
