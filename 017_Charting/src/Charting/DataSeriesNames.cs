using System.Drawing;

namespace Charting
{
    /// <summary>
    /// What the renderers read of a computed series through its base type: the colour and the
    /// formatter of a level, which the series give as ILevelPresenter (SeriesCollection and the
    /// diagram data series).
    /// </summary>
    public static class DataSeriesNames
    {
        extension(DataSeries series)
        {
            public Color GetColor(int level) { return ((ILevelPresenter)series).GetColor(level); }
            public ILevelFormatter Formatter => ((ILevelPresenter)series).Formatter;
        }
    }
}
