namespace Charting
{
    /// <summary>
    /// A drawing whose text is edited on the chart.
    /// </summary>
    public interface ITextEditor
    {

    }
}
