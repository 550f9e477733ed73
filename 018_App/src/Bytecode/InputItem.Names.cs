using Runtime.Shared;
using System.Collections;

namespace Bytecode
{
	/// <summary>
	/// The method forms the strategy optimizer and the parameter editor use for a script input.
	/// </summary>
	public partial class InputItem
	{

		/// <summary>The caption of the input: its comment, or its address when it has none.</summary>
		public string GetDisplayName() { return string.IsNullOrEmpty(Comment) ? Address : Comment; }

		/// <summary>
		/// The value of a text as the input's type holds it (as FromXml reads a stored value),
		/// matched onto a choice; the text itself when it does not parse.
		/// </summary>
		public object TryParse(string text)
		{
			try
			{
				return ResolveChoice(DataItem.ParseTypedValue(null, text, DataType));
			}
			catch
			{
				return text;
			}
		}
	}
}
