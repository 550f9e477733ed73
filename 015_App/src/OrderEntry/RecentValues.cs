namespace OrderEntry
{
	/// <summary>
	/// The recent-amount list of this namespace's numeric combo (NumericComboControl) under the name
	/// it uses: the same list as OrderEntry2.RecentValueList (the last few distinct values, oldest
	/// first, Push records one, Count says how many).
	/// </summary>
	public class RecentValues<T> : OrderEntry2.RecentValueList<T>
	{
		public RecentValues(int capacity)
			: base(capacity)
		{
		}
	}
}
