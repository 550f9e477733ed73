using System;
using CashBar = ScriptEngine.ScriptContext;
using CashItem = Charting3.ChartHost;

namespace TradeApi.History
{
    /// <summary>
    /// The program's side of FuncCashItem: a series of the values of a function, as long as the
    /// series of the script (the bars the script has run on), whose instrument and time frame it
    /// shares.
    /// </summary>
    internal partial class FuncCashItem
    {
        private Func<int, double> _func;
        private CashItem source;
        private CashBar script;

        public override int Count => script != null && script.Indicator != null ? script.GetCount(source) : source.Count;

        public override global::Trading.Orders.IInstrument GetInstrument()
        {
            return source.GetInstrument();
        }
    }

    /// <summary>
    /// The program's side of FuncHistoricalData: the times are those of the script's bars.
    /// </summary>
    internal partial class FuncHistoricalData
    {
        public override DateTime GetTimeUtc(int offset = 0)
        {
            Check(offset);
            var t = cashItem.GetOpenTime(Count - 1 - offset);
            return t < 0 ? DateTime.MinValue : new DateTime(t, DateTimeKind.Utc);
        }
    }
}
