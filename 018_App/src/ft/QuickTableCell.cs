/*
 * Holds a cell's display text and parsed value, plus the type names used by the XML table format.
 */
namespace ft
{
	public class QuickTableCell
	{
		public string Text;

		public object Value;

		public const string TypeString = "STRING";

		public const string TypeInteger = "INTEGER";

		public const string TypeNumber = "NUMBER";

		public const string TypeFloat = "FLOAT";

		public const string TypeDate = "DATE";
	}
}
