/*
 * Lets scripts read and change a chart host's grid. Two LineSettings objects are filled from the
 * host at construction and wired with callbacks that write the whole object back whenever a
 * property changes. The line getters refresh them from the host with notification switched off, so
 * the refresh does not echo back. Visibility reads and writes go straight to the host without
 * caching.
 */
namespace Runtime.Script.Charts;

using System.Drawing;
using System.Reflection;

/// <summary>
/// Класс управления отображения сетки и прочих ее атрибутов.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class ChartGrid
{
    private readonly Charting.IChartHost chart;

    private LineSettings     varticalLine = new LineSettings();
    private LineSettings     horizontalLine = new LineSettings();

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="chart">Диаграмма</param>
    internal ChartGrid(Charting.IChartHost chart)
    {
        this.chart                        = chart;
        
        chart.GetGridVerticalLineSettings(     varticalLine);
        chart.GetGridHorizontalLineSettings(   horizontalLine);

        // The callbacks are wired only after the initial fill above, when they were still null, so
        // that fill cannot trigger a write-back.
        varticalLine.OnPropertiesChanging     = VerticalLinePropertyChanged;
        horizontalLine.OnPropertiesChanging   = HorizontalLinePropertyChanged;
    }
    
    /// <summary>
    /// The three arguments are ignored, and the whole settings object is sent to the host.
    /// </summary>
    private void    VerticalLinePropertyChanged(LineStyle style, Color color, int width)
    {
        chart.SetGridVerticalLineSettings(varticalLine);
    }

    private void HorizontalLinePropertyChanged(LineStyle style, Color color, int width)
    {
        chart.SetGridHorizontalLineSettings(horizontalLine);
    }

    /// <summary>
    /// Показана ли вертикальная сетка
    /// </summary>
    public bool VerticalLineVisible
    {
        get        { return chart.GridVerticalLineVisible; }
        set        { chart.GridVerticalLineVisible = value; }
    }

    /// <summary>
    /// Показана ли горизонтальная сетка
    /// </summary>
    public bool HorizontalLineVisible
    {
        get        { return chart.GridHorizontalLineVisible; }    
        set        { chart.GridHorizontalLineVisible = value; }
    }

    /// <summary>
    /// Настройка вертикальной линии
    /// </summary>
    public LineSettings VerticalLine
    {
        get
        {
            // IsChange is false during the refresh, so property writes made while filling do not
            // call back to the host. It is restored afterwards so that script edits on the
            // returned object reach the chart.
            varticalLine.IsChange = false;
            chart.GetGridVerticalLineSettings(varticalLine);
            varticalLine.IsChange = true;
            return varticalLine;
        }

        set
        {
            // The caller's instance becomes the live object and gets the callback, so later edits
            // to it reach the chart.
            varticalLine                        = value;
            varticalLine.OnPropertiesChanging   = VerticalLinePropertyChanged;
            chart.SetGridVerticalLineSettings(value);
        }
    }

    /// <summary>
    /// Настройка горизонтальной линии
    /// </summary>
    public LineSettings HorizontalLine
    {
        get
        {
            horizontalLine.IsChange = false;
            chart.GetGridHorizontalLineSettings(horizontalLine);
            horizontalLine.IsChange = true;
            return horizontalLine;
        }

        set
        {
            horizontalLine                      = value;
            horizontalLine.OnPropertiesChanging = HorizontalLinePropertyChanged;
            chart.SetGridHorizontalLineSettings(value);
        }
    }
}
