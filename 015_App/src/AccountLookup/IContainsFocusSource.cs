namespace AccountLookup
{
    /// <summary>A lookup control whose focus may sit in a child (its text box or its drop-down list).</summary>
    public interface IContainsFocusSource
    {
        bool ContainsFocus { get; }
    }
}
