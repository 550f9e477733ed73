namespace ChartStyles
{
    /// <summary>
    /// The indicator plate's first interface (a plate the chart draws for a study); no code
    /// calls a member through it.
    /// </summary>
    public interface __nec5542474818adc98636b3ca
    {
    }
}
