/*
 * Markup formulas; None is -1, so OpenAndClose takes 0 and is the default value.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum MarkupFormula
    {
        None = -1, 
        OpenAndClose,
        Pnl,
        MarginOpenAndClose
    }
}
