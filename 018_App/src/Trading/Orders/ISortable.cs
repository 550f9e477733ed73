/*
 * Anything with a settable integer SortIndex.
 */
namespace Trading.Orders
{
    public interface ISortable
    {
        int SortIndex { get; set; }
    }
}
