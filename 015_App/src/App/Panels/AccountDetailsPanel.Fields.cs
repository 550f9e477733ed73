using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using Accounts;
using AccountLookup;
using AccountSelection;
using AccountServices;
using AccountValues = OrderTypes.AccountValues;
using App.MutualClosing;
using Controls2;
using Core2;
using FormActivation;
using Instruments2;
using MarketDepth;
using OrderEntry2;
using QuickTableControls;
using Resources;
using RssManagement;
using Screens;
using ApplicationHost = Charting.UserSession;

namespace App.Panels
{
    partial class AccountDetailsPanel
    {
        // The data provider is the vertical panel base's (anyj, also named DataProvider and
        // mVerticalPanelDataProvider there): its PopulateTable, RecalculateTotal and callBack use it.
    }
}
