/*
 * Callback with no arguments, used to signal that work has completed.
 */
namespace Trading.Orders
{
    public delegate void CompletedHandler();
}
