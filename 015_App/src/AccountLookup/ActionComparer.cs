/*
 * Sorts ribbon items by group, then by their order value within one group.
 */
namespace AccountLookup
{
    internal class ActionComparer
    {
        // Methods
        public int Compare(RibbonItem x, RibbonItem y)
        {
            if (x.Group != y.Group)
            {
                return x.Group.CompareTo(y.Group);
            }
            return x.Order.CompareTo(y.Order);
        }
    }
}
