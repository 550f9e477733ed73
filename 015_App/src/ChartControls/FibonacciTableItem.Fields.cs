using FibonacciOptions = Charting.FibonacciLevel;

namespace ChartControls
{
    partial class FibonacciTableItem
    {
        private int level;
        private FibonacciOptions options;
        private static readonly com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes;
        private static readonly ColumnParams[] columnParams;
    }
}
