namespace MessageLog
{
    /// <summary>
    /// What the extra button of a logged message shows.
    /// </summary>
    internal enum ContentKind
    {
        None,
        Text,
        Table,
        Level2,
        History,
        Messages
    }
}
