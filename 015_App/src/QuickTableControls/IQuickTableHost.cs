namespace QuickTableControls
{
    /// <summary>A table another table can be assigned to (AssignedTable), e.g. the bids of the asks.</summary>
    public interface IQuickTableHost
    {
    }
}
