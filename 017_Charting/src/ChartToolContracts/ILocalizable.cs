namespace ChartToolContracts
{
    /// <summary>
    /// A drawing whose texts follow the language.
    /// </summary>
    public interface ILocalizable : Charting.ILocalizable
    {
    }
}
