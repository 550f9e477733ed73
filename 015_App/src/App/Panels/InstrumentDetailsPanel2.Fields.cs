using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TradeControlsBase;
using TradeGraphics;
using LorbeVik.Cache.Instruments;
using Controls2;
using Core2;
using Data2;
using Instruments2;
using MarketDepth;
using QuickTableControls;
using Resources;
using Account = com.TalnoNor.Trading.cache.Account;
using CommissionItem = com.TalnoNor.Trading.cache.Comissions.CommissionItem;
using CommissionPlan = com.TalnoNor.Trading.cache.Comissions.CommissionPlan;
using DayPeriods = com.TalnoNor.Trading.cache.DayPeriods;
using DayType = com.TalnoNor.Trading.cache.DayType;
using HolidayDescription = com.TalnoNor.Trading.cache.HolidayDescription;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
using RiskPlan = com.TalnoNor.Trading.cache.RiskPlan;
using Route = com.TalnoNor.Trading.cache.Route;
using SessionOpeartions = com.TalnoNor.Trading.cache.SessionOpeartions;
using SwapType = com.TalnoNor.Trading.message.SwapType;
using TradingMode = com.TalnoNor.Trading.cache.TradingMode;
using Utils = com.TalnoNor.Trading.util.Utils;
using VerticalPanelDataProviderItem = com.TalnoNor.Trading.controls.cache.VerticalPanelDataProviderItem;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        // The data provider is the vertical panel base's (anyj, also named DataProvider and
        // mVerticalPanelDataProvider there): its PopulateTable, RecalculateTotal and callBack use it.
    }
}
