namespace Charting
{
    /// <summary>
    /// The data-source box drawn inside a chart or a panel (a marker: no caller reaches the box
    /// through it).
    /// </summary>
    public interface IDataSourceView
    {
    }
}
