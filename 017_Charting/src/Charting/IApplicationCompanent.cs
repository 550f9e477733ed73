namespace Charting
{
    /// <summary>
    /// A part of the application window (charts and panels).
    /// </summary>
    public interface IApplicationCompanent
    {

    }
}
