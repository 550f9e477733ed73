/*
 * Callback receiving a PaperOrder plus a byQuote flag.
 */
namespace Trading.Orders
{
    public delegate void PaperQuoteHandler(PaperOrder paper, bool byQuote);
}
