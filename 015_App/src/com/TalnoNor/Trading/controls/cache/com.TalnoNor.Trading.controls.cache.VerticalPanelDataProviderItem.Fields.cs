using System;
using System.Collections;
using System.Drawing;

namespace com.TalnoNor.Trading.controls.cache
{
    public partial class VerticalPanelDataProviderItem
    {
        /// <summary>The colours of the row's label and value (Color.Empty: the table's own).</summary>
        public Color HeaderForeColor;
        public Color HeaderBackColor;
        public Color ValueForeColor;
        public Color ValueBackColor;
    }

    public partial class RowPropertyClass
    {
        public string id;
        public string group;
        public string localizationKey;
        private ArrayList arrayList;

        /// <summary>The row is shown in the panel.</summary>
        public bool visible;

        /// <summary>The row's place in its group.</summary>
        public int SortIndex;

        /// <summary>The group's place among the groups.</summary>
        public int GroupWeight;

        /// <summary>The kind of control that shows the value (3: plain text).</summary>
        public int DynPropertyControltype;
    }
}
