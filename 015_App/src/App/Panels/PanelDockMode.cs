namespace App.Panels
{
    /// <summary>How a panel is placed in the main window: as a document (tab) or docked at a side, or floating.</summary>
    public enum PanelDockMode
    {
        Document,
        Docked,
        Float
    }
}
