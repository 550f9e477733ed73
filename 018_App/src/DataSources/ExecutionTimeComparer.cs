using System;
using System.Collections;
using Trading.Orders;

namespace DataSources
{
    /// <summary>
    /// Orders trade executions by their time, oldest first.
    /// </summary>
    internal class ExecutionTimeComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return DateTime.Compare(((TradeExecution)x).Time, ((TradeExecution)y).Time);
        }
    }
}
