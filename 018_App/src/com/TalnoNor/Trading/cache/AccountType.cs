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
        manual = -1,
        // The trades table's and the main form's account kinds (accounts of another exchange's session, a broker's
        // sub-client account): no account of this server is of them either (client-only keys, never sent).
        FOR_URS = -2,
        SubClient = -3,
        // The positions table's FORTS (derivatives exchange) accounts: a client-only key as well.
        FORTS = -4
    }
}
