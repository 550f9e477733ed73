/*
 * Anything that exposes a read-only integer Priority.
 */
namespace Trading.Orders
{
    public interface IPrioritized
    {
        int Priority { get; }
    }
}
