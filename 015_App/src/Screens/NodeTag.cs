namespace Screens
{
    /// <summary>
    /// The tag of a node of the info-bar settings tree: the item or entry the node stands for, and its group (0 for the
    /// bar's items, the item's number for the item's entries). A node may be dropped only within its own group, and its
    /// place among its siblings becomes the item's SortIndex.
    /// </summary>
    internal class NodeTag
    {
        public NodeTag(int groupIndex, global::Trading.Orders.ISortable item)
        {
            GroupIndex = groupIndex;
            Item = item;
        }

        public int GroupIndex { get; }

        public global::Trading.Orders.ISortable Item { get; }
    }
}
