using System.Drawing;
using Charting;

/// <summary>
/// What the chart's renderers, tools and handlers ask of the chart they belong to
/// (Charting.AdvancedChartControl implements it).
/// </summary>
public interface ChartControl
{
    /// <summary>The chart's windows (main and indicator windows) and their layout.</summary>
    ChartWindowManager WindowsContainer { get; }
    /// <summary>The main (price) window.</summary>
    ChartWindow MainWindow { get; }
    /// <summary>The empty bars kept to the right of the last bar.</summary>
    int BarsToRight { get; }
    /// <summary>The settings of the price scale and of the time scale.</summary>
    ChartScaleSettings priceScaleRendererSettings { get; }
    GridSettings timeScaleRendererSettings { get; }
    /// <summary>The area of the time scale.</summary>
    Rectangle TimeScaleRect { get; }
    /// <summary>Moves the view so that its last bar is newI1 (kept within the series); true when it moved.</summary>
    bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight = false, ChartWindow window = null, ChartSeries series = null, bool allowAddNewBars = false, bool isScrolling = false);
}
