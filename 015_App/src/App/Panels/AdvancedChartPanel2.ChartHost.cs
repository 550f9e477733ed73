using System.Collections;
using System.Drawing;
using ChartHost = Charting.IChartHost;
using ScriptIndicator = Indicators.ScriptIndicator;
using IndicatorBase = Indicators.IndicatorBase;
using InstrumentDescription = LorbeVik.Cache.Instruments.InstrumentDescription;
using Account = com.TalnoNor.Trading.cache.Account;
using LineSettings = Runtime.Script.Charts.LineSettings;

namespace App.Panels
{
    /// <summary>
    /// The chart panel is a chart host (its class list names Charting.IChartHost, what the scripts
    /// ask of the chart they run on): it answers each call with its chart, which is one.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private ChartHost Host => chartControl;

        void ChartHost.addIndicator(ScriptIndicator newIndicator) { Host.addIndicator(newIndicator); }
        void ChartHost.addIndicator(IndicatorBase newIndicator) { Host.addIndicator(newIndicator); }
        int ChartHost.DataExtenderAmount => Host.DataExtenderAmount;

        event global::Charting.ChartPaintHandler ChartHost.OnPaintChart
        {
            add { Host.OnPaintChart += value; }
            remove { Host.OnPaintChart -= value; }
        }

        InstrumentDescription ChartHost.Symbol => Host.Symbol;
        int ChartHost.Period { get { return Host.Period; } set { Host.Period = value; } }
        Account ChartHost.getAccount() { return Host.getAccount(); }
        ArrayList ChartHost.Indicators => Host.Indicators;
        long ChartHost.ChartID => Host.ChartID;
        InstrumentDescription ChartHost.InstrumentName => Host.InstrumentName;
        int ChartHost.BarsWidth => Host.BarsWidth;
        int ChartHost.WindowBarsPerChart() { return Host.WindowBarsPerChart(); }
        int ChartHost.WindowBarsTotal() { return Host.WindowBarsTotal(); }
        int ChartHost.WindowFind(ScriptIndicator sender, string name) { return Host.WindowFind(sender, name); }
        int[] ChartHost.WindowsFind(string name) { return Host.WindowsFind(name); }
        int ChartHost.WindowFirstVisibleBar() { return Host.WindowFirstVisibleBar(); }
        bool ChartHost.WindowIsVisible(int index) { return Host.WindowIsVisible(index); }
        double ChartHost.WindowPriceMax(int index) { return Host.WindowPriceMax(index); }
        double ChartHost.WindowPriceMin(int index) { return Host.WindowPriceMin(index); }
        void ChartHost.WindowRedraw() { Host.WindowRedraw(); }
        int ChartHost.WindowsTotal() { return Host.WindowsTotal(); }
        int ChartHost.BarsToRight() { return Host.BarsToRight(); }
        int ChartHost.VisibleBarsOffset => Host.VisibleBarsOffset;
        int ChartHost.VisibleBarsCount => Host.VisibleBarsCount;
        int ChartHost.ChartHistoryType => Host.ChartHistoryType;
        int ChartHost.GetBarIndex(int displayIndex) { return Host.GetBarIndex(displayIndex); }
        bool ChartHost.AllowSynchronizedDrawings => Host.AllowSynchronizedDrawings;
        ArrayList ChartHost.Windows => Host.Windows;
        PointF ChartHost.GetChartPoint(System.DateTime time, double price, int windowNumber, bool allowIntrabar) { return Host.GetChartPoint(time, price, windowNumber, allowIntrabar); }
        double[] ChartHost.GetAbsolutelyCoord(double x, double y, int wn) { return Host.GetAbsolutelyCoord(x, y, wn); }
        Point ChartHost.PointToClient(Point p) { return Host.PointToClient(p); }
        Point ChartHost.PointToScreen(Point p) { return Host.PointToScreen(p); }
        bool ChartHost.Disposed => Host.Disposed;
        bool ChartHost.GridHorizontalLineVisible { get { return Host.GridHorizontalLineVisible; } set { Host.GridHorizontalLineVisible = value; } }
        bool ChartHost.GridVerticalLineVisible { get { return Host.GridVerticalLineVisible; } set { Host.GridVerticalLineVisible = value; } }
        void ChartHost.GetGridVerticalLineSettings(LineSettings timeLine) { Host.GetGridVerticalLineSettings(timeLine); }
        void ChartHost.SetGridVerticalLineSettings(LineSettings timeLine) { Host.SetGridVerticalLineSettings(timeLine); }
        void ChartHost.GetGridHorizontalLineSettings(LineSettings priceLine) { Host.GetGridHorizontalLineSettings(priceLine); }
        void ChartHost.SetGridHorizontalLineSettings(LineSettings priceLine) { Host.SetGridHorizontalLineSettings(priceLine); }
    }
}
