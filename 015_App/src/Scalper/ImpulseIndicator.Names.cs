namespace Scalper
{
    using com.TalnoNor.Trading.controls.element.Scalper;
    using Instruments2;

    /// <summary>
    /// The impulse indicator's settings under the names the scalper's settings pieces use: the settings list
    /// (Enabled, Symbol, BarMaxVolume, Mode, TimeInterval, BarHeight, Buy/SellBarOverflowColor) and callBack
    /// (rectangeEditable = "property.SymbolEnabled", MaxVolumeSize, mode, timeInterval in ms, barHeightPercent).
    /// </summary>
    public partial class ImpulseIndicator
    {
        public bool Enabled { get { return isEnabled; } set { isEnabled = value; } }
        public double MaxVolumeSize { get { return maxVolume; } set { maxVolume = value; } }
        public ImpulseIndicatorType mode { get { return indicatorType; } set { indicatorType = value; } }
        public long timeInterval { get { return resetIntervalMs; } set { resetIntervalMs = value; } }
        public int BarHeight { get { return heightPercent; } set { heightPercent = value; } }
    }
}
