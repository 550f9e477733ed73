namespace QuickTableControls
{
    /// <summary>A table that can be paired with another one (the two sides of a depth view).</summary>
    public interface IAssignableTable
    {
    }
}
