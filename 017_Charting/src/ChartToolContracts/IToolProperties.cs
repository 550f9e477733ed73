namespace ChartToolContracts
{
    /// <summary>
    /// A drawing's settings, handed out and taken back as a property list, so the settings dialog
    /// edits it as its IPropertyProvider (one callBack for both).
    /// </summary>
    public interface IToolProperties : Charting.ActionBase, Resources.IPropertyProvider
    {
        new void callBack(System.Collections.ArrayList properties);
    }
}
