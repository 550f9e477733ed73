namespace LorbeVik.Controllers
{
    /// <summary>
    /// State of the symbol details view: while it is initialising, scripts get no instrument
    /// properties (TradeApi.Instruments.Instrument.GetSymbolInfo).
    /// </summary>
    public static class SymbolDetailsController
    {
        public static bool Init;
    }
}
