namespace Docking2
{
    /// <summary>How the dock manager places documents.</summary>
    public enum DockMode
    {
        FillDocumentContainer
    }
}
