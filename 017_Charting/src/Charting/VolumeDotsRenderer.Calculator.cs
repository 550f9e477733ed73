namespace Charting
{
    public partial class VolumeDotsRenderer
    {
        /// <summary>Groups the series' trades into the dots this renderer draws.</summary>
        protected internal VolumeDotCalculator calculator;
    }
}
