namespace InstrumentBuilding
{
    /// <summary>
    /// What an instrument lookup builds (InstrumentLookup.BuildInstruments): the outright
    /// instruments of the records.
    /// </summary>
    public enum InstrumentLookupMode
    {
        MODE_LOOK_FOR_OUTRIGHT
    }
}
