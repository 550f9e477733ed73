using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountLookup;
using Controls2;
using Core2;
using DateSelector;
using Instruments2;
using OrderEntry2;
using OrderEntryControls;
using QuantityEnums;
using Resources;
using Screens;
using LorbeVik.Cache.Instruments;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool recalculationForced;
        private bool settingEnabled18;
        private bool recalculationPending;
        private int counter;
        private bool settingEnabled19;
        private Dictionary<int, ArrayList> paramListsByOrderType;
        protected ArrayList advancedParamList;
        private AdvancedSymbolLookup symbolsLookup;
        private DataSourceControl dataSourceControl;
        private LeverageListControl advancedConditionsControl;
        private OvernightExecutionControl overnightExecutionControl;
    }
}
