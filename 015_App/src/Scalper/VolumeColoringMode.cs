namespace Scalper
{
    /// <summary>
    /// How the ladder shades its volume bars ("property.VolumeColoringMode"): by the absolute size, by the
    /// size and its share, against a custom maximum size, against the largest size shown, or in steps of
    /// the largest size. The custom maximum (CustomMaxVolumeSize) applies to the two relative modes.
    /// </summary>
    public enum VolumeColoringMode
    {
        AbsoluteValue = 0,
        AbsoluteAndPercentageValue = 1,
        RelativeCustomVolume = 2,
        RelativeMaxVolume = 3,
        StepByMaxVolume = 4,
    }
}
