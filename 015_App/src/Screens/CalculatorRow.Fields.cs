using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Resources;
using System;
using System.Linq;

namespace Screens
{
    partial class CalculatorRow
    {
        private double putValue;
        private string localizationKey;
        private double callValue;
        private int sortOrder;
        private int decimals;
        private static ColumnParams[] columnParams;
    }
}
