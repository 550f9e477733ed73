using System;
using AccountSelection;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class OutputMessage
    {
        private static int instanceCounter;
        private static AccountSelection.ColumnParams[] columns;
        private string itemId;
        private string tag;

        /// <summary>When the message was written (UTC).</summary>
        public DateTime Time;

        /// <summary>The text of the message.</summary>
        public string Message;
    }
}
