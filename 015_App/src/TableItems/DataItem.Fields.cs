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
        private static int s_nextId;
        private static readonly QuickTableComparingType[] ColumnTypes;
        private static readonly ColumnParams[] Columns;
        private string _id;
        private string _name;
        private string _group;
        private object _tag;

        /// <summary>The row's name (its localization key; the panel settings screen finds a group's row by it).</summary>
        public string Name => _name;
    }
}
