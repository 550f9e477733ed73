namespace AccountImport
{
	/// <summary>
	/// An order type's parameter item (018's DynProperty) under the names the basket import reads and fills it by:
	/// its name, its value, and its id - the item's type code (5 a whole number, 185 a combo of values ...), which
	/// says how the imported text is read.
	/// </summary>
	internal static class PropertyItemNames
	{
		public static void SetValue(this Charting.DynProperty item, object value)
		{
			item.Value = value;
		}

		public static int GetId(this Charting.DynProperty item)
		{
			return item.TypeCode;
		}
	}
}
