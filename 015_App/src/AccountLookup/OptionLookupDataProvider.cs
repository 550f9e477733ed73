namespace AccountLookup
{
    /// <summary>
    /// The option trader's symbol lookup model: the instrument lookup over option underliers (the model's option
    /// master mode: the lookup selects and shows an option's underlier rather than one option).
    /// </summary>
    public class OptionLookupDataProvider : InstrumentDataProvider
    {
        public OptionLookupDataProvider()
        {
            IsOptionMasterLookupMode = true;
        }
    }
}
