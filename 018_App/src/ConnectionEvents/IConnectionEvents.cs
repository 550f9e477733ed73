/*
 * Declares connection events with different delegate types and an untyped ArrayList of
 * subscriptions.
 */
namespace ConnectionEvents
{
    public interface IConnectionEvents
    {
        event hv.OrderHistoryHandler Connected;
        event hv.OrderNumberHandler Disconnected;
        System.Collections.ArrayList Subscriptions { get; }
    }
}
