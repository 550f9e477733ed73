namespace App.Trees
{
    public abstract partial class QuickTree<TNode>
    {
        /// <summary>
        /// The click that opens an item (hashed name, as the instrument defaults lookup sets it): with
        /// ItemOpenClick.SingleClick one click acts as the double click, as it does in a small lookup.
        /// </summary>
        public ItemOpenClick fln { get; set; }

        /// <summary>A switch the instrument defaults lookup sets on its tree (hashed name); kept as set.</summary>
        public bool flb { get; set; }

        public string FilterText
        {
            get { return searchText; }
            set { searchText = value; }
        }

        /// <summary>The text drawn when no node shows (= localizedEmptyTreeMessage).</summary>
        public string EmptyTableText
        {
            get { return localizedEmptyTreeMessage; }
            set { localizedEmptyTreeMessage = value; }
        }
    }
}
