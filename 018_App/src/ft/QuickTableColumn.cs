using com.TalnoNor.Trading.util;

namespace ft
{
	/// <summary>
	/// Column definition: name and how its values compare.
	/// </summary>
	public class swAB
	{
		public string aqsx;

		public QuickTableComparingType aqsy;

		public swAB()
		{
		}

		public swAB(string name, QuickTableComparingType type)
		{
			aqsx = name;
			aqsy = type;
		}

		public override string ToString()
		{
			return aqsx;
		}
	}
}
