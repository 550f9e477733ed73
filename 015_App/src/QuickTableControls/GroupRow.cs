/*
 * A group header row with no item of its own. Its Expand shows each child whose _parent is null
 * and re-expands children already marked expanded, so rows nested under them reappear too, whereas
 * the base Expand reaches direct children only.
 */
namespace QuickTableControls
{
    public partial class GroupRow : TableRow
    {
        public string GroupKey
        {
            get { return _groupKey; }
            set { _groupKey = value; }
        }

        public GroupRow(QuickTable table)
            : base(null, table)
        {
        }

        public override void Expand()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                TableRow child = _children[i];
                if (child._parent == null)
                {
                    child._isVisible = true;
                    if (child.IsExpanded)
                        child.Expand();
                }
            }
            IsExpanded = true;
        }
    }
}
