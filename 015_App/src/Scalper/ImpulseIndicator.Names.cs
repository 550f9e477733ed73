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
        public bool rectangeEditable { get { return isEnabled; } set { isEnabled = value; } }
        public Instrument Symbol { get { return DataSource; } set { DataSource = value; } }
        public double BarMaxVolume { get { return maxVolume; } set { maxVolume = value; } }
        public double MaxVolumeSize { get { return maxVolume; } set { maxVolume = value; } }
        public ImpulseIndicatorType Mode { get { return indicatorType; } set { indicatorType = value; } }
        public ImpulseIndicatorType mode { get { return indicatorType; } set { indicatorType = value; } }
        /// <summary>How often the bars reset, in milliseconds.</summary>
        public long TimeInterval { get { return resetIntervalMs; } set { resetIntervalMs = value; } }
        public long timeInterval { get { return resetIntervalMs; } set { resetIntervalMs = value; } }
        public int BarHeight { get { return heightPercent; } set { heightPercent = value; } }
        public int barHeightPercent { get { return heightPercent; } set { heightPercent = value; } }
        public System.Drawing.Color BuyBarOverflowColor { get { return BuyOverflowColor; } set { BuyOverflowColor = value; } }
        public System.Drawing.Color SellBarOverflowColor { get { return SellOverflowColor; } set { SellOverflowColor = value; } }

        // The scalper's timer and paint pieces call these: each tick lets the bars start over once their interval
        // has passed (= ResetIfExpired, with the server time in ticks), and the side panel draws them in a rectangle.
        public void Tick(long currentTime) { ResetIfExpired(currentTime); }
        public void Draw(System.Drawing.Graphics gr, System.Drawing.Rectangle rect) { DrawImpulseBars(gr, rect); }
    }
}
