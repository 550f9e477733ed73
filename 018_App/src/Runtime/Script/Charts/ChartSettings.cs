namespace Runtime.Script.Charts;

using System.Reflection;

/// <summary>
/// Класс настроек диаграммы
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public sealed class ChartSettings
{
    /// <summary>
    /// Created once per settings object and bound to one chart, so Grid always returns the same
    /// instance.
    /// </summary>
    private ChartGrid                      grid;

    /// <summary>
    /// Конструктор настроек
    /// </summary>
    /// <param name="chart">Диаграмма</param>
    internal ChartSettings(Charting.IChartHost chart)
    {
        grid                        = new ChartGrid(chart);
    }
    
    /// <summary>
    /// Настройка сетки
    /// </summary>
    public ChartGrid Grid
    {
        get { return grid; }
    }
}
