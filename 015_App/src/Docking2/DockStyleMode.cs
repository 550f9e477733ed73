namespace Docking2
{
    /// <summary>The look of the dock manager: with a document area (VsNet2005) or without one.</summary>
    public enum DockStyleMode
    {
        VsNet2005,
        NoDocument
    }
}
