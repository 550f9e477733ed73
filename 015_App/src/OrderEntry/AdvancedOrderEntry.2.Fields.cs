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
        private bool settingEnabled13;
        private bool settingEnabled14;
        private bool recalculationForced;
        private bool settingEnabled17;
        private bool settingEnabled6;
        private bool settingEnabled18;
        private bool settingEnabled15;
        private bool settingEnabled8;
        private bool settingEnabled3;
        private bool settingEnabled10;
        private bool settingEnabled7;
        private bool settingEnabled9;
        private bool settingEnabled4;
        private bool settingEnabled5;
        private bool settingEnabled12;
        private bool settingEnabled16;
        private bool settingEnabled11;
        private bool settingEnabled1;
        private bool recalculationPending;
        private int counter;
        private bool settingEnabled2;
        private bool settingEnabled19;
        private Dictionary<int, ArrayList> paramListsByOrderType;
        protected ArrayList advancedParamList;
        private AdvancedSymbolLookup symbolsLookup;
        private DataSourceControl dataSourceControl;
        private LeverageListControl advancedConditionsControl;
        private OvernightExecutionControl overnightExecutionControl;
    }
}
