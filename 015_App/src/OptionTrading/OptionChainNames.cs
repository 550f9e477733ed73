using System.Drawing;
using App.Runtime;
using Trading.Orders;

namespace OptionTrading
{
    /// <summary>
    /// The option chain table's names for the trader's paper book events.
    /// </summary>
    public static class OptionChainNames
    {
        /// <summary>A paper was added to the book (PaperAdded).</summary>
        public static void TwYB(this OptionPaperBook book, PaperHandler handler)
        {
            if (book != null)
                book.PaperAdded += handler;
        }

        public static void UAYB(this OptionPaperBook book, PaperHandler handler)
        {
            if (book != null)
                book.PaperAdded -= handler;
        }

        /// <summary>A paper was updated, by a quote or otherwise (PaperUpdated).</summary>
        public static void VQYB(this OptionPaperBook book, PaperQuoteHandler handler)
        {
            if (book != null)
                book.PaperUpdated += handler;
        }

        public static void VgYB(this OptionPaperBook book, PaperQuoteHandler handler)
        {
            if (book != null)
                book.PaperUpdated -= handler;
        }

        /// <summary>A paper left the book (PaperRemoved): its chain row lets go of it.</summary>
        public static void UgYB(this OptionPaperBook book, PaperHandler handler)
        {
            if (book != null)
                book.PaperRemoved += handler;
        }

        public static void UwYB(this OptionPaperBook book, PaperHandler handler)
        {
            if (book != null)
                book.PaperRemoved -= handler;
        }
    }
}
