namespace ChartStyles
{
    /// <summary>
    /// A chart part with editable settings: it hands out its properties and takes them back, so
    /// the settings dialog edits it as its IPropertyProvider (one callBack for both).
    /// </summary>
    public interface ChildTool : Charting.ActionBase, Resources.IPropertyProvider
    {
        new void callBack(System.Collections.ArrayList properties);
    }
}
