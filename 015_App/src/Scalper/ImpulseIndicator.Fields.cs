namespace Scalper
{
    using System.Drawing;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.element.Scalper;

    /// <summary>
    /// The state of the impulse indicator: its colours and brushes, the instrument and account it follows, the
    /// buy and sell volume counted since the last reset and the settings of the bars.
    /// </summary>
    public partial class ImpulseIndicator
    {
        private Color buyBarColor;
        private Color buyOverflowColor;
        private Color sellBarColor;
        private Color sellOverflowColor;
        private SolidBrush buyBarBrush;
        private SolidBrush buyOverflowBrush;
        private SolidBrush sellBarBrush;
        private SolidBrush sellOverflowBrush;
        private Pen borderPen;
        private IInstrument dataSource;
        private Account account;
        private ImpulseIndicatorType indicatorType;
        private bool isEnabled;
        private double maxVolume;
        private long resetIntervalMs;
        private int heightPercent;
        private double buyVolume;
        private double sellVolume;
        private double bidPrice;
        private double askPrice;
        private long lastResetTicks;
    }
}
