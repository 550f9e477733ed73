namespace ChartToolContracts
{
    /// <summary>
    /// A drawing whose settings can be stored as the default for new drawings of its kind.
    /// </summary>
    public interface ISchemeStorage : Charting.ISchemeStore
    {
    }
}
