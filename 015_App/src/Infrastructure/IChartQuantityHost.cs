namespace Infrastructure
{
    /// <summary>A control that shows quantities (in lots or in units) and follows the user's choice.</summary>
    public interface IChartQuantityHost
    {
    }
}
