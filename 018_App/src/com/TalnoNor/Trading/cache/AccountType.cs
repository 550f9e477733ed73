namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AccountType
    {
        SingleCCY = 0,
        MultiAsset = 1,
        ClosedFund = 2,
        OpenedFund = 3,
        // The analyst's manual-trade account kind the idea chart's account picker offers; no account of this
        // server is of it (a client-only key, never sent), so the picker stays empty.
        manual = -1
    }
}
