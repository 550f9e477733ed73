using System.Collections.Generic;
using System.Drawing;
using AccountSelection;
using com.TalnoNor.Trading.util;

namespace MarketDepth
{
    /// <summary>
    /// The state of a value row of the settings tables (names as called): whether it is selected, its
    /// colour, value and line width, its id and the id counter of its value type, the listeners, the
    /// column texts, the column types and parameters, and the editable switch.
    /// </summary>
    internal partial class ValueItem<T>
    {
        private static int anwz;
        private bool anwv;
        private Color anww;
        private T anwx;
        private int anwy;
        private string anxa;
        private List<IItemListener> anxb;
        private string[] anxc;
        private bool anxd;
        private QuickTableComparingType[] anxe;
        private ColumnParams[] anxf;
    }
}
