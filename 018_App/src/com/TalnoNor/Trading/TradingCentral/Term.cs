/*
 * Analysis horizons, each with a Description code: All carries the literal text null, not a null
 * reference, and ShortTerm and MiddleTerm carry ST and MT.
 */
using System.ComponentModel;

namespace com.TalnoNor.Trading.TradingCentral
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum Term
    {
        [Description("null")]
        All,

        [Description("Intraday")]
        Intraday,

        [Description("ST")]
        ShortTerm,

        [Description("MT")]
        MiddleTerm
    }
}
