namespace AppPaths
{
	/// <summary>
	/// The type codes of the settings fields (Charting.DynProperty's codes, ConnectionField.GetFieldType) whose
	/// editor the settings form fills back from the field's value (ApplyProperty): the whole and decimal range
	/// numerics, the date picker holding ticks, the combo box holding an index, the numeric with a menu of units,
	/// the numeric holding a DecimalValue and the numeric with a toggle (a DoubleValue).
	/// </summary>
	public static class FieldType
	{
		public const int PlainNumeric = Charting.DynProperty.IntRangeType;

		public const int Numeric = Charting.DynProperty.DoubleRangeType;

		public const int DateTime = Charting.DynProperty.LongType;

		public const int ComboIndex = Charting.DynProperty.IntListType;

		public const int MenuNumeric = Charting.DynProperty.TypeCode203;

		public const int DecimalNumeric = Charting.DynProperty.TypeCode210;

		public const int ToggleNumeric = Charting.DynProperty.TypeCode223;
	}
}
