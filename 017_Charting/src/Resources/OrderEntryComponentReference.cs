namespace Resources
{
    /// <summary>Marks the order entry among the controls that refer to it; named only in its class list.</summary>
    public interface OrderEntryComponentReference
    {
    }
}
