namespace ChartStyles
{
    /// <summary>
    /// How an order parameter is treated when an order entry remembers and restores its parameters: hidden ones are not
    /// remembered, multi-instrument ones are not restored after a symbol or account switch, account ones not under a
    /// custom layout. No order type gives a parameter a mode yet, so every parameter is None.
    /// </summary>
    [System.Flags]
    public enum ParamMode
    {
        None = 0,
        Hide = 1,
        MultiInstrument = 2,
        AccountProps = 4,
    }
}
