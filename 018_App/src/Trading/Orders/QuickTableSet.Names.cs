namespace Trading.Orders
{
    /// <summary>
    /// The report panel's names: a report's error (the server's text when a report came back with an error
    /// instead of rows), a table's key, filter and row limit, and a row's hidden state.
    /// </summary>
    public partial class QuickTableSet
    {
        /// <summary>The server's error text for the report; null when it carried none.</summary>
        public string ErrorText;

        /// <summary>The report came back with an error (ErrorText).</summary>
        public bool Status() => !string.IsNullOrEmpty(ErrorText);

    }

    public partial class QuickTableRow
    {
        /// <summary>Rows of a report are never hidden (the export skips hidden rows).</summary>
        public bool IsHidden() => false;
    }
}
