namespace AccountLookup
{
    /// <summary>A click on a lookup's drop-down button; true: the handler took it (the lookup opens no list).</summary>
    public delegate bool LookupChangedHandler();
}
