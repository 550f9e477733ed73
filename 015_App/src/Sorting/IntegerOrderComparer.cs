/*
 * Sorts boxed integers by a fixed rank: 0 first, then 1 and every unlisted value, then 1000, 1001,
 * 1002, and 4 last; pairs that are not both int compare equal.
 */
using System.Collections;

namespace Sorting
{
    class IntegerOrderComparer: IComparer
    {
        public int Compare(object x, object y)
        {
            if (!(x is int && y is int))
                return 0;
            // For example, Compare(4, 1000) gives 4 - 1 = 3, so 1000 sorts first.
            return index((int) x) - index((int) y);

        }


        private int index(int x)
        {
            switch (x)
            {
                case 0:
                    return -1;
                case 1:
                    return 0;
                case 1000:
                    return 1;
                case 1001:
                    return 2;
                case 1002:
                    return 3;
                case 4:
                    return 4;
                default:
                    return 0;
            }
        }
    }
}
