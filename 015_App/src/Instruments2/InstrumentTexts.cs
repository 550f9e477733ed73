namespace Instruments2
{
    /// <summary>The instruments' ready-made texts: the "not available" text of a quote, read again in the current language.</summary>
    public static class InstrumentTexts
    {
    }
}
