namespace ChartToolContracts
{
    /// <summary>
    /// A drawing's settings, handed out and taken back as a property list.
    /// </summary>
    public interface IToolProperties : Charting.ActionBase
    {
    }
}
