using com.TalnoNor.Trading.util;

namespace Screens
{
    partial class InstrumentDetailRow
    {
        private static int instanceCounter;
        private string rowId;
        private static QuickTableComparingType[] columnDataTypes;
        private static AccountSelection.ColumnParams[] columnParams;
    }
}
