namespace com.TalnoNor.Trading.message
{
    using System;

    /// <summary>
    /// The spelling Leve2QuoteType is the public type name, so renaming it breaks every reference.
    /// None is the default value, 0.
    /// </summary>
    [Serializable]
    public enum Leve2QuoteType
    {
        None,
        Indicative,
        WithoutPrice
    }
}
