using System;
using System.Collections.Generic;
using System.Reflection;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using ITableItem2;

namespace BuilderPanels
{
    partial class OptimizationRow
    {
        private int nextMenuIndex;
        private String itemId;
        private static int itemCounter;
        private TimeSpan elapsedTime;
        private static ColumnParams[] fixedColumns;
        private static ColumnParams[] parameterColumns;
    }
}
