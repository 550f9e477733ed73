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

        /// <summary>The localization key of the row's tooltip (null: none).</summary>
        public string tooltipKey;

        /// <summary>Text put before and after the row's localized title (e.g. the group or product it is for).</summary>
        public string HeaderPrefix;
        public string HeaderPostfix;

        /// <summary>The id joins several parts (route, group, product) with a separator.</summary>
        public bool IsCompositeId;

        /// <summary>The row starts hidden (the opposite of visible).</summary>
        public bool Hidden
        {
            get { return !visible; }
            set { visible = !value; }
        }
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

        /// <summary>The group's place among the groups, as the account info item gives it (a text: its group key).</summary>
        public string GroupWeight;

        /// <summary>The kind of control that shows the value (3: plain text).</summary>
        public int DynPropertyControltype;
    }
}
