namespace Docking2
{
    /// <summary>
    /// A window that is dragged into a workspace to say where something should open: it records the
    /// drop in MyDockInfo and acts on it when the drag ends.
    /// </summary>
    public interface IDockablePlacementOwner
    {
        DockingPlacementInfo MyDockInfo { get; set; }

        void EndDragging();
    }
}
