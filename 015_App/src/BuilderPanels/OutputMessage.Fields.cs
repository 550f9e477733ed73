using System;
using AccountSelection;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class OutputMessage
    {
        private string itemId;
        private string tag;
        private AccountSelection.ColumnParams[] columns;
    }
}
