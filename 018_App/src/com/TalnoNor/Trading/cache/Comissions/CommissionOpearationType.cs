using System;

namespace com.TalnoNor.Trading.cache.Comissions
{
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum CommissionOpearationType
    {
        /// <summary>
        /// ALL is zero, so an unset value reads as ALL.
        /// </summary>
        ALL, 
        BUY, 
        SHORT,
        SELL,
        OPEN,
        CLOSE,
        OPENBUY,
        OPENSELL,
        OPENSHORT,
        CLOSEBUY,
        CLOSESELL,
        // No operation (the panels' unset choice; no plan item names it).
        None = -1
    }
}
