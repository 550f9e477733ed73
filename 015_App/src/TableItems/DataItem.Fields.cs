using System;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using ITableItem2;
using Resources;

namespace TableItems
{
    partial class DataItem
    {
        private string _id;
        private QuickTableComparingType[] ColumnTypes;
    }
}
