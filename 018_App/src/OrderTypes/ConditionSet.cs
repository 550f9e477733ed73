namespace OrderTypes
{
	/// <summary>
	/// The parameters of an OCO order's legs that the order itself does not carry: the first
	/// leg's type and the second leg's side, time in force, type and stop-limit offset (in ticks).
	/// -1 means "not given", and the leg then takes the order's own value.
	/// </summary>
	public class ConditionSet
	{
		public int FirstOrderType = -1;

		public int SecondSide = -1;

		public int SecondTif = -1;

		public int SecondOrderType = -1;

		public double SecondLimitOffset = -1d;
	}
}
