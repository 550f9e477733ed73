/*
 * Pairs a column name with the comparing type QuickTableSet uses to parse that column's cells.
 * ToString returns the name.
 */
using com.TalnoNor.Trading.util;

namespace ft
{
	public class QuickTableColumn
	{
		public string ColumnName;

		public QuickTableComparingType ComparingType;

		public QuickTableColumn()
		{
		}

		public QuickTableColumn(string name, QuickTableComparingType type)
		{
			ColumnName = name;
			ComparingType = type;
		}

		public override string ToString()
		{
			return ColumnName;
		}
	}
}
