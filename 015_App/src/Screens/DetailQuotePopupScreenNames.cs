using System.Runtime.CompilerServices;

namespace Screens
{
    /// <summary>
    /// Names the detail quote pop-up uses: the table's "take the focus on a click" choice.
    /// </summary>
    internal static class DetailQuotePopupScreenNames
    {
        private sealed class FocusChoice
        {
            public bool FocusOnClick;
        }

        private static readonly ConditionalWeakTable<QuickTableControls.QuickTable, FocusChoice> focusChoices =
            new ConditionalWeakTable<QuickTableControls.QuickTable, FocusChoice>();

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
