namespace App.Panels
{
    /// <summary>
    /// A panel that hosts a chart of its own (the portfolio returns chart panel). Declared nowhere else and read by
    /// nothing: a marker the panel carries.
    /// </summary>
    public interface IPanelWithChart
    {
    }
}
