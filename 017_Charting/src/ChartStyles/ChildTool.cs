namespace ChartStyles
{
    /// <summary>
    /// A chart part with editable settings: it hands out its properties and takes them back.
    /// </summary>
    public interface ChildTool : Charting.ActionBase
    {
    }
}
