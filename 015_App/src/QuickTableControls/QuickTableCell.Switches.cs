namespace QuickTableControls
{
    public partial class QuickTableCell
    {
        /// <summary>The cell shows an expander (a row's icon cell sets it off).</summary>
        public bool Expandable { get; set; }

        // Set off once by the dividends and IPO calendars on a row's first cell; nothing of the table reads them.
        public bool EnableButton { get; set; }
        public bool isHighlighted { get; set; }
        public bool IsSelected { get; set; }
        public bool IgnoreMouseOverStyle { get; set; }
        public bool IsTemporaryValue { get; set; }

        /// <summary>Whether the cell's text is to be drawn (the event log sets false for a filtered row); kept as set: the table's painter draws the text either way.</summary>
        public bool DrawText { get; set; } = true;

        /// <summary>The cell's editor image is drawn over the cell's background (the alerts list's icon cells); kept as set.</summary>
        public bool DrawBackground { get; set; }

        /// <summary>Why the cell is disabled (the positions table sets it on a position's close cell while an exercise is
        /// pending; null: no reason); held with the cell.</summary>
        public string DisabledReason { get; set; }

        /// <summary>The cell's value before its last change (the grid row clears it with the formatted value); held.</summary>
        public object PreviousValue { get; set; }
    }
}
