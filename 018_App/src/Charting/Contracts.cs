/*
 * Declares the chart-side contracts. They include small naming and caller-check interfaces, a
 * scheme store for default and personal properties, and tooltip providers. There is also a
 * script-facing API for named chart objects and the chart host that scripts and indicators query
 * for windows, bars, coordinates and grid settings. Last come hooks for the current account and
 * instrument and for trading, alert and screen requests.
 */
using System;
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using Indicators;
using OrderTypes;
using Runtime.Script.Charts;
using LorbeVik.Cache.Instruments;

namespace Charting
{
    public interface INamed
    {
        string Name { get; }
    }

    public interface ICallerCheck
    {
        bool IsCallerExist { get; }
    }

    public interface ISchemeStore : ActionBase
    {
        void SaveSchemeDefault();
        void LoadSchemeMyProperties();
        ArrayList LoadSchemeDefaultProperties();
        bool TemplateMode { get; set; }
    }

    public interface ITooltipProvider : ILocalizable
    {
        string GetHeader();
        string GetText();
        TooltipKind TooltipType { get; }
        TooltipKind TooltipDrawType { get; }
    }

    public interface SymbolInfo
    {
        /// <summary>
        /// Every call here takes the calling ScriptIndicator first and addresses an object by its
        /// string name; CreateObject gives up to three anchors as pairs of a long time and a double
        /// price.
        /// </summary>
        bool CreateObject(ScriptIndicator sender, string name, int type, int window, long time1, double price1, long time2, double price2, long time3, double price3);
        int FindObject(ScriptIndicator sender, string name);
        bool DeleteObject(ScriptIndicator sender, string name);
        int ObjectsTotal(ScriptIndicator sender, int type);
        string ObjectName(ScriptIndicator sender, int index);
        int ObjectType(ScriptIndicator sender, string name);
        int ObjectsInWindow(ScriptIndicator sender, int window, int type);
        bool MoveObjectPoint(ScriptIndicator sender, string name, int point, long newTime, double newPrice);
        string ObjectDescription(ScriptIndicator sender, string name);
        bool SetObjectText(ScriptIndicator sender, string name, string text, int fontSize, string fontName, int textColor);
        double GetObjectDouble(ScriptIndicator sender, string name, int prop_id);
        string GetObjectLevelDescription(ScriptIndicator sender, string name, int index);
        /// <summary>
        /// SetObjectDouble has two overloads: this one has no prop_id and returns int, and the
        /// other takes a prop_id and returns bool, so the number of arguments picks between them.
        /// </summary>
        int SetObjectDouble(ScriptIndicator sender, string name, double value);
        double GetObjectTime(ScriptIndicator sender, string name, int shift);
        bool SetObjectDouble(ScriptIndicator sender, string name, int prop_id, double value);
        bool SetObjectString(ScriptIndicator sender, string name, int index, string text);
        /// <summary>
        /// The chart is passed as object, so using its members needs a cast.
        /// </summary>
        void OnChartPaint(object chartWrapper, PaintChartEventArgs ev);
    }

    public interface IChartHost
    {
        /// <summary>
        /// The overloads take either a ScriptIndicator or an IndicatorBase.
        /// </summary>
        void addIndicator(ScriptIndicator newIndicator);
        void addIndicator(IndicatorBase newIndicator);
        int DataExtenderAmount { get; }
        event ChartPaintHandler OnPaintChart;
        InstrumentDescription Symbol { get; }
        int Period { get; set; }
        Account getAccount();
        ArrayList Indicators { get; }
        long ChartID { get; }
        InstrumentDescription InstrumentName { get; }
        int BarsWidth { get; }
        int WindowBarsPerChart();
        int WindowBarsTotal();
        /// <summary>
        /// Window functions address chart windows by an int index; WindowFind takes the caller and
        /// a name, and WindowsFind returns an int array for a name.
        /// </summary>
        int WindowFind(ScriptIndicator sender, string name);
        int[] WindowsFind(string name);
        int WindowFirstVisibleBar();
        bool WindowIsVisible(int index);
        double WindowPriceMax(int index);
        double WindowPriceMin(int index);
        void WindowRedraw();
        int WindowsTotal();
        int BarsToRight();
        int VisibleBarsOffset { get; }
        int VisibleBarsCount { get; }
        int ChartHistoryType { get; }
        int GetBarIndex(int displayIndex);
        bool AllowSynchronizedDrawings { get; }
        ArrayList Windows { get; }
        /// <summary>
        /// GetChartPoint goes from a time and price to a PointF; GetAbsolutelyCoord takes x, y and
        /// a window number and returns a double array.
        /// </summary>
        PointF GetChartPoint(DateTime time, double price, int windowNumber, bool allowIntrabar);
        double[] GetAbsolutelyCoord(double x, double y, int wn);
        Point PointToClient(Point p);
        Point PointToScreen(Point p);
        bool Disposed { get; }
        bool GridHorizontalLineVisible { get; set; }
        bool GridVerticalLineVisible { get; set; }
        /// <summary>
        /// The grid-setting getters return void and take a LineSettings, so any result reaches the
        /// caller only through that object's state.
        /// </summary>
        void GetGridVerticalLineSettings(LineSettings timeLine);
        void SetGridVerticalLineSettings(LineSettings timeLine);
        void GetGridHorizontalLineSettings(LineSettings priceLine);
        void SetGridHorizontalLineSettings(LineSettings priceLine);
    }

    public interface ITradingContext
    {
        Account GetCurrentAccount();
        IInstrument GetCurrentInstrument();
    }

    public interface IAdvancedChartHost
    {
        /// <summary>
        /// The SeriesSettings and ZoomState arguments default to null, so callers may leave them
        /// out.
        /// </summary>
        void ChartVisualTrading(PositionBase parentOrder, ChartTradingOperation AdvancedChartTradingOperation, SeriesSettings AdvancedChartTradingOperationValues = null);
        void ChartAlerts(InstrumentAlert instrumentAlert, AlertOperation alertOperation, ZoomState advancedChartAlertsOperationValues = null);
        /// <summary>
        /// Parameters travel as an untyped Hashtable and the result comes back as object, so the
        /// keys and result type for each ScreenType are set by the implementation.
        /// </summary>
        object ShowScreen(ScreenType type, Hashtable parameters);
        void ProcessAction(int actionType);
    }
}
