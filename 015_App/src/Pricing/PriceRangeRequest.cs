using com.TalnoNor.Trading.util;

namespace Pricing
{
    /// <summary>
    /// What an SL/TP offset input's range is asked for: the instrument, the mode the offset is shown
    /// in and, when known, the base price it is measured from, the side of the order and whether
    /// the leg is the stop-loss (null when the range does not depend on them).
    /// </summary>
    public class PriceRangeRequest
    {
        public PriceRangeRequest(IInstrument instrument, OffsetModeView mode, double? basePrice, bool? isBuy, bool? isStopLoss)
        {
            Instrument = instrument;
            Mode = mode;
            BasePrice = basePrice;
            IsBuy = isBuy;
            IsStopLoss = isStopLoss;
        }

        public IInstrument Instrument { get; }

        public OffsetModeView Mode { get; }

        public double? BasePrice { get; }

        public bool? IsBuy { get; }

        public bool? IsStopLoss { get; }
    }
}
