namespace QuickTableControls
{
    /// <summary>What dropping a dragged row on another does: the two swap places, or the dragged one moves there.</summary>
    public enum RowReorderMode
    {
        Move,
        Swap
    }
}
