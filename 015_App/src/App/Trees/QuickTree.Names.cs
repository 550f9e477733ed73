namespace App.Trees
{
    public abstract partial class QuickTree<TNode>
    {
        /// <summary>The name filter whose matches the nodes show highlighted (= searchText), under the lookups' names.</summary>
        public string CurrentFilter
        {
            get { return searchText; }
            set { searchText = value; }
        }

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

        public string PlaceholderText
        {
            get { return localizedEmptyTreeMessage; }
            set { localizedEmptyTreeMessage = value; }
        }
    }
}
