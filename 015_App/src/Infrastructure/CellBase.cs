namespace Infrastructure
{
    /// <summary>Something of a table that shows a text: the table itself, a row, a cell.</summary>
    public interface CellBase
    {
        string Text { get; }
    }
}
