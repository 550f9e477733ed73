using System.Collections.Generic;
using System.Linq;

namespace ft
{
	/// <summary>
	/// One report table: name, description, fetch size, column definitions and rows.
	/// </summary>
	public class rQAB
	{
		public string rgAB;

		public string aqsu;

		public string rwAB;

		public List<swAB> aqsv;

		public List<tAAB> sAAB;

		public rQAB()
		{
			rgAB = string.Empty;
			aqsu = string.Empty;
			rwAB = string.Empty;
			aqsv = new List<swAB>();
			sAAB = new List<tAAB>();
		}

		/// <summary>
		/// Returns null for an unknown column or a short row; a bad rowIndex still throws.
		/// </summary>
		public ugAB sQAB(string columnName, int rowIndex)
		{
			int num = IndexOfColumn(columnName);
			if (num >= 0 && num < sAAB[rowIndex].aqsz.Count)
			{
				return sAAB[rowIndex].aqsz[num];
			}
			return null;
		}

		public bool sgAB(string columnName)
		{
			return IndexOfColumn(columnName) != -1;
		}

		private int IndexOfColumn(string columnName)
		{
			return aqsv.Select((swAB c) => c.aqsx).ToList().IndexOf(columnName);
		}
	}
}
