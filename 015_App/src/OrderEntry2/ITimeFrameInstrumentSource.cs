namespace OrderEntry2
{
    /// <summary>
    /// What a time-frame selector asks for the instrument whose time frames its popup offers (the
    /// chart or panel it belongs to).
    /// </summary>
    public interface ITimeFrameInstrumentSource
    {
        IInstrument GetInstrument();
    }
}
