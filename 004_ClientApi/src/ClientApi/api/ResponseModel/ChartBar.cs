using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// One bar of a chart: the chart's name, the bar's start and end as text and as ticks, its prices, its volume and its ticks.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ChartBar<TName, TLeft, TRight, TOpenTime, TCloseTime, TOpen, TLow, THigh, TClose, TVolume, TTicks>
    {
        public ChartBar(TName name, TLeft leftTime, TRight rightTime, TOpenTime openTime, TCloseTime closeTime, TOpen open, TLow low, THigh high, TClose close, TVolume volume, TTicks ticks)
        {
            Name = name;
            LeftTime = leftTime;
            RightTime = rightTime;
            OpenTime = openTime;
            CloseTime = closeTime;
            Open = open;
            Low = low;
            High = high;
            Close = close;
            Volume = volume;
            Ticks = ticks;
        }

        public TName Name { get; }
        public TLeft LeftTime { get; }
        public TRight RightTime { get; }
        public TOpenTime OpenTime { get; }
        public TCloseTime CloseTime { get; }
        public TOpen Open { get; }
        public TLow Low { get; }
        public THigh High { get; }
        public TClose Close { get; }
        public TVolume Volume { get; }
        public TTicks Ticks { get; }
    }
}
