/*
 * Holds a table name, a column name and a column type string, all set by the constructor.
 */
namespace TradeHistory
{
	internal class ColumnDescriptor
	{
		public string TableName;
		
		public string ColumnName;
		
		public string ColumnType;

		public ColumnDescriptor(string tableName, string columnName, string type)
		{
			TableName = tableName;
			ColumnName = columnName;
			ColumnType = type;
		}
	}
}
