namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AllocationType
    {
        /// <summary>
        /// Values are stored as numbers; keep the explicit numbering when adding members.
        /// </summary>
        Fixed = 0,
        Persentage = 1,
        Balance = 2,
        Margin = 3,
        Manual = 4,
        LotMultiplayer = 5,
        LotAllocation = 6,
        ProportionalByBalance = 7,
        ProportionalByEquity = 8,
        EquityPercent = 9,
        ByEqualRisk = 10,
        // The MAM confirmation's allocation kinds: equal quantity, equal weight, pro rata and weighted by
        // quantity (numbered on, as the note above asks).
        EQUAL_QUANTITY = 11,
        EQUAL_WEIGHT = 12,
        PRO_RATA = 13,
        WEIGHTED_BY_QUANTITY = 14
    }
}
