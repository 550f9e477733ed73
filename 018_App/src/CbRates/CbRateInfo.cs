namespace CbRates
{
    /// <summary>
    /// One central-bank rate of a rate information response (code 449); the data cache hands the
    /// list on to the SymbolListChanged subscribers as it arrives.
    /// </summary>
    public class CbRateInfo
    {
    }
}
