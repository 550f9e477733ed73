using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// The values of an indicator on one bar: the bar's start and end as text and as ticks, and the value of each line.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class IndicatorBar<TLeft, TRight, TOpenTime, TCloseTime, TLines>
    {
        public IndicatorBar(TLeft leftTime, TRight rightTime, TOpenTime openTime, TCloseTime closeTime, TLines lines)
        {
            LeftTime = leftTime;
            RightTime = rightTime;
            OpenTime = openTime;
            CloseTime = closeTime;
            Lines = lines;
        }

        public TLeft LeftTime { get; }
        public TRight RightTime { get; }
        public TOpenTime OpenTime { get; }
        public TCloseTime CloseTime { get; }
        public TLines Lines { get; }
    }
}
