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

        /// <summary>The fixed result columns (the run's statistics), which come before the parameter columns.</summary>
        internal static AccountSelection.ColumnParams[] ColumnDefinitions
        {
            get { return fixedColumns; }
        }

        /// <summary>The empty row that Clone and a stored result's loading fill field by field.</summary>
        internal OptimizationRow() : base(null)
        {
        }
    }
}
