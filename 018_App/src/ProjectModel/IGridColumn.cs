namespace ProjectModel
{
    /// <summary>
    /// A script that makes a custom column of a table (ScriptColumn.Create compiles it): Caption is
    /// the script's file name, Tag its compiled document, Value what the column reads (its
    /// ColumnFields, or null).
    /// </summary>
    public interface IGridColumn
    {
        string Caption { get; }

        object Tag { get; }

        object Value { get; }
    }
}
