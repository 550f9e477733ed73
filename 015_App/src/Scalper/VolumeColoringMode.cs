namespace Scalper
{
    /// <summary>
    /// How the ladder shades its volume ("property.VolumeColoringMode"; the settings combo stores 0 relative
    /// volume, 1 relative to a custom size, 2 steps of the largest size, 3 relative to the largest size; the
    /// custom size is CustomMaxVolumeSize), and the renderer's other drawing modes: absolute sizes (with their
    /// share), bars and heat-map cells, plain or with a gradient.
    /// </summary>
    public enum VolumeColoringMode
    {
        RelativeVolume = 0,
        RelativeCustomVolume = 1,
        StepByMaxVolume = 2,
        RelativeMaxVolume = 3,
        AbsoluteValue,
        AbsoluteAndPercentageValue,
        Bars,
        BarsGradient,
        Heatmap,
        HeatmapGradient,
    }
}
