namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum InfoBarDataType
    {
        Account,
        Symbol,
        Clock
    }
}
