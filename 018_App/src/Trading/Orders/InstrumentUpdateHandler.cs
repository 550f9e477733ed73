/*
 * Callback receiving a single EventLogEntry.
 */
namespace Trading.Orders
{
    public delegate void InstrumentUpdateHandler(EventLogEntry ev);
}
