namespace App.Trading.Protective
{
    /// <summary>
    /// What the protective orders control shows: the SL/TP fields only, the SL/TP fields with the
    /// risk calculator (calculation mode, max risk, calculated quantity), or nothing.
    /// </summary>
    public enum ProtectiveOrdersMode
    {
        SlTpOnly,
        RiskCalculator,
        Hidden
    }
}
