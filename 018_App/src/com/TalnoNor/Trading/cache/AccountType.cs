namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AccountType
    {
        SingleCCY = 0,
        MultiAsset = 1,
        ClosedFund = 2,
        OpenedFund = 3
    }
}
