namespace Charting
{
    /// <summary>
    /// Gives the value range of some data for a window's autoscale (see Scaler).
    /// </summary>
    public interface MinMaxProvider : Scaler
    {
    }
}
