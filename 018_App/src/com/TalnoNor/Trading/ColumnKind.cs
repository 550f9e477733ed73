namespace com.TalnoNor.Trading
{
    /// <summary>
    /// The type of a column of a server report (the status code of a report header line,
    /// App.Alerts.ColumnDefinition), which decides how its cells are compared and parsed
    /// (Trading.Orders.QuickTableSet): text, a floating number, an integer or a date.
    /// </summary>
    public enum ColumnKind
    {
        Text = 0,
        Number = 1,
        Integer = 2,
        Date = 3
    }
}
