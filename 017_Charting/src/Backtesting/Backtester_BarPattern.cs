using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Backtesting
{
    /// <summary>
    /// Runs the bar pattern search over a series' history: the values (column 2, the same column
    /// the pattern is taken from) of the bars whose close time lies between from and to ticks,
    /// oldest first, handed to the calculator with the instrument's point size. The history is the
    /// bars the series holds.
    /// </summary>
    public class Backtester_BarPattern
    {
        private readonly Charting.AppContext context;

        public Backtester_BarPattern(Charting.AppContext context)
        {
            this.context = context;
        }

        public void Run(Charting3.ChartHost data, IndicatorPatternCalculator calculator, Trading.Orders.IInstrument instrument, Account account, long fromTicks, long toTicks)
        {
            if (data == null || calculator == null || instrument == null)
                return;

            var values = new List<double>();
            int count = data.Count;
            for (int i = 0; i < count; i++)
            {
                long close = data.GetCloseTime(i);
                if (close < fromTicks || close > toTicks)
                    continue;
                values.Add(data[i, 2]);
            }

            calculator.Calculate(values, instrument.PointSize);
        }
    }
}
