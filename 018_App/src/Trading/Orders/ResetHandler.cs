/*
 * Callback with no arguments, used to signal a reset.
 */
namespace Trading.Orders
{
    public delegate void ResetHandler();
}
