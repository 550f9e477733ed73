/*
 * Eight languages numbered 0 to 7; English is 0, the default value.
 */
namespace Charting
{
	public enum Language
	{
		English = 0,
		Russian,
		German,
		French,
		Spanish,
		Italian,
		Chinese,
		Japanese
	}
}
