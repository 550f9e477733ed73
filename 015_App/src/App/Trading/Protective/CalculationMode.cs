namespace App.Trading.Protective
{
    /// <summary>
    /// How the risk calculator of the protective orders control gets the quantity: from the stop
    /// loss price entered, or from the maximum risk per trade entered (the stop loss price is then
    /// derived from it).
    /// </summary>
    public enum CalculationMode
    {
        ByStopLossPrice,
        ByMaxRisk
    }
}
