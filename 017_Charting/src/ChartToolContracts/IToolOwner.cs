namespace ChartToolContracts
{
    /// <summary>
    /// A drawing with a name shown to the user.
    /// </summary>
    public interface IToolOwner : Charting.INamed
    {
    }
}
