/*
 * Find-and-replace contracts: an options interface that a search engine reads, enums for scope,
 * match mode and find origin, and delegates that report text, a flag or a module, line and column
 * location. ISearchOptions is read-only except FindAll, which callers can set before a search.
 */
namespace Statistics
{
	public enum SearchScope
	{
		Option0,
		Option1
	}

	internal enum MatchMode
	{
		Option0,
		Option1
	}

	internal enum TextOperation
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		Option9,
		Option10
	}

	public delegate void TextHandler(string text);

	public delegate void StateHandler(bool state);

	public delegate void LocationHandler(string module, int line, int column);

	public enum FindOrigin
	{
		Option0,
		Option1,
		Option2,
		Option3
	}

	public interface ISearchOptions
	{
		bool MatchCase { get; }
		bool WholeWord { get; }
		bool SearchUp { get; }
		bool SelectionOnly { get; }
		FindOrigin FindPlace { get; }
		bool Replacing { get; }
		bool FindAll { get; set; }
	}

	internal interface ISearchEngine
	{
		/// <summary>
		/// Both engine calls return a bool result; ReplaceText also takes the replacement text and
		/// a flag that asks for every match to be replaced.
		/// </summary>
		bool FindText(string what, ISearchOptions options);
		bool ReplaceText(string what, string onto, ISearchOptions options, bool replaceAll);
	}
}
