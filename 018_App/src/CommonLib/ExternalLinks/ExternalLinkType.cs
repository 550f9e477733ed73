using System.Reflection;

namespace CommonLib.ExternalLinks
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ExternalLinkType
	{
		/// <summary>
		/// Unknown = -1 keeps None at 0, the default of an unset field.
		/// </summary>
		Unknown = -1,
		None,
		LinkTokenLang,
		TradingCentral,
		AutochartistRP,
		AutochartistIframe,
		ITChartAdvanced,
		// The browser panel's name of the link opened by a POST with the user's token and language.
		POST = LinkTokenLang,
		// The trading tools window's name of the Autochartist link.
		Autochartist = AutochartistRP
	}
}
