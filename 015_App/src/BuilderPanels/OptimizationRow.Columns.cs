using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    public partial class OptimizationRow
    {
        /// <summary>Sort type of each fixed column, by column index (set with fixedColumns in the static constructor).</summary>
        private static QuickTableComparingType[] columnTypes;
        /// <summary>Header keys in the order the column menu lists them.</summary>
        private static List<string> menuOrder;

        /// <summary>The empty row that Clone and a stored result's loading fill field by field.</summary>
        internal OptimizationRow() : base(null)
        {
        }
    }
}
