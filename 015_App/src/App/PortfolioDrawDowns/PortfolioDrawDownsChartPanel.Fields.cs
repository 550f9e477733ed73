using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Controls2;
using Core2;
using PortfolioCharts;
using App.Panels;
using Connection;
using Charting;
using Resources;
using Screens;
using System.Collections;
using AccountSelection;

namespace App.PortfolioDrawDowns
{
    partial class PortfolioDrawDownsChartPanel
    {
        private ArrayList properties_;
    }
}
