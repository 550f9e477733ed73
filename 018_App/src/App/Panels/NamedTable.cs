/*
 * Pairs a table name with its rows and column names. The constructor stores the given array
 * references as they are, so later changes to those arrays show through.
 */
namespace App.Panels
{
    public class NamedTable
    {
        public readonly ITableModel[] Rows;
        public readonly string TableName;
        public readonly string[] Columns;

        public NamedTable(string name, ITableModel[] rows, string[] columns)
        {
            Rows = rows;
            TableName = name;
            Columns = columns;
        }
    }
}
