using System.Drawing;
using App.Runtime;
using Trading.Orders;

namespace OptionTrading
{
    /// <summary>
    /// The option chain table's names for the trader's paper book events, the paper's side and the
    /// overlay text brush.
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

        /// <summary>The paper's side: 0 call, 1 put (PutCall).</summary>
        public static int dAAB(this PaperOrder paper)
        {
            return paper.PutCall;
        }

        /// <summary>The text brush of the table area the "no data" notice is drawn on (TableForeBrush).</summary>
        public static Brush __n2fbd52aed6e12e7ac83d19a4(this ThemeBrushes brushes)
        {
            return brushes.TableForeBrush;
        }
    }
}
