using System.Collections.Generic;
using static com.TalnoNor.Trading.util.Utils;

namespace AccountLookup
{
    /// <summary>
    /// The selector under the time-frame panel's names: its entries (CheckItems when set, ClusterTypes when read),
    /// the texts of the shown selection ("all", "none", "{n} checked") and the refresh of that text.
    /// </summary>
    partial class MultiCheckBoxSelector
    {
        public List<BoolValue> CheckItems
        {
            get { return Values; }
            set { Values = value; }
        }

        public List<BoolValue> ClusterTypes
        {
            get { return Values; }
        }

        public string AllScriptsLabel
        {
            get { return AllItemsText; }
            set { AllItemsText = value; }
        }

        public string NoItemsShowingLabel
        {
            get { return NoItemsText; }
            set { NoItemsText = value; }
        }

        public string ItemsShowingLabel
        {
            get { return ItemsCheckedText; }
            set { ItemsCheckedText = value; }
        }

        /// <summary>Shows the selection text of the entries just set.</summary>
        public void RefreshList()
        {
            RefreshButtonText();
        }

        /// <summary>Shows the selection text again with the texts just set.</summary>
        public void UpdateTypeLabel()
        {
            RefreshButtonText();
        }
    }
}
