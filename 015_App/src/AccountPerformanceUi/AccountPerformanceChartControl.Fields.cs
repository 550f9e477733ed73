using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Panels;
using BuilderPanels;
using Bindings2;
using Charting;
using ChartData;
using ChartViews;
using Controls2;
using Core2;
using Infrastructure;
using Instruments2;
using Performance;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace AccountPerformanceUi
{
    partial class AccountPerformanceChartControl
    {
        private string controlGuid;
        private AdvancedRadioButton totalRadioButton;
        private AdvancedRadioButton longRadioButton;
        private AdvancedRadioButton shortRadioButton;
        private Panel chartPanel;
        private AdvancedComboBox chartSelector;
        private Panel radioButtonsPanel;
        private Panel topPanel;
        private Panel chartSelectorPanel;
        private SeriesCollection totalChartSource;
        private AdvancedCharts.CumulativePlChart totalChart;
        private SeriesCollection periodChartSource;
        private AdvancedCharts.AdvancedColumnZeroCenterChart periodChart;
        private SeriesCollection valueChartSource;
        private AdvancedCharts.DrawDownChart valueChart;
        private SeriesCollection instrumentChartSource;
        private InstrumentCountSource instrumentChartData;
        private AdvancedCharts.AdvancedCumulativePLAgregatedChart instrumentChart;
    }
}
