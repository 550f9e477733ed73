namespace AccountSelection
{
    /// <summary>
    /// Marks a grid that groups its rows by column values (the grouped grid). No member is asked of it.
    /// </summary>
    public interface IGroupableGrid
    {
    }
}
