namespace Charting
{
	/// <summary>
	/// DynProperty's type codes under the names the order types and panels give them. A list
	/// property (Enum) picks its value from the items it is given; EditMask adds no code of its own.
	/// </summary>
	public static class DynPropertyType
	{
		public const int String = DynProperty.StringType;
		public const int STRING = DynProperty.StringType;
		public const int Double = DynProperty.DoubleRangeType;
		public const int BOOLEAN = DynProperty.BoolType;
		public const int Enum = DynProperty.IntListType;
		public const int EditMask = 0;
	}
}
