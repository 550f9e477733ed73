namespace AccountLookup
{
    /// <summary>
    /// Raised by a lookup when the user ends editing its text: apply is true when the choice is to be
    /// taken (Enter or a pick), false when it is dropped (Escape, focus lost).
    /// </summary>
    public delegate void EditingFinishedHandler(object sender, bool apply);
}
