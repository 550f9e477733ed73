namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// An account is an entry of the account lookups (shown by its ToString()).
    /// </summary>
    public partial class Account : Instruments2.IInstrumentItem
    {
    }
}
