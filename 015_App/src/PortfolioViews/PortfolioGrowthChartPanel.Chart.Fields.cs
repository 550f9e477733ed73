using App.Panels;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using PortfolioCharts;
using Connection;
using Charting;
using Core2;
using com.TalnoNor.Trading.cache;
using Controls2;
using Resources;
using Screens;
using PortfolioGrowthChart = AdvancedCharts.GrowthChart;

namespace PortfolioViews
{
    partial class PortfolioGrowthChartPanel
    {
        private PortfolioGrowthChart growthChart;
    }
}
