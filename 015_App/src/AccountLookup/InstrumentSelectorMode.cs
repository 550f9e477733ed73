namespace AccountLookup
{
    /// <summary>What a symbol lookup made as an instrument picker serves: Settings, a property editor's instrument value.</summary>
    public enum InstrumentSelectorMode
    {
        Settings
    }
}
