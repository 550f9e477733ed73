namespace Resources
{
    /// <summary>A table's column as its settings see it (the depth grid's columns are ones).</summary>
    public interface ITableColumn
    {
    }
}
