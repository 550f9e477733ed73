namespace TradeHistory
{
	/// <summary>
	/// vector for optimization in the case of objects calculation:
	/// it only counts added values, every element reads as zero
	/// </summary>
	public class CountingVector : VectorBase
	{
		int length;

		public CountingVector() { length=0; }
		public CountingVector(int count) : this() { length=count; }

		/// <summary>
		/// The value is dropped; only the count changes.
		/// </summary>
		public override void Add(double value) { length++; }
		public override void Clear() { length = 0; }

		/// <summary>
		/// Setting Length does not need matching storage because every element reads as zero.
		/// </summary>
		public override int Length { get { return length; } set { length = value; } }

		public override double this[int index]
		{
			get { return 0d; }
			set {}
		}
	}
}
