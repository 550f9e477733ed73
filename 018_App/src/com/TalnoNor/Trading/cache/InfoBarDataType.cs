namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum InfoBarDataType
    {
        Account,
        Symbol,
        Clock,

        // The info-bar settings screen's name of the symbol item (the same value: saved settings that
        // parse either name read the same item).
        Symbols = Symbol
    }
}
