/*
 * Three comparers for sorting orders: by price descending, by price ascending, and by amount
 * descending. Each one treats a null order as equal to any other order rather than placing it
 * first or last.
 */
using System.Collections.Generic;
using Calendar;

namespace App.Scalper.Rendering
{
    internal class DescendingPriceComparer : IComparer<Order>
    {
        public int Compare(Order order1, Order order2)
        {
            if (order1 == null || order2 == null)
                return 0;

            return order2.GetPrice().CompareTo(order1.GetPrice());
        }
    }

    internal class AscendingPriceComparer : IComparer<Order>
    {
        public virtual int Compare(Order order1, Order order2)
        {
            if (order1 == null || order2 == null)
                return 0;

            return order1.GetPrice().CompareTo(order2.GetPrice());
        }
    }

    internal class DescendingAmountComparer : IComparer<Order>
    {
        public int Compare(Order order1, Order order2)
        {
            if (order1 == null || order2 == null)
                return 0;

            return order2.Amount.CompareTo(order1.Amount);
        }
    }
}
