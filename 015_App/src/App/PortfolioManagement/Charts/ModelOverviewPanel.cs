/*
 * Shows a model portfolio's allocation as six doughnut charts, by instrument, instrument type,
 * country, sector, industry and currency. AllocationsPanel lays out six PieChartPanel instances in
 * two rows of three. RefreshCharts rebuilds each chart's series from the model's allocations, and
 * every series starts with a cash slice from the model's cash balance. Localize must run before
 * RefreshCharts, because it sets the cash and N/A labels the series builders use; before that
 * those labels are null. Theme changes are pushed from the panel to each chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Charting;
using ChartData;
using com.TalnoNor.Trading.util;
using Core2;
using Resources;
using LorbeVik.Cache.Instruments;
using InstrumentList = Trading.CustomLists.CustomList;
using GroupAccount = global::App.Portfolio.PortfolioSnapshot;
using ChartDataPoint = Charting.Series;

namespace App.PortfolioManagement.Charts
{
    /// <summary>
    /// Wraps one DoughnutChart with a fixed diameter and padding, no legend, labels or tooltips,
    /// and a translated description that names the breakdown.
    /// </summary>
    public class PieChartPanel : Control, IEmptyControl, ILocalizable
    {
        private DoughnutChart chartHost;
        private ChartModel chartModel;
        private string descriptionKey;

        public PieChartPanel(string descriptionKey)
        {
            this.descriptionKey = descriptionKey;

            // The chart must exist before Size is set below, because the size change handler
            // resizes chartHost.
            chartModel = new ChartModel();
            chartHost = new DoughnutChart(chartModel);
            chartHost.Location = new Point(0, 0);
            chartHost.Chart.LegendVisible = false;
            chartHost.Chart.InnerPadding = 17;
            chartHost.Chart.Diameter = 136;
            chartHost.Chart.LabelsVisible = false;
            chartHost.Chart.TooltipsVisible = false;

            Controls.Add(chartHost);

            // Each panel defaults to 300 by 170, which the layout in AllocationsPanel relies on
            // through Width.
            this.Size = new Size(300, 170);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the chart filling the whole panel.
            chartHost.Size = Size;
        }

        public void SetSeries(List<ChartDataPoint> series)
        {
            // Replaces the contents of the model's series list in place rather than swapping the
            // list, then repaints.
            chartModel.GetSeries().Clear();
            chartModel.GetSeries().AddRange(series);
            chartHost.Invalidate();
        }

        public void Localize()
        {
            chartHost.Chart.SetDescription(Localization2.Translate(descriptionKey));
            chartHost?.Invalidate();
        }

        public void ThemeChanged()
        {
            chartHost.ThemeChanged();
            
            // The description color is fixed and does not follow the theme, unlike the background
            // set below.
            chartHost.Chart.DescriptionColor = Color.FromArgb(42, 60, 83);

            this.BackColor = chartHost.BackColor = AppContext2.Instance.ThemeColors.Colors.ModelCardList_BackgroundColor;
            chartHost.Invalidate();
        }
    }

    class AllocationsPanel : Control, ILocalizable, IEmptyControl
    {
        /// <summary>
        /// Source of the cash balance and allocations that every chart reads.
        /// </summary>
        private GroupAccount model;
        private PieChartPanel instrumentChart;
        private PieChartPanel instrumentTypeChart;
        private PieChartPanel countryChart;
        private PieChartPanel sectorChart;
        private PieChartPanel industryChart;
        private PieChartPanel currencyChart;
        /// <summary>
        /// Translated labels set in Localize and used when series are built; null until Localize
        /// runs.
        /// </summary>
        private string cashLabel;
        private string naLabel;
        private System.ComponentModel.IContainer components;

        public AllocationsPanel(GroupAccount model)
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
            this.model = model;
            
            instrumentChart = new PieChartPanel("screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Instrument");
            instrumentTypeChart = new PieChartPanel("screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.InstrumentType");
            countryChart = new PieChartPanel("screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Country");
            sectorChart = new PieChartPanel("screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Sector");
            industryChart = new PieChartPanel("screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Industry");
            currencyChart = new PieChartPanel("screen.PortfolioManagement.ModelDetails.Allocations.BackgroundChart.Currency");

            // Tops of the first and second rows; with the default 300 width the columns start at x
            // 0, 300 and 600.
            var firstCoordinate = 26;
            var secondCoordinate = 200;

            instrumentChart.Location = new Point(0, firstCoordinate);
            instrumentTypeChart.Location = new Point(instrumentChart.Width, firstCoordinate);
            countryChart.Location = new Point(instrumentChart.Width + instrumentTypeChart.Width, firstCoordinate);
            sectorChart.Location = new Point(0, secondCoordinate);
            industryChart.Location = new Point(sectorChart.Width, secondCoordinate);
            currencyChart.Location = new Point(sectorChart.Width + currencyChart.Width, secondCoordinate);
            
            Controls.Add(instrumentChart);
            Controls.Add(instrumentTypeChart);
            Controls.Add(countryChart);
            Controls.Add(sectorChart);
            Controls.Add(industryChart);
            Controls.Add(currencyChart);
        }

        public void RefreshCharts()
        {
            // Each chart's series is fully rebuilt from the model, so calling this again replaces
            // slices rather than adding to them.
            instrumentChart.SetSeries(getInstrumentAllocation());
            instrumentTypeChart.SetSeries(getInstrumentTypeAllocation());
            countryChart.SetSeries(getCountryAllocation());
            sectorChart.SetSeries(getSectorAllocation());
            industryChart.SetSeries(getIndustryAllocation());
            currencyChart.SetSeries(getCurrencyAllocation());
        }

        public void Localize()
        {
            cashLabel = Localization2.Translate("screen.PortfolioManagement.ModelDetails.Cash");
            naLabel = Localization2.Translate("general.N_A");

            instrumentChart.Localize();
            instrumentTypeChart.Localize();
            countryChart.Localize();
            sectorChart.Localize();
            industryChart.Localize();
            currencyChart.Localize();
        }

        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.ModelCardList_BackgroundColor;
            instrumentChart.ThemeChanged();
            instrumentTypeChart.ThemeChanged();
            countryChart.ThemeChanged();
            sectorChart.ThemeChanged();
            industryChart.ThemeChanged();
            currencyChart.ThemeChanged();
        }

        /// <summary>
        /// The load and activation hooks have nothing to do; the charts change through
        /// RefreshCharts, Localize and ThemeChanged.
        /// </summary>
        public void OnLoaded()
        {
        }

        public void OnUnloaded()
        {
        }

        public void OnActivated()
        {
        }

        public void OnDeactivated()
        {
        }

        private List<ChartDataPoint> getInstrumentAllocation()
        {
            List<ChartDataPoint> chartData = new List<ChartDataPoint>();
            // Cash comes first, then one slice per allocation with no grouping, so two allocations
            // on the same instrument would give two slices.
            chartData.Add(new ChartDataPoint(cashLabel, model.CashBalance));
            model.GetAllocations().ForEach(x => chartData.Add(new ChartDataPoint(x.Instrument.DisplayName, x.Weight)));
            return chartData;
        }

        private List<ChartDataPoint> getInstrumentTypeAllocation()
        {
            List<ChartDataPoint> chartData = new List<ChartDataPoint>();
            chartData.Add(new ChartDataPoint(cashLabel, model.CashBalance));

            var result = new Dictionary<InstrumentTypeEnum, double>();
            foreach (var x in model.GetAllocations())
            {
                // CFDs are counted under Other whatever their instrument type, and weights with
                // the same key are summed; for example, two stock allocations of 0.2 and 0.3 give
                // one slice of 0.5.
                var key = x.Instrument.CFD ? InstrumentTypeEnum.Other : x.Instrument.InstrType;
                var value = x.Weight;
                if (!result.TryGetValue(key, out double total))
                {
                    result[key] = value;
                }
                else
                {
                    result[key] += value;
                }
            }

            // Slices follow the dictionary's enumeration order and are labelled with the category
            // text for each type.
            foreach (var group in result)
            {
                chartData.Add(new ChartDataPoint(Utils.GetInstrumentCategory(group.Key, false), group.Value));
            }

            return chartData;
        }

        private List<ChartDataPoint> getCountryAllocation()
        {
            List<ChartDataPoint> chartData = new List<ChartDataPoint>();
            chartData.Add(new ChartDataPoint(cashLabel, model.CashBalance));

            // Groups by country id and sums the weights; when no country code is found for an id,
            // the slice is labelled with the N/A text.
            var result = model.GetAllocations()
                .GroupBy(x => x.Instrument.CountryId)
                .Select(c => new ChartDataPoint(App.Rendering.InstrumentImageCache.GetCountryCode(c.Key) ?? naLabel, c.Sum(x => x.Weight))).ToList();
            chartData.AddRange(result);

            return chartData;
        }

        private List<ChartDataPoint> getSectorAllocation()
        {
            List<ChartDataPoint> chartData = new List<ChartDataPoint>();
            chartData.Add(new ChartDataPoint(cashLabel, model.CashBalance));

            // Allocations with no sector name share one group whose null key is shown as N/A; LINQ
            // grouping accepts null keys.
            var result = model.GetAllocations()
                .GroupBy(x => InstrumentList.GetSectorName(x.Instrument))
                .Select(c => new ChartDataPoint(c.Key ?? naLabel, c.Sum(x => x.Weight))).ToList();

            chartData.AddRange(result);

            return chartData;
        }

        private List<ChartDataPoint> getIndustryAllocation()
        {
            List<ChartDataPoint> chartData = new List<ChartDataPoint>();
            chartData.Add(new ChartDataPoint(cashLabel, model.CashBalance));

            // Same grouping as for sectors but by industry name, with null names shown as N/A.
            var result = model.GetAllocations()
                .GroupBy(x => InstrumentList.GetIndustryName(x.Instrument))
                .Select(c => new ChartDataPoint(c.Key ?? naLabel, c.Sum(x => x.Weight))).ToList();
            chartData.AddRange(result);

            return chartData;
        }

        private List<ChartDataPoint> getCurrencyAllocation()
        {
            List<ChartDataPoint> chartData = new List<ChartDataPoint>();
            chartData.Add(new ChartDataPoint(cashLabel, model.CashBalance));

            // Grouped by Instrument.Exp2, whose value is used as the slice label as is, with no
            // N/A fallback.
            var result = model.GetAllocations()
                .GroupBy(x => x.Instrument.Exp2)
                .Select(c => new ChartDataPoint(c.Key, c.Sum(x => x.Weight))).ToList();
            chartData.AddRange(result);

            return chartData;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
