/*
 * Callback receiving a single PaperOrder.
 */
namespace Trading.Orders
{
    public delegate void PaperHandler(PaperOrder paper);
}
