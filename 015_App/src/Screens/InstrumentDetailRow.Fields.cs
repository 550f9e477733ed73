using com.TalnoNor.Trading.util;

namespace Screens
{
    partial class InstrumentDetailRow
    {
        private string column0Value;
        private string column1Value;
        private string column2Value;
        private static int instanceCounter;
        private string rowId;
        private static QuickTableComparingType[] columnDataTypes;
        private static AccountSelection.ColumnParams[] columnParams;
    }
}
