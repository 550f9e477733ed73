using System.Collections.Generic;

namespace ft
{
	public class tAAB
	{
		public List<ugAB> aqsz;

		public const string tQAB = "Totals:";

		public const string tgAB = "Total";

		/// <summary>
		/// The first cell holding "Totals:" or "Total" marks a totals row; an empty row throws
		/// here.
		/// </summary>
		public bool uAAB => aqsz[0].aqta == "Totals:" || aqsz[0].aqta == "Total";

		public tAAB()
		{
			aqsz = new List<ugAB>();
		}

		public void uQAB(string label, object value)
		{
			aqsz.Add(new ugAB
			{
				aqta = label,
				aqtb = value
			});
		}

		public void uQAB(object value)
		{
			aqsz.Add(new ugAB
			{
				aqta = ((value != null) ? value.ToString() : ""),
				aqtb = value
			});
		}
	}
}
