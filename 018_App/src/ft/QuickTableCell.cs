namespace ft
{
	/// <summary>
	/// Cell with its display text and typed value; the constants are report type names.
	/// </summary>
	public class ugAB
	{
		public string aqta;

		public object aqtb;

		public const string uwAB = "STRING";

		public const string vAAB = "INTEGER";

		public const string vQAB = "NUMBER";

		public const string vgAB = "FLOAT";

		public const string vwAB = "DATE";
	}
}
