using System;
using ExecutionMode = ProjectModel.WatchKind;
using System.Collections.Generic;
using __n0908984526987eec96e00687;
using Instruments2;
using __n9cbba522fc65a24d3e329c43;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    partial class BacktestContext
    {
        private double wwe;
        private DateTime wvr;
        private DateTime wvs;
        private double wvy;
        private double wwa;
        private double wvz;
        private ExecutionMode wvv;
        private double wwd;
        private double wwc;
        private double wwf;
        private double wwg;
        private double wwb;
        private StatisticReport wvu;
        private List<TradeMessage> wvw;
        private List<BalanceRecord> wvx;
        /// <summary>The accounts whose records the context holds (the account performance series' Accounts).</summary>
        public List<Account> woe;
    }
}
