using AccountSelection;
using Accounts;
using App.Panels;
using Charting;
using Connection;
using Controls2;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Instruments2;
using ITableItem2;
using OrderEntry2;
using PortfolioCharts;
using PositionPanels;
using Resources;
using RssManagement;
using Screens;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.Portfolio
{
    partial class PortfolioReturnsChartPanel
    {
        private System.Collections.ArrayList storedProperties;
    }
}
