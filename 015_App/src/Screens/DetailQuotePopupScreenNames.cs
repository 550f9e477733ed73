using System.Runtime.CompilerServices;

namespace Screens
{
    /// <summary>
    /// Names the detail quote pop-up uses: the session's settings its rows take, a cell's entry (the quote it
    /// draws), and the table's "take the focus on a click" choice.
    /// </summary>
    internal static class DetailQuotePopupScreenNames
    {
        private sealed class FocusChoice
        {
            public bool FocusOnClick;
        }

        private static readonly ConditionalWeakTable<QuickTableControls.QuickTable, FocusChoice> focusChoices =
            new ConditionalWeakTable<QuickTableControls.QuickTable, FocusChoice>();

        extension(OrderEntry2.DetailQuoteCell cell)
        {
            /// <summary>The detail quote the cell draws (= Quote; null for an empty slot).</summary>
            public OrderEntry2.DetailQuote DrawItem => cell.Quote;
        }

        extension(OrderEntry2.DetailQuote quote)
        {
            /// <summary>The entry's localization key (= Key; the pop-up's row label).</summary>
            public string Type => quote.Key;

            /// <summary>The caption shown (= Text).</summary>
            public string Value1 => quote.Text;

            /// <summary>The value shown (= Value).</summary>
            public string Value2 => quote.Value;

            /// <summary>The entry's row in the grid (= Row).</summary>
            public int Length1 => quote.Row;

            /// <summary>The entry's column in the grid (= Column).</summary>
            public int Length2 => quote.Column;
        }

        extension(QuickTableControls.QuickTable table)
        {
            /// <summary>
            /// The table takes the keyboard focus when it is clicked (kept with the table; the pop-up sets it so its
            /// rows answer the arrow keys at once).
            /// </summary>
            public bool TableFocusOnClick
            {
                get { return focusChoices.GetValue(table, t => new FocusChoice()).FocusOnClick; }
                set
                {
                    FocusChoice choice = focusChoices.GetValue(table, t => new FocusChoice());
                    if (value && !choice.FocusOnClick)
                    {
                        table.MouseDown += (sender, e) =>
                        {
                            if (choice.FocusOnClick)
                            {
                                table.Focus();
                            }
                        };
                    }
                    choice.FocusOnClick = value;
                }
            }
        }
    }
}
