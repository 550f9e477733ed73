using System;
using AccountSelection;

namespace App.Panels
{
    partial class FullLogRow
    {
        private string wus;
        /// <summary>The rows made so far (the next row's id), the column types and the columns: the static ctor sets them.</summary>
        private static int wur;
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] wuu;
        private static ColumnParams[] wuv;
    }
}
